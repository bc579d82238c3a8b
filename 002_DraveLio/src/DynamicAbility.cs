/*
 * Ability that runs a scene coroutine from Run, calling OnUpdate once per frame until it returns
 * false. It then removes itself from its owner's ability container and kills itself. Release stops
 * the coroutine early.
 */
using System.Collections;
using System.Collections.Generic;

public class DynamicAbility : Ability
{
	private TordeVia.SWCoroutine coroutine;

	public DynamicAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
		: base(targetID, casterID, abilityID, abilityGroupID)
	{
	}

	public override void Run()
	{
		base.Run();
		coroutine = MainSystem.RunSceneCoroutine(Update());
	}

	public override void Release()
	{
		base.Release();
		if (coroutine != null)
		{
			MainSystem.KillSceneCoroutine(coroutine);
		}
		coroutine = null;
	}

	private IEnumerator Update()
	{
		do
		{
			// Yields first, so the first OnUpdate call comes one frame after Run.
			yield return null;
		}
		while (OnUpdate());
		Unit unit = UnitManager.GetUnit(base.OwnerID);
		if (unit != null)
		{
			unit.abilityContainer.Remove(base.ID);
		}
		Kill();
	}

	protected virtual bool OnUpdate()
	{
		return true;
	}
}
