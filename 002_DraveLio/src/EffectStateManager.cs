/*
 * Plugs an effect event asset into StateManager: the base class reads signals and events through
 * EventAsset, and Init registers EffectData as the event type. CachingFx forwards to the asset
 * when one is assigned.
 */
using UnityEngine;

public class EffectStateManager : StateManager
{
    [SerializeField]
    private EffectEventAsset eventAsset;

    protected override IEventItem EventAsset
    {
        get
        {
            return eventAsset;
        }
    }

    public override void Init(IActor actor)
    {
        Init(actor, typeof(EffectData));
    }

    public void CachingFx()
    {
        if (eventAsset)
        {
            eventAsset.CachingFx();
        }
    }
}
