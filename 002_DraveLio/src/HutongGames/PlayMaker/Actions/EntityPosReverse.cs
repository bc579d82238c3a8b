/*
 * Stores a ±1 mirror vector on the single-mode screen from three axis switches. Spawn and
 * card-position actions multiply coordinates by this vector.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Entity Pos Reverse")]
	[ActionCategory("Starwars Spawn Entity")]
	public class EntityPosReverse : FsmStateAction
	{
        public bool X = false;
        public bool Y = false;
        public bool Z = false;

        public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
            SingleModeGame singleMode = MainSystem.ui.Get<SingleModeGame>();
            if (singleMode != null)
            {
                // A checked axis gives -1 and flips its sign; for example, X only gives (-1, 1,
                // 1).
                int reverse_x = (X == false) ? +1 : -1;
                int reverse_y = (Y == false) ? +1 : -1;
                int reverse_z = (Z == false) ? +1 : -1;

                Vector3 reverse = new Vector3(reverse_x, reverse_y, reverse_z);
                singleMode.PosReverse = reverse;
            }

            this.Finish();
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

		}
	}

}
