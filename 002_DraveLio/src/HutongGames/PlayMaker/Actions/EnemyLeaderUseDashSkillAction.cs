/*
 * In the unit preview screen, makes the player's unit cast its dash skill at a set point, or at
 * the preview's reverse vector when no point is given.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity"), Tooltip("Preview Leader Dash Skill Action") ]
	public class EnemyLeaderUseDashSkillAction : FsmStateAction
	{
		public int index = 0;
		public Vector3 pos = Vector3.zero;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
            UnitPreviewGame pUIPreview = MainSystem.ui.current as UnitPreviewGame;

            // Outside the preview screen, or with no player unit, it returns without calling
            // Finish.
            if (pUIPreview == null) return;

            Unit playerUnit = UnitManager.GetPlayerUnit(true);
            if (playerUnit == null) return;

            Vector3 usePos = pos != Vector3.zero ? pos : pUIPreview.PosReverse;
            // The skill code is the card ID times 100 plus the dash skill type value.
            UnitManager.UseSkill(playerUnit.property.CardId * 100 + (int)SkillType.DashSkill, usePos, false);

            this.Finish();
        }

		public override void OnUpdate()
		{
			base.OnUpdate();

		}

	}
}
