/*
 * Switches AI attack and movement on or off for every entity of one team and major type, with one
 * bitmask call.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity"), Tooltip("Set Entity Ai")]
	public class EntityAiSetAction : FsmStateAction
	{
		public TeamType team;
		public GameEntityMajorType entityType;

		public bool enableAttack = true;
		public bool enableMove = true;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			// Attack sets bit value 2 and move sets value 4, so both on gives 6 and both off gives
			// 0.
			int isOn = 0;
			{
				if (enableAttack) isOn |= 2;
				if (enableMove) isOn |= 4;
			}

			UnitManager.SetAllEntityAi(team, entityType, isOn);
			this.Finish();
		}

		public override void OnUpdate()
		{

		}
	}

}
