/*
 * Supplies the serialized MaterialEventAsset as the state manager's event source and initializes
 * the base with MaterialData as the event type.
 */
using UnityEngine;

public class MaterialStateManager : StateManager
{
    [SerializeField]
    private MaterialEventAsset eventAsset = null;

    protected override IEventItem EventAsset
    {
        get
        {
            return this.eventAsset;
        }
    }

    public override void Init(IActor actor)
    {
        this.Init(actor, typeof(MaterialData));
    }
}
