using System;
using UnityEngine;

/// <summary>
/// What the signal state managers drive on an animated unit: Actor for full units, SimpleActor
/// for props and previews.
/// </summary>
public interface IActor
{
    Transform transform { get; }
    GameObject cachedGameObject { get; }
    Animation animation { get; }
    SetAnimSpeed animationCtrl { get; }
    AnimationState currentAnimationState { get; }
    Transform GetNode(string node, Transform defaultTrans = null);
    void CreateEventTable(IEventData[] datas, Type type);
    bool DoSignal(RuntimeSignalData signal);
}
