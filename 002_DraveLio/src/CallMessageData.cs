using System.Collections;
using UnityEngine;
using TordeVia;

/// <summary>
/// 스크립트 호출 데이터
/// </summary>
[System.Serializable]
public struct CallMessageData
{
    public CallMessageType type;
    public string animation;
    public string method;
    public float delay;

    /// <summary>
    /// Message 를 전송합니다.
    /// </summary>
    /// <param name="actor"></param>
    /// <returns></returns>
    private IEnumerator DelaySendMessage(Actor actor)
    {
        yield return SWCoroutineManager.WaitSWCoroutine(actor.parent, delay);
        // BroadcastMessage reaches the object and all of its children, and DontRequireReceiver
        // means a missing method causes no error.
        actor.parent.BroadcastMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// 전송 실행
    /// </summary>
    /// <param name="actor">대상</param>
    /// <param name="animation">실행시키는 애니</param>
    /// <param name="type">호출 타이밍</param>
    public void Run(Actor actor, string animation, CallMessageType type)
    {
        if (actor == null)  return;
        // Sends only when both the animation name and the timing type match this entry.
        if (this.animation != animation) return;
        if (this.type != type) return;

        // Both the wait and the coroutine are tied to actor.parent, the same object the message is
        // broadcast from.
        SWCoroutineManager.StartSWCoroutine(actor.parent, DelaySendMessage(actor), null);
    }

    /// <summary>
    /// Message 를 전송합니다.
    /// </summary>
    /// <param name="actor"></param>
    /// <returns></returns>
    private IEnumerator DelaySendMessage(SimpleActor actor)
    {
        yield return SWCoroutineManager.WaitSWCoroutine(actor.gameObject, delay);
        actor.gameObject.BroadcastMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// 전송 실행
    /// </summary>
    /// <param name="actor">대상</param>
    /// <param name="animation">실행시키는 애니</param>
    /// <param name="type">호출 타이밍</param>
    public void Run(SimpleActor actor, string animation, CallMessageType type)
    {
        if (actor == null) return;
        if (this.animation != animation) return;
        if (this.type != type) return;

        SWCoroutineManager.StartSWCoroutine(actor.gameObject, DelaySendMessage(actor), null);
    }
}


public class CallMessageEventAsset : ScriptableObject
{
    public CallMessageData[] datas;
}
