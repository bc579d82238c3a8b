/*
 * Fills one player's panel in the battle result popup: nickname, clan, top ranking, ladder tier,
 * score, leader card and deck cards, using the PlayerData together with the player's MatchUserData
 * entry. Deck values pack a card id and a level as id*100+level; for example, 12305 reads as card
 * 123 at level 5. Cards are made through GetCard, and clicks on them or on the leader fill a
 * shared tooltip that is handed to the parent popup, so SetParentPopup must be called before any
 * click. The TotalWar variant shows the whole deck and puts support cards in a grid of their own.
 */
using System;
using System.Collections.Generic;
using static Game;
using UnityEngine;
using UnityEngine.Serialization;

public class GameResultPlayerDeck : MonoBehaviour
{
	protected PlayerData data;
	protected IngameResultPopup parentPopup;
	public GameObject cardInfo_leaderGO;
	public FoilCardItem cardInfo_leaderFoilCard;
	public UISprite cardInfo_factionIcon;
	public UISprite cardInfo_unitGrade;
	public UILabel cardInfo_leaderLevel;
	public UIGrid cardInfo_cardsGrid;
	public SimpleCardItem cardInfo_cardPrefab;
	public CardLockItem cardInfo_cardLockPrefab;

	public UILabel[] nicknameLabel;
	public UILabel clanLabel;

	public TopRankingUI topRanking;
	public GameObject cardGroup;

	public UILabel towerDestroyLabel;
	public UILabel leaderKillLabel;

	public UILabel ToolTipLabel_Name;
	public UILabel ToolTipLabel_Desc;
	public GameObject ToolTipGO;

	[SerializeField] private UISprite tireIcon;
	[SerializeField] private UISprite tireGrade;

	protected int slotIndex;

	/// <summary>
	/// Reads data, so it only works after initData has run.
	/// </summary>
	public long PlayerUSN { get { return data.usn; } }

	public virtual void initData(PlayerData _data, int _slotIndex, TeamType winnerTeam, List<RankingInfo> _afterTopRankingInfo)
	{
		data = _data;
		slotIndex = _slotIndex;
		var info = GameBridge.GetCardProperty(data.cardId);

		clanLabel.text = StringTable.Get("CLAN_NOT");


		for (int i = 0; i < nicknameLabel.Length; i++)
		{
			nicknameLabel[i].text = data.nickname.ToString();
		}

		InitTopRank(_afterTopRankingInfo);

		for (int i = 0; i < MainSystem.matchUserList.Count; i++)
		{
			if (MainSystem.matchUserList[i].usn == _data.usn)
			{
				MatchUserData m = MainSystem.matchUserList[i];
				tireIcon.gameObject.SetActive(MainSystem.level.mode.IsLadderMode());
				tireGrade.gameObject.SetActive(MainSystem.level.mode.IsLadderMode());
				if (MainSystem.level.mode.IsLadderMode())
				{
					// tierCode packs the tier and the grade as tier*100+grade; for example, 304
					// gives tier 3, grade 4.
					tireIcon.spriteName = StringTable.GetTierSprite(m.tierCode / 100);
					tireGrade.spriteName = StringTable.GetTierGradeSprite(m.tierCode / 100, m.tierCode % 100);
				}	
			}
		}

		MatchUserData? userMaybe;
		if (!MainSystem.GetMatchUserData(data.usn, out userMaybe))
		{
			// Without match data the panel stops here, and the score, leader card and deck stay
			// unset.
			return;
		}

		towerDestroyLabel.text = data.score.DestroyTower.ToString();
		leaderKillLabel.text = data.score.KillCount.ToString();

		cardInfo_leaderFoilCard.SetPortraitA(info.CARD_ID, userMaybe.Value.foilId);
		cardInfo_factionIcon.spriteName = StringTable.GetEraSprite2(info.ERA);
		var gradeColor = MainSystem.config.GetGradeColor(info.GRADE);
		cardInfo_unitGrade.gradientBottom = gradeColor.GradientBottom;
		cardInfo_unitGrade.gradientTop = gradeColor.GradientTop;

		// Entry 0 is the leader, so the leader's level is its low two digits.
		cardInfo_leaderLevel.text = (userMaybe.Value.decks[0] % 100).ToString();

		if (userMaybe.Value.clanName != null && userMaybe.Value.clanName.Length > 0)
			clanLabel.text = userMaybe.Value.clanName;

		int[] decks = new int[userMaybe.Value.decks.Length];
		Array.Copy(userMaybe.Value.decks, decks, decks.Length);
		// Only entries 1 onward are sorted, which keeps the leader at index 0. The order is higher
		// GRADE first; on equal grade, a smaller packed value comes first, which means by card id
		// and then by level.
		Array.Sort(decks, 1, decks.Length - 1, Comparer<int>.Create((item1, item2) =>
		{
			var item1info = GameBridge.GetCardProperty(item1 / 100);
			var item2info = GameBridge.GetCardProperty(item2 / 100);

			if (item2info.GRADE.Value == item1info.GRADE.Value)
			{
				return item1.CompareTo(item2);
			}

			return item2info.GRADE.Value.CompareTo(item1info.GRADE.Value);
		}));

		// Every slot from 1 up to CARD_IN_DECK_MAX_COUNT-1 gets an item. For example, with a max
		// of 8 and 5 deck entries, slots 1–4 show cards and slots 5–7 show locks labelled 6, 7 and
		// 8.
		for (int i = 1; i < MainSystem.CARD_IN_DECK_MAX_COUNT; i++)
		{
			if (i < decks.Length)
			{
				var simple = GetCard(decks[i] / 100, decks[i] % 100);
				simple.transform.parent = cardInfo_cardsGrid.transform;
				simple.transform.localPosition = Vector3.zero;
				simple.transform.localScale = new Vector3(0.55f, 0.55f, 1.0f);
				NGUITools.MarkParentAsChanged(simple.gameObject);

				simple.SetActive(true);
				cardInfo_cardsGrid.AddChild(simple.transform);
			}
			else
			{
				var simple = ResourceManager.Instantiate(cardInfo_cardLockPrefab);
				simple.transform.parent = cardInfo_cardsGrid.transform;
				simple.transform.localPosition = Vector3.zero;
				simple.transform.localScale = new Vector3(0.55f, 0.55f, 1.0f);
				simple.UpdateSimpleUI(i + 1);
				NGUITools.MarkParentAsChanged(simple.gameObject);
				cardInfo_cardsGrid.AddChild(simple.transform);
			}
		}
		cardInfo_cardsGrid.Reposition();
	}

