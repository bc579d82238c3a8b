/*
 * Holds one clan battle room: its mode, status, scores, server address, parsed battle log and game
 * settings, plus an entry for each participant. SetBattleInfo copies a battle packet into these
 * fields and rebuilds participants from the dark team, then the light team. The query members read
 * that state to decide whether the room is full, open to actions or in a game, and to find the
 * local user's hash and time stamp.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
	public class ClanBattleInfo
	{
		public long time;
		public eBattleStatus status;
		public eMatchMode MatchMode
		{
			get
			{
				// Maps the three clan battle modes to match modes; any other mode gives None.
				eMatchMode ret = eMatchMode.None;
				switch (mode)
				{
					case BattleEnum.Clan_Friendly_1vs1:
						ret = eMatchMode.Clan_1vs1;
						break;
					case BattleEnum.Clan_Friendly_2vs2:
						ret = eMatchMode.Clan_2vs2;
						break;
					case BattleEnum.Clan_Other_2vs2:
						ret = eMatchMode.Clan_PvP;
						break;
				}
				return ret;
			}
		}
		public BattleEnum mode;
		public long battleKey;
		public int lightScore; // 라이트 포인트 1:X
		public int darkScore; // 다크 포인트 1:X
		public const int MaximumScore = 4;
		public long startCountDownTime;
		public string ip;
		public int port;
		public WWWResponse.BattleLog detail;

		public GameSettingInfo gameSettingInfo;

		public string gameInfo;

		public class EntryUser
		{
			public long usn;
			public string nick;
			public int leaderId;
			public int foilId;
			public int level;
			public int tierCode;
			public int ladder_rank;
			public string hash;
			public string time_stamp;
			public int team;

			/// <summary>
			/// Empty entries use -1 so that IsFull, which counts only positive user numbers, skips
			/// them.
			/// </summary>
			public EntryUser()
			{
				usn = -1;
				nick = string.Empty;
				leaderId = -1;
				level = -1;
				tierCode = -1;
			}

			public string GetTierSprite()
			{
				return StringTable.GetTierSprite(tierCode / 100);
			}

			public string GetTierGradeSprite()
			{
				// tierCode packs tier and grade as tier*100+grade; for example, 305 gives tier 3
				// and grade 5.
				int tier = tierCode / 100;
				int grade = tierCode % 100;

				return StringTable.GetTierGradeSprite(tier, grade);
			}
		}

		public List<EntryUser> participants = new List<EntryUser>();
		
		public ClanBattleInfo() {}

		public ClanBattleInfo(PktClanMemberBattleInfo battle)
		{
			SetBattleInfo(battle);
		}

		public void SetBattleInfo(PktClanMemberBattleInfo battle)
		{
			time = battle.timestamp;
			status = battle.status;
			mode = (BattleEnum)battle.mode;
			battleKey = battle.battleKey;
			lightScore = battle.lightScore;
			darkScore = battle.darkScore;
			ip = battle.ip;
			port = battle.port;

			// Clearing first makes repeated calls replace the participant list instead of adding
			// to it.
			participants.Clear();
			SetTeamEntryInfo(battle.teamDark, TeamType.Dark.ToInt());
			SetTeamEntryInfo(battle.teamLight, TeamType.Light.ToInt());

			// An empty detail or game info leaves the previous value in place. A parse failure is
			// logged and also leaves the field unchanged.
			if (string.IsNullOrEmpty(battle.battledetail) == false)
			{
				try
				{
					detail = JsonUtility.FromJson<WWWResponse.BattleLog>(battle.battledetail);
				}
				catch
				{
					Debug.LogError("Json Parsing error - " + battle.battledetail);
				}
			}

			if (string.IsNullOrEmpty(battle.gameInfo) == false)
			{
				try
				{
					gameSettingInfo = GameSettingInfo.Create(battle.gameInfo);
				}
				catch
				{
					Debug.LogError("Json Parsing error - " + battle.gameInfo);
				}
			}
		}

		public void SetTeamEntryInfo(List<PktClanMemberInfo> list, int team)
		{	
			for ( int i = 0 ; i < list.Count ; i++ )
			{
				PktClanMemberInfo info = list[i];
				EntryUser user = new EntryUser();
				user.usn = info.usn;
				user.nick = info.nick;
				user.leaderId = info.leader_card_id;
				user.foilId = info.leader_foil_id;
				user.level = info.level;
				user.tierCode = info.tiercode;
				user.ladder_rank = info.ladder_rank;
				user.hash = info.hash;
				user.time_stamp = info.time_stamp;
				user.team = team;

				// Finding the local user here also records their team on the user's clan data, a
				// side effect of every SetBattleInfo call.
				if ( user.usn == MainSystem.user.Usn )
				{
					MainSystem.user.clanData.battleTeam = user.team;
				}

				participants.Add(user);
			}
		}

		public bool IsFull()
		{
			// Capacity is 4 for friendly 2vs2 and 2 for every other mode. Only an exact match
			// counts, so 3 filled slots in a 2vs2 room return false.
			int maximun = 2;

			if (mode == BattleEnum.Clan_Friendly_2vs2)
			{
				maximun = 4;
			}

			int entry = 0;
			for (int i = 0; i < participants.Count; i++)
			{
				if (participants[i].usn > 0)
				{
					entry += 1;
				}
			}

			if (maximun == entry)
			{
				return true;
			}

			return false;
		}

		public bool IsAbleActionRoomState()
		{
			// Actions on the room are blocked only while it is being created or counting down.
			switch (status)
			{
				case eBattleStatus.CreateRoom:
				case eBattleStatus.CountDown:
					return false;
			}
			return true;
		}

		public bool IsGameState()
		{
			switch (status)
			{
				case eBattleStatus.BatttleStart:
				case eBattleStatus.CreateRoom:
					return true;
			}
			return false;
		}

		public bool IsEqual(long usn)
		{
			for (int i = 0; i < participants.Count; i++)
			{
				if (participants[i].usn == usn)
				{
					return true;
				}
			}

			return false;
		}
		
		public string Hash
		{
			get
			{
				// Hash and TimeStamp return the local user's values from participants, or an empty
				// string when that user is not in this battle.
				for( int i = 0; i < participants.Count; ++i )
				{
					if( participants[ i ].usn == MainSystem.user.Usn )
					{
						return participants[ i ].hash;
					}
				}
				return string.Empty;
			}
		}

		public string TimeStamp
		{
			get
			{
				for( int i = 0; i < participants.Count; ++i )
				{
					if( participants[ i ].usn == MainSystem.user.Usn )
					{
						return participants[ i ].time_stamp;
					}
				}
				return string.Empty;
			}
		}

		public bool IsDetailInvalid
		{
			get
			{
				// True when no battle log was parsed or the log has no replay id.
				return ( detail == null ) || string.IsNullOrEmpty( detail.replay_id );
			}
		}
	}
}
