/*
 * Spawns an AI-controlled enemy leader from an AI info record looked up by ai_id, then hands it to
 * the AI with a chosen difficulty. OnEnter builds the leader's ID from the local player's usn plus
 * ai_id, registers a PlayerData for the team opposite the player's, and has SetSpawnDeck send a
 * seven-card deck for that ID. It then creates the hero entity and activates the AI. In a
 * tutorial, IDs already used are shifted and the spawn point is mirrored by the tutorial's reverse
 * vector.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory("Starwars Spawn Entity"), Tooltip("Create Spawn Leader") ]
	public class EnemyLeaderAISpawnAction : FsmStateAction, ISpawnAction
    {
        public int ai_id = 0;
        public int leaderLevel = 1;
        public int unitLevel = 1;
        public int difficulty = 1;
        public Vector3 position = Vector3.zero;

        public override void OnEnter()
        {
            // Without an AI record nothing is spawned and the state simply finishes.
            AiInfoProperty aiInfoDatum = GameBridge.GetAiInfo(ai_id);

            /// AiInfoData가 없으면 수행 안 하고 나간다.
            if (null == aiInfoDatum)
            {
                this.Finish();
                return;
            }

            // Example: usn 1000 and ai_id 5 give 1005, so two spawns with the same ai_id share an
            // ID unless the tutorial check below shifts one.
            long spawnUSN = MainSystem.usn + ai_id;
            Vector3 spawnPosition = position;

            // 튜토리얼 상에서는 리더가 겹치는 경우가 없도록 USN + 1 처리해준다.
            TutorialGame tutorial = MainSystem.ui.current as TutorialGame;
            if (tutorial != null)
            {
                // Equal Leader List
                if(tutorial.equalEnemyLeaderID == null)
                {
                    tutorial.equalEnemyLeaderID = new List<long>();
                }
                // Only one step of +1 is tried: if 1005 is taken it becomes 1006, and 1006 is
                // added without being checked again.
                if (tutorial.equalEnemyLeaderID.Contains(spawnUSN) == true)
                {
                    spawnUSN += 1;
                }
                tutorial.equalEnemyLeaderID.Add(spawnUSN);

                // Spawn Position Reverse
                spawnPosition.x *= tutorial.PosReverse.x;
                spawnPosition.y *= tutorial.PosReverse.y;
                spawnPosition.z *= tutorial.PosReverse.z;
            }

            // The leader always joins the side opposite the local player's team.
            TeamType teamType = UnitManager.MyTeam == TeamType.Dark ? TeamType.Light : TeamType.Dark;
            PlayerData enemyData = new PlayerData() { usn = spawnUSN, team = teamType};
		    enemyData.SetHeroID(GetCardCode());
            // The PlayerData must be registered before SetSpawnDeck and GetPlayerData, which both
            // work by this usn.
            UnitManager.AddPlayerData(enemyData);

            SetSpawnDeck(aiInfoDatum, spawnUSN, teamType);

		    PlayerData playerData = UnitManager.GetPlayerData(spawnUSN);

		    // The entity ID packs the team into the bits from 24 up and the unit ID below them,
		    // with slotIndex and unitId read back from the registered data.
		    UnitManager.CreateEntity((int)UnitKind.Hero, playerData.slotIndex, ((int)teamType << 24) | playerData.unitId, spawnPosition, Vector3.zero, spawnUSN);
            GameBridge.ActivateAiLeader_LevelofDifficulty(0, spawnUSN, true, (int)AiPlayType.PvEStage, difficulty);

            this.Finish();
        }
		
		/// <summary>
		/// Builds the deck as card ID times 100 plus a level: the first slot is the leader at
		/// leaderLevel, the other six use unitLevel. Example: DECK_2 = 310 with unitLevel 3 gives
		/// 31003. DECK_LENGTH must be at least seven, since seven slots are written; any further
		/// slots stay 0.
		/// </summary>
		void SetSpawnDeck(AiInfoProperty AiTrainingData, long _other_usn, TeamType _other_team)
		{
			if(AiTrainingData != null)
			{
				int i = 0;
				int[] deck = new int[AiTrainingData.DECK_LENGTH];

				deck[i++] = AiTrainingData.DECK_1 * 100 + leaderLevel;//팀 리더 개체
				deck[i++] = AiTrainingData.DECK_2 * 100 + unitLevel;
				deck[i++] = AiTrainingData.DECK_3 * 100 + unitLevel;
				deck[i++] = AiTrainingData.DECK_4 * 100 + unitLevel;
				deck[i++] = AiTrainingData.DECK_5 * 100 + unitLevel;
				deck[i++] = AiTrainingData.DECK_6 * 100 + unitLevel;
				deck[i++] = AiTrainingData.DECK_7 * 100 + unitLevel;

				GameBridge.ReceiveEntityList(0, _other_usn, 0, (int)SessionState.ConnectedToGameServer, deck, 0, 0, _other_team.ToInt(), (int)TutorialStepID.Loading, 0, -1, 0);
            }
		}
		
		/// <summary>
		/// Uses the same ID*100+level encoding as the deck, so LEADERCARD_ID 42 at leaderLevel 2
		/// gives 4202; it returns 0 when the AI record is missing.
		/// </summary>
		public int GetCardCode()
		{         
            AiInfoProperty aiInfoDatum = GameBridge.GetAiInfo(ai_id);
            if (null == aiInfoDatum) return 0;

            return aiInfoDatum.LEADERCARD_ID * 100 + leaderLevel;
		}
	}
}
