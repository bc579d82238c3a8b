/*
 * Spawns one unit from a card code, either a hero bound to the local player's usn or a fixed
 * entity. The position is either spawnPos or the position of the first matching target unit.
 * Outside unit preview it is mirrored by the single-mode screen's reverse vector, and the facing
 * comes from a yaw angle. The card's faction decides the team unless it is Friendly or AllyPlayer.
 * Flags for AI attack, AI movement and muted entry sound are passed to fixed entities.
 */
using UnityEngine;
using HutongGames.PlayMaker;


namespace HutongGames.PlayMaker.Actions
{
	[Tooltip("Create Spawn Unit")]
	[ActionCategory("Starwars Spawn Entity")]
	public class EnemySpawnAction : FsmStateAction , ISpawnAction
	{
		public int index = 0;
		public int cardCode = 0;
		public float angle = 0f;
		public Vector3 spawnPos = new Vector3();
		[Tooltip("체크 시 spawnPos는 무시 되고 아래 정보의 유닛의 위치로 소환됩니다.")]
		public bool spawPosTarget = false;
        public TeamType targetTeamType = TeamType.Light;
        public GameEntityMajorType targetMajorType = GameEntityMajorType.Entity_Squad;

        public bool enableAttack = true;
        public bool enableMove = true;

        // Mute Sound
        public bool muteEntrySound = false;

		public override void Reset()
		{
			base.Reset();
		}

		public override void OnEnter()
		{

			// Rotates forward about the up axis by angle degrees, so 0 faces +Z and 90 faces +X.
			Vector3 heading = Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward;


			// The card code is a card ID times 100 plus a level, so dividing by 100 drops the
			// level: 123405 looks up card 1234.
			CardProperty cardProperty = GameBridge.GetCardProperty(GetCardCode() / 100);

			if (cardProperty.TYPE == (int)CardType.Hero)
			{
				// Heroes first register a PlayerData under the local player's usn, so the
				// GetPlayerData call below finds it.
				PlayerData enemyData = new PlayerData() { usn = MainSystem.usn, team = (TeamType)cardProperty.FACTION.Value };
				enemyData.SetHeroID(GetCardCode());
				UnitManager.AddPlayerData(enemyData);

				TutorialGame tutorial = MainSystem.ui.Get<TutorialGame>();
				if(tutorial != null && tutorial.towerState != null )
				{
					tutorial.towerState.Initialize();
				}
			}

            TeamType cardTeam = UnitManager.MyTeam;
			PlayerData playerData = UnitManager.GetPlayerData(MainSystem.usn);

            Vector3 createPosition;
            if (spawPosTarget == false)
            {
                createPosition= spawnPos;
            }
            else
            {
                Unit targetUnit = UnitManager.FindUnit(targetTeamType, targetMajorType);
                if(null == targetUnit)
                {
                    Debug.LogWarning("타겟 유닛을 찾지 못했습니다.:: EnemySpawnAction");
                    createPosition = spawnPos;
                }
                else
                {
			        createPosition = targetUnit.position;
                }
            }

            // Mirroring is skipped in unit preview mode; PosReverse holds ±1 per axis (see
            // EntityPosReverse), so 12.3 on a flipped axis becomes -12.3.
            if(MainSystem.level.mode != BattleEnum.Off_PreviewUnit)
            {
                SingleModeGame singleMode = MainSystem.ui.Get<SingleModeGame>();
                if(singleMode != null)
                {
                    // PVP 블루팀 좌표 barrier 에 맞춰 반전 (Ex. 기존 12.3 -> -12.3 바뀜)
                    createPosition.x *= singleMode.PosReverse.x;
                    createPosition.y *= singleMode.PosReverse.y;
                    createPosition.z *= singleMode.PosReverse.z;
                }
            }
            
            // Friendly and AllyPlayer cards keep the player's team; any other faction value is
            // cast directly to the team.
            if (
                (CardFaction)cardProperty.FACTION.Value != CardFaction.Friendly       && 
                (CardFaction)cardProperty.FACTION.Value != CardFaction.AllyPlayer 
            )
            {
                cardTeam = (TeamType)cardProperty.FACTION.Value;
            }


			if (cardProperty.TYPE == (int)CardType.Hero)
			{
				playerData.SetHeroID(GetCardCode());

				// The team is chosen before the hero entity is created, and the ID packs the team
				// above bit 24 with the unit ID below.
				UnitManager.ChooseTeam(cardTeam, TeamType.Unknown);
				UnitManager.CreateEntity((int)UnitKind.Hero, playerData.slotIndex, ((int)cardTeam << 24) | playerData.unitId, createPosition, heading, MainSystem.usn);
			}
			else
			{
				int targetEntityID = 0;

				// In preview, a non-hero unit is linked to an existing leader's entity: cards 8033
				// and 8034 look on the Dark side, and others use CARD_ID / 1000 as the team value,
				// so 2105 gives 2. If no leader is found, 0 is used.
				if (MainSystem.ui.current is UnitPreviewGame)
				{
					var active = UnitManager.FindUnit(
						(cardProperty.CARD_ID == 8033 || cardProperty.CARD_ID == 8034) ? TeamType.Dark : (TeamType)(cardProperty.CARD_ID / 1000) 
						, GameEntityMajorType.Entity_Leader
						);
					if (active != null) targetEntityID = active.EntityID;
				}

                // The flags start at zero, so turning all three options off gives a unit with no
                // AI attack, no AI movement and its entry sound.
                UnitExtraSetting.flag enableFlag = 0;
                {
                    if (enableAttack)
                        enableFlag |= UnitExtraSetting.flag.ENABLE_AI_ATTACK;
                    if (enableMove)
                        enableFlag |= UnitExtraSetting.flag.ENABLE_AI_MOVE;

                    if (muteEntrySound)
                        enableFlag |= UnitExtraSetting.flag.MUTE_ENTRY_SOUND;
                }

                UnitManager.CreateEntityFixed((int)UnitKind.Hero, targetEntityID, ((int)cardTeam << 24) | this.GetCardCode(), createPosition, heading, (int)enableFlag, MainSystem.usn);
            }

            this.Finish();
        }

		public override void OnUpdate()
		{
			base.OnUpdate();

		}

		public int GetCardCode()
		{
			return cardCode;
		}
	}

}
