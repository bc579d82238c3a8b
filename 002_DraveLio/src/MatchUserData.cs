/*
 * Holds one matched player's name, clan, rank and deck for the match scene. It can be built from a
 * match packet, a deck-setting record, a player or AI record, or raw values. Deck entries pack id
 * * 100 + level, so 310507 is card 3105 at level 7, and cardId keeps only the id part.
 */
using System.Collections.Generic;
using static Util;

public struct MatchUserData
{
	/// <summary>
	/// Nickname and clan name are URL-decoded and the guest word is stripped from the nickname. The
	/// deck list is copied into a new array so the struct does not share the packet's list.
	/// </summary>
	public MatchUserData(PktMatchUserSimpleInfo info)
	{
		this.usn = info.usn;
		this.nickname = NickName.WithoutGuestWord(WWWHelper.UrlDecode(info.nick));
		this.clanNo = info.clanNo;
		this.clanGrade = info.clanMemberGrade;
		this.cardId = info.leaderCardId / 100;
		this.foilId = info.foilID;
		this.clanName = WWWHelper.UrlDecode(info.clanName);
		this.tierCode = info.tierCode;
		this.ranking = info.ladder_rank;
		this.elo = info.elo;
		this.decks = new int[info.deckinfo.Count];
		this.team = (TeamType)info.faction;
		for (int i = 0; i < info.deckinfo.Count; i++)
		{
			this.decks[i] = info.deckinfo[i];
		}
	}

	/// <summary>
	/// cardId comes from cards[0] even when that slot is zero. Two passes first count and then copy
	/// the positive entries in order, so {A, 0, B} becomes {A, B}.
	/// </summary>
	public MatchUserData(DeckSettingInfo info, string _clanName, int _tierCode, int _factionCode, int _elo, int _ranking)
	{
		this.usn = info.usn;
		this.nickname = string.Empty;
		this.clanNo = 0L;
		this.clanGrade = 0;
		this.cardId = (int)(info.cards[0] / 100);
		this.foilId = info.foil_id;
		this.clanName = WWWHelper.UrlDecode(_clanName);
		this.tierCode = _tierCode;
		this.ranking = _ranking;
		this.team = (TeamType)_factionCode;
		this.elo = _elo;
		int num = 0;
		for (int i = 0; i < info.cards.Length; i++)
		{
			if (info.cards[i] > 0)
			{
				num++;
			}
		}
		this.decks = new int[num];
		int num2 = 0;
		for (int i = 0; i < info.cards.Length; i++)
		{
			if (info.cards[i] > 0)
			{
				this.decks[num2] = info.cards[i];
				num2++;
			}
		}
	}

	public MatchUserData(PlayerData _info, int _foilId, AiInfoProperty _aiInfoProp, string _clanName)
	{
		this.usn = _info.usn;
		this.nickname = string.Empty;
		this.clanNo = 0L;
		this.clanGrade = 0;
		this.cardId = -1;
		this.foilId = _foilId;
		this.clanName = _clanName;
		this.decks = null;
		this.tierCode = 0;
		this.ranking = 0;
		this.elo = 0;
		// For an AI, the deck length is one plus the nonzero AI slots from 1 to DECK_LENGTH. Slot
		// 0 is the AI leader at the highest level for the grade of the player's own leader card,
		// and the other slots use level 1.
		if (_info.ai && _aiInfoProp != null)
		{
			DeckInfo currentDeckData = MainSystem.user.GetCurrentDeckData();
			int num = 1;
			for (int i = 1; i <= _aiInfoProp.DECK_LENGTH; i++)
			{
				if (_aiInfoProp.decks[i] != 0)
				{
					num++;
				}
			}
			this.decks = new int[num];
			CardProperty cardProperty = currentDeckData.LeaderCardProp;
			int maximumLevel = GameBridge.Setting.GetMaximumLevel((CardGradeEnum)cardProperty.GRADE.Value);
			this.decks[0] = _aiInfoProp.LEADERCARD_ID * 100 + maximumLevel;
			int num2 = 0;
			for (int i = 1; i < currentDeckData.Count; i++)
			{
				CardProperty cardProperty2 = GameBridge.GetCardProperty(currentDeckData[i].CardId);
				int maximumLevel2 = GameBridge.Setting.GetMaximumLevel((CardGradeEnum)cardProperty2.GRADE.Value);
				num2 += maximumLevel2;
			}
			num2 = UnityEngine.Mathf.RoundToInt((float)(num2 / (currentDeckData.Count - 1)));
			for (int i = 1; i < num; i++)
			{
				int maximumLevel3 = 1;
				this.decks[i] = _aiInfoProp.decks[i] * 100 + maximumLevel3;
			}
			this.cardId = _aiInfoProp.LEADERCARD_ID;
			this.nickname = _aiInfoProp.NAME;
		}
		else if (MainSystem.user.Usn == this.usn)
		{
			// For the local player, the current deck is copied with each card's owned level. Empty
			// slots stay 0.
			DeckInfo currentDeckData2 = MainSystem.user.GetCurrentDeckData();
			this.decks = new int[currentDeckData2.Count];
			for (int j = 0; j < currentDeckData2.Count; j++)
			{
				if (currentDeckData2[j].CardId != 0)
				{
					this.decks[j] = currentDeckData2[j].CardId * 100 + MainSystem.user.GetCard(currentDeckData2[j].CardId).GetLevel();
				}
			}
			this.cardId = currentDeckData2[0].CardId;
			this.nickname = _info.nickname;
		}
		// Team comes from the first deck entry; for example 120125 (card 1201 at level 25) / 100000
		// gives 1. When neither branch runs, decks is null here and the player's own team is kept.
		this.team = (this.decks != null) ? (TeamType)(this.decks[0] / 100000) : _info.team;
	}

	/// <summary>
	/// The card list is copied element by element; every other field is zeroed or emptied.
	/// </summary>
	public MatchUserData(long _usn, string _nickname, TeamType _teamType, int[] _cardList)
	{
		this.usn = _usn;
		this.nickname = _nickname;
		this.team = _teamType;
		this.decks = new int[_cardList.Length];
		for (int i = 0; i < this.decks.Length; i++)
		{
			this.decks[i] = _cardList[i];
		}
		this.clanNo = 0L;
		this.clanGrade = 0;
		this.cardId = 0;
		this.foilId = 0;
		this.clanName = string.Empty;
		this.ranking = 0;
		this.elo = 0;
		this.tierCode = 0;
	}

	public void SetCardData(List<int> deckInfo)
	{
		// The first entry is taken as the leader card; dividing by 100 drops the level to leave
		// the card id.
		this.cardId = deckInfo[0] / 100;
		this.decks = new int[deckInfo.Count];
		for (int i = 0; i < deckInfo.Count; i++)
		{
			this.decks[i] = deckInfo[i];
		}
	}

	public long usn;

	public string nickname;

	public long clanNo;

	public int clanGrade;

	public int cardId;

	public int foilId;

	public string clanName;

	public int ranking;

	public int elo;

	public int tierCode;

	public TeamType team;

	/// <summary>
	/// Only the constructors and SetCardData replace the array.
	/// </summary>
	public int[] decks { get; private set; }
}
