/*
 * Feeds a serialized SoundEventAsset to StateManager and initializes the base with SoundData as
 * event type.
 */
using UnityEngine;

public class SoundStateManager : StateManager 
{
    [SerializeField] private SoundEventAsset eventAsset;

    protected override IEventItem EventAsset
    {
        get { return eventAsset; }
    }

    public override void Init( IActor actor )
    {
        base.Init( actor, typeof( SoundData ) );
    }
}
