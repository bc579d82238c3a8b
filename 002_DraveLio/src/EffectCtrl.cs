/*
 * Defines where an effect is aimed or attached, and the serializable per-effect settings that
 * EffectController reads. EffectData extends EventData with placement offsets, follow modes,
 * after-treatment and the effect prefab path, and Clone copies it so a Target effect can be handed
 * to another unit without changing the original.
 */
using UnityEngine;

public enum eEffectTarget
{
    Own = 0,                    //자신
    Self = 1,                   //파츠
    All = 2,                    //파츠 + 타깃
    Target = 3,                 //타깃
    OwnPosition = 4,            //현재 파츠의 문지는 파츠 위치를 따른다.
    SelfToTarget = 5,           //현재 파츠의 시작점은 파츠 위치  / 끝 지점은 타겟 위치
    SelfToSelf = 6              //현재 파츠의 시작 지점은 파츠 위치 / 끝 지점 그 파츠 위치
}

[System.Serializable]
public class EffectData : EventData, System.ICloneable
{
    public OffsetData offset;
    public RandomOffsetPRS randomPRS;
    public eEffectTarget target;
    public eEffectFollow follow;
    public string followNode;
    public eEffectFollow targetFollow;
    public string targetFollowNode;
    public bool worldRotation;
    public bool applyParentScale = false;
    public bool noneFollowRotation = false;

    public eAfterTreatmen afterTreatment;
    public EffectController.FXDisableType fxDisableType;
    public string fsmMessage;
    public FxPathObject pathHitEffect;

    /// <summary>
    /// Set at runtime by EffectController when forwarding a Target effect, so the receiving side
    /// can colour by the sending unit; hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public Unit realOwner = null;

    public bool useInverseFromEnemy = false;
    
    /// <summary>
    /// Copies name and every field declared here by assignment, except realOwner, which is reset to
    /// null so the caller sets it for the new owner.
    /// </summary>
    public object Clone()
    {
        return new EffectData()
        {
            name = this.name,
            offset = offset,
            randomPRS = randomPRS,
            target = target,
            follow = follow,
            followNode = followNode,
            targetFollow = targetFollow,
            targetFollowNode = targetFollowNode,
            worldRotation = worldRotation,
            afterTreatment = afterTreatment,
            pathHitEffect = pathHitEffect,
            fxDisableType = fxDisableType,
            fsmMessage = fsmMessage,
            applyParentScale = applyParentScale,
            noneFollowRotation = noneFollowRotation,
            realOwner = null,
            useInverseFromEnemy = useInverseFromEnemy
        };
    }
}
