/*
 * Base for an actor's animation-state controllers: a subclass implements OnEnter and OnUpdate,
 * usually routing them through _OnEnter and _OnUpdate, and the caller finishes with OnExit.
 * Entering a state plays its clip under the actor's current animation set, selects matching events
 * in every StateManager, runs the actor's Enter messages and starts looped audio keyed on the
 * played clip name. Each update runs Update messages and state events, and can fall back to walk
 * or wait once no clip is playing. Exit runs Exit messages, stops that audio and clears atkCode.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

public abstract class FSMManager
{
    #region Constructors

    public FSMManager(Actor _actor, StateManager[] _curStateManager, int actionCode)
    {
        actor = _actor;
        stateMgr = _curStateManager;

        action = actionCode;

        // Speed multiplier used by _OnEnter when the state passes no explicit speed.
        aniSpeedScale = 1.0f;

        atkCode = 0;
    }
    #endregion

    #region Fields

    /// <summary>
    /// 이 FSM을 가진 주체
    /// </summary>
    protected Actor         actor;

    /// <summary>
    /// 스테이트 매니저
    /// </summary>
    protected StateManager[] stateMgr;

    /// <summary>
    /// 공격중에 맞았을 때 피격 애니메이션으로 바뀌는지 그대로 유지하는지 설정
    /// true로 설정되었을 경우 공격 중에 맞아도 무조건 피격 애니메이션 x
    /// </summary>
    public bool             overrideAnim                    = false;
    /// <summary>
    /// 기즈모 박스 사이드
    /// </summary>
    protected readonly Vector3  gizmosBox                       = new Vector3(0.1f, 2f, 0.1f);
    #endregion

    #region Properties

    /// <summary>
    /// 공통 스테이트 상태 코드
    /// </summary>
    public int              action                          { get; protected set; }

    /// <summary>
    /// 현재 재생중인 공격 애니메이션 이름
    /// </summary>
    public string           currAnim                        { get; protected set; }

    /// <summary>
    /// 기본 애니메이션 이름
    /// </summary>
    public string           defaultAnimName                 = string.Empty;
    public string           defaultIdleAnimName             = "idle01";

    /// <summary>
    /// 애니메이션 재생 속도 배율
    /// </summary>
    public float            aniSpeedScale                   { get; set; }

    /// <summary>
    /// 현재 스테이트의 공격 코드
    /// </summary>
    public int              atkCode                         { get; protected set; }
    #endregion


    #region FSM Methods

    // 현 스테이트에 진입할 때 호출되며 1회 실행된다.
    // EntityConfig의 EntityState에서 넘겨준 상태코드애니메이션 출력 및 블랜딩 등을 수행
    public abstract void    OnEnter(int _atkCode);

    // 매 프레임 호출된다.
    // 애니메이션 재생이 끝나면 다른 스테이트로 변경
    public abstract void    OnUpdate();
  
    #endregion

    #region Helper Methods

    /// <summary>
    /// 현재 애니메이션 세트에 따라 실제 적용할 애니메이션 이름을 캐싱
    /// </summary>
    ListMap<string, ListMap<int, string>> cachedAnimationName = new ListMap<string, ListMap<int, string>>();
    /// <summary>
    /// Maps an animation set index to a one-letter suffix: set 0 is 'a' and set 2 is 'c'.
    /// </summary>
    private static string animationSetConvertTable = "abcdefghijklmnopqrstuvwxyz";
    /// <summary>
    /// Resolves a base clip name for the actor's current animation set and caches the answer per
    /// name and set. It tries name_x with the set's lowercase letter, then the uppercase letter,
    /// and falls back to the base name when neither clip exists; for set 2 and 'attack01' it checks
    /// 'attack01_c', then 'attack01_C'. An actor with neither an animation controller nor an
    /// Animation component caches the base name without a lookup.
    /// </summary>
    private string GetAnimationName(string name)
    {
        if (!cachedAnimationName.ContainsKey(name))
        {
            cachedAnimationName.Add(name, new ListMap<int, string>());
        }
        ListMap<int,string> nameList = cachedAnimationName[name];

        if (!nameList.ContainsKey(actor.currentAnimationSet))
        {
            if (actor.animationCtrl == null && actor.animation == null)
            {
                nameList.Add(actor.currentAnimationSet, name);
            }
            else
            {
                var newName = name + "_" + FSMManager.animationSetConvertTable.Substring(actor.currentAnimationSet, 1);
                if (Actor.GetClip(actor.animationCtrl, actor.animation, newName) != null)
                {
                    nameList.Add(actor.currentAnimationSet, newName);
                }
                else
                {
                    newName = name + "_" + FSMManager.animationSetConvertTable.Substring(actor.currentAnimationSet, 1).ToUpper();
                    if (Actor.GetClip(actor.animationCtrl, actor.animation, newName) != null)
                    {
                        nameList.Add(actor.currentAnimationSet, newName);
                    }
                    else {
                        nameList.Add(actor.currentAnimationSet, name);
                    }
                }
            }
        }
        
        return nameList[actor.currentAnimationSet];
    }

    /// <summary>
    /// 애니메이션 보여주기
    /// </summary>
    /// <param name="animCtrl"></param>
    /// <param name="overrideAnimName"></param>
    /// <returns></returns>
    public string SetOverrideAnim(SetAnimSpeed animCtrl, string overrideAnimName)
    {
        // When overrideAnimName is a key in the controller's state map and its mapped value is
        // non-empty, the mapped name is returned and overrideAnim is set; otherwise the input
        // comes back unchanged and the flag is left as it was.
        if (animCtrl != null &&  animCtrl.animmap_state_anim_key != null)
        {
            int idx = animCtrl.animmap_state_anim_key.FindIndex(s => { return s == overrideAnimName; });
            if (idx >= 0 && animCtrl.animmap_state_anim_value[idx].Length > 0)
            {
                overrideAnimName = animCtrl.animmap_state_anim_value[idx];
                overrideAnim = true;
            }
        }
        return overrideAnimName;
    }

    protected bool IsPlayingAnimation(string animation = "")
    {
        return Actor.IsPlayingAnimation(actor, animation);
    }

    /// <summary>
    /// 애니메이션 플레이
    /// </summary>
    /// <param name="animation"></param>
    /// <param name="animationSpeed"></param>
    /// <param name="animationBlendTime"></param>
    /// <returns></returns>
    protected bool PlayAnimation(string animation, float animationSpeed, float animationBlendTime)
    {
        // The unresolved name is kept for lastPlayedAnimation so that UpdateAnimationSet can
        // resolve it again for a different set.
        var orginalClipName =  animation;
        animation = GetAnimationName(animation);

        var speedScale = 1.0f;
        if (actor.animationCtrl != null)
        {
            // The requested speed is multiplied by the controller's per-clip speed and its global
            // speed; speed 1 with a clip speed of 1.5 and a global speed of 0.8 plays at 1.2.
            speedScale = actor.animationCtrl.GetSpeed(animation) * actor.animationCtrl.GlobalSpeed;
        }
        AnimationState target = Actor.PlayAnimation(actor, animation, animationSpeed * speedScale, animationBlendTime);
        if (target != null)
        {
            actor.currentAnimationState = target;
            // currAnim holds the resolved name, which is the key used for messages and looped
            // audio.
            currAnim = animation;

            actor.lastPlayedAnimation = orginalClipName;
            // Stored without the controller scale, which UpdateAnimationSet applies again for the
            // new clip.
            cachedAnimationSpeed = animationSpeed;
            return true;
        }
        else
        {
            // On failure, the current state, currAnim and lastPlayedAnimation keep their previous
            // values.
            Debug.LogWarning(Debug.Append("Failed to play animation [").Append(actor.parent.name).Append(":").Append(animation).Append("]"));
        }
        return false;
    }

    private float cachedAnimationSpeed;
    /// <summary>
    /// Replays the last requested clip under the actor's current animation set at the last
    /// requested speed. It blends from the clip now playing, using the blend data's time, or 0.15
    /// seconds when there is no blend data. Nothing happens while lastPlayedAnimation is null.
    /// </summary>
    public void UpdateAnimationSet()
    {
        if (actor.lastPlayedAnimation != null)
        {
            var animation = GetAnimationName(actor.lastPlayedAnimation);
            var speedScale = 1.0f;
            if (actor.animationCtrl != null)
            {
                speedScale = actor.animationCtrl.GetSpeed(animation) * actor.animationCtrl.GlobalSpeed;
            }
            AnimationState target = Actor.PlayAnimation(actor, animation, cachedAnimationSpeed * speedScale,
                                                              actor.animBlendData != null ?
                                                              actor.animBlendData.getBlendTime(
                                                              actor.currentAnimationState != null ? actor.currentAnimationState.clip.name : actor.animation.clip != null ? actor.animation.clip.name : string.Empty,
                                                              GetAnimationName(animation))
                                                              : 0.15f);
            if (target != null)
            {
                actor.currentAnimationState = target;
                currAnim = animation;
            }
            else
            {
                Debug.LogWarning(Debug.Append("Failed to play animation [").Append(actor.parent.name).Append(":").Append(animation).Append("]"));
            }
        }
    }





    /// <summary>
    /// 스테이트 진입 처리
    /// </summary>
    /// <param name="_atkCode"></param>
    /// <param name="animation"></param>
    /// <param name="eventAnim"></param>
    /// <param name="aniSpeed"></param>
    /// <returns></returns>
    protected bool _OnEnter(int _atkCode,
                            string animation,
                            string eventAnim = "",
                            float aniSpeed = 0.0f)
    {
        // atkCode is set even when no clip plays, and OnExit resets it to 0.
        atkCode = _atkCode;

        bool result = false;
        // No clip is played without an Animation component or with an empty name; the method then
        // returns false but still resets and selects state events.
        if (actor.animation != null && !string.IsNullOrEmpty(animation))
        {
            // A non-zero aniSpeed overrides aniSpeedScale; the blend time comes from blend data
            // between the current clip and the resolved target, or is 0.15 seconds without blend
            // data.
            result = PlayAnimation(animation,
                                      aniSpeed != 0.0f ? aniSpeed : aniSpeedScale,
                                      actor.animBlendData != null ?
                                      actor.animBlendData.getBlendTime(
                                        actor.currentAnimationState != null ? actor.currentAnimationState.clip.name :
                                        actor.animation.clip != null ? actor.animation.clip.name : string.Empty, GetAnimationName(animation)) : 0.15f);
        }

        // Events are selected by eventAnim when it is given, otherwise by the state's base clip
        // name. Each name is tried in plain form and with both the lowercase and uppercase set
        // suffix, so events keyed to any of the three forms are selected.
        string identifier = eventAnim.Length != 0 ? eventAnim : animation;
        for (int i = 0, cnt = stateMgr.Length; i < cnt; ++i)
        {
            stateMgr[i].Reset();
            stateMgr[i].Select(identifier);
            stateMgr[i].Select(identifier + "_" + FSMManager.animationSetConvertTable.Substring(actor.currentAnimationSet, 1));
            stateMgr[i].Select(identifier + "_" + FSMManager.animationSetConvertTable.Substring(actor.currentAnimationSet, 1).ToUpper());
        }

        // Messages run only once some clip state exists, and they use currAnim, which is still the
        // previous state's clip if this entry played nothing.
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, cnt = actor.messageDatas.Length; i < cnt; ++i)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Enter);
            }
        }

        if (actor.soundCtrl != null)
        {
            // OnExit stops audio by whatever value currAnim holds at exit time.
            actor.soundCtrl.PlayLoopAudio(currAnim);
        }

        return result;
    }

    /// <summary>
    /// 기본 업데이트 처리
    /// </summary>
    protected void _OnUpdate(bool autoChangeWait = true)
    {
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, cnt = actor.messageDatas.Length; i < cnt; ++i)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Update);
            }
        }

        // update events
        for (int i = 0; i < stateMgr.Length; ++i)
        {
            stateMgr[i].RunEvent(false);
        }

        // With autoChangeWait, a finished clip hands the actor to walk when it is moving and to
        // wait otherwise; states that end themselves pass false.
        if (autoChangeWait)
        {
            if (!IsPlayingAnimation(string.Empty))
            {
                if (actor.currSpeed > 0.0f)
                {
                    actor.PlayAction(Parameter.walk);
                }
                else
                {
                    actor.PlayAction(Parameter.wait);
                }
            }
        }
    }

    /// <summary>
    /// 스테이트 빠져나갈 때
    /// </summary>
    public virtual void     OnExit()
    {
        // messageData 처리
        if (actor.currentAnimationState != null && actor.messageDatas != null)
        {
            for (int i = 0, cnt = actor.messageDatas.Length; i < cnt; ++i)
            {
                actor.messageDatas[i].Run(actor, currAnim, CallMessageType.Exit);
            }
        }

        if (actor.soundCtrl != null)
        {
            actor.soundCtrl.StopLoopAudio(currAnim);
        }

        // force reset
        atkCode = 0;
    }

    /// <summary>
    /// 실행중 FSM Parameter 설정
    /// </summary>
    /// <param name="param"></param>
    public virtual void SetParameter(IFSMParameter param) { }
    #endregion

    /// <summary>
    /// 기즈모 그려주기
    /// </summary>
    public virtual void OnDrawGizmos()
    {
    }
}
