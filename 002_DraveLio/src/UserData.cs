/*
 * Keeps the logged-in player's client-side state: currencies, per-faction progression, decks,
 * cards, timed subscriptions ("terms"), leader training progress and the clan data (members, chat,
 * replays, battles, donations). Init fills everything from a login response in a fixed order,
 * because later steps read earlier ones; for example, the faction comes from the leader card of
 * the current deck, so decks must be loaded first. Setters push changes straight to the main menu,
 * the lobby, connected labels, achievements and local notifications whenever those UI objects
 * exist. Clan methods change the shared clanData lists and then refresh the clan screen only when
 * it is current and showing the matching page. Dark and Light progression sits in a two-entry
 * dictionary, and the Current* properties route to it through CurrentFactionId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UserData
{
	/// <summary>
	/// One faction's progression values. Each value sits in an NmInt/NmInt64 wrapper: a setter
	/// writes into the wrapper's Value, and a getter relies on the wrapper's implicit conversion,
	/// so the wrapper objects themselves are never replaced after construction.
	/// </summary>
	private class FactionData
	{
		public int Level
		{
			get
			{
				return level;
			}
			set
			{
				level.Value = value;
			}
		}

		public long Exp
		{
			get
			{
				return exp;
			}
			set
			{
				exp.Value = value;
			}
		}

		public int Tier
		{
			get
			{
				return tier;
			}
			set
			{
				tier.Value = value;
			}
		}

		public int Win
		{
			get
			{
				return win;
			}
			set
			{
				win.Value = value;
			}
		}

		public int RankingPoint
		{
			get
			{
				return rankingpoint;
			}
			set
			{
				rankingpoint.Value = value;
			}
		}

		public int MentalPoint
		{
			get
			{
				return mentalpoint;
			}
			set
			{
				mentalpoint.Value = value;
			}
		}

		public int PlayCount
		{
			get
			{
				return playcount;
			}
			set
			{
				playcount.Value = value;
			}
		}

		private NmInt level = 0;

		private NmInt64 exp = 0L;

		private NmInt tier = 0;

		private NmInt win = 0;

		private NmInt rankingpoint = 0;

		private NmInt mentalpoint = 0;

		private NmInt playcount = 0;


		/// <summary>
		/// Called from Init for both factions before the login response writes fresh values, so a
		/// second login does not inherit numbers from the previous one.
		/// </summary>
		public void Clear()
		{
			Level = 0;
			Exp = 0L;
			Tier = 0;
			Win = 0;
			RankingPoint = 0;
			MentalPoint = 0;
		}
	}

	/// <summary>
	/// Decompose state for one card grade: how many decompositions have been used and when the
	/// count next becomes available. UserData keeps one instance per grade in cardDecomposeData and
	/// updates it in place.
	/// </summary>
	public class CardDecomposeData
	{
		public int Grade
		{
			get
			{
				return cardGrade;
			}
			set
			{
				cardGrade.Value = value;
			}
		}

		public int Count
		{
			get
			{
				return decomposeCount;
			}
			set
			{
				decomposeCount.Value = value;
			}
		}

		public long RefreshTime
		{
			get
			{
				return decomposeCountRefreshTime;
			}
			set
			{
				decomposeCountRefreshTime.Value = value;
			}
		}

		private NmInt cardGrade = 0;

		private NmInt decomposeCount = 0;

		private NmInt64 decomposeCountRefreshTime = 0L;


		public CardDecomposeData(int grade, int count, long refreshTime)
		{
			Set(grade, count, refreshTime);
		}

		/// <summary>
		/// Builds from a server refresh record by mapping card_grade, count and next_available_time
		/// onto Grade, Count and RefreshTime.
		/// </summary>
		public CardDecomposeData(WWWResponse.RefreshInfo.CardDecomposeInfo info)
		{
			Set(info);
		}

		public void Set(WWWResponse.RefreshInfo.CardDecomposeInfo info)
		{
			Set(info.card_grade, info.count, info.next_available_time);
		}

		public void Set(int grade, int count, long refreshTime)
		{
			Grade = grade;
			Count = count;
			RefreshTime = refreshTime;
		}

		/// <summary>
		/// Puts all three values back to zero in place, so references held elsewhere see the reset.
		/// </summary>
		public void Clear()
		{
			Grade = 0;
			Count = 0;
			RefreshTime = 0L;
		}
	}

	/// <summary>
	/// Kind of change applied to a clan chat entry: newly added, changed or removed.
	/// </summary>
	public enum ClanChatUpdateType
	{
		NEW,
		UPDATE,
		DELETE
	}

	private string nick;

	/// <summary>
	/// Currency and id fields use the same wrapper types as FactionData; the public properties
	/// below convert on read and write through .Value.
	/// </summary>
	private NmInt64 usn = 0L;

	private NmInt64 gold = 0L;

	private NmInt64 cash = 0L;

	private NmInt64 mileage = 0L;

	private NmInt64 clearTicket = 0L;

	private Dictionary<int, FactionData> faction = new Dictionary<int, FactionData>
	{
		{
			TeamType.Dark.ToInt(),
			new FactionData()
		},
		{
			TeamType.Light.ToInt(),
			new FactionData()
		}
	};

	private NmInt ticket = 0;

	private NmInt ranking = 0;

	/// <summary>
	/// Keyed by card grade; filled by SetDecomposeData and read by GetDecomposeData, which returns
	/// null for a grade that has not been set.
	/// </summary>
	private Dictionary<int, CardDecomposeData> cardDecomposeData = new Dictionary<int, CardDecomposeData>();

	/// <summary>
	/// Master switch for isNeedLtCoreAlarm: while false, that check returns false without looking
	/// at the decompose limits.
	/// </summary>
	private bool _needLtCoreAlarm = true;

	/// <summary>
	/// Ids of completed leader training steps. GetTrainingStep expects step ids built as cardId *
	/// 100 + step, and Init and AddCard also append foil training ids here.
	/// </summary>
	private List<int> leaderTrainingCompleteData = new List<int>();

	private int currentFactionId;

	/// <summary>
	/// Card id that GetKeepWildCard skips. It starts at -1, and Init resets it to 0.
	/// </summary>
	public int ChangingWildCard = -1;

	private bool isGuestNick;

	/// <summary>
	/// Labels registered through ConnectGoldLabel; the Gold setter rewrites each one's text. The
	/// cash and mileage lists work the same way with their own setters.
	/// </summary>
	public List<UILabel> goldLabels = new List<UILabel>();

	public List<UILabel> cashLabels = new List<UILabel>();

	public List<UILabel> mileageLabels = new List<UILabel>();

	private int highestTier;

	/// <summary>
	/// Holds the previous value each time HighestTier actually changes; -1 means no change has
	/// happened yet.
	/// </summary>
	private int prevHighestTier = -1;

	public bool needLtCoreAlarm
	{
		get
		{
			return _needLtCoreAlarm;
		}
		set
		{
			_needLtCoreAlarm = value;
		}
	}

	public List<int> LeaderTrainingCompleteData => leaderTrainingCompleteData;

	/// <summary>
	/// Session id copied from the login response in Init.
	/// </summary>
	public string Sid { get; private set; }

	public long Usn
	{
		get
		{
			return usn;
		}
		private set
		{
			usn.Value = value;
		}
	}

	/// <summary>
	/// The value is URL-decoded before it is stored. It is then passed by ref to the guest check,
	/// so that call can rewrite the stored name before isGuestNick is set and the menu shows it.
	/// </summary>
	public string Nick
	{
		get
		{
			return nick;
		}
		set
		{
			nick = WWWHelper.UrlDecode(value);
			isGuestNick = Util.NickName.IsGuest(ref nick);
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetNickName(nick);
			}
		}
	}

	public bool IsGuestNick => isGuestNick;

	/// <summary>
	/// Every assignment refreshes the menu and each connected gold label, even when the value has
	/// not changed. ApplyResource only assigns on a real change to avoid that repeated work.
	/// </summary>
	public long Gold
	{
		get
		{
			return gold;
		}
		set
		{
			gold.Value = value;
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetGold(gold);
			}
			int i = 0;
			for (int count = goldLabels.Count; i < count; i++)
			{
				goldLabels[i].text = StringTable.GetNumber("N0", gold);
			}
		}
	}

	public long Cash
	{
		get
		{
			return cash;
		}
		set
		{
			cash.Value = value;
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetCash(cash);
			}
			int i = 0;
			for (int count = cashLabels.Count; i < count; i++)
			{
				cashLabels[i].text = StringTable.GetNumber("N0", cash);
			}
		}
	}

	public long Mileage
	{
		get
		{
			return mileage;
		}
		set
		{
			mileage.Value = value;
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetMileage(mileage);
			}
			int i = 0;
			for (int count = mileageLabels.Count; i < count; i++)
			{
				mileageLabels[i].text = StringTable.GetNumber("N0", mileage);
			}
		}
	}

	/// <summary>
	/// Only the menu is refreshed here; there is no label list for this value. Init sets it from
	/// the common inventory count after InventorySystem.Init.
	/// </summary>
	public long ClearTicket
	{
		get
		{
			return clearTicket;
		}
		set
		{
			clearTicket.Value = value;
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetClearTicket(clearTicket);
			}
		}
	}

	public int DarkRanking { get; set; }

	public int LightRanking { get; set; }

	/// <summary>
	/// Falls back to the general Ranking when both per-faction rankings are 0, which is the default
	/// state when the server sends no ladder ranking. Otherwise faction id 1 selects DarkRanking
	/// and any other id selects LightRanking.
	/// </summary>
	public int CurrentFactionRanking
	{
		get
		{
			if (DarkRanking == 0 && LightRanking == 0)
			{
				return Ranking;
			}
			if (CurrentFactionId == 1)
			{
				return DarkRanking;
			}
			return LightRanking;
		}
	}

	/// <summary>
	/// The setter pushes CurrentFactionRanking to the menu rather than the raw value, so the
	/// displayed rank only follows this field while both faction rankings are 0.
	/// </summary>
	public int Ranking
	{
		get
		{
			return ranking;
		}
		set
		{
			ranking.Value = value;
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetRanking(CurrentFactionRanking);
			}
		}
	}

	public int Ticket
	{
		get
		{
			return ticket;
		}
		set
		{
			ticket.Value = value;
		}
	}

	/// <summary>
	/// The setters go through SetExp, so writing experience also recomputes and stores the faction
	/// level.
	/// </summary>
	public long DarkExp
	{
		get
		{
			return GetExp(TeamType.Dark.ToInt());
		}
		set
		{
			SetExp(TeamType.Dark.ToInt(), value);
		}
	}

	public long LightExp
	{
		get
		{
			return GetExp(TeamType.Light.ToInt());
		}
		set
		{
			SetExp(TeamType.Light.ToInt(), value);
		}
	}

	/// <summary>
	/// Like the other Current* members, this routes through CurrentFactionId. It is only meaningful
	/// once Init or the CurrentDeckId setter has set a faction id that exists in the faction
	/// dictionary.
	/// </summary>
	public long CurrentExp => GetExp(CurrentFactionId);

	public int DarkLevel
	{
		get
		{
			return GetLevel(TeamType.Dark.ToInt());
		}
		private set
		{
			SetLevel(TeamType.Dark.ToInt(), value);
		}
	}

	public int LightLevel
	{
		get
		{
			return GetLevel(TeamType.Light.ToInt());
		}
		private set
		{
			SetLevel(TeamType.Light.ToInt(), value);
		}
	}

	public int CurrentLevel => GetLevel(CurrentFactionId);

	/// <summary>
	/// The larger of the two faction levels. GetClanInduction uses it as the player's overall
	/// level.
	/// </summary>
	public int HighLevel => Mathf.Max(GetLevel(TeamType.Dark.ToInt()), GetLevel(TeamType.Light.ToInt()));

	public int DarkTier
	{
		get
		{
			return GetTier(TeamType.Dark.ToInt());
		}
		set
		{
			SetTier(TeamType.Dark.ToInt(), value);
		}
	}

	public int LightTier
	{
		get
		{
			return GetTier(TeamType.Light.ToInt());
		}
		set
		{
			SetTier(TeamType.Light.ToInt(), value);
		}
	}

	/// <summary>
	/// Writes go through SetTier, which invalidates the shop, unlocks tier achievements and updates
	/// the lobby when the faction is current.
	/// </summary>
	public int CurrentTier
	{
		get
		{
			return GetTier(CurrentFactionId);
		}
		set
		{
			SetTier(CurrentFactionId, value);
		}
	}

	/// <summary>
	/// The larger of the two faction tiers. This is unrelated to HighestTier, which the server
	/// sends separately.
	/// </summary>
	public int CurrentHighTier => Mathf.Max(GetTier(TeamType.Dark.ToInt()), GetTier(TeamType.Light.ToInt()));

	/// <summary>
	/// Assigning the same value does nothing; a different value saves the old one in
	/// prevHighestTier and then runs CheckContentsInduction.
	/// </summary>
	public int HighestTier
	{
		get
		{
			return highestTier;
		}
		set
		{
			if (highestTier != value)
			{
				prevHighestTier = highestTier;
				highestTier = value;
				CheckContentsInduction();
			}
		}
	}

	public int DarkWin
	{
		get
		{
			return GetWin(TeamType.Dark.ToInt());
		}
		set
		{
			SetWin(TeamType.Dark.ToInt(), value);
		}
	}

	public int LightWin
	{
		get
		{
			return GetWin(TeamType.Light.ToInt());
		}
		set
		{
			SetWin(TeamType.Light.ToInt(), value);
		}
	}

	public int CurrentWin
	{
		get
		{
			return GetWin(CurrentFactionId);
		}
		set
		{
			SetWin(CurrentFactionId, value);
		}
	}

	public int DarkRankingPoint
	{
		get
		{
			return GetRankingPoint(TeamType.Dark.ToInt());
		}
		set
		{
			SetRankingPoint(TeamType.Dark.ToInt(), value);
		}
	}

	public int LightRankingPoint
	{
		get
		{
			return GetRankingPoint(TeamType.Light.ToInt());
		}
		set
		{
			SetRankingPoint(TeamType.Light.ToInt(), value);
		}
	}

	public int CurrentRankingPoint
	{
		get
		{
			return GetRankingPoint(CurrentFactionId);
		}
		set
		{
			SetRankingPoint(CurrentFactionId, value);
		}
	}

	/// <summary>
	/// Sum of both factions' ranking points; each is read through GetRankingPoint.
	/// </summary>
	public int TotalRankingPoint => GetRankingPoint(TeamType.Dark.ToInt()) + GetRankingPoint(TeamType.Light.ToInt());

	public int DarkMentalPoint
	{
		get
		{
			return GetMentalPoint(TeamType.Dark.ToInt());
		}
		set
		{
			SetMentalPoint(TeamType.Dark.ToInt(), value);
		}
	}

	public int LightMentalPoint
	{
		get
		{
			return GetMentalPoint(TeamType.Light.ToInt());
		}
		set
		{
			SetMentalPoint(TeamType.Light.ToInt(), value);
		}
	}

	public int CurrentMentalPoint
	{
		get
		{
			return GetMentalPoint(CurrentFactionId);
		}
		set
		{
			SetMentalPoint(CurrentFactionId, value);
		}
	}

	public int DarkPlayCount
	{
		get
		{
			return GetPlayCount(TeamType.Dark.ToInt());
		}
		set
		{
			SetPlayCount(TeamType.Dark.ToInt(), value);
		}
	}

	public int LightPlayCount
	{
		get
		{
			return GetPlayCount(TeamType.Light.ToInt());
		}
		set
		{
			SetPlayCount(TeamType.Light.ToInt(), value);
		}
	}

	public int PVE_LastClearIndex { get; set; }

	public string Hash { get; private set; }

	public string Timestamp { get; private set; }

	public ListMap<int, TermData> TermList { get; private set; }

	public List<int> DeckIdList { get; private set; }

	public Dictionary<int, DeckInfo> DeckDataList { get; private set; }

	/// <summary>
	/// Persists the selected deck id in storage. DeckIdList must be non-empty: when the stored id
	/// (default 0) is not a known deck, the getter falls back to DeckIdList[0] and stores that id.
	/// </summary>
	public int CurrentDeckId
	{
		get
		{
			int deckId = DraveLioDK.GetInt("User.DeckId2", 0);
			if (!DeckIdList.Contains(deckId))
			{
				deckId = DeckIdList[0];
				DraveLioDK.SetInt("User.DeckId2", deckId);
			}
			return deckId;
		}
		// Order matters here. The new id is stored first, so GetCurrentFactionId reads the new
		// deck's leader. The id is then also remembered as the last deck of that faction (1 dark,
		// 2 light), and cached training info is cleared.
		set
		{
			DraveLioDK.SetInt("User.DeckId2", value);
			CurrentFactionId = GetCurrentFactionId();
			if (CurrentFactionId == 1)
			{
				DarkCurrentDeckId = value;
			}
			else if (CurrentFactionId == 2)
			{
				LightCurrentDeckId = value;
			}
			MainSystem.trainingInfo.Clear();
		}
	}

	/// <summary>
	/// Last dark deck. If the stored id is not a known deck, it picks the first deck in ascending
	/// id order whose leader faction is not 2 and stores it. If no deck qualifies, the stale stored
	/// id is written back and returned unchanged.
	/// </summary>
	public int DarkCurrentDeckId
	{
		get
		{
			int deckId = DraveLioDK.GetInt("User.DarkDeckId2", 0);
			if (!DeckIdList.Contains(deckId))
			{
				for (int i = 0; i < DeckIdList.Count; i++)
				{
					DeckInfo deckInfo = GetDeckInfo(DeckIdList[i]);
					if (deckInfo != null && deckInfo.LeaderCardProp.FACTION != 2)
					{
						deckId = DeckIdList[i];
						break;
					}
				}
				DraveLioDK.SetInt("User.DarkDeckId2", deckId);
			}
			return deckId;
		}
		private set
		{
			DraveLioDK.SetInt("User.DarkDeckId2", value);
		}
	}

	/// <summary>
	/// Mirror of DarkCurrentDeckId: the fallback takes the first deck whose leader faction is not
	/// 1.
	/// </summary>
	public int LightCurrentDeckId
	{
		get
		{
			int deckId = DraveLioDK.GetInt("User.LightDeckId2", 0);
			if (!DeckIdList.Contains(deckId))
			{
				for (int i = 0; i < DeckIdList.Count; i++)
				{
					DeckInfo deckInfo = GetDeckInfo(DeckIdList[i]);
					if (deckInfo != null && deckInfo.LeaderCardProp.FACTION != 1)
					{
						deckId = DeckIdList[i];
						break;
					}
				}
				DraveLioDK.SetInt("User.LightDeckId2", deckId);
			}
			return deckId;
		}
		private set
		{
			DraveLioDK.SetInt("User.LightDeckId2", value);
		}
	}

	/// <summary>
	/// The setter only acts on a real change. When MainSystem.ui is missing, the new id is kept but
	/// no UI is told, so a screen opened later has to read the value itself.
	/// </summary>
	public int CurrentFactionId
	{
		get
		{
			return currentFactionId;
		}
		set
		{
			if (currentFactionId != value)
			{
				currentFactionId = value;
				// This uses Unity's overloaded null comparison, so a destroyed UI object also
				// counts as missing.
				if (!(MainSystem.ui != null))
				{
					return;
				}
				if (MainSystem.ui.main != null && MainSystem.ui.main.Menu != null)
				{
					MainSystem.ui.main.Menu.SetFaction(value);
				}
				Lobby lobby = MainSystem.ui.Get<Lobby>();
				if (lobby != null)
				{
					lobby.SetFaction(value);
				}
			}
		}
	}

	public ListMap<int, CardData> CardList { get; private set; }

	public UserRewardData RewardData { get; private set; }

	public long LadderResetTime { get; set; }

	public long LadderBreakTime { get; set; }

	public ListMap<int, NoticeData> NoticeList { get; private set; }

	public GameEventData GameEvent { get; private set; }

	public DelayedData Delayed;

	public bool IsInvalid { get; set; }

	public BettingRewardWrapper LastBettingReward { get; private set; }

	public MenuGuideUI.Guide MenuGuide;

	public EraSkill EraSkillData;

	/// <summary>
	/// The clan properties below are thin views over the shared clanData instance, which
	/// AddClanChat can clear when the player leaves or is kicked.
	/// </summary>
	public long ClanId
	{
		get
		{
			return clanData.clanId;
		}
		set
		{
			clanData.clanId.Value = value;
		}
	}

	public ClanUI.ClanUIPage ClanPage
	{
		get
		{
			return clanData.page;
		}
		set
		{
			clanData.page = value;
		}
	}

	/// <summary>
	/// Besides storing the grade, this also updates the player's own entry in the member list
	/// through ChangeMemberGrade.
	/// </summary>
	public int ClanGrade
	{
		get
		{
			return clanData.clanGrade;
		}
		set
		{
			clanData.clanGrade.Value = value;
			ChangeMemberGrade(MainSystem.user.Usn, clanData.clanGrade);
		}
	}

	/// <summary>
	/// True while CheckWaitFriendshipBattleProc has found a non-ended clan battle that includes
	/// this user.
	/// </summary>
	public bool EnterFriendshipBattle
	{
		get
		{
			if (clanData.waitBattleInfo == null)
			{
				return false;
			}
			return true;
		}
	}

	public string ClanServerIP
	{
		get
		{
			return clanData.serverIP;
		}
		set
		{
			clanData.serverIP = value;
		}
	}

	public int ClanServerPort
	{
		get
		{
			return clanData.serverPort;
		}
		set
		{
			clanData.serverPort = value;
		}
	}

	public string ClanChatHash
	{
		get
		{
			return clanData.chattingHash;
		}
		set
		{
			clanData.chattingHash = value;
		}
	}

	public string ClanBattleHash
	{
		get
		{
			return clanData.chattingHash;
		}
		set
		{
			clanData.chattingHash = value;
		}
	}

	public long ClanTimestamp
	{
		get
		{
			return clanData.clanTimestamp;
		}
		set
		{
			clanData.clanTimestamp = value;
		}
	}

	public long ClanJoinTime
	{
		get
		{
			return clanData.clanJoinTime;
		}
		set
		{
			clanData.clanJoinTime = value;
		}
	}

	public int ClanMissionReward
	{
		get
		{
			return clanData.mission_reward;
		}
		set
		{
			clanData.mission_reward = value;
		}
	}

	public int ClanApplicantCount
	{
		get
		{
			return clanData.clanInfo.applicantCount;
		}
		set
		{
			clanData.clanInfo.applicantCount = value;
		}
	}

	/// <summary>
	/// The name is URL-decoded before it is stored and then shown in the menu, the same way as
	/// Nick.
	/// </summary>
	public string ClanName
	{
		get
		{
			return clanData.clanInfo.clanName;
		}
		set
		{
			clanData.clanInfo.clanName = WWWHelper.UrlDecode(value);
			if (MainSystem.ui.main.Menu != null)
			{
				MainSystem.ui.main.Menu.SetClanName(clanData.clanInfo.clanName);
			}
		}
	}

	public long ClanLastUpdateTime
	{
		get
		{
			return clanData.lastUpdateTime;
		}
		private set
		{
			clanData.lastUpdateTime = value;
		}
	}

	public ClanUI.ClanInfo ClanInfo => clanData.clanInfo;

	public List<ClanUI.ClanMemberInfo> ClanMembers => clanData.clanMembers;

	public Dictionary<long, ClanUI.ClanContribution> ClanContribution => clanData.contribution;

	public int ConnectedCount
	{
		get
		{
			return clanData.connectedCount;
		}
		private set
		{
			clanData.connectedCount = value;
		}
	}

	/// <summary>
	/// True before the first clan load, or once ClanUpdateTerm has passed since lastUpdateTime. For
	/// example, with a term of 60 and a last update at 1000, a read at 1060 returns true.
	/// </summary>
	public bool NeedToUpdateData
	{
		get
		{
			if (!clanData.isInitialized)
			{
				return true;
			}
			if ((TimerManager.currServerTime - clanData.lastUpdateTime) >= MainSystem.config.ClanUpdateTerm)
			{
				return true;
			}
			return false;
		}
		// Assigning false marks the data as loaded; assigning true clears the loaded flag so the
		// next read returns true. Both also stamp the current server time.
		set
		{
			clanData.isInitialized = !value;
			clanData.lastUpdateTime = TimerManager.currServerTime;
		}
	}

	public ClanData clanData;

	public Arcade arcade;

	public PktReMatchInfo reMatchInfo;

	public bool isReMatching;

	public RuneDungeon runeDungeon;

	/// <summary>
	/// Creates the sub-objects that the rest of the class reads without null checks. IsInvalid
	/// starts true and stays true until InitDeckDataList clears it.
	/// </summary>
	public UserData()
	{
		Delayed = new DelayedData();
		MenuGuide = new MenuGuideUI.Guide();
		EraSkillData = new EraSkill();
		clanData = new ClanData();
		arcade = new Arcade();
		runeDungeon = new RuneDungeon();
		IsInvalid = true;
	}

	/// <summary>
	/// True if any of the five listed grades still has decompose uses left today, meaning its
	/// stored count is below the grade's DAY_LIMIT. A grade with no stored data counts as 0 uses,
	/// so it triggers the alarm whenever its limit is above zero.
	/// </summary>
	public bool isNeedLtCoreAlarm()
	{
		if (!needLtCoreAlarm)
		{
			return false;
		}
		CardGradeEnum[] array = new CardGradeEnum[5]
		{
			CardGradeEnum.COMMON,
			CardGradeEnum.RARE,
			CardGradeEnum.EPIC,
			CardGradeEnum.UNIQUE,
			CardGradeEnum.LEADER
		};
		for (int i = 0; i < array.Length; i++)
		{
			LeaderTraining.CardDecomposeProperty cardDecomposeProperty = GameBridge.GetCardDecomposeProperty((int)array[i]);
			int num = MainSystem.user.GetDecomposeData((int)array[i])?.Count ?? 0;
			if (num < cardDecomposeProperty.DAY_LIMIT)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Counts consecutive completed steps from 1 upward and stops at the first gap or after step 5.
	/// For example, for card 42 with 4201 and 4202 completed but not 4203, the result is 2, even if
	/// 4204 is present.
	/// </summary>
	public int GetTrainingStep(int cardID)
	{
		int num = 0;
		for (int i = 1; i <= 5 && LeaderTrainingCompleteData.Contains(cardID * 100 + i); i++)
		{
			num = i;
		}
		return num;
	}

	/// <summary>
	/// Duplicate registrations are ignored, so each label gets one text update per Gold assignment.
	/// The label keeps being updated until DisconnectGoldLabel removes it.
	/// </summary>
	public void ConnectGoldLabel(UILabel _label)
	{
		if (!goldLabels.Contains(_label))
		{
			goldLabels.Add(_label);
		}
	}

	public void DisconnectGoldLabel(UILabel _label)
	{
		if (goldLabels.Contains(_label))
		{
			goldLabels.Remove(_label);
		}
	}

	/// <summary>
	/// Takes the server balances minus the caller's offsets and assigns only values that changed,
	/// so unchanged currencies do not trigger UI refreshes. A result equal to long.MinValue is
	/// skipped. For example, with server gold 5000 and offset 200, Gold becomes 4800 unless it
	/// already is 4800.
	/// </summary>
	public void ApplyResource(IBalanceResource _apply, long offset_Gold = 0L, long offset_Cash = 0L, long offset_Mileage = 0L)
	{
		long gold = _apply.Gold - offset_Gold;
		if (gold != long.MinValue && gold != Gold)
		{
			Gold = gold;
		}
		long cash = _apply.Cash - offset_Cash;
		if (cash != long.MinValue && cash != Cash)
		{
			Cash = cash;
		}
		long mileage = _apply.Mileage - offset_Mileage;
		if (mileage != long.MinValue && mileage != Mileage)
		{
			Mileage = mileage;
		}
	}

	/// <summary>
	/// Ignored unless a token event is ongoing and its coin id matches. AddEventCoin applies the
	/// same guard before adding to the balance.
	/// </summary>
	public void SetEventCoin(int coin_id, int balanceCoin)
	{
		if (GameEvent.Token.IsOngoing() && GameEvent.Token.CurrentEvent.CoinId == coin_id)
		{
			GameEvent.Token.CurrentEvent.BalanceCoin = balanceCoin;
		}
	}

	public void AddEventCoin(int coin_id, int addCoin)
	{
		if (GameEvent.Token.IsOngoing() && GameEvent.Token.CurrentEvent.CoinId == coin_id)
		{
			GameEvent.Token.CurrentEvent.BalanceCoin += addCoin;
		}
	}

	public void ConnectCashLabel(UILabel _label)
	{
		if (!cashLabels.Contains(_label))
		{
			cashLabels.Add(_label);
		}
	}

	public void DisconnectCashLabel(UILabel _label)
	{
		if (cashLabels.Contains(_label))
		{
			cashLabels.Remove(_label);
		}
	}

	public void ConnectMileagehLabel(UILabel _label)
	{
		if (!mileageLabels.Contains(_label))
		{
			mileageLabels.Add(_label);
		}
	}

	public void DisconnectMileageLabel(UILabel _label)
	{
		if (mileageLabels.Contains(_label))
		{
			mileageLabels.Remove(_label);
		}
	}

	/// <summary>
	/// Returns null for a grade the server has not reported yet; callers such as isNeedLtCoreAlarm
	/// treat that as zero uses.
	/// </summary>
	public CardDecomposeData GetDecomposeData(int grade)
	{
		if (!cardDecomposeData.ContainsKey(grade))
		{
			return null;
		}
		return cardDecomposeData[grade];
	}

	/// <summary>
	/// Inserts a new record for an unseen grade, or updates the existing one in place so earlier
	/// references stay valid.
	/// </summary>
	public void SetDecomposeData(WWWResponse.RefreshInfo.CardDecomposeInfo info)
	{
		if (!cardDecomposeData.ContainsKey(info.card_grade))
		{
			cardDecomposeData.Add(info.card_grade, new CardDecomposeData(info));
		}
		else
		{
			cardDecomposeData[info.card_grade].Set(info);
		}
	}

	public void SetDecomposeData(int grade, int count, long refreshTime)
	{
		if (!cardDecomposeData.ContainsKey(grade))
		{
			cardDecomposeData.Add(grade, new CardDecomposeData(grade, count, refreshTime));
		}
		else
		{
			cardDecomposeData[grade].Set(grade, count, refreshTime);
		}
	}

	public DeckInfo GetDeckInfo(int deckID)
	{
		if (!DeckDataList.ContainsKey(deckID))
		{
			return null;
		}
		return DeckDataList[deckID];
	}

	public DeckInfo GetCurrentDeckData()
	{
		return GetDeckInfo(CurrentDeckId);
	}

	/// <summary>
	/// Counts slots whose CardId is 0, which DeckData uses for an empty slot (ExpandSlot adds new
	/// slots with card id 0). An unknown deck id returns 0.
	/// </summary>
	public int haveEmptySlotInDeck(int deckID)
	{
		if (!DeckDataList.ContainsKey(deckID))
		{
			return 0;
		}
		DeckInfo deckInfo = DeckDataList[deckID];
		int num = 0;
		for (int i = 0; i < deckInfo.Count; i++)
		{
			if (deckInfo[i].CardId == 0)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Deck ids carry the faction in their hundreds digit: deck 102 belongs to faction 1, because
	/// 102 / 100 = 1. Each matching deck that is below the maximum gets only one new empty slot per
	/// call. For example, a deck with 7 slots and a maximum of 8 gains slot index 7.
	/// </summary>
	public void ExpandSlot(TeamType _teamType, int _maxSlotCount)
	{
		for (int i = 0; i < DeckIdList.Count; i++)
		{
			int num = DeckIdList[i];
			if (num / 100 == _teamType.ToInt())
			{
				DeckInfo deckInfo = GetDeckInfo(num);
				if (deckInfo.Count < _maxSlotCount)
				{
					deckInfo.Add(new DeckData(num, deckInfo.Count, 0));
				}
			}
		}
	}

	public long GetExp(int _factionId)
	{
		return faction[_factionId].Exp;
	}

	/// <summary>
	/// The level is derived from the new experience value and stored through SetLevel, so level-up
	/// side effects follow from experience changes. The menu shows level and experience only for
	/// the current faction.
	/// </summary>
	public void SetExp(int _factionId, long _value)
	{
		faction[_factionId].Exp = _value;
		int currentUserLevel = GameBridge.GetCurrentUserLevel(_value);
		SetLevel(_factionId, currentUserLevel);
		if (_factionId == CurrentFactionId && MainSystem.ui.main.Menu != null)
		{
			MainSystem.ui.main.Menu.SetExp(currentUserLevel, _value);
		}
	}

	public int GetLevel(int _factionId)
	{
		return faction[_factionId].Level;
	}

	/// <summary>
	/// Does nothing when the level is unchanged. A previous level of 0 means nothing was loaded yet
	/// (for example during Init), so only real increases record a pending level-up and trigger shop
	/// news. Achievements are still unlocked for every threshold the new value reaches.
	/// </summary>
	public void SetLevel(int _factionId, int _value)
	{
		int level = faction[_factionId].Level;
		if (_value == level)
		{
			return;
		}
		faction[_factionId].Level = _value;
		if (level != 0)
		{
			// A negative slot means no level-up is pending. Only the first old level is recorded,
			// so several level-ups before the delayed display are shown as one jump from the
			// original level.
			if (Delayed.FactionLevelUp[_factionId] < 0)
			{
				Delayed.FactionLevelUp[_factionId] = level;
			}
			MainSystem.alarm.CheckShopNews();
			DraveLioDK.SetInt("Shop.IsLvupPackageShown2", _factionId);
		}
		DraveLioDK.Achievement[] levelAchievements = DraveLioDK.Achievement.PLAYER_LEVEL;
		foreach (DraveLioDK.Achievement achievement in levelAchievements)
		{
			if (_value >= achievement.Value)
			{
				DraveLioDK.UnlockAchievement(achievement);
			}
		}
		if (_factionId == CurrentFactionId && MainSystem.ui.main.Menu != null)
		{
			MainSystem.ui.main.Menu.SetLevel(_value);
		}
	}

	public int GetTier(int _factionId)
	{
		return faction[_factionId].Tier;
	}

	/// <summary>
	/// Achievement thresholds are compared against the tier divided by 100. For example, tier 305
	/// counts as 3 and unlocks every LADDER_RANKING_TIER achievement whose value is 3 or less. The
	/// shop is invalidated on every real change.
	/// </summary>
	public void SetTier(int _factionId, int _value)
	{
		int tier = faction[_factionId].Tier;
		if (_value == tier)
		{
			return;
		}
		faction[_factionId].Tier = _value;
		MainSystem.shop.Invalidate();
		int num = _value / 100;
		DraveLioDK.Achievement[] tierAchievements = DraveLioDK.Achievement.LADDER_RANKING_TIER;
		foreach (DraveLioDK.Achievement achievement in tierAchievements)
		{
			if (num >= achievement.Value)
			{
				DraveLioDK.UnlockAchievement(achievement);
			}
		}
		if (_factionId == CurrentFactionId)
		{
			Lobby lobby = MainSystem.ui.Get<Lobby>();
			if (lobby != null)
			{
				lobby.SetTier(_value);
			}
		}
	}

	public int GetWin(int _factionId)
	{
		return faction[_factionId].Win;
	}

	/// <summary>
	/// No unchanged-value guard here; every write re-runs the win achievement thresholds.
	/// </summary>
	public void SetWin(int _factionId, int _value)
	{
		faction[_factionId].Win = _value;
		DraveLioDK.Achievement[] winAchievements = DraveLioDK.Achievement.MULTIPLAY_WIN;
		foreach (DraveLioDK.Achievement achievement in winAchievements)
		{
			if (_value >= achievement.Value)
			{
				DraveLioDK.UnlockAchievement(achievement);
			}
		}
	}

	public int GetRankingPoint(int _factionId)
	{
		return faction[_factionId].RankingPoint;
	}

	/// <summary>
	/// Every write submits the value to the best-score leaderboard, whichever faction it belongs
	/// to. Only the current faction's value is shown in the lobby.
	/// </summary>
	public void SetRankingPoint(int _factionId, int _value)
	{
		faction[_factionId].RankingPoint = _value;
		DraveLioDK.SubmitScoreToLeaderboard(DraveLioDK.Leaderboard.BEST_SCORE, _value);
		if (_factionId == CurrentFactionId)
		{
			Lobby lobby = MainSystem.ui.Get<Lobby>();
			if (lobby != null)
			{
				lobby.SetRankingPoint(_value);
			}
		}
	}

	public int GetMentalPoint(int _factionId)
	{
		return faction[_factionId].MentalPoint;
	}

	public void SetMentalPoint(int _factionId, int _value)
	{
		faction[_factionId].MentalPoint = _value;
	}

	/// <summary>
	/// With no decks loaded, the Light team id is returned as the default. Otherwise the faction is
	/// read from the property of the current deck's leader card.
	/// </summary>
	public int GetCurrentFactionId()
	{
		if (DeckDataList.Count <= 0)
		{
			return TeamType.Light.ToInt();
		}
		return GameBridge.GetCardProperty(GetCurrentLeaderCardId()).FACTION;
	}

	/// <summary>
	/// Reads the era from the property of the current deck's leader card.
	/// </summary>
	public int GetCurrentEraId()
	{
		if (DeckDataList.Count <= 0)
		{
			return TeamType.Light.ToInt();
		}
		return GameBridge.GetCardProperty(GetCurrentLeaderCardId()).ERA;
	}

	public int GetPlayCount(int _factionId)
	{
		return faction[_factionId].PlayCount;
	}

	public void SetPlayCount(int _factionId, int _value)
	{
		faction[_factionId].PlayCount = _value;
	}

	/// <summary>
	/// Resets and refills all player state from a login response. Order matters:
	/// InventorySystem.Init runs before the clear-ticket count is read, TermList is created before
	/// InitTermList, and InitDeckList runs before GetCurrentFactionId, which needs the deck
	/// dictionary and the stored current deck.
	/// </summary>
	public void Init(WWWResponse.Login _response)
	{
		faction[TeamType.Dark.ToInt()].Clear();
		faction[TeamType.Light.ToInt()].Clear();
		GameEvent = new GameEventData();
		Delayed.Clear();
		Sid = _response.sid;
		Usn = _response.usn;
		// Called right after Usn is assigned, so this call sees the id of the new login.
		TeamPlay.OnLogin(Usn);
		Hash = _response.hash;
		Timestamp = _response.timestamp;
		Nick = _response.nick;
		ClanId = _response.clan_no;
		ClanGrade = _response.clan_member_grade;
		ClanLastUpdateTime = TimerManager.currServerTime;
		ClanServerIP = _response.server_info.clan.server_domain;
		ClanServerPort = _response.server_info.clan.server_port;
		ClanChatHash = _response.server_info.clan.chatting_hash;
		ClanTimestamp = _response.server_info.clan.timestamp;
		ClanName = _response.clan_name;
		ClanApplicantCount = _response.my_clan_join_req_count;
		Gold = _response.gold;
		Cash = _response.cash;
		Mileage = _response.mileage;
		DarkTier = _response.dark_tier_code;
		LightTier = _response.light_tier_code;
		// Setting HighestTier after the faction tiers keeps prevHighestTier tied to the previous
		// login's value rather than to an intermediate one.
		HighestTier = _response.highest_tier_id;
		DarkExp = _response.dark_exp;
		LightExp = _response.light_exp;
		DarkMentalPoint = _response.dark_mental_point;
		LightMentalPoint = _response.light_mental_point;
		DarkWin = _response.dark_win;
		LightWin = _response.light_win;
		Ticket = _response.mission_point;
		InventorySystem.Init(_response.inventory, _response.equipment_inventory, _response.max_equipment_slot);
		ClearTicket = InventorySystem.Common.GetItemCount(10301);
		TermList = new ListMap<int, TermData>();
		InitTermList(_response.term_service);
		// When term 1 (the term the premium booster products map to, see IsTermActivated) is not
		// active, the stored flag is reset so its extend popup can appear again.
		if (!IsTermActivated(1))
		{
			DraveLioDK.SetBool("PremiumBooster.IsExtendPopupShown", false);
		}
		InitDeckList(_response.deck_list);
		DarkRanking = _response.ladder_ranking.dark_ranking;
		LightRanking = _response.ladder_ranking.light_ranking;
		CurrentFactionId = GetCurrentFactionId();
		CardList = new ListMap<int, CardData>();
		// Each card's training_step marks the first N entries of that card's training list as
		// completed. The step is capped at the list length, so a step larger than the list adds
		// every entry once.
		for (int i = 0; i < _response.card_list.Length; i++)
		{
			CardData cardData = new CardData(_response.card_list[i]);
			CardList[cardData.GetCardId()] = cardData;
			if (_response.card_list[i].training_step > 0)
			{
				List<LeaderTraining.LeaderTrainingProperty> leaderTrainingPropertyList = GameBridge.GetLeaderTrainingPropertyList(_response.card_list[i].card_id);
				int j = 0;
				for (int num = (int)Math.Min(_response.card_list[i].training_step, leaderTrainingPropertyList.Count); j < num; j++)
				{
					MainSystem.user.LeaderTrainingCompleteData.Add(leaderTrainingPropertyList[j].TRAINING_ID);
				}
			}
			// Cards without a foil are done at this point. For a foil card, each training entry
			// with the same foil item that is already completed also gets its foil training id
			// recorded.
			if (_response.card_list[i].foil_id <= 0)
			{
				continue;
			}
			List<LeaderTraining.LeaderTrainingProperty> leaderTrainingPropertyList2 = GameBridge.GetLeaderTrainingPropertyList(_response.card_list[i].card_id);
			int k = 0;
			for (int count = leaderTrainingPropertyList2.Count; k < count; k++)
			{
				if (leaderTrainingPropertyList2[k].FOIL_ITEM_ID == _response.card_list[i].foil_id && MainSystem.user.LeaderTrainingCompleteData.Contains(leaderTrainingPropertyList2[k].TRAINING_ID))
				{
					MainSystem.user.LeaderTrainingCompleteData.Add(leaderTrainingPropertyList2[k].FOIL_TRAINING_ID);
				}
			}
		}
		ChangingWildCard = 0;
		RewardData = new UserRewardData();
		RewardData.SetData(_response.reward_info);
		DarkRankingPoint = _response.dark_ranking_point;
		LightRankingPoint = _response.light_ranking_point;
		InitLadder(_response.season_info);
		NoticeList = new ListMap<int, NoticeData>();
		// The tutorial guide is only read for a valid account. InitDummy forces IsInvalid to true,
		// so dummy logins skip it.
		if (!IsInvalid)
		{
			MenuGuide.ReadFromResponse(_response.tutorialinfo);
		}
		LastBettingReward = new BettingRewardWrapper();
		// Only ever sets HasClan to true; a login without a clan leaves the client's existing
		// value alone.
		if (MainSystem.user.ClanId != 0L)
		{
			MainSystem.clanClient.HasClan = true;
		}
		// Stage clear records are appended to runeDungeon.clearInfo; that list is not cleared
		// here.
		if (_response.stage_clear != null)
		{
			for (int k = 0; k < _response.stage_clear.Length; k++)
			{
				runeDungeon.clearInfo.Add(_response.stage_clear[k]);
			}
		}
		EraSkillData.info.Clear();
		SWFA.Port.PortClient.Announce();
	}

	/// <summary>
	/// Rebuilds the deck dictionary from the flat server list. Entries that share a deck_group are
	/// appended to one DeckInfo in input order, which sets their slot order. The old DeckInfo
	/// objects are cleared first, so anything still holding them sees empty decks. Afterwards the
	/// id list is sorted in ascending order, which the fallbacks in CurrentDeckId and its faction
	/// variants rely on.
	/// </summary>
	public void InitDeckList(WWWResponse.Login.Deck[] _dataList)
	{
		if (DeckDataList == null)
		{
			DeckDataList = new Dictionary<int, DeckInfo>();
		}
		if (DeckIdList == null)
		{
			DeckIdList = new List<int>();
		}
		for (int i = 0; i < DeckIdList.Count; i++)
		{
			DeckDataList[DeckIdList[i]].Clear();
		}
		DeckDataList.Clear();
		DeckIdList.Clear();
		for (int j = 0; j < _dataList.Length; j++)
		{
			if (!DeckDataList.TryGetValue(_dataList[j].deck_group, out var value))
			{
				value = (DeckDataList[_dataList[j].deck_group] = new DeckInfo());
				DeckIdList.Add(_dataList[j].deck_group);
			}
			value.Add(_dataList[j]);
		}
		DeckIdList.Sort();
	}

	/// <summary>
	/// A null array just empties the list. Notices with the same noticeNo overwrite each other, so
	/// the last one wins. The notice alarm is re-checked in every case.
	/// </summary>
	public void InitNoticeList(WWWResponse.Notice[] _notice)
	{
		NoticeList.Clear();
		int i = 0;
		for (int num = ((_notice != null) ? _notice.Length : 0); i < num; i++)
		{
			NoticeData noticeData = new NoticeData();
			WWWResponse.Notice notice = _notice[i];
			noticeData.Init(notice);
			NoticeList[notice.noticeNo] = noticeData;
		}
		MainSystem.alarm.CheckNoticeNews();
	}

	/// <summary>
	/// Existing terms are updated in place and unknown ones are added under their GoodsId. When
	/// _time is given, it replaces each term's expire time and also overwrites the input record. A
	/// null list still refreshes the premium expiry notification.
	/// </summary>
	public void InitTermList(WWWResponse.Reward.Term[] _term_list, long? _time = null)
	{
		if (_term_list != null)
		{
			WWWResponse.Reward.Term[] array = _term_list;
			foreach (WWWResponse.Reward.Term term in array)
			{
				TermData value = FindTermService(term.term_id);
				if (value == null)
				{
					value = new TermData(term);
					TermList[value.GoodsId] = value;
				}
				if (_time.HasValue)
				{
					term.expire_time = _time.Value;
				}
				value.ExpireTime.Value = term.expire_time;
				value.TermTime.Value = term.term_time;
			}
		}
		// The premium expiry push fires LOCALPUSH_PREMIUM_TIME minutes before term 1 ends, clamped
		// at 0. For example, with 7200 seconds left and a setting of 30, the delay is 7200 - 1800
		// = 5400 seconds.
		long num = GetTermLeftTime(1) - GameBridge.Setting.LOCALPUSH_PREMIUM_TIME * 60;
		if (num < 0)
		{
			num = 0L;
		}
		DraveLioDK.SetLocalNotification(LocalNotificationEnum.PREMIUM_EXPIRED, num, TimeUtil.GetTimeText(GameBridge.Setting.LOCALPUSH_PREMIUM_TIME * 60));
	}

	/// <summary>
	/// During the break right after a season (now is at most prev_expire_time + break_time), the
	/// previous expiry stays the reset time; after that the current season's expiry is used. For
	/// example, with prev 1000, break 300 and now 1200, the reset time is 1000. A null season
	/// leaves both times unchanged.
	/// </summary>
	public void InitLadder(WWWResponse.LadderRankingSeasonInfo _season_info)
	{
		if (_season_info != null)
		{
			long break_time = _season_info.break_time;
			if (TimerManager.currServerTime <= _season_info.prev_expire_time + break_time)
			{
				LadderResetTime = _season_info.prev_expire_time;
			}
			else
			{
				LadderResetTime = _season_info.cur_expire_time;
			}
			LadderBreakTime = break_time;
			DraveLioDK.SetLocalNotification(LocalNotificationEnum.LADDER_NEW_SEASON, _season_info.cur_expire_time - TimerManager.currServerTime);
		}
	}

	/// <summary>
	/// Runs Init with an empty placeholder login so the game can run without server data. The
	/// random id falls in 1..int.MaxValue, because Random.Range excludes its int maximum and 1 is
	/// added. The server clock is seeded from the local clock before Init reads it.
	/// </summary>
	public void InitDummy()
	{
		WWWResponse.Login login = new WWWResponse.Login
		{
			sid = string.Empty,
			usn = UnityEngine.Random.Range(0, int.MaxValue) + 1,
			nick = string.Empty,
			clan_no = 0L,
			gold = 0L,
			cash = 0L,
			dark_tier_code = 101,
			light_tier_code = 101,
			dark_exp = 0L,
			light_exp = 0L,
			term_service = new WWWResponse.Reward.Term[0]
		};
		login.ladder_ranking = default(WWWResponse.Login.Ladder);
		login.season_info = new WWWResponse.LadderRankingSeasonInfo();
		WWWResponse.Login login2 = login;
		TimerManager.lastServerTime = TimeUtil.GetCurrentTimestamp();
		login2.deck_list = new WWWResponse.Login.Deck[0];
		login2.card_list = new WWWResponse.Login.Card[0];
		IsInvalid = true;
		Init(login2);
		MainSystem.alarm.Init();
	}

	/// <summary>
	/// Copies the shared member list into the caller's list first, so sorting never reorders
	/// clanData.clanMembers itself.
	/// </summary>
	public List<ClanUI.ClanMemberInfo> GetClanMemberList(List<ClanUI.ClanMemberInfo> members, ClanUI.OrderType type)
	{
		members.Clear();
		for (int i = 0; i < ClanMembers.Count; i++)
		{
			members.Add(ClanMembers[i]);
		}
		return ClanMemberSortingProc(members, type);
	}

	/// <summary>
	/// An order type not listed here leaves the copied list in its original order.
	/// </summary>
	public List<ClanUI.ClanMemberInfo> ClanMemberSortingProc(List<ClanUI.ClanMemberInfo> members, ClanUI.OrderType type)
	{
		switch (type)
		{
		case ClanUI.OrderType.Grade:
			members.Sort(ClanMemberGradeSorting);
			break;
		case ClanUI.OrderType.Donation:
			members.Sort(ClanMemberDonationSorting);
			break;
		case ClanUI.OrderType.Mission:
			members.Sort(ClanMemberMissionSorting);
			break;
		case ClanUI.OrderType.Tier:
			members.Sort(ClanMemberTierSorting);
			break;
		}
		return members;
	}

	/// <summary>
	/// Lower grade values come first. Within one grade, the most recent lastAccessTime comes first;
	/// the other comparers use this one as their tie-breaker.
	/// </summary>
	private int ClanMemberGradeSorting(ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b)
	{
		if (a.grade == b.grade)
		{
			return b.lastAccessTime.CompareTo(a.lastAccessTime);
		}
		return a.grade.CompareTo(b.grade);
	}

	private int ClanMemberDonationSorting(ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b)
	{
		if (a.donationCount == b.donationCount)
		{
			return ClanMemberGradeSorting(a, b);
		}
		return b.donationCount.CompareTo(a.donationCount);
	}

	/// <summary>
	/// Sorts by current contribution, highest first, read from the contribution map; members
	/// without an entry count as 0. Ties fall back to grade order.
	/// </summary>
	private int ClanMemberMissionSorting(ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b)
	{
		ClanUI.ClanContribution contribution = MainSystem.user.GetContribution(a.userCode);
		ClanUI.ClanContribution contribution2 = MainSystem.user.GetContribution(b.userCode);
		int num = ((contribution != null) ? contribution.curContribution : 0);
		int num2 = ((contribution2 != null) ? contribution2.curContribution : 0);
		if (num == num2)
		{
			return ClanMemberGradeSorting(a, b);
		}
		return num2.CompareTo(num);
	}

	private int ClanMemberTierSorting(ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b)
	{
		if (a.rankingPoint == b.rankingPoint)
		{
			return ClanMemberGradeSorting(a, b);
		}
		return b.rankingPoint.CompareTo(a.rankingPoint);
	}

	/// <summary>
	/// Rebuilds the contribution map from both mission states. A member who appears only in the
	/// previous state gets an entry with default current values. Both rankings are reset to 0.
	/// </summary>
	public void SetMemberContributionProc(WWWResponse.ClanMissionState res)
	{
		ClanContribution.Clear();
		WWWResponse.ClanMissionState.MemberState[] array = res.state_cur.member;
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (!ClanContribution.TryGetValue(array[i].usn, out var value))
				{
					ClanContribution.Add(array[i].usn, value = new ClanUI.ClanContribution());
				}
				value.curContribution = array[i].value;
				value.curRanking = 0;
			}
		}
		array = res.state_prev.member;
		if (array != null)
		{
			for (int j = 0; j < array.Length; j++)
			{
				if (!ClanContribution.TryGetValue(array[j].usn, out var value2))
				{
					ClanContribution.Add(array[j].usn, value2 = new ClanUI.ClanContribution());
				}
				value2.prevContribution = array[j].value;
				value2.prevRanking = 0;
			}
		}
	}

	private ClanUI.ClanMemberInfo GetMeberInfo(long usn)
	{
		for (int i = 0; i < ClanMembers.Count; i++)
		{
			if (ClanMembers[i].userCode == usn)
			{
				return ClanMembers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Creates the list if the caller passes null, then recounts ConnectedCount from the
	/// isConnected flags, so the count always matches the returned list.
	/// </summary>
	public void GetOnlineMember(ref List<ClanUI.ClanMemberInfo> members)
	{
		if (members == null)
		{
			members = new List<ClanUI.ClanMemberInfo>();
		}
		members.Clear();
		ConnectedCount = 0;
		for (int i = 0; i < ClanMembers.Count; i++)
		{
			if (ClanMembers[i].isConnected)
			{
				members.Add(ClanMembers[i]);
				ConnectedCount++;
			}
		}
	}

	/// <summary>
	/// Order matters: UpdateClanInfo marks the data as loaded before the member list is replaced.
	/// </summary>
	public void SetClanData(long _clanId, WWWResponse.ClanList.ClanInfo info, WWWResponse.ClanJoinAccept.Member[] members, int week)
	{
		ClanId = _clanId;
		UpdateClanInfo(info);
		UpdateClanMember(members, week);
	}

	public void UpdateClanInfo(WWWResponse.ClanList.ClanInfo data)
	{
		NeedToUpdateData = false;
		ClanInfo.SetClanInfo(data);
		ClanLastUpdateTime = TimerManager.currServerTime;
	}

	/// <summary>
	/// Treats the list as the full set of online users. Everyone is marked offline first, then each
	/// listed user is marked online, and unknown users are added as new members. An empty or null
	/// list changes nothing, so the previous online flags stay as they are.
	/// </summary>
	public void UpdateClanMember(List<PktChatRoomUserInfo> datas)
	{
		if (datas == null || datas.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < ClanMembers.Count; i++)
		{
			ClanMembers[i].isConnected = false;
		}
		for (int j = 0; j < datas.Count; j++)
		{
			ClanUI.ClanMemberInfo clanMemberInfo = GetClanMemberInfo(datas[j].usn);
			if (clanMemberInfo == null)
			{
				clanMemberInfo = new ClanUI.ClanMemberInfo(datas[j]);
				ClanMembers.Add(clanMemberInfo);
			}
			clanMemberInfo.isConnected = true;
		}
		ConnectedCount = datas.Count;
		ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
		if (clan != null && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.SetConnectMember();
		}
	}

	public ClanUI.ClanMemberInfo GetClanMemberInfo(long usn)
	{
		for (int i = 0; i < ClanMembers.Count; i++)
		{
			if (ClanMembers[i].userCode == usn)
			{
				return ClanMembers[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Returns null for a member with no contribution entry.
	/// </summary>
	public ClanUI.ClanContribution GetContribution(long usn)
	{
		ClanContribution.TryGetValue(usn, out var value);
		return value;
	}

	public void SetContribution(long usn, int curContribution)
	{
		if (!ClanContribution.TryGetValue(usn, out var value))
		{
			ClanContribution.Add(usn, value = new ClanUI.ClanContribution());
		}
		value.curContribution = curContribution;
	}

	/// <summary>
	/// Makes the member list match the response. Members missing from it are removed, and the rest
	/// are updated or created with the week value. When the player's own entry changes, ClanGrade
	/// is updated too. The result is sorted by grade ascending, then tierCode descending. A null or
	/// empty response changes nothing.
	/// </summary>
	public void UpdateClanMember(WWWResponse.ClanJoinAccept.Member[] datas, int week)
	{
		if (datas == null || datas.Length == 0)
		{
			return;
		}
		List<ClanUI.ClanMemberInfo> list = new List<ClanUI.ClanMemberInfo>();
		for (int i = 0; i < ClanMembers.Count; i++)
		{
			bool flag = false;
			for (int j = 0; j < datas.Length; j++)
			{
				if (ClanMembers[i].userCode == datas[j].user_no)
				{
					flag = true;
				}
			}
			if (!flag)
			{
				list.Add(ClanMembers[i]);
			}
		}
		for (int k = 0; k < list.Count; k++)
		{
			ClanMembers.Remove(list[k]);
		}
		list.Clear();
		for (int l = 0; l < datas.Length; l++)
		{
			ClanUI.ClanMemberInfo clanMemberInfo = GetClanMemberInfo(datas[l].user_no);
			if (clanMemberInfo == null)
			{
				clanMemberInfo = new ClanUI.ClanMemberInfo();
				ClanMembers.Add(clanMemberInfo);
			}
			clanMemberInfo.SetData(datas[l], week);
			if (Usn == datas[l].user_no)
			{
				MainSystem.user.ClanGrade = datas[l].grade;
				MainSystem.alarm.CheckClanApplicantNews();
			}
		}
		ClanMembers.Sort((ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b) => (a.grade == b.grade) ? (b.tierCode - a.tierCode) : ((int)a.grade - (int)b.grade));
		ClanLastUpdateTime = TimerManager.currServerTime;
	}

	/// <summary>
	/// The list is re-sorted by grade only, without the tier tie-break that UpdateClanMember
	/// applies.
	/// </summary>
	public void AddClanMember(WWWResponse.ClanJoinAccept.Member member, int week = 0)
	{
		ClanUI.ClanMemberInfo item = new ClanUI.ClanMemberInfo(member, week);
		clanData.clanMembers.Add(item);
		ClanMembers.Sort((ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b) => (int)a.grade - (int)b.grade);
	}

	/// <summary>
	/// Returns the member's previous grade, or None when the id is not in the list.
	/// </summary>
	public ClanUI.MemberStatus ChangeMemberGrade(long targetUsn, int grade)
	{
		for (int i = 0; i < clanData.clanMembers.Count; i++)
		{
			ClanUI.ClanMemberInfo clanMemberInfo = clanData.clanMembers[i];
			if (clanMemberInfo.userCode == targetUsn)
			{
				ClanUI.MemberStatus grade2 = clanMemberInfo.grade;
				clanMemberInfo.grade = (ClanUI.MemberStatus)grade;
				return grade2;
			}
		}
		ClanMembers.Sort((ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b) => (int)a.grade - (int)b.grade);
		return ClanUI.MemberStatus.None;
	}

	public void RemoveClanMember(long targetUsn)
	{
		for (int i = 0; i < clanData.clanMembers.Count; i++)
		{
			if (clanData.clanMembers[i].userCode == targetUsn)
			{
				clanData.clanMembers.RemoveAt(i);
				return;
			}
		}
		ClanMembers.Sort((ClanUI.ClanMemberInfo a, ClanUI.ClanMemberInfo b) => (int)a.grade - (int)b.grade);
	}

	private void SortChatHistory()
	{
		clanData.donationHistory.Sort((ClanUI.ClanChatInfo l, ClanUI.ClanChatInfo r) => (int)(l.date - r.date));
		clanData.chatHistory.Sort((ClanUI.ClanChatInfo l, ClanUI.ClanChatInfo r) => (int)(l.date - r.date));
	}

	/// <summary>
	/// Trims at most one replay per call, the oldest, which is also removed from the chat history.
	/// Callers run it after each single addition, so the list never grows more than one past
	/// REPLAY_SHARE_NUM_MAX.
	/// </summary>
	public void RemoveLastReplay()
	{
		if (clanData.replayList.Count > GameBridge.Setting.REPLAY_SHARE_NUM_MAX)
		{
			clanData.chatHistory.Remove(clanData.replayList[0]);
			clanData.replayList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Only acts once clanChatCount is over ClanChatBufferSize. It then drops the first entry in
	/// history order that is not a battle, arcade, donation or replay message, and decrements the
	/// count. At most one entry is removed per call, so it must run after every addition.
	/// </summary>
	public void RemoveLastClanChat()
	{
		if (clanData.clanChatCount <= MainSystem.config.ClanChatBufferSize)
		{
			return;
		}
		for (int i = 0; i < clanData.chatHistory.Count; i++)
		{
			ClanUI.ClanChatInfo clanChatInfo = clanData.chatHistory[i];
			if (clanChatInfo.messageType != ClanUI.MessageType.Chat_Battle_1vs1 && clanChatInfo.messageType != ClanUI.MessageType.Chat_Battle_2vs2 && clanChatInfo.messageType != ClanUI.MessageType.Chat_Team_Battle && clanChatInfo.messageType != ClanUI.MessageType.Chat_Arcade_1vs1 && clanChatInfo.messageType != ClanUI.MessageType.Chat_Arcade_2vs2 && clanChatInfo.messageType != ClanUI.MessageType.Chat_Arcade_FreeMatch && clanChatInfo.messageType != ClanUI.MessageType.Chat_Donation && clanChatInfo.messageType != ClanUI.MessageType.Chat_SharingReplay)
			{
				ClanUI.ClanChatInfo clanChatInfo2 = clanData.chatHistory[i];
				clanData.chatHistory.Remove(clanChatInfo2);
				clanData.clanChatCount--;
				if (MainSystem.ui.current is ClanUI.Clan clan && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
				{
					clan.clanChat.RemoveChat(clanChatInfo2);
				}
				break;
			}
		}
	}

	/// <summary>
	/// Server chat types for "not available", join requests and redis init are left out. Only
	/// Chat_Normal messages count toward the chat buffer, and the buffer is trimmed after each kept
	/// message. The chat page is redrawn once at the end.
	/// </summary>
	public void AddClanChatHistory(List<PktChatInfo> chatList)
	{
		if (chatList == null || chatList.Count <= 0)
		{
			return;
		}
		for (int i = 0; i < chatList.Count; i++)
		{
			if (chatList[i].chatType != eChatType.Chat_ClanNotAvailable && chatList[i].chatType != eChatType.Chat_UserClanJoinReq && chatList[i].chatType != eChatType.Chat_ClanRedisInit)
			{
				ClanUI.ClanChatInfo clanChatInfo = new ClanUI.ClanChatInfo(chatList[i]);
				clanData.chatHistory.Add(clanChatInfo);
				if (clanChatInfo.messageType == ClanUI.MessageType.Chat_Normal)
				{
					clanData.clanChatCount++;
				}
				RemoveLastClanChat();
			}
		}
		if (MainSystem.ui.current is ClanUI.Clan clan && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.clanChat.UpdateUI();
		}
	}

	/// <summary>
	/// A replay whose battle JSON does not parse is dropped. A replay already present with the same
	/// id (case-insensitive) is removed and added again at the end, so a re-shared replay moves to
	/// the newest position.
	/// </summary>
	public void AddReplayChat(PktSharingReplay replay)
	{
		WWWResponse.BattleLog battleLog = JsonUtility.FromJson<WWWResponse.BattleLog>(replay.battleInfo);
		if (battleLog == null)
		{
			return;
		}
		ClanUI.ClanReplayInfo clanReplayInfo = GetClanReplayInfo(replay.replay_id);
		ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
		bool flag = clan != null && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat;
		if (clanReplayInfo != null)
		{
			clanData.chatHistory.Remove(clanReplayInfo);
			clanData.replayList.Remove(clanReplayInfo);
			if (flag)
			{
				clan.clanChat.RemoveChat(clanReplayInfo);
			}
		}
		clanReplayInfo = new ClanUI.ClanReplayInfo(replay);
		clanReplayInfo.SetData(replay, battleLog);
		clanData.chatHistory.Add(clanReplayInfo);
		clanData.replayList.Add(clanReplayInfo);
		RemoveLastReplay();
		if (flag)
		{
			clan.clanChat.AddChat();
		}
	}

	/// <summary>
	/// Replays already known are updated in place rather than moved. New ones are appended and
	/// trimmed, and the whole history is then re-sorted by date before the chat page is redrawn.
	/// </summary>
	public void AddClanReplayList(IList<PktSharingReplay> _dataList)
	{
		for (int i = 0; i < _dataList.Count; i++)
		{
			PktSharingReplay replay = _dataList[i];
			WWWResponse.BattleLog battleLog = JsonUtility.FromJson<WWWResponse.BattleLog>(replay.battleInfo);
			if (battleLog != null)
			{
				ClanUI.ClanReplayInfo clanReplayInfo = GetClanReplayInfo(replay.replay_id);
				if (clanReplayInfo == null)
				{
					clanReplayInfo = new ClanUI.ClanReplayInfo(replay);
					clanReplayInfo.SetData(replay, battleLog);
					clanData.chatHistory.Add(clanReplayInfo);
					clanData.replayList.Add(clanReplayInfo);
					RemoveLastReplay();
				}
				else
				{
					clanReplayInfo.SetData(replay, battleLog);
				}
			}
		}
		SortChatHistory();
		ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
		if (!(clan == null) && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.clanChat.UpdateUI();
		}
	}

	public ClanUI.ClanReplayInfo GetClanReplayInfo(string _key)
	{
		for (int i = 0; i < clanData.chatHistory.Count; i++)
		{
			ClanUI.ClanReplayInfo clanReplayInfo = clanData.chatHistory[i] as ClanUI.ClanReplayInfo;
			if (clanReplayInfo != null && string.Equals(clanReplayInfo.replay_id, _key, StringComparison.OrdinalIgnoreCase))
			{
				return clanReplayInfo;
			}
		}
		return null;
	}

	/// <summary>
	/// Every message counts toward the buffer here, unlike in AddClanChatHistory. Membership, grade
	/// and clan-info changes mark the clan data stale, and a new-applicant message carries the new
	/// applicant count in extraValue.
	/// </summary>
	public void AddClanChat(PktChatInfo chat)
	{
		ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
		ClanUI.ClanChatInfo clanChatInfo = new ClanUI.ClanChatInfo(chat);
		clanData.chatHistory.Add(clanChatInfo);
		clanData.clanChatCount++;
		RemoveLastClanChat();
		if (clanChatInfo.messageType == ClanUI.MessageType.Chat_Join || clanChatInfo.messageType == ClanUI.MessageType.Chat_GradeChange || clanChatInfo.messageType == ClanUI.MessageType.Chat_AutoGradeChange || clanChatInfo.messageType == ClanUI.MessageType.Chat_ClanInfoModify || clanChatInfo.messageType == ClanUI.MessageType.Chat_UserNickChange)
		{
			NeedToUpdateData = true;
		}
		else if (clanChatInfo.messageType == ClanUI.MessageType.Chat_NewApplicant)
		{
			MainSystem.user.ClanApplicantCount = chat.extraValue;
			MainSystem.alarm.CheckClanApplicantNews();
		}
		else if (clanChatInfo.messageType == ClanUI.MessageType.Chat_Kick || clanChatInfo.messageType == ClanUI.MessageType.Chat_Exit)
		{
			// The player's own kick or exit tears down all clan state. During a single-mode game
			// this happens silently. On the clan screen the screen handles it. Elsewhere, a
			// pending friendship match is cancelled first and a popup is shown. The method returns
			// early, so no chat news or page refresh follows.
			if (clanChatInfo.usn == MainSystem.user.usn)
			{
				if (MainSystem.ui.current is SingleModeGame)
				{
					MainSystem.clanClient.Disconnect();
					MainSystem.user.clanData.Clear();
					MainSystem.mission.CurrentGuildMission.Clear();
					MainSystem.mission.CurrentGuildMission.ClearLastWeek();
					MainSystem.alarm.ClearClanNews();
				}
				else if (clan != null)
				{
					MainSystem.ui.main.Popup.ClearPopup();
					clan.OnKickedClanProc();
				}
				else
				{
					if (MainSystem.ui.current is Match match && MainSystem.user.EnterFriendshipBattle)
					{
						match.SetMatchMode(Match.MatchMode.RemoveClanBattle);
						match.OnCancelClick();
					}
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("CLAN_MSG_KICKED"), _isCloseable: true, null, null, null, null);
					MainSystem.clanClient.Disconnect();
					MainSystem.user.clanData.Clear();
					MainSystem.mission.CurrentGuildMission.Clear();
					MainSystem.mission.CurrentGuildMission.ClearLastWeek();
					MainSystem.alarm.ClearClanNews();
				}
				return;
			}
			else
			{
				// When another member leaves, their pending donation request is removed from all
				// three donation collections.
				ClanUI.ClanDonationInfo clanDonationInfo = GetClanDonationInfo(clanChatInfo.usn);
				if (clanDonationInfo != null)
				{
					clanData.donationHistory.RemoveAll((ClanUI.ClanChatInfo item) => item.messageType == ClanUI.MessageType.Chat_Donation && item.usn == clanDonationInfo.usn);
					clanData.donationList.Remove(clanDonationInfo);
					clanData.donationInfo.donation_list.RemoveAll((DonationInfo.Donation_List item) => item.usn == clanDonationInfo.usn);
				}
				NeedToUpdateData = true;
			}
		}
		// Unread chat news is raised unless the clan chat page is visible; otherwise the visible
		// page is refreshed.
		if (clan == null)
		{
			MainSystem.alarm.AddClanChatNews();
		}
		else if (clan.CurrentPage != ClanUI.ClanUIPage.ClanChat)
		{
			MainSystem.alarm.AddClanChatNews();
		}
		if (clan == null)
		{
			return;
		}
		if (clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.clanChat.AddChat();
			clan.clanChat.UpdateClanInfo();
		}
		else if (clan.CurrentPage == ClanUI.ClanUIPage.ClanInfo)
		{
			clan.GetClanInfoProc();
		}
		else if (clan.CurrentPage == ClanUI.ClanUIPage.ClanMission)
		{
			clan.GetClanMissionProc();
		}
	}

	/// <summary>
	/// Each battle is added both as a battle record and as a chat entry, then the history is
	/// re-sorted by date. A null or empty list changes nothing.
	/// </summary>
	public void AddClanBattleList(List<PktClanMemberBattleInfo> battleList)
	{
		if (battleList != null && battleList.Count > 0)
		{
			for (int i = 0; i < battleList.Count; i++)
			{
				ClanUI.ClanBattleInfo item = new ClanUI.ClanBattleInfo(battleList[i]);
				clanData.clanBattleList.Add(item);
				ClanUI.ClanChatInfo item2 = new ClanUI.ClanChatInfo(battleList[i]);
				clanData.chatHistory.Add(item2);
			}
			SortChatHistory();
			ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
			if (!(clan == null) && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
			{
				clan.clanChat.UpdateUI();
			}
		}
	}

	/// <summary>
	/// Unknown battle keys are ignored. A status change can start or end the user's waiting battle,
	/// so the wait state is recomputed before the chat redraws.
	/// </summary>
	public void UpdateClanBattle(PktClanMemberBattleInfo battleInfo)
	{
		ClanUI.ClanBattleInfo clanBattleInfo = GetClanBattleInfo(battleInfo.battleKey);
		if (clanBattleInfo != null)
		{
			clanBattleInfo.SetBattleInfo(battleInfo);
			CheckWaitFriendshipBattleProc();
			if (MainSystem.ui.current is ClanUI.Clan clan && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
			{
				clan.clanChat.UpdateChat();
			}
		}
	}

	/// <summary>
	/// Whether the removed battle was the one the user was waiting for is recorded before the wait
	/// state is recomputed. If it was, and a match screen is open, the match is cancelled. The
	/// popup is skipped for arcade 2vs2 unless the match was made with the clan.
	/// </summary>
	public void RemoveClanBattle(long battleKey)
	{
		bool flag = false;
		ClanUI.ClanBattleInfo clanBattleInfo = GetClanBattleInfo(battleKey);
		ClanUI.ClanChatInfo battleChatInfo = getBattleChatInfo(battleKey);
		if (clanBattleInfo == null)
		{
			return;
		}
		if (MainSystem.user.clanData.waitBattleInfo == clanBattleInfo)
		{
			flag = true;
		}
		if (clanBattleInfo != null)
		{
			clanData.clanBattleList.Remove(clanBattleInfo);
		}
		if (battleChatInfo != null)
		{
			clanData.chatHistory.Remove(battleChatInfo);
		}
		if (MainSystem.ui.current is ClanUI.Clan clan && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.clanChat.RemoveChat(battleChatInfo);
		}
		CheckWaitFriendshipBattleProc(remove: true);
		if (MainSystem.ui.current is Match match && flag)
		{
			if (MainSystem.level.mode != BattleEnum.Arcade_2vs2 || MainSystem.user.arcade.withClanMatch)
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("CLAN_MSG_FAIL_BATTLE_CANCEL_TEAM"), _isCloseable: false);
			}
			match.SetMatchMode(Match.MatchMode.RemoveClanBattle);
			match.OnCancelClick();
		}
	}

	/// <summary>
	/// Like AddClanBattleList, but for a single battle: it is appended without re-sorting, and the
	/// wait state is recomputed.
	/// </summary>
	public void AddClanBattle(PktClanMemberBattleInfo battle)
	{
		ClanUI.ClanBattleInfo item = new ClanUI.ClanBattleInfo(battle);
		clanData.clanBattleList.Add(item);
		ClanUI.ClanChatInfo item2 = new ClanUI.ClanChatInfo(battle);
		clanData.chatHistory.Add(item2);
		CheckWaitFriendshipBattleProc();
		if (MainSystem.ui.current is ClanUI.Clan clan && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.clanChat.AddChat();
		}
	}

	public ClanUI.ClanBattleInfo GetClanBattleInfo(long battleKey)
	{
		if (clanData.clanBattleList == null)
		{
			return null;
		}
		if (clanData.clanBattleList.Count <= 0)
		{
			return null;
		}
		for (int i = 0; i < clanData.clanBattleList.Count; i++)
		{
			if (clanData.clanBattleList[i].battleKey == battleKey)
			{
				return clanData.clanBattleList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// True if the user takes part in any non-ended clan battle that is in one of the listed
	/// pre-game statuses.
	/// </summary>
	public bool IsCheckingEnterClanGame()
	{
		if (clanData.clanBattleList == null)
		{
			return false;
		}
		if (clanData.clanBattleList.Count <= 0)
		{
			return false;
		}
		for (int i = 0; i < clanData.clanBattleList.Count; i++)
		{
			if (CheckWaitFriendshipBattle(clanData.clanBattleList[i]))
			{
				switch (clanData.clanBattleList[i].status)
				{
				case eBattleStatus.BattleWait:
				case eBattleStatus.BattlePrepare:
				case eBattleStatus.BattleReady:
				case eBattleStatus.BattleReadyMax:
				case eBattleStatus.BattleBan:
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The duplicate check depends on how GeneralBattleMember defines equality, because a new
	/// instance is built for every call.
	/// </summary>
	public void AddGeneralBattleMember(PktBattleInfo battle)
	{
		ClanUI.GeneralBattleMember item = new ClanUI.GeneralBattleMember(battle);
		if (!clanData.generalBattleMemberList.Contains(item))
		{
			clanData.generalBattleMemberList.Add(item);
		}
	}

	public ClanUI.GeneralBattleMember GetGeneralBattleMember(long battleKey)
	{
		if (clanData.generalBattleMemberList == null)
		{
			return null;
		}
		if (clanData.generalBattleMemberList.Count <= 0)
		{
			return null;
		}
		for (int i = 0; i < clanData.generalBattleMemberList.Count; i++)
		{
			if (clanData.generalBattleMemberList[i].battleKey == battleKey)
			{
				return clanData.generalBattleMemberList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the first general battle whose matchingUser list contains the given id.
	/// </summary>
	public ClanUI.GeneralBattleMember GetGeneralBattleMemberByUsn(long usn)
	{
		if (clanData.generalBattleMemberList == null)
		{
			return null;
		}
		if (clanData.generalBattleMemberList.Count <= 0)
		{
			return null;
		}
		for (int i = 0; i < clanData.generalBattleMemberList.Count; i++)
		{
			ClanUI.GeneralBattleMember generalBattleMember = clanData.generalBattleMemberList[i];
			for (int j = 0; j < generalBattleMember.matchingUser.Count; j++)
			{
				if (generalBattleMember.matchingUser[j] == usn)
				{
					return generalBattleMember;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Entries are matched by room number.
	/// </summary>
	public void RemoveGeneralBattleMember(PktBattleInfo battle)
	{
		for (int i = 0; i < clanData.generalBattleMemberList.Count; i++)
		{
			ClanUI.GeneralBattleMember generalBattleMember = clanData.generalBattleMemberList[i];
			if (generalBattleMember.roomNumber == battle.roomNumber)
			{
				clanData.generalBattleMemberList.Remove(generalBattleMember);
			}
		}
	}

	public ClanUI.ClanChatInfo getBattleChatInfo(long battleKey)
	{
		if (clanData.chatHistory == null)
		{
			return null;
		}
		if (clanData.chatHistory.Count <= 0)
		{
			return null;
		}
		for (int i = 0; i < clanData.chatHistory.Count; i++)
		{
			if (clanData.chatHistory[i].battleKey == battleKey)
			{
				return clanData.chatHistory[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Finds the donation message of the given member, or null when there is none.
	/// </summary>
	public ClanUI.ClanChatInfo GetDonationChatInfo(long usn)
	{
		if (clanData.donationHistory == null)
		{
			return null;
		}
		if (clanData.donationHistory.Count <= 0)
		{
			return null;
		}
		return clanData.donationHistory.Find((ClanUI.ClanChatInfo item) => item.messageType == ClanUI.MessageType.Chat_Donation && item.usn == usn);
	}

	/// <summary>
	/// Index of the first chat entry with the given type and sender, or -1 when there is none or
	/// the history is empty.
	/// </summary>
	public int GetClanChatInfoIndex(long usn, ClanUI.MessageType type)
	{
		if (clanData.chatHistory == null)
		{
			return -1;
		}
		if (clanData.chatHistory.Count <= 0)
		{
			return -1;
		}
		return clanData.chatHistory.FindIndex((ClanUI.ClanChatInfo item) => item.messageType == type && item.usn == usn);
	}

	/// <summary>
	/// Clears waitBattleInfo, then sets it to the first non-ended battle that includes the user. A
	/// stored waitBattleStartTime above 0 is copied onto it as the countdown start. The chat page
	/// is redrawn on both paths.
	/// </summary>
	public void CheckWaitFriendshipBattleProc(bool remove = false)
	{
		MainSystem.user.clanData.waitBattleInfo = null;
		ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
		for (int i = 0; i < clanData.clanBattleList.Count; i++)
		{
			if (CheckWaitFriendshipBattle(clanData.clanBattleList[i]) && clanData.clanBattleList[i].status != eBattleStatus.BatttleEnd)
			{
				MainSystem.user.clanData.waitBattleInfo = clanData.clanBattleList[i];
				if (MainSystem.user.clanData.waitBattleStartTime > 0)
				{
					MainSystem.user.clanData.waitBattleInfo.startCountDownTime = MainSystem.user.clanData.waitBattleStartTime;
				}
				if (clan != null && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
				{
					clan.clanChat.UpdateChat();
				}
				return;
			}
		}
		if (clan != null && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
		{
			clan.clanChat.UpdateChat();
		}
	}

	/// <summary>
	/// True only for a non-ended battle whose participant list includes this user's id.
	/// </summary>
	public bool CheckWaitFriendshipBattle(ClanUI.ClanBattleInfo battle)
	{
		if (battle == null)
		{
			return false;
		}
		if (battle.participants == null)
		{
			return false;
		}
		if (battle.status == eBattleStatus.BatttleEnd)
		{
			return false;
		}
		for (int i = 0; i < battle.participants.Count; i++)
		{
			if (battle.participants[i].usn == MainSystem.user.usn)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Blocked only when the highest tier is below CLAN_OPEN_TIER and the player has no clan; a
	/// player who already has a clan is always allowed.
	/// </summary>
	public bool IsCanJoinClan()
	{
		if (HighestTier < GameBridge.Setting.CLAN_OPEN_TIER && ClanId == 0)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns the stored clan-join induction value only in the lobby, without a clan, at or above
	/// the clan open tier and with a level below 3 in both factions. Every other case returns -1.
	/// </summary>
	public int GetClanInduction()
	{
		if (!(MainSystem.ui.current is Lobby))
		{
			return -1;
		}
		if (ClanId > 0)
		{
			return -1;
		}
		int induction = DraveLioDK.GetInt("Clan.JoinInduction");
		if (HighestTier >= GameBridge.Setting.CLAN_OPEN_TIER && HighLevel < 3)
		{
			return induction;
		}
		return -1;
	}

	private void CheckContentsInduction()
	{
	}

	/// <summary>
	/// The badge flag is set when bBadgeCount is true and the donation page is not open. It is
	/// always off for the player's own donation, which is also saved as the last donation. A new
	/// request from a member replaces their old one and moves its badge count. A progress update
	/// only changes the count, and a request is removed once it reaches cntMax.
	/// </summary>
	public void AddClanDonation(PktCardDonationInfo _donation, bool bBadgeCount = true)
	{
		ClanUI.ClanChatInfo removedChatInfo = null;
		ClanUI.ClanChatInfo addedChatInfo = null;
		ClanUI.ClanDonationInfo clanDonationInfo = clanData.donationList.Find((ClanUI.ClanDonationInfo item) => item.usn == _donation.usn);
		bool flag = false;
		ClanUI.Clan clan = MainSystem.ui.Get<ClanUI.Clan>();
		if (clan != null)
		{
			if (clan.CurrentPage != ClanUI.ClanUIPage.ClanDonation)
			{
				flag = bBadgeCount;
			}
		}
		else
		{
			flag = bBadgeCount;
		}
		if (_donation.usn == MainSystem.user.usn)
		{
			flag = false;
			clanData.SetLastDonationData(_donation);
		}
		if (clanDonationInfo != null)
		{
			if (_donation.cardDonationType == eCardDonationType.Card_Require)
			{
				if (flag && clanDonationInfo.bAlarmBadge)
				{
					MainSystem.alarm.AddClanDonationRequireNews(-1);
				}
				removedChatInfo = GetDonationChatInfo(clanDonationInfo.usn);
				clanData.donationList.Remove(clanDonationInfo);
				clanData.donationHistory.Remove(removedChatInfo);
				clanData.donationInfo.donation_list.RemoveAll((DonationInfo.Donation_List item) => item.usn == _donation.usn);
				ClanUI.ClanDonationInfo clanDonationInfo2 = new ClanUI.ClanDonationInfo(_donation);
				clanData.donationList.Add(clanDonationInfo2);
				addedChatInfo = new ClanUI.ClanChatInfo(_donation);
				clanData.donationHistory.Add(addedChatInfo);
				if (flag)
				{
					clanDonationInfo2.bAlarmBadge = true;
					MainSystem.alarm.AddClanDonationRequireNews();
				}
			}
			else
			{
				clanDonationInfo.cnt = _donation.totalCardCnt;
				if (clanDonationInfo.cnt >= clanDonationInfo.cntMax)
				{
					if (flag && clanDonationInfo.bAlarmBadge)
					{
						MainSystem.alarm.AddClanDonationRequireNews(-1);
					}
					removedChatInfo = clanData.donationHistory.Find((ClanUI.ClanChatInfo item) => item.messageType == ClanUI.MessageType.Chat_Donation && item.usn == _donation.usn);
					clanData.donationHistory.Remove(removedChatInfo);
					clanData.donationList.Remove(clanDonationInfo);
					clanData.donationInfo.donation_list.RemoveAll((DonationInfo.Donation_List item) => item.usn == _donation.usn);
				}
			}
		}
		else
		{
			ClanUI.ClanDonationInfo clanDonationInfo3 = new ClanUI.ClanDonationInfo(_donation);
			clanData.donationList.Add(clanDonationInfo3);
			addedChatInfo = new ClanUI.ClanChatInfo(_donation);
			clanData.donationHistory.Add(addedChatInfo);
			if (flag)
			{
				clanDonationInfo3.bAlarmBadge = true;
				MainSystem.alarm.AddClanDonationRequireNews();
			}
		}
		// On the open donation page, live updates patch the list with the removed or added entry,
		// or just redraw it. Bulk loads (bBadgeCount false) reload the whole page instead.
		if (MainSystem.ui.current as ClanUI.Clan is ClanUI.Clan clan2 && clan2.CurrentPage == ClanUI.ClanUIPage.ClanDonation)
		{
			if (bBadgeCount)
			{
				if (removedChatInfo != null)
				{
					clan2.clanDonation.RemoveChat(removedChatInfo);
				}
				if (addedChatInfo != null)
				{
					clan2.clanDonation.AddChat();
				}
				if (removedChatInfo == null && addedChatInfo == null)
				{
					clan2.clanDonation.UpdateChat();
				}
			}
			else
			{
				clan2.GetClanDonationProc(_GotoMyDonation: false);
			}
		}
	}

	/// <summary>
	/// Only requests whose initTimestamp is still after the current server time are added, and they
	/// are added without badges.
	/// </summary>
	public void AddClanDonationList(List<PktCardDonationInfo> _donationList)
	{
		for (int i = 0; i < _donationList.Count; i++)
		{
			if (_donationList[i].initTimestamp > TimerManager.currServerTime)
			{
				AddClanDonation(_donationList[i], bBadgeCount: false);
			}
		}
	}

	public ClanUI.ClanDonationInfo GetClanDonationInfo(long _usn)
	{
		if (clanData.donationList == null)
		{
			return null;
		}
		if (clanData.donationList.Count <= 0)
		{
			return null;
		}
		return clanData.donationList.Find((ClanUI.ClanDonationInfo item) => item.usn == _usn);
	}

	/// <summary>
	/// Invalid accounts use the stored tutorial unit as the leader. Otherwise slot 0 of the current
	/// deck gives the leader, and the first later non-empty slot whose card is a unique squad gives
	/// the unique card. If no deck is loaded, both stay 0.
	/// </summary>
	public void GetLeaderAndUniqueCardIdForLobby(out int _leaderCardId, out int _uniqueCardId)
	{
		_leaderCardId = 0;
		_uniqueCardId = 0;
		if (IsInvalid)
		{
			_leaderCardId = DraveLioDK.GetInt("Tutorial.UnitID");
		}
		else
		{
			if (DeckDataList.Count <= 0)
			{
				return;
			}
			DeckInfo currentDeckData = GetCurrentDeckData();
			_leaderCardId = currentDeckData[0].CardId;
			for (int i = 1; i < currentDeckData.Count; i++)
			{
				if (currentDeckData[i].CardId != 0)
				{
					CardProperty cardProperty = GameBridge.GetCardProperty(currentDeckData[i].CardId);
					if (cardProperty.IsUniqueSquad)
					{
						_uniqueCardId = cardProperty.CARD_ID;
						break;
					}
				}
			}
		}
	}

	private bool isShowStartedPopup;

	private bool isPlayRankGame;

	private long lastPromotionTime = -1L;

	public void SetPlayRankingGame()
	{
		isPlayRankGame = true;
	}

	/// <summary>
	/// Offers a starter package at most once per session, and only after a ranked game, with
	/// HighestTier between 2 and 4 and the common attendance event running. Both times are
	/// converted to dates from 1970-01-01, and null is returned when their Day values match.
	/// </summary>
	public ProductData GetStarterPackageData()
	{
		if (!isPlayRankGame)
		{
			return null;
		}
		if (isShowStartedPopup)
		{
			return null;
		}
		if (HighestTier < 2)
		{
			return null;
		}
		if (HighestTier > 4)
		{
			return null;
		}
		GameEventData.AttendanceData commonAttendance = GameEvent.CommonAttendance;
		if (commonAttendance == null)
		{
			return null;
		}
		if (!commonAttendance.IsOngoing())
		{
			return null;
		}
		if (lastPromotionTime == -1)
		{
			lastPromotionTime = DraveLioDK.GetLong("LAST_PROMOTION_GTIEM");
		}
		System.DateTime dateTime = new System.DateTime(1970, 1, 1);
		System.DateTime dateTime2 = dateTime.AddSeconds(TimerManager.currServerTime);
		System.DateTime dateTime3 = dateTime.AddSeconds(lastPromotionTime);
		if (dateTime2.Day == dateTime3.Day)
		{
			return null;
		}
		ProductData productData = null;
		// The package for the current faction is tried first and the other one second. The shown
		// time and the session flag are recorded even when both are sold out and null is returned.
		productData = ((CurrentFactionId != TeamType.Dark.ToInt()) ? CheckStarterPackage(1017) : CheckStarterPackage(1016));
		if (productData == null)
		{
			productData = ((CurrentFactionId != TeamType.Dark.ToInt()) ? CheckStarterPackage(1016) : CheckStarterPackage(1017));
		}
		DraveLioDK.SetLong("LAST_PROMOTION_GTIEM", TimerManager.currServerTime);
		isShowStartedPopup = true;
		return productData;
	}

	/// <summary>
	/// Null when the product is missing or its BuyCount has reached its Stock.
	/// </summary>
	private ProductData CheckStarterPackage(int id)
	{
		ProductData productData = MainSystem.shop.GetProductData(id);
		if (productData != null && productData.BuyCount >= productData.Stock)
		{
			productData = null;
		}
		return productData;
	}

	/// <summary>
	/// Returns the first owned card (count above 0) whose property TYPE is 100 and which is not the
	/// card in ChangingWildCard, in CardList order.
	/// </summary>
	public CardData GetKeepWildCard()
	{
		for (int i = 0; i < CardList.Count; i++)
		{
			if (CardList.GetAt(i).GetCount() > 0)
			{
				CardProperty cardProperty = GameBridge.GetCardProperty(CardList.GetAt(i).GetCardId());
				if (cardProperty != null && cardProperty.TYPE.Value == 100 && cardProperty.CARD_ID.Value != ChangingWildCard)
				{
					return CardList.GetAt(i);
				}
			}
		}
		return null;
	}

	public bool IsCardInInventory(int _cardId)
	{
		return CardList.ContainsKey(_cardId);
	}

	/// <summary>
	/// Returns null when the card is not owned or CardList has not been created yet.
	/// </summary>
	public CardData GetCard(int _cardId)
	{
		CardData value = null;
		CardList?.TryGetValue(_cardId, out value);
		return value;
	}

	/// <summary>
	/// Creates an unowned card before adding to its count. IsNeedCountMax is read before and after
	/// the add, so the deck-edit alarm fires only when the card newly crosses that state. A foil
	/// reward also records foil training for any matching training step that is already complete,
	/// once only.
	/// </summary>
	public void AddCard(IRewardCard _data)
	{
		CardData card = GetCard(_data.RewardCardId);
		if (card == null)
		{
			card = new CardData(_data.RewardCardId, 1, 0, 0);
			CardList[_data.RewardCardId] = card;
			MainSystem.alarm.DeckEdit.Check(card.GetCardId());
		}
		bool isNeedCountMax = card.IsNeedCountMax;
		card.AddCount(_data.RewardCount);
		card.SetFoilId(_data.RewardFoilId);
		MainSystem.alarm.Card.Add(card.GetCardId(), _data.RewardCount);
		if (!isNeedCountMax && card.IsNeedCountMax)
		{
			MainSystem.alarm.DeckEdit.Check(card.GetCardId(), 1);
		}
		MainSystem.alarm.CheckDeckNews();
		if (_data.RewardFoilId != 0)
		{
			List<LeaderTraining.LeaderTrainingProperty> leaderTrainingPropertyList = GameBridge.GetLeaderTrainingPropertyList(_data.RewardCardId);
			for (int i = 0; leaderTrainingPropertyList != null && i < leaderTrainingPropertyList.Count; i++)
			{
				LeaderTraining.LeaderTrainingProperty leaderTrainingProperty = leaderTrainingPropertyList[i];
				if (leaderTrainingProperty.FOIL_ITEM_ID == _data.RewardFoilId && LeaderTrainingCompleteData.Contains(leaderTrainingProperty.TRAINING_ID) && !LeaderTrainingCompleteData.Contains(leaderTrainingProperty.FOIL_TRAINING_ID))
				{
					LeaderTrainingCompleteData.Add(leaderTrainingProperty.FOIL_TRAINING_ID);
				}
			}
			MainSystem.alarm.CheckCollectionNews();
		}
	}

	public void AddCardList(IRewardCard[] _cardList)
	{
		if (_cardList != null)
		{
			for (int i = 0; i < _cardList.Length; i++)
			{
				AddCard(_cardList[i]);
			}
		}
	}

	/// <summary>
	/// The event must be ongoing with the matching coin, and the balance must cover the price;
	/// otherwise the matching popup is shown and the callback is not run.
	/// </summary>
	public void IsTokenPurchasable(int coin_id, long _price, Action _onValidEvent)
	{
		if (!GameEvent.Token.IsOngoing() || GameEvent.Token.CurrentEvent.CoinId != coin_id)
		{
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END_POP", _isCloseable: true);
		}
		else if ((double)GameEvent.Token.CurrentEvent.BalanceCoin < (double)_price)
		{
			MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_PURCHASE_FAIL", _isCloseable: true);
		}
		else
		{
			_onValidEvent();
		}
	}

	/// <summary>
	/// Runs the callback when the balance covers the price. If gold is short, the exchange popup is
	/// given the missing amount and the same callback, so the purchase continues after the
	/// exchange. For example, price 1500 with 1000 gold asks for 500. Cash shortfalls open the
	/// charge popup, and mileage shortfalls show a message.
	/// </summary>
	public void IsPurchasable(ProductPriceEnum _type, long _price, Action _onValidEvent)
	{
		switch (_type)
		{
		case ProductPriceEnum.Gold:
			if (Gold >= _price)
			{
				_onValidEvent();
				break;
			}
			ShopUI.ExchangePopup exchangePopup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.ExchangePopup>();
			exchangePopup.OnExchangeEvent += _onValidEvent;
			exchangePopup.UpdateUI(_price - Gold);
			break;
		case ProductPriceEnum.Cash:
			if (Cash >= _price)
			{
				_onValidEvent();
			}
			else
			{
				ShopUI.ChargePopup.Show(_type);
			}
			break;
		case ProductPriceEnum.Mileage:
			if (Mileage >= _price)
			{
				_onValidEvent();
			}
			else
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MILEAGESHOP_RM_SHORTAGE_POPUP_SUB", _isCloseable: true);
			}
			break;
		}
	}

	/// <summary>
	/// Daily supply terms with more than one day left (86400 seconds). Null when TermList does not
	/// exist yet.
	/// </summary>
	public BetterList<TermData> FindDailySupplyTermService()
	{
		if (TermList != null)
		{
			return TermList.Find((TermData _term) => _term.GoodsType == ProductEnum.DailySupply && IsTermActivated_OneDay(_term.GoodsId));
		}
		return null;
	}

	public TermData FindTermService(int _id)
	{
		TermData value = null;
		TermList?.TryGetValue(_id, out value);
		return value;
	}

	public long GetTermExpireTime(int _id)
	{
		TermData termData = FindTermService(_id);
		if (termData == null)
		{
			return 0L;
		}
		return termData.ExpireTime.Value;
	}

	/// <summary>
	/// Unknown terms have an expire time of 0, so their left time is negative and they count as
	/// inactive.
	/// </summary>
	public long GetTermLeftTime(int _id)
	{
		return GetTermExpireTime(_id) - TimerManager.currServerTime;
	}

	public bool IsTermActivated(int _id)
	{
		return GetTermLeftTime(_id) > 0;
	}

	public bool IsTermActivated_OneDay(int _id)
	{
		return GetTermLeftTime(_id) > 86400;
	}

	/// <summary>
	/// True if any daily supply term has not expired yet and its ExpireTime minus TermTime is more
	/// than 86400.
	/// </summary>
	public bool IsDailySupplyTermActivated()
	{
		if (TermList != null)
		{
			long currServerTime = TimerManager.currServerTime;
			Dictionary<int, TermData>.ValueCollection.Enumerator valueEnumerator = TermList.GetValueEnumerator();
			while (valueEnumerator.MoveNext())
			{
				TermData current = valueEnumerator.Current;
				if (current.GoodsType == ProductEnum.DailySupply && currServerTime < current.ExpireTime.Value && (current.ExpireTime.Value - current.TermTime.Value) > 86400)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// All premium booster product types check term 1. Daily supply applies the same expire and
	/// TermTime rule as IsDailySupplyTermActivated to its own term. Every other product checks the
	/// term with its product id.
	/// </summary>
	public bool IsTermActivated(IProductData _data)
	{
		ProductEnum productType = _data.ProductType;
		if (productType == ProductEnum.PremiumBooster || productType == ProductEnum.PremiumBoosterExtend || productType == ProductEnum.PremiumBoosterDisplay)
		{
			return IsTermActivated(1);
		}
		if (productType == ProductEnum.DailySupply)
		{
			TermData termData = FindTermService(_data.ProductId);
			if (termData == null)
			{
				return false;
			}
			if (TimerManager.currServerTime >= termData.ExpireTime)
			{
				return false;
			}
			return (termData.ExpireTime.Value - termData.TermTime.Value) > 86400;
		}
		return IsTermActivated(_data.ProductId);
	}

	/// <summary>
	/// TRADING and NON_CONNECT are set with a delay of 0. The other notifications use the stored
	/// pick-winner time, the free-reward countdown and the time left until the next day.
	/// </summary>
	public void SetLocalNotification()
	{
		long currServerTime = TimerManager.currServerTime;
		DraveLioDK.SetLocalNotification(LocalNotificationEnum.TRADING, 0L);
		DraveLioDK.SetLocalNotification(LocalNotificationEnum.NON_CONNECT, 0L);
		DraveLioDK.SetLocalNotification(LocalNotificationEnum.PICK_WINNER, DraveLioDK.GetLong("PickWinner.NotiTime") - currServerTime);
		DraveLioDK.SetLocalNotification(LocalNotificationEnum.FREE_PACK, Reward_v2.CalcFreeRewardLeftTime());
		DraveLioDK.SetLocalNotification(LocalNotificationEnum.RESET_REWARD_BOARD, TimeUtil.GetRemainNextDay());
	}

	/// <summary>
	/// Encodes each owned card of the chosen deck as cardId * 100 + level; for example, card 57 at
	/// level 4 becomes 5704. Leader ids are collected once per distinct leader across all decks.
	/// </summary>
	public void MakeCardList(out List<int> cardList, out List<int> leaderCardList, int wantDeckId)
	{
		cardList = new List<int>();
		leaderCardList = new List<int>();
		for (int i = 0; i < DeckIdList.Count; i++)
		{
			int num = DeckIdList[i];
			DeckInfo deckInfo = GetDeckInfo(num);
			int leaderCardID = deckInfo.LeaderCardID;
			if (num == wantDeckId)
			{
				for (int j = 0; j < deckInfo.Count; j++)
				{
					DeckData deckData = deckInfo[j];
					CardData card = GetCard(deckData.CardId);
					if (card != null)
					{
						cardList.Add(card.GetCardId() * 100 + card.GetLevel());
					}
				}
			}
			if (!leaderCardList.Contains(leaderCardID))
			{
				leaderCardList.Add(leaderCardID);
			}
		}
		// In 2vs2 and in modes 301 to 303, each card's level is replaced by the maximum level for
		// its grade. The card id is re-read from the encoded value first.
		BattleEnum mode = MainSystem.level.mode;
		bool num2 = mode == BattleEnum.On_2vs2 || ((int)mode >= 301 && (int)mode <= 303);
		if (!num2)
		{
			return;
		}
		for (int k = 0; k < cardList.Count; k++)
		{
			GameEntityProperty gameEntityProperty = new GameEntityProperty(cardList[k]);
			CardData card2 = MainSystem.user.GetCard(gameEntityProperty.CardId);
			CardProperty cardProperty = GameBridge.GetCardProperty(card2.GetCardId());
			cardList[k] = card2.GetCardId() * 100 + GameBridge.Setting.GetMaximumLevel((CardGradeEnum)cardProperty.GRADE.Value);
		}
	}

	/// <summary>
	/// Leader ids come from every local deck, but the card list comes from the reconnect deck entry
	/// whose usn equals MainSystem.usn. If no entry matches, the loop ends with j equal to the
	/// array length, and the error is logged with an empty card list.
	/// </summary>
	public void ReconnectMakeCardList(out List<int> cardList, out List<int> leaderCardList)
	{
		cardList = new List<int>();
		leaderCardList = new List<int>();
		for (int i = 0; i < DeckIdList.Count; i++)
		{
			int deckId = DeckIdList[i];
			int leaderCardId = GetLeaderCardId(deckId);
			if (!leaderCardList.Contains(leaderCardId))
			{
				leaderCardList.Add(leaderCardId);
			}
		}
		int j;
		for (j = 0; j < MainSystem.reconnect.deckinfo.Length; j++)
		{
			if (MainSystem.usn == MainSystem.reconnect.deckinfo[j].usn)
			{
				for (int k = 0; k < MainSystem.reconnect.deckinfo[j].cards.Length; k++)
				{
					cardList.Add(MainSystem.reconnect.deckinfo[j].cards[k]);
				}
				break;
			}
		}
		if (j == MainSystem.reconnect.deckinfo.Length)
		{
			Debug.LogError("Reconnect Card Usn is not mine.");
		}
	}

	/// <summary>
	/// Same encoding as MakeCardList, but without the maximum-level substitution for 2vs2 modes.
	/// </summary>
	public void MakeFCardList(out List<int> cardList, out List<int> leaderCardList, int wantDeckId)
	{
		cardList = new List<int>();
		leaderCardList = new List<int>();
		for (int i = 0; i < DeckIdList.Count; i++)
		{
			int num = DeckIdList[i];
			DeckInfo deckInfo = GetDeckInfo(num);
			int leaderCardID = deckInfo.LeaderCardID;
			if (num == wantDeckId)
			{
				for (int j = 0; j < deckInfo.Count; j++)
				{
					DeckData deckData = deckInfo[j];
					CardData card = GetCard(deckData.CardId);
					if (card != null)
					{
						cardList.Add(card.GetCardId() * 100 + card.GetLevel());
					}
				}
			}
			if (!leaderCardList.Contains(leaderCardID))
			{
				leaderCardList.Add(leaderCardID);
			}
		}
	}

	/// <summary>
	/// Needs a current deck to exist; GetCurrentDeckData returns null for an unknown deck id.
	/// </summary>
	public bool IsCurrentDeckContainsCard(int _cardId)
	{
		DeckInfo currentDeckData = GetCurrentDeckData();
		for (int i = 0; i < currentDeckData.Count; i++)
		{
			if (currentDeckData[i].CardId == _cardId)
			{
				return true;
			}
		}
		return false;
	}

	public int GetCurrentLeaderCardId()
	{
		return GetLeaderCardId(CurrentDeckId);
	}

	/// <summary>
	/// Indexes the dictionary directly, so an unknown deck id throws instead of returning a
	/// default.
	/// </summary>
	public int GetLeaderCardId(int _deckId)
	{
		return DeckDataList[_deckId].LeaderCardID;
	}

	/// <summary>
	/// Starts a valid account with empty decks, cards and rewards, replacing the existing
	/// collections rather than clearing them.
	/// </summary>
	public void InitDeckDataList(long _usn)
	{
		Usn = _usn;
		IsInvalid = false;
		DeckDataList = new Dictionary<int, DeckInfo>();
		DeckIdList = new List<int>();
		CardList = new ListMap<int, CardData>();
		RewardData = new UserRewardData();
	}

	/// <summary>
	/// True only when the dungeon's mission card is owned, is the leader of this deck, and the
	/// leader's owned level is at least requiredLevel. A null deck returns false.
	/// </summary>
	public bool HasMissionCard(DeckInfo deckInfo, int requiredLevel)
	{
		if (deckInfo == null)
		{
			return false;
		}
		if (MainSystem.user.CardList.ContainsKey(MainSystem.user.runeDungeon.dungeonInfo.mission_card_id) && MainSystem.user.runeDungeon.dungeonInfo.mission_card_id == deckInfo.LeaderCardID)
		{
			int num = (MainSystem.user.IsCardInInventory((int)deckInfo.LeaderCardProp.CARD_ID) ? MainSystem.user.GetCard((int)deckInfo.LeaderCardProp.CARD_ID).GetLevel() : 0);
			if (num >= requiredLevel)
			{
				return true;
			}
		}
		return false;
	}
}
