/*
 * Shows or hides the range display of every tower on the Dark team, then finishes.
 */
using HutongGames.PlayMaker;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Use Tower Range")]
	public class UseTowerRange : FsmStateAction
	{
        public bool isShow;
		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
            List<Unit> unit_list = UnitManager.TeamUnitList(TeamType.Dark);
            // A null list means there are no Dark units, so the action finishes before looping.
            if (unit_list == null) { Finish(); return; }

            for (int i = 0; i < unit_list.Count; i++)
            {
                // Units of other types are skipped. A tower that is not a StaticUnit fails the
                // cast and is skipped as well.
                if (unit_list[i].UnitType == GameEntityMajorType.Entity_Tower)
                {

                    StaticUnit LeaderUnit = unit_list[i] as StaticUnit;
                    if (LeaderUnit == null) continue;

                    // Writes the same value to each tower, so running the action with isShow false
                    // hides every range it shows.
                    LeaderUnit.IsUseRange = isShow;
                }
            }

			Finish();	
		}
		public override void OnExit()
		{
		}

	}
}
