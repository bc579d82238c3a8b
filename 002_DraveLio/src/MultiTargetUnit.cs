/*
 * Pins each child unit of the parent Unit to a matching Target transform by sending its
 * navigation-space position to GameBridge; Target i drives child unit i. Init is retried every
 * Update until the parent has child units. After that, a position is sent only when its Target has
 * moved.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiTargetUnit : MonoBehaviour
{
	private List<Unit> _childUnitList = new List<Unit>();

	public Transform[] Targets;

	private Vector3[] cacheTargets;

	private bool init;

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		Unit componentInParent = GetComponentInParent<Unit>();
		if (!(componentInParent == null))
		{
			UnitManager.FindChildUnits(componentInParent.EntityID, componentInParent.team, ref _childUnitList);
			if (_childUnitList.Count != 0)
			{
				cacheTargets = new Vector3[Targets.Length];
				for (int i = 0; i < Targets.Length; i++)
				{
					cacheTargets[i] = Targets[i].position;
					Vector3 vector = Vector3Extension.ToNav(cacheTargets[i]);
					GameBridge.SetPositionEntity(0, _childUnitList[i].EntityID, vector.x, vector.y, vector.z);
				}
				init = true;
			}
		}
	}

	private void Update()
	{
		if (!init)
		{
			Init();
			return;
		}
		for (int i = 0; i < Targets.Length; i++)
		{
			// Comparing against the cached position avoids resending an unchanged position every
			// frame.
			if (Targets[i].position != cacheTargets[i])
			{
				cacheTargets[i] = Targets[i].position;
				Vector3 vector = Vector3Extension.ToNav(cacheTargets[i]);
				GameBridge.SetPositionEntity(0, _childUnitList[i].EntityID, vector.x, vector.y, vector.z);
			}
		}
	}
}
