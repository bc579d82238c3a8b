using UnityEngine;

/// <summary>
/// 카메라 이벤트 초기화 및 관리 스크립트
/// </summary>
public class CameraMoveStateManager : StateManager
{
    [SerializeField]
    private CameraMoveEventAsset eventAsset;
    protected override IEventItem EventAsset { get { return eventAsset; } }

    public override void Init(IActor actor)
    {
        // The event data type is CameraMoveData, which matches the eventDatas the asset holds.
        Init(actor, typeof(CameraMoveData));
    }
}
