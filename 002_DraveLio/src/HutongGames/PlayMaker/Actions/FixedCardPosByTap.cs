/*
 * Like FixedCardPos, but it sets the position used for tap placement. The point is mirrored per
 * axis by the single-mode screen's PosReverse, and nothing is set when that screen is absent.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Fixed Card Pos by Tap")]
	[ActionCategory("Starwars Spawn Entity")]
	public class FixedCardPosByTap : FsmStateAction
	{
		public Vector3 pos;

		public override void OnEnter()
		{			
			SingleModeGame singleMode = MainSystem.ui.Get<SingleModeGame>();
            if (singleMode != null)
            {
                // PVP 블루팀 좌표 barrier 에 맞춰 반전 (Ex. 기존 12.3 -> -12.3 바뀜)
                Vector3 tapPos = pos;
                tapPos.x *= singleMode.PosReverse.x;
                tapPos.y *= singleMode.PosReverse.y;
                tapPos.z *= singleMode.PosReverse.z;

                // This writes fixedCardPosByTap, a separate field from fixedCardPos, on the same
                // player selection system.
                singleMode.GetSelectCardSystem(UnitManager.playerEntityID).fixedCardPosByTap = tapPos;
            }

            this.Finish();
		}
	}
}