	protected void InitTopRank(List<RankingInfo> _afterTopRankingInfo)
    {
		// If no match entry has this usn, the default struct is used, which has a zero usn and a
		// zero ranking.
		MatchUserData matchUser = new MatchUserData();
		for (int i = 0; i < MainSystem.matchUserList.Count; i++)
		{
			if (data.usn == MainSystem.matchUserList[i].usn)
			{
				matchUser = MainSystem.matchUserList[i];
				break;
			}
		}

		// Training shows a ranking only on the local player's panel, taken from the user profile;
		// the other panels hide it.
		if (MainSystem.level.mode == BattleEnum.Off_Training)
		{
			if (matchUser.usn == MainSystem.user.Usn)
			{
				topRanking.UpdateUI(MainSystem.user.Ranking);
			}
			else
			{
				topRanking.gameObject.SetActive(false);
			}
		}
		else if (MainSystem.level.mode == BattleEnum.On_1vs1)
		{
			// In 1vs1 the local player sees the change from the pre-match ranking to the new one.
			// For other players, a single entry shows their pre-match ranking, and two or more
			// entries show their new ranking. A null list changes nothing.
			if (_afterTopRankingInfo != null && matchUser.usn == MainSystem.user.Usn)
			{
				for (int i = 0; i < _afterTopRankingInfo.Count; i++)
				{
					if (_afterTopRankingInfo[i].usn == MainSystem.user.Usn)
					{
						topRanking.UpdateChangeRankUI(matchUser.ranking, _afterTopRankingInfo[i].ranking);
						break;
					}
				}
			}
			else if (_afterTopRankingInfo != null && _afterTopRankingInfo.Count == 1)
            {
				topRanking.UpdateUI(matchUser.ranking);
			}
			else if (_afterTopRankingInfo != null && _afterTopRankingInfo.Count >= 2)
			{
				for (int j = 0; j < _afterTopRankingInfo.Count; j++)
                {
					if(_afterTopRankingInfo[j].usn == matchUser.usn)
                    {
						topRanking.UpdateUI(_afterTopRankingInfo[j].ranking);
						break;
                    }
                }
            }
		}
		else
		{
			topRanking.UpdateUI(matchUser.ranking);
		}
	}

