/*
 * Sets the leader portrait sprites when the state is entered. The local player's card name goes to
 * one sprite and every other player's to the other, then the action finishes at once.
 */
using UnityEngine;
using System.Collections.Generic;


namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity")]
	[Tooltip("LeaderUISpriteChange")]
	public class LeaderUISpriteChange : FsmStateAction
	{
		public UISprite 	myLeaderSprite;
		public UISprite 	enemyLeaderSprite;
		public string 		spriteRuleName;
		
		public override void Reset()
		{
			base.Reset();
		}
		
		public override void OnEnter()
		{
			List<PlayerData> playerDatas = UnitManager.PlayerDatas;
			for(int i = 0; i < playerDatas.Count; i++)
			{
				if(MainSystem.usn == playerDatas[i].usn)
				{
					Util.SetSpriteName(myLeaderSprite, string.Format(spriteRuleName, playerDatas[i].cardId));
				}
				else 
				{
					// With several non-local players, each one overwrites enemyLeaderSprite, so
					// the last one in the list wins.
					Util.SetSpriteName(enemyLeaderSprite, string.Format(spriteRuleName, playerDatas[i].cardId));
				}
			}
			
			Finish();
		}
		
		public override void OnExit() {}
	}
}
