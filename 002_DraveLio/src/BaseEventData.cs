/*
 * One-shot flag: Trigger sets IsTriggered and Use clears it.
 */
using UnityEngine;
public class BaseEventData
{
    public bool IsTriggered { get; protected set; }

    public void Trigger()
    {
        this.IsTriggered = true;
    }

    public void Use()
    {
        this.IsTriggered = false;
    }
}