	/// <summary>
	/// The card is returned inactive under this panel with its click handler attached; the caller
	/// re-parents and activates it.
	/// </summary>
	public SimpleCardItem GetCard(int _cardId, int _cardLevel)
	{
		var simple = ResourceManager.Instantiate(cardInfo_cardPrefab);
		simple.SetActive(false);
		simple.transform.parent = transform;
		simple.OnClickEvent += OnCardClick;
		simple.UpdateUI(_cardId);
		simple.UpdateLevelUI(_cardLevel);
		return simple;
	}

	public void OnClickLeaderCard()
	{
		// The tooltip text comes from the string keys CARD_{id} and CARD_TIP_{id}, and the tooltip
		// is placed at the clicked card.
		ToolTipLabel_Name.text = StringTable.Get(string.Format("CARD_{0}", data.cardId));
		ToolTipLabel_Desc.text = StringTable.Get(string.Format("CARD_TIP_{0}", data.cardId));

		var pos = cardInfo_leaderGO.transform.position;
		ToolTipGO.transform.position = pos;

		parentPopup.SetCurrentToolTip(ToolTipGO);
	}

	private void OnCardClick(SimpleCardItem _card)
	{
		ToolTipLabel_Name.text = StringTable.Get(string.Format("CARD_{0}", _card.CardId));
		ToolTipLabel_Desc.text = StringTable.Get(string.Format("CARD_TIP_{0}", _card.CardId));

		var pos = _card.transform.position;
		ToolTipGO.transform.position = pos;

		parentPopup.SetCurrentToolTip(ToolTipGO);
	}

	public void SetParentPopup(IngameResultPopup popup)
	{
		parentPopup = popup;
	}
}


/// <summary>
/// Unlike the base panel, it sorts the whole deck with no leader kept in place, shows no tier,
/// score or leader card, and sends support-type cards to gridSupportCard.
/// </summary>
public class GameResultPlayerDeck_TotalWar : GameResultPlayerDeck
{
	[SerializeField] private UIGrid gridSupportCard;
	
	public override void initData(PlayerData _data, int _slotIndex, TeamType winnerTeam, List<RankingInfo> _afterTopRankingInfo)
	{
		data = _data;
		slotIndex = _slotIndex;
		var info = GameBridge.GetCardProperty(data.cardId);

		clanLabel.text = StringTable.Get("CLAN_NOT");

		for (int i = 0; i < nicknameLabel.Length; i++)
		{
			nicknameLabel[i].text = data.nickname.ToString();
		}

		InitTopRank(_afterTopRankingInfo);
		
		MatchUserData? userMaybe;
		if (!MainSystem.GetMatchUserData(data.usn, out userMaybe))
		{
			return;
		}

		if (userMaybe.Value.clanName != null && userMaybe.Value.clanName.Length > 0)
			clanLabel.text = userMaybe.Value.clanName;

		int[] decks = new int[userMaybe.Value.decks.Length];
		Array.Copy(userMaybe.Value.decks, decks, decks.Length);
		// Same ordering as the base class (higher GRADE first, then smaller packed value), applied
		// here to all entries.
		Array.Sort(decks, (item1, item2) => {
			var item1info = GameBridge.GetCardProperty(item1 / 100);
			var item2info = GameBridge.GetCardProperty(item2 / 100);

			if (item2info.GRADE.Value == item1info.GRADE.Value) {
				return item1.CompareTo(item2);
			}

			return item2info.GRADE.Value.CompareTo(item1info.GRADE.Value);
		});

		for (int i = 0; i < decks.Length; i++)
		{
			var cardId = decks[i] / 100;
			var cardLevel = decks[i] % 100;
			var info2 = GameBridge.GetCardProperty(cardId);
			UIGrid targetGrid = cardInfo_cardsGrid;
			// The card's TYPE decides the grid: support cards go to gridSupportCard, and all
			// others go to the main grid.
			if(((GameEntityMajorType)info2.TYPE.Value).IsTotalWarSupportCard())
			{
				targetGrid = gridSupportCard;
			}
			var simple = GetCard(cardId, cardLevel);
			simple.transform.parent = targetGrid.transform;
			simple.transform.localPosition = Vector3.zero;
			simple.transform.localScale = new Vector3(0.55f, 0.55f, 1.0f);
			NGUITools.MarkParentAsChanged(simple.gameObject);

			simple.SetActive(true);
			targetGrid.AddChild(simple.transform);
		}

		// Both grids are repositioned because cards can be added to either one.
		cardInfo_cardsGrid.Reposition();
		gridSupportCard.Reposition();
	}
}
