/*
 * Preloads the resources of queued character cards. Card ids go into a map that tracks each card's
 * load state. Start then runs a system coroutine that waits for the bundle queue to drain and
 * loads one card per frame: the card's prefab, the prefab's "wait" animation clip, and each
 * dependency prefab listed on it. An asynchronous variant does the same and logs per-stage
 * timings. The stored coroutine handle lets Clear stop a running load, and the coroutine empties
 * the queue and drops the handle once it has visited every entry. In PvP mode, progress codes are
 * sent at the start, at each stage of each card and at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class CharacterCachingManager
{
    private enum StateEnum
    {
        NOT_LOADED = 0,
        LOADING = 1,
        COMPLETE = 2
    };

    private TordeVia.SWCoroutine coroutine = null;
    /// <summary>
    /// Entries are read back by index through GetKeyAt. The loaders re-read Count on every pass, so
    /// the loop bound also covers ids pushed while a load is running.
    /// </summary>
    private ListMap<int, StateEnum> queue = new ListMap<int, StateEnum>(16);

    public void Push(int _cardId)
    {
        // Duplicate ids are ignored, so each card appears once and keeps whatever state it already
        // has.
        if (!queue.ContainsKey(_cardId))
            queue.Add(_cardId, StateEnum.NOT_LOADED);
    }

    public void Start()
    {
        // Clear only acts while a load is running, stopping it and emptying the queue. With no
        // load running it does nothing, and the ids pushed so far stay queued for the new
        // coroutine.
        Clear();

        int freeMemory = GameBridge.GetFreeMemory();
        Debug.LogWarning(Debug.Append("FreeMemory:").Append(freeMemory), null, LogFilter.SYSTEM);
        // The handle is kept so Clear can stop this load. The coroutine sets it back to null
        // itself when it finishes.
        coroutine = MainSystem.RunSystemCoroutine(SyncLoadCharacters(), null);
    }

    public void Clear()
    {
        if(coroutine != null)
        {
            MainSystem.KillSystemCoroutine(coroutine);
            queue.Clear();
            coroutine = null;
        }
    }

    /// <summary>
    /// Returns the path of the "wait" entry from the SetAnimSpeed component on the actor's lod1
    /// prefab. It returns an empty string when any link in that chain is missing, and callers treat
    /// that as no clip to load.
    /// </summary>
    private string GetAnimationClipPath(Actor _actor)
    {
        if (_actor == null || _actor.prefab_lod1 == null)
            return string.Empty;

        SetAnimSpeed setAnimSpeed = _actor.prefab_lod1.GetComponent<SetAnimSpeed>();
        if (setAnimSpeed == null)
            return string.Empty;

        SetAnimSpeed.AnimSpeed animspeed = setAnimSpeed.GetData("wait");
        if(animspeed != null)
            return animspeed.path;

        return string.Empty;
    }

    /// <summary>
    /// Drives LoadCharacterAsync for each queued card by stepping its enumerator by hand, yielding
    /// one frame per step. The card is marked COMPLETE whether or not its load ended early.
    /// Afterwards the queue is emptied and the handle dropped.
    /// </summary>
    private IEnumerator LoadQueueAsync()
    {
        int i = 0;
        while (BundleManager.Queue.IsPending)
            yield return null;

        while (i < queue.Count)
        {
            int _cardId = queue.GetKeyAt(i);
            var _enumerator = LoadCharacterAsync(_cardId);
            while (_enumerator.MoveNext())
                yield return null;

            queue[_cardId] = StateEnum.COMPLETE;
            ++i;
        }

        queue.Clear();
        coroutine = null;
    }

    private IEnumerator LoadCharacterAsync(int _cardId)
    {
        // A card already LOADING or COMPLETE is skipped, so it is never loaded twice.
        if (queue[_cardId] != StateEnum.NOT_LOADED)
            yield break;

        var entity = GameBridge.GetEntity(_cardId);
        if (entity == null)
            yield break;

        queue[_cardId] = StateEnum.LOADING;
        System.Collections.IEnumerator _enumerator;

        float[] loadTime = new float[3];
        System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();
        
        // One AsyncResource receives every load below. Only the prefab's result is read, at the
        // null check, before the clip and dependency loads overwrite it.
        ResourceManager.AsyncResource _output = new ResourceManager.AsyncResource();
        string _path = Unit.GetPrefabPath(entity.PREFAB_NAME);
        _enumerator = ResourceManager.LoadAsync<GameObject>(_path, _output);
        while (_enumerator.MoveNext())
            yield return null;

        // The three slots hold cumulative stopwatch readings, and the log subtracts neighbours to
        // get stage times. For example, readings of 120, 150 and 210 log prefab 120, animation 30,
        // dependency 60 and a total of 210.
        loadTime[0] = _watch.ElapsedMilliseconds;

        var _object = _output.asset as GameObject;
        if (_object == null)
            yield break;

        var _actor = _object.GetComponent<Actor>();
        _path = GetAnimationClipPath(_actor);
        if (!string.IsNullOrEmpty(_path))
        {
            _enumerator = ResourceManager.LoadAsync<AnimationClip>(_path, _output);
            while (_enumerator.MoveNext())
                yield return null;
        }

        loadTime[1] = _watch.ElapsedMilliseconds;

        var _dependency = _object.GetComponent<DependencyController>();

        int _dependencyCount = 0;
        if (_dependency != null)
        {
            _dependencyCount = _dependency.GetCount();
            for (int i = 0; i < _dependencyCount; ++i)
            {
                _path = _dependency.GetAt(i);
                if (!string.IsNullOrEmpty(_path))
                {
                    _enumerator = ResourceManager.LoadAsync<GameObject>(_path, _output);
                    while (_enumerator.MoveNext())
                        yield return null;
                }
            }
        }

        loadTime[2] = _watch.ElapsedMilliseconds;

        Debug.LogWarning(Debug.Append("[charactercachingmanager] ").Append(_cardId).Append(" complete")
                                    .AppendFormat(" [{0}]", GetColorMillisecondsString(loadTime[2]))
                                    .AppendFormat(" [FreeMem:{0}]", GameBridge.GetFreeMemory())
                                    .AppendFormat(" : prefab [{0}]", GetColorMillisecondsString(loadTime[0]))
                                    .AppendFormat(" animation [{0}]", GetColorMillisecondsString(loadTime[1] - loadTime[0]))
                                    .AppendFormat(" dependency [{0}", GetColorMillisecondsString(loadTime[2] - loadTime[1]))
                                    .AppendFormat(", cnt {0}]", _dependencyCount), null, LogFilter.SYSTEM);
    }

    /// <summary>
    /// Same queue walk as the asynchronous loader, but each card is loaded synchronously and then
    /// one frame is yielded before the next card.
    /// </summary>
    private IEnumerator SyncLoadCharacters()
    {
        int i = 0;
        while (BundleManager.Queue.IsPending)
            yield return null;
        if (MainSystem.IsPvPMode())
        {
            NMLogSender.MatchingPvPSequence(0);
            // The queue size is sent offset by a fixed base, so 5 queued cards send 100000005.
            NMLogSender.MatchingPvPSequence(queue.Count + 100000000);
        }

        while (i < queue.Count)
        {
            int _cardId = queue.GetKeyAt(i);
            LoadCharacterSync(_cardId);
            // The card is marked COMPLETE even when LoadCharacterSync returned early because the
            // entity or prefab was missing.
            queue[_cardId] = StateEnum.COMPLETE;

            yield return null;
            ++i;
        }

        queue.Clear();
        coroutine = null;

        if (MainSystem.IsPvPMode())
        {
            NMLogSender.MatchingPvPSequence(1);
        }
    }

    private void LoadCharacterSync(int _cardId)
    {
        if (MainSystem.IsPvPMode())
        {
            // Each stage adds the card id to its own base, so card 57 sends 201000057, 202000057,
            // 203000057 and 204000057 in turn. A missing entity stops after the first code and a
            // null prefab after the second.
            NMLogSender.MatchingPvPSequence(201000000 + _cardId);
        }
        var entity = GameBridge.GetEntity(_cardId);
        if (entity == null)
            return;

        float[] loadTime = new float[3];
        System.Diagnostics.Stopwatch _watch = System.Diagnostics.Stopwatch.StartNew();

        string _path = Unit.GetPrefabPath(entity.PREFAB_NAME);
        var _object = ResourceManager.Load<GameObject>(_path, false);

        loadTime[0] = _watch.ElapsedMilliseconds;

        if (MainSystem.IsPvPMode())
        {
            NMLogSender.MatchingPvPSequence(202000000 + _cardId);
        }

        if (_object == null)
            return;

        var _actor = _object.GetComponent<Actor>();
        _path = GetAnimationClipPath(_actor);
        if (!string.IsNullOrEmpty(_path))
        {
            ResourceManager.Load<AnimationClip>(_path, false);
        }

        if (MainSystem.IsPvPMode())
        {
            NMLogSender.MatchingPvPSequence(203000000 + _cardId);
        }

        loadTime[1] = _watch.ElapsedMilliseconds;

        var _dependency = _object.GetComponent<DependencyController>();

        int _dependencyCount = 0;
        if (_dependency != null)
        {
            _dependencyCount = _dependency.GetCount();
            for (int i = 0; i < _dependencyCount; ++i)
            {
                _path = _dependency.GetAt(i);
                if (!string.IsNullOrEmpty(_path))
                {
                    ResourceManager.Load<GameObject>(_path, false);
                }
            }
        }
        // Effect caching runs only when the server feature flag is on and the prefab carries an
        // Actor.
        if (MainSystem.server.feature.fxcaching_yn && _actor != null)
            FxCaching(_actor);
        if (MainSystem.IsPvPMode())
        {
            NMLogSender.MatchingPvPSequence(204000000 + _cardId);
        }

        loadTime[2] = _watch.ElapsedMilliseconds;
    }

    void FxCaching(Actor actor)
    {
        actor.CachingFx();
    }

    private string GetColorMillisecondsString(float _t)
    {
        // Produces plain text, e.g. 30 becomes "30 ms".
        return string.Format("{0} ms", _t);
    }
}
