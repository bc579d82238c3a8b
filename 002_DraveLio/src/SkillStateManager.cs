/*
 * Supplies a skill event asset to the base state manager, initialising it with SkillData and
 * forwarding CachingFx when an asset is assigned.
 */
using UnityEngine;

public class SkillStateManager : StateManager
{
	[SerializeField]
	private SkillEventAsset eventAsset;

	protected override IEventItem EventAsset => eventAsset;

	public override void Init(IActor actor)
	{
		Init(actor, typeof(SkillData));
	}

	public void CachingFx()
	{
		if (eventAsset != null)
		{
			eventAsset.CachingFx();
		}
	}
}
