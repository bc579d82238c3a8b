/*
 * Sets the fixed card drop position on the local player's card-selection system. The position is
 * mirrored per axis by the single-mode screen's reverse vector, so it matches the side the player
 * is on.
 */
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Fixed Card Pos")]
	[ActionCategory("Starwars Spawn Entity")]
	public class FixedCardPos : FsmStateAction
	{
		public Vector3 pos;
        public override void Reset()
        {
            base.Reset();
        }

        public override void OnEnter()
		{			
			SingleModeGame singleMode = MainSystem.ui.Get<SingleModeGame>();
			if(singleMode != null)
			{
                // PVP 블루팀 좌표 barrier 에 맞춰 반전 (Ex. 기존 12.3 -> -12.3 바뀜)
                Vector3 reversedPos = pos;
                reversedPos.x *= singleMode.PosReverse.x;
                reversedPos.y *= singleMode.PosReverse.y;
                reversedPos.z *= singleMode.PosReverse.z;
                
                // The selection system is looked up by the player's entity ID, so the player
                // entity must exist by this point.
                singleMode.GetSelectCardSystem(UnitManager.playerEntityID).fixedCardPos = reversedPos;
			}

			this.Finish();
		}

		public override void OnExit()
		{
			base.OnExit();
		}
	}

}
