/*
 * Carries the state of one hop of a projectile chain: who cast it, which skill instance started
 * it, the entity being hit and the previous target's Transform. CacheTargetTransform turns the
 * target entity into a node Transform once a ProjectileData is known. isProcess is a public flag
 * that starts false, for callers to mark the hop as handled.
 */
using UnityEngine;

public class ProjectileChainParam {
	public ProjectileChainType chainType { get; private set; }            //  체인 타입
	public int chainCasterEntityID { get; private set; }                  //  체인을 시전한자의 EntityID
	public int originSkillInstanceID { get; private set; }                //  체인이 시작된 원본 스킬의 InstanceID
	public int targetEntityID { get; private set; }                       //  체인 대상자의 EntityID
	public Transform beforeTargetTransform { get; private set; }          //  이전 대상자의 Transform
	public bool isProcess { get; set; }                                   //  처리 여부

	public Transform cachedTargetTransform { get; private set; }          //  캐싱된 Target Transform

	public ProjectileChainParam(ProjectileChainType chainType, int chainCasterEntityID, int originSkillInstanceID
								, int targetEntityID, Transform beforeTargetTransform) {
		this.chainType = chainType;
		this.chainCasterEntityID = chainCasterEntityID;
		this.originSkillInstanceID = originSkillInstanceID;
		this.targetEntityID = targetEntityID;
		this.beforeTargetTransform = beforeTargetTransform;

		this.cachedTargetTransform = null;
		this.isProcess = false;
	}

	/// <summary>
	/// If UnitManager finds no unit for targetEntityID, cachedTargetTransform keeps its current
	/// value, which is null after construction.
	/// </summary>
	public void CacheTargetTransform(ProjectileData data) {
		Unit unit = UnitManager.GetUnit(targetEntityID);
		if(unit != null) {
			cachedTargetTransform = unit.GetNode(data.targetNode, unit.transform);
		}
	}

	public virtual bool IsValid() { return true; }
}
