/*
 * During the offline tutorial battle, copies the death counts of leaders and towers from the
 * active TutorialGame into four labels, one per side and unit kind. In any other mode, or with no
 * TutorialGame open, the labels keep their text, and the action finishes at once either way.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("UILabel Unit Death Count")]
	public class UILabelUnitDeathCount : FsmStateAction
	{
        public UILabel myLeader;
        public UILabel myTower;

         public UILabel enemyLeader;
        public UILabel enemyTower;
        
		public override void Reset()
		{
			base.Reset();
		}

	    public override void OnEnter()
	    {
            // The counts come only from TutorialGame, so in other modes this check skips the label
            // update.
            if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
            {
                if (MainSystem.ui.Get<TutorialGame>() != null)
                {
                    // Each count is an integer turned into its decimal text, so 3 leader deaths
                    // shows as "3".
                    myLeader.text = MainSystem.ui.Get<TutorialGame>().MyDeathCount.leader.ToString();
                    myTower.text = MainSystem.ui.Get<TutorialGame>().MyDeathCount.tower.ToString();

                    enemyLeader.text = MainSystem.ui.Get<TutorialGame>().EnemyDeathCount.leader.ToString();
                    enemyTower.text = MainSystem.ui.Get<TutorialGame>().EnemyDeathCount.tower.ToString();
                }

            }       
            
			Finish();
		}

        public override void OnExit()
		{
		}
	}
}
