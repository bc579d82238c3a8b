/*
 * Runs a loading screen while the bundle queue downloads, showing two progress bars and rotating
 * tips. StartDownload starts DownloadAsync. That coroutine bumps a stored patch counter, logs
 * patch start and end, and feeds progress into the labels through an update handler. When the
 * queue finishes, it hides the tips and deactivates the object. SetTipGroupId should come before
 * SetTipVisible(true), which loads that group's tips, shuffles them and starts ChangeTip;
 * ChangeTipAsync then calls ChangeTip again every tipChangeTime seconds. Tip prefab instances are
 * cached in dicTipObj and destroyed when tips are hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DraveLio;

public class WaitForDownloading : MonoBehaviour
{
    [SerializeField]
    private string bgmPath;
    
    [SerializeField]
    private GameObject totalProgressToggle;
    
    [SerializeField]
    private UILabel totalProgressLabel;
    
    [SerializeField]
    private UISprite totalProgressSprite;
    
    [SerializeField]
    private GameObject tipToggle;
    
    [SerializeField]
    private Transform tipImageParent;
    
    [SerializeField]
    private UILabel tipExplainLabel;
    
    [SerializeField]
    private UILabel tipProgressLabel;
    
    [SerializeField]
    private UISprite tipProgressSprite;
    
    [SerializeField]
    private float tipChangeTime = 3f;
    
    [SerializeField]
    private float tipMinimunTime = 2f;
    
    /// <summary>
    /// float.MinValue keeps IsTipShowing false until tips are first shown.
    /// </summary>
    float tipStartTime = float.MinValue;

    int tipGroupId;
    GameObject tipImage;

    Coroutine downloadCoroutine;
    Coroutine changeTipCoroutine;
    
    List<TipProperty> tipPropertyList;
    Dictionary<int, GameObject> dicTipObj;

    int curIndex = 0;
    GameObject curTipObj;

    public bool IsTipShowing
    {
        // True during the first tipMinimunTime seconds after SetTipVisible(true) reset
        // tipStartTime.
        get { return (Time.time - tipStartTime) < tipMinimunTime; }
    }

    public bool IsTipVisible
    {
        get { return tipToggle.activeSelf; }
    }

    public void Clear()
    {
        // Shrinks tip images on screens narrower than 16:9. A 1440x1080 screen gives 1.333 / 1.778
        // = 0.75, and wider screens clamp to 1.
        var _ratio = 16f / 9f;
        var _scale = Mathf.Min((float)Screen.width / Screen.height / _ratio, 1f);
        tipImageParent.localScale = new Vector3(_scale, _scale, 1f);
        totalProgressLabel.text = String.Empty;
        totalProgressSprite.fillAmount = 0;
        tipExplainLabel.text = String.Empty;
        tipProgressLabel.text = String.Empty;
        tipProgressSprite.fillAmount = 0;
    }

    public string GetBgmPath()
    {
        return bgmPath;
    }

    public void SetActive(bool _isActive)
    {
        gameObject.SetActive(_isActive);
    }

    public void StartDownload()
    {
        downloadCoroutine = StartCoroutine(DownloadAsync());
    }

    public void StartBgm()
    {
        if (!String.IsNullOrEmpty(bgmPath))
            AudioManager.PlayBGM(ResourceManager.Load<AudioClip>(bgmPath), true);
    }

    public void SetTipGroupId(int _type, int _user = 0)
    {
        tipGroupId = GameBridge.FindTipGroupId(_type, _user);
    }

    public void SetTotalVisible(bool _isVisible)
    {
        totalProgressToggle.SetActive(_isVisible);
    }

    public void SetTipVisible(bool _isVisible)
    {
        tipToggle.SetActive(_isVisible);

        if (_isVisible)
        {
            if (dicTipObj == null)
                dicTipObj = new Dictionary<int, GameObject>();

            tipPropertyList = GameBridge.GetTipList(tipGroupId);

            if (tipPropertyList != null && tipPropertyList.Count > 0)
            {
                // The list is reordered by random comparisons, so the tip order can differ each
                // time tips are shown.
                tipPropertyList.Sort((_r, _l) => UnityEngine.Random.value.CompareTo(UnityEngine.Random.value));

                // curIndex carries over from the previous showing and is reset when it falls
                // outside the new list.
                if (curIndex < 0 || curIndex >= tipPropertyList.Count)
                    curIndex = 0;

                tipStartTime = Time.time;
                ChangeTip(curIndex, false);
            }
        }
        else
        {
            RemoveTipDic();
        }
    }

    void ChangeTip(int _id, bool _isLeft)
    {
        // Tries at most Count tips, stepping in the clicked direction, until one's prefab loads.
        // If none load, the previous image stays and the label shows the last tried tip's text.
        curIndex = _id >= 0 && _id < tipPropertyList.Count ? _id : 0;

        TipProperty property;
        var index = 0;
        while (true)
        {
            property = tipPropertyList[curIndex];
            if (ChangeTipImage(property.TIP_ID))
                break;

            if (++index >= tipPropertyList.Count)
                break;

            curIndex = GetNextIndex(_isLeft);
        }

        tipExplainLabel.text = StringTable.Get(String.Format("LOADING_TIP_{0}", property.TIP_ID));

        // Auto-rotation is rescheduled only while tip progress is at most 80%. Each manual click
        // stops the pending timer, so a fresh tipChangeTime wait starts.
        if (tipProgressSprite.fillAmount <= 0.8f)
        {
            if (changeTipCoroutine != null)
                StopCoroutine(changeTipCoroutine);
            changeTipCoroutine = StartCoroutine(ChangeTipAsync());
        }
    }

    IEnumerator ChangeTipAsync()
    {
        yield return new WaitForSeconds(tipChangeTime);
        ChangeTip(GetNextIndex(false), false);
    }

    int GetNextIndex(bool _isLeft)
    {
        if (_isLeft)
        {
            // Wraps at both ends: with 5 tips, going left from 0 gives 4 and going right from 4
            // gives 0.
            if (curIndex == 0)
                return (tipPropertyList.Count - 1);
            return (curIndex - 1);
        }
        return ((curIndex + 1) % tipPropertyList.Count);
    }

    bool ChangeTipImage(int _id)
    {
        GameObject value;
        // Each tip's prefab is loaded and instantiated once, placed under tipImageParent at zero
        // offset, and reused later.
        if (dicTipObj.TryGetValue(_id, out value) == false)
        {
            var resource = ResourceManager.Load<GameObject>(String.Format("tip/Tip_Image_{0}.prefab", _id));
            if (resource == null)
                return false;

            value = ResourceManager.Instantiate(resource);

            value.transform.parent = tipImageParent;
            value.transform.localScale = Vector3.one;
            value.transform.localPosition = Vector3.zero;
            dicTipObj.Add(_id, value);
        }

        if (null != curTipObj)
            curTipObj.SetActive(false);
        curTipObj = value;

        curTipObj.SetActive(true);
        return true;
    }

    public void OnClickLeftTipBtn()
    {
        ChangeTip(GetNextIndex(true), true);
    }

    public void OnClickRightTipBtn()
    {
        ChangeTip(GetNextIndex(false), false);
    }

    void RemoveTipDic()
    {
        if (dicTipObj != null)
        {
            // Destroys every cached instance and empties the cache, so the next showing
            // instantiates the prefabs again.
            using (var enumerator = dicTipObj.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                    Destroy(enumerator.Current);
            }
            dicTipObj.Clear();
        }
    }

    public void AbortDownload()
    {
        if (downloadCoroutine != null)
        {
            StopCoroutine(downloadCoroutine);
        }

        // Clears the shared bundle queue and resets every label and bar through Clear.
        BundleManager.Queue.Clear();
        Clear();
    }

    IEnumerator DownloadAsync()
    {
        var _queue = BundleManager.Queue;

        var _timestamp = TimeUtil.GetCurrentTimestamp();
        // The patch counter is persisted and incremented before StartPatch, so the first run on a
        // device reports 1.
        var _patch = DraveLioDK.GetInt("NMLog.PatchCount", 0);

        NMLogSender.StartPatch(++_patch);
        DraveLioDK.SetInt("NMLog.PatchCount", _patch);

        Action _onUpdate = () =>
        {
            var _rate = 0f;

            // The tip bar shows pending-item progress and the total bar shows overall progress; a
            // zero total counts as 100%. For example, 25 of 100 gives 0.25, shown as "25.00%".
            _rate = _queue.PendingTotalLength != 0 ? Mathf.Clamp01(_queue.PendingCurrentLength / (float)_queue.PendingTotalLength) : 1f;
            tipProgressSprite.fillAmount = _rate;
            tipProgressLabel.text = string.Format("{0:F2}%", _rate * 100f);

            _rate = _queue.TotalLength != 0 ? Mathf.Clamp01(_queue.CompleteLength / (float)_queue.TotalLength) : 1f;
            totalProgressSprite.fillAmount = _rate;
            totalProgressLabel.text = string.Format("{0:F2}%", _rate * 100f);
        };

        _queue.OnUpdateEvent += _onUpdate;

        // The queue's enumerator is stepped by hand, one step per frame. Any yield instructions it
        // returns are ignored rather than waited on.
        var _enumerator = _queue.DownloadAsync();
        while (_enumerator.MoveNext())
        {
            yield return null;
        }

        _queue.OnUpdateEvent -= _onUpdate;

        // Reports the elapsed time measured by GetCurrentTimestamp, the total byte length and this
        // patch number.
        NMLogSender.EndPatch((TimeUtil.GetCurrentTimestamp() - _timestamp), _queue.TotalLength, _patch, 0);

        SetTipVisible(false);
        SetActive(false);
    }
}
