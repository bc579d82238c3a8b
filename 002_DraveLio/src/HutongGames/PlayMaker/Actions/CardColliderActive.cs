/*
 * In tutorial mode, enables or disables the 2D box colliders of the player's card slots listed in
 * slotindexs, then finishes; in other modes, or without a tutorial game or cards, it only
 * finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("Card Collider Active")]
	public class CardColliderActive : FsmStateAction
	{
		public int[] slotindexs;
		public bool isShow = false;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{
			if (MainSystem.level.mode == BattleEnum.Off_Tutorial)
			{
				TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();

				if (tutorialGame != null)
				{
					CardUnit[] cardArray = tutorialGame.GetSelectCardSystem(UnitManager.playerEntityID).GetSlotList;

					if (cardArray != null && cardArray.Length > 0)
					{
						// The inner search matches the slot whose position equals the index, so an
						// index outside the card array, e.g. 3 with three cards, changes nothing;
						// a slot with no BoxCollider2D is skipped.
						for (int i = 0; i < slotindexs.Length; i++)
						{
							for (int j = 0; j < cardArray.Length; j++)
							{
								if (slotindexs[i] == j)
								{
									BoxCollider2D boxCollider2D = cardArray[j].GetComponent<BoxCollider2D>();

									if (boxCollider2D == null)
									{
										break;
									}

									boxCollider2D.enabled = isShow;
									break;
								}
							}
						}
					}
				}
			}

			Finish();
		}

		public override void OnExit()
		{
			base.OnExit();
		}
	}
}
