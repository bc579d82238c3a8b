/*
 * Drives the rune-dungeon deck edit screen. On Awake it reads the current dungeon group's schedule
 * and its list of difficulty levels. It then creates hidden inventory card items for the dungeon's
 * faction, loads the stored deck for that faction into deckInfo and builds every panel. Card items
 * sit in two pools keyed by card id and are reused across refreshes. The inventory list is rebuilt
 * by a coroutine tracked in invenCoroutine, and any new rebuild stops the running one first.
 * Dragging a card onto a deck slot builds a new deck array that only takes effect once the server
 * accepts it. The play buttons buy extra plays, use clear tickets or start a battle on a random
 * stage, and an OldDataHash error resyncs the data and returns to the lobby.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Button handlers, server callbacks and coroutines share the fields below, and UpdateData rebuilds
/// them all from MainSystem.user.runeDungeon.
/// </summary>
public class RuneDungeonDeckEdit : SceneUIRoot
{
	#region 변수

	/// <summary>
	/// Inventory item id counted for the clear-ticket label, the toggle check in
	/// OnToggle_ClearTicket and the before/after values logged in OnClick_BattleStart.
	/// </summary>
	private const int CLEAR_TICKET_ITEM_ID = 10301;

	// 상단 정보
	[Header("Title")]
	public UILabel factionLabel;
	public UISprite factionImg;
	public UILabel dungeonTitleLabel;
	public UILabel dungeonDescLabel;
	public UILabel clearTicketLabel;
	public UILabel tooltipLabel;

	// 퀘스트 카드
	[Header("MissionCard")]
	public CardItem missionCard;

	// 시너지 카드
	[Header("SynergyCard")]
	public DeckItem synergyCard;
	public UILabel leaderNameLabel;
	public UILabel synergyRequirementLabel;
	public UISprite synergyCheckSprite;

	// 보상
	[Header("Reward")]
	public RuneItem rewardItemPrefab;
	public GoodsItem goodsItemPrefab;
	public UIGrid rewardGrid;
	/// <summary>
	/// UpdateRestrictRange indexes this by a drop's EQUIP_VALUE minus one, so it needs as many
	/// entries as the largest EQUIP_VALUE among EQUIP drops.
	/// </summary>
	public UILabel[] rewardRangeLabel;
	public UILabel rewardDescLabel;
	public UISprite rewardEraSprite;

	[SerializeField, Header("CardList")]
	private UIScrollView invenCardScroll;
	[SerializeField]
	private UIGrid invenCardkGrid;
	[Header("Deck")]
	public UILabel deckCostLabel;
	public Transform leaderCard;
	public UIGrid deckGrid;
	public CardItem cardPrefab;
	public UIPanel dragPanel;
	public AudioClip changeSe;

	// 상단 버튼 영역 (플레이 버튼)
	[Header("PlayButton")]
	public GameObject playGroup;
	public UILabel playCountLabel;				// 남은 플레이 횟수
	public GameObject chargeGroup;				// 충전하기 버튼
	public GameObject clearTicketGroup;
	public GameObject clearTicket;				// 클리어티켓 체크

	// 난이도
	[Header("Difficulity")]
	public UILabel difficulityLabel; //현재 난이도
	public GameObject difficulityLeft; // ◀버튼
	public GameObject difficulityRight; // ▶버튼

	// 덱 편집 탭
	[Header("DeckEdit")]
	public UITweener deckEditBlock;
	public GameObject centerBlock;

	// 스윕 버튼
	public GameObject onEditButton;
	public GameObject offEditButton;

	// 필터 스프라이트
	public DeckSortFilter sortFilter;

	/// <summary>
	/// True while the deck edit block is open. OnFallbackPress also reads it to choose which swipe
	/// direction toggles the block.
	/// </summary>
	private bool deckEditmodeToggle;

	[Header("EraEdit")]
	public UISprite[] EraIcon;
	public UIToggle EraChangeBtnToggle;
	public UILabel EraPageLabel;
	public UILabel EraSkillTitle;
	public UIToggle EraEffectToggle;

	[Header("Faction Texture")]
	public UITexture[] factionBgTexture;

	private CardEraEnum eraEnum;
	/// <summary>
	/// Set in InitData from the dungeon group; UpdateUI and OnApplyTooltipText read its
	/// DUNGEON_GROUP_ID for the title, description and tooltip text.
	/// </summary>
	private RuneDungeonData.Schedule scheduleData;
	/// <summary>
	/// Card lifted into dragPanel. It is non-null only between SelectCard and DeselectCard.
	/// </summary>
	private CardItem dragging;
	/// <summary>
	/// Parent the dragged card had before SelectCard moved it; DeselectCard puts the card back
	/// under it.
	/// </summary>
	private Transform draggingParent;
	/// <summary>
	/// Card whose press scale tween is running. StopTouchTween clears it only on an immediate stop.
	/// </summary>
	private CardItem pressed;
	/// <summary>
	/// Difficulty entries of the current dungeon group in table order; dungeonIdOrder indexes into
	/// this list.
	/// </summary>
	private List<RuneDungeonData.List> listDatas;
	private int dungeonIdOrder;
	private int requiredMissionLevel;
	private bool toggleUseClearTicket;
	/// <summary>
	/// Set by UpdateSynergyRequirement and passed to the clear-ticket popup and to the play log.
	/// </summary>
	private bool hasSynergyCard;
	/// <summary>
	/// The inventory rebuild that is running, or null when none is. OnCardPress ignores presses
	/// while it is set, so no card can be dragged during a rebuild.
	/// </summary>
	private Coroutine invenCoroutine;

	/// <summary>
	/// Derived from the schedule's era in InitData. It stays Unknown if the dungeon info or the
	/// schedule is missing. It selects both the stored deck array and the faction of the pooled
	/// cards.
	/// </summary>
	private TeamType teamType = TeamType.Unknown;
	/// <summary>
	/// Working copy of the deck. Slot 0 acts as the leader: UpdateDeckList checks availability
	/// against deckInfo[0] and AddPlayerData uses deckCards[0] as the hero.
	/// </summary>
	private DeckInfo deckInfo = new DeckInfo();
	/// <summary>
	/// Pooled inventory card items keyed by card id. LoadCardResource fills it, and
	/// UpdateInvenCardUI and FindAvailableCard iterate its keys.
	/// </summary>
	private Dictionary<int, CardItem> invenCardDic = new Dictionary<int, CardItem>();
	/// <summary>
	/// A separate pool for deck slots, so the same card id can have both an inventory item and a
	/// deck item at once.
	/// </summary>
	private Dictionary<int, CardItem> deckCardDic = new Dictionary<int, CardItem>();
	private List<RuneDungeonData.Drop> dropData = new List<RuneDungeonData.Drop>();
	private List<CardProperty> uniqueCardList = new List<CardProperty>();

	/// <summary>
	/// The order matters. InitData sets teamType and listDatas, which LoadCardResource and
	/// UpdateDifficulty need, and LoadCardResource fills the pool before UpdateUI starts the
	/// inventory rebuild.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		InitData();
		LoadCardResource();
		UpdateData();
	}

	protected override IEnumerator Start()
	{
		yield return StartCoroutine(base.Start());
	}

	/// <summary>
	/// If the app pauses mid-drag, the dragged card gets a released press and the inventory scroll
	/// position and clip offset go back to zero.
	/// </summary>
	private void OnApplicationPause(bool _isPaused)
	{
		if (_isPaused && dragging != null)
		{
			dragging.OnPress(false);

			invenCardScroll.transform.localPosition = Vector3.zero;
			invenCardScroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Back navigation fades to the rune dungeon lobby while the scope keeps camera events
	/// disabled.
	/// </summary>
	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		using (DisableCameraEventScope.Lock())
			yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.RuneDungeonLobby));
	}

	public override void Fadein()
	{
		base.Fadein();

		MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
	}

	/// <summary>
	/// Also subscribes the swipe handlers to UICamera's global press and drag events; OnDestroy
	/// removes them. Each early return leaves the later fields (scheduleData, teamType, listDatas,
	/// dungeonIdOrder) at their previous values.
	/// </summary>
	private void InitData()
	{
		toggleUseClearTicket = false;

		deckEditmodeToggle = false;
		offEditButton.SetActive(!deckEditmodeToggle);
		onEditButton.SetActive(deckEditmodeToggle);

		UICamera.onPress += OnFallbackPress;
		UICamera.onDrag += OnFallbackDrag;

		sortFilter.SetActive(false);
		sortFilter.Initialize(UpdateSortEvent);

		var dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
		if (dungeonInfo == null)
			return;

		scheduleData = GameBridge.GetRuneDungeonSchedule(dungeonInfo.dungeon_group_id);
		if (scheduleData == null)
			return;

		eraEnum = (CardEraEnum) scheduleData.DUNGEON_ERA.Value;
		teamType = eraEnum.ConvertTeamType();

		listDatas = GameBridge.GetRuneDungeonList_ByGroupId(dungeonInfo.dungeon_group_id);
		if (listDatas == null)
			return;

		requiredMissionLevel = 0;
		// Finds where the user's current dungeon id sits in the group list. If the id is absent,
		// dungeonIdOrder keeps its old value, which is 0 on the first run.
		for (int i = 0; i < listDatas.Count; i++)
		{
			if (listDatas[i].DUNGEON_ID == MainSystem.user.runeDungeon.dungeonId)
			{
				dungeonIdOrder = i;
				// Chooses a mission level from dungeonId % 99, e.g. id 101 gives 101 % 99 = 2 and
				// so DUNGEON_MISSION_LEVEL_2. UpdateSynergyRequirement later recomputes the value
				// from dungeonIdOrder.
				switch (MainSystem.user.runeDungeon.dungeonId % 99)
				{
				case 1:
					requiredMissionLevel = GameBridge.Setting.DUNGEON_MISSION_LEVEL_1;
					break;
				case 2:
					requiredMissionLevel = GameBridge.Setting.DUNGEON_MISSION_LEVEL_2;
					break;
				case 3:
					requiredMissionLevel = GameBridge.Setting.DUNGEON_MISSION_LEVEL_3;
					break;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Creates one hidden inventory item for each owned card of the dungeon's faction. It skips
	/// null data, duplicate ids, wild cards and disabled cards.
	/// </summary>
	private void LoadCardResource()
	{
		for (int i = 0; i < MainSystem.user.CardList.Count; i++)
		{
			var cardData = MainSystem.user.CardList.GetAt(i);
			if (cardData == null || cardData.CardProp == null)
				continue;

			if (invenCardDic.ContainsKey(cardData.GetCardId()))
				continue;

			// 레이드, 퀘스트 대결 제한 카드 제외
			if (cardData.CardProp.IsWildCard || cardData.CardProp.IsDisabled)
				continue;
			// 덱카드가 아닌 카드들 미리 로드
			if (cardData.CardProp.FACTION.Value != teamType.ToInt())
				continue;

			GetInvenCardItem(cardData.GetCardId()).SetActive(false);
		}
	}

	/// <summary>
	/// Also runs again after server resyncs, in OnAttandanceReward and after a failed deck save, to
	/// reload the stored deck and redraw.
	/// </summary>
	private void UpdateData()
	{
		//UpdateInfo
		UpdateRewardInfo();

		// UpdateDeck
		var deckNoList = default(int[]);
		// Only Dark and Light have stored decks. Any other team leaves deckNoList null and adds
		// nothing to deckInfo.
		if (teamType == TeamType.Dark)
			deckNoList = MainSystem.user.runeDungeon.deckInfo.dark_deck;
		else if (teamType == TeamType.Light)
			deckNoList = MainSystem.user.runeDungeon.deckInfo.light_deck;

		if (deckNoList != null)
		{
			for (int i = 0; i < deckNoList.Length; i++)
				deckInfo.Add(i, deckNoList[i]);
		}

		// UpdateUI
		UpdateUI();

		// Difficluty
		UpdateDifficulty();
	}

	/// <summary>
	/// Refreshes every panel from MainSystem.user.runeDungeon. It is also the callback after
	/// topping up cash and after a card is leveled up or decomposed from its popup.
	/// </summary>
	public void UpdateUI()
	{
		var dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
		var playInfo = MainSystem.user.runeDungeon.playInfo;

		var dungeonList = GameBridge.GetRuneDungeonList(MainSystem.user.runeDungeon.dungeonId);

		factionLabel.text = string.Format(StringTable.Get("DUNGEON_TITLE_QUEST_ERA"), StringTable.GetEra(dungeonList.DUNGEON_ERA.Value));
		// Shows the sprite of the opposite faction (InverseTeam of teamType).
		factionImg.spriteName = StringTable.GetFactionSprite2(TeamTypeExtension.ToInt(teamType.InverseTeam()));

		switch (teamType)
		{
			case TeamType.Dark:
				{
					factionBgTexture[0].gameObject.SetActive(true);
					factionBgTexture[1].gameObject.SetActive(false);
				}
				break;
			case TeamType.Light:
				{
					factionBgTexture[0].gameObject.SetActive(false);
					factionBgTexture[1].gameObject.SetActive(true);
				}
				break;
			default:
				{
					factionBgTexture[0].gameObject.SetActive(true);
					factionBgTexture[1].gameObject.SetActive(false);
				}
				break;
		}

		dungeonTitleLabel.text = StringTable.GetRuneDungeonTitle(scheduleData.DUNGEON_GROUP_ID);
		dungeonDescLabel.text = StringTable.GetRuneDungeonDesc(scheduleData.DUNGEON_GROUP_ID);

		clearTicketLabel.text = string.Format("{0}", InventorySystem.Common.GetItemCount(CLEAR_TICKET_ITEM_ID));
		clearTicket.SetActive(toggleUseClearTicket);

		synergyCard.UpdateLeaderUI(dungeonInfo.mission_card_id);

		// Turns off the collider on the synergy card preview so it takes no touch input.
		BoxCollider2D _collider = synergyCard.GetComponent<BoxCollider2D>();
		if(_collider != null) _collider.enabled = false;
		leaderNameLabel.text = StringTable.GetCardName(dungeonInfo.mission_card_id);

		rewardDescLabel.text = string.Format(StringTable.Get("DUNGEON_TITLE_OBTAIN_GRADE"), StringTable.GetEra(dungeonList.DUNGEON_ERA.Value), StringTable.Get("RUNE_TEXT_RUNE"));
		rewardEraSprite.spriteName = StringTable.GetEraSprite(dungeonList.DUNGEON_ERA.Value);

		// Inven
		if (invenCoroutine != null)
			StopCoroutine(invenCoroutine);
		// A full refresh plays intro tweens and resets the scroll to its origin.
		invenCoroutine = StartCoroutine(UpdateInvenCardUI(true, true));

		// Deck
		UpdateDeckUI(true);

		// Sort
		sortFilter.UpdateSortUI(deckInfo.LeaderCardProp.FACTION.Value);

		if (IsChargePlayTicket() == false)
		{
			playGroup.SetActive(true);
			clearTicketGroup.SetActive(true);

			chargeGroup.SetActive(false);

			// Remaining plays = free amount - plays used + cash purchases. Example: amount 5,
			// play_count 5, use_cash_count 1 gives 1, so the play buttons show.
			playCountLabel.text = string.Format(StringTable.Get("DUNGEON_TEXT_REMAIN"), GameBridge.Setting.DUNGEON_PLAY_AMOUNT - MainSystem.user.runeDungeon.playInfo.play_count + playInfo.use_cash_count);
		}
		else
		{
			playGroup.SetActive(false);
			clearTicketGroup.SetActive(false);

			chargeGroup.SetActive(true);
		}
	}

	private void UpdateRewardInfo()
	{
	}

	/// <summary>
	/// Price of the next extra play: a base price plus one step for each play past the free amount.
	/// Example: base 50, step 10, amount 5, play_count 7 gives 50 + 2 * 10 = 70.
	/// </summary>
	int CalcPlayableCash()
	{
		var playInfo = MainSystem.user.runeDungeon.playInfo;
		return GameBridge.Setting.DUNGEON_PLAY_ADD_BASE + (playInfo.play_count - GameBridge.Setting.DUNGEON_PLAY_AMOUNT) * GameBridge.Setting.DUNGEON_PLAY_ADD;
	}

	/// <summary>
	/// Returns true when the remaining play count, computed as in UpdateUI, is zero or below;
	/// callers then show the charge button in place of the play buttons.
	/// </summary>
	bool IsChargePlayTicket()
	{
		var playInfo = MainSystem.user.runeDungeon.playInfo;
		if ((GameBridge.Setting.DUNGEON_PLAY_AMOUNT - playInfo.play_count + playInfo.use_cash_count) > 0)
			return false;

		return true;
	}

	private bool IsUsedCard(int _cardId)
	{
		return deckInfo.Contains(_cardId);
	}

	/// <summary>
	/// Hides each pooled card that is in the deck or rejected by the filter. It sorts the rest by
	/// grade, then cost, then card id, then reparents and refreshes them in that order. _isInit
	/// resets the scroll first.
	/// </summary>
	private IEnumerator UpdateInvenCardUI(bool _isNeedAnimation, bool _isInit)
	{
		if (_isInit)
		{
			invenCardScroll.DisableSpring();
			invenCardScroll.transform.localPosition = Vector3.zero;
			invenCardScroll.GetComponent<UIPanel>().clipOffset = Vector2.zero;
		}

		var _cardPropertys = new List<CardProperty>();

		//Set Inventory UI
		foreach (var item in invenCardDic)
		{
			if (IsUsedCard(item.Key) || !sortFilter.IsViewbyFilter(GameBridge.GetCardProperty(item.Key)))
			{
				item.Value.gameObject.SetActive(false);
				continue;
			}

			_cardPropertys.Add(GameBridge.GetCardProperty(item.Value.CardId));
		}

		Func<CardProperty, CardProperty, int> _compareFirst = CardProperty.CompareGrade;
		Func<CardProperty, CardProperty, int> _compareSecond = CardProperty.CompareCost;

		_cardPropertys.Sort(
			(_a, _b) =>
			{
				var _compare = 0;
				if (_compare == 0) _compare = _compareFirst(_a, _b);
				if (_compare == 0) _compare = _compareSecond(_a, _b);
				if (_compare == 0) _compare = CardProperty.CompareCardId(_a, _b);

				return _compare;
			});

		for (int i = 0; i < _cardPropertys.Count; i++)
		{
			//Update Inventory Card
			var _property = _cardPropertys[i];
			var _card = GetInvenCardItem(_property.CARD_ID);

			_card.SetActive(true);
			// The name starts with the sort code letter; e.g. a grade-3 card 2015 that is neither
			// leader nor bound to the leader is named "C_2015".
			_card.name = string.Format("{0}_{1}", GetCardSortCode(_property), _card.CardId);
			var dragScrollView = _card.GetComponent<UIDragScrollView>();
			if (dragScrollView != null)
				dragScrollView.scrollView = invenCardScroll;

			// -1 in DeckId and SlotId marks an item as outside the deck.
			_card.DeckId = -1;
			_card.SlotId = -1;

			if (_card.transform.parent != invenCardkGrid.transform)
			{
				_card.transform.parent = invenCardkGrid.transform;
				_card.transform.localScale = Vector3.one;
				NGUITools.MarkParentAsChanged(_card.gameObject);
			}

			//카드 보유 상태 UI 업데이트
			var hasCard = MainSystem.user.IsCardInInventory(_card.CardId);

			// Unique cards show as restricted unless bound to the current leader.
			_card.UpdateRestrictUI(_card.IsUnique && !(deckInfo.LeaderCardID == _card.Bound));
			_card.UpdateSelectUI(false);
			_card.UpdateDragUI(false);
			_card.UpdateNotFoundUI(!hasCard, true);
			_card.UpdateAvailableBaseEraUIProc(false);

			if (_isNeedAnimation)
			{
				_card.PlayIntroTween();
			}

			// Repositions the grid and yields a frame when i is 0, 5, 10 and so on. invenCoroutine
			// stays set until the loop ends, so presses stay blocked across those frames.
			if ((i % 5) == 0)
			{
				invenCardkGrid.Reposition();
				yield return null;
			}
		}

		invenCardkGrid.Reposition();

		_cardPropertys.Clear();
		invenCoroutine = null;
	}

	private void UpdateDeckUI(bool _isNeedAnimation)
	{
		UpdateDeckCost();
		UpdateEraUI();

		//SetEnableForDeckCard
		foreach (var card in deckCardDic.Values)
			card.gameObject.SetActive(false);

		//Set Deck UI
		var beginEraID = -1;
		{
			eraSetInfo = MainSystem.user.EraSkillData.GetEarSetInfo(deckInfo.LeaderCardProp.ERA);
			if (eraSetInfo != null && eraSetInfo.CurPage.isEnableEraEffect)
			{
				beginEraID = deckInfo.LeaderCardProp.ERA;
			}
		}

		for (int i = 0; i < deckInfo.Count; i++)
		{
			var deckData = deckInfo[i];
			var card = GetDeckCardItem(deckData.CardId);

			// DeckId 0 marks an item as a deck slot, unlike the -1 of inventory items.
			card.DeckId = 0;
			card.SlotId = deckData.SlotId;
			card.name = string.Format("{0}", card.SlotId);

			// The leader goes under the leaderCard transform, every other card under deckGrid.
			// Position and scale reset only when the parent changes.
			Transform parent = (!card.IsLeader) ? deckGrid.transform : leaderCard;
			if (card.transform.parent != parent)
			{
				card.transform.parent = parent;
				card.transform.localPosition = Vector3.zero;
				card.transform.localScale = Vector3.one;
				NGUITools.MarkParentAsChanged(card.gameObject);
			}

			card.UpdateSelectUI(false);
			card.UpdateNotFoundUI(false, true);
			card.UpdateAvailableUniqueUI(false);

			CardData cardData = MainSystem.user.GetCard(deckData.CardId);
			bool isAvailableEra = (beginEraID == cardData.CardProp.ERA);
			card.UpdateAvailableBaseEraUIProc(isAvailableEra);
			card.UpdateRestrictUI(false);

			card.SetActive(true);

			if (_isNeedAnimation)
			{
				card.PlayIntroTween();
			}

			card.UpdateAvailableStartEraUIProc(isAvailableEra);
		}

		UpdateSynergyRequirement();

		deckGrid.Reposition();
	}

	/// <summary>
	/// Shows the average unit cost rounded to one decimal, or 0 for an empty deck. Example: costs
	/// 3, 4 and 4 give 11 / 3 = 3.67, shown as 3.7.
	/// </summary>
	private void UpdateDeckCost()
	{
		int _cost = 0;
		for (int i = 0; i < deckInfo.Count; i++)
		{
			CardProperty _card = GameBridge.GetCardProperty(deckInfo[i].CardId);
			_cost += _card.UNIT_COST;
		}

		double _avg = (deckInfo.Count <= 0) ? 0 : Math.Round(_cost / (float)deckInfo.Count, 1);
		deckCostLabel.text = string.Format("{0}", _avg);
	}

	/// <summary>
	/// Seconds each set-skill title stays before RotateDescSetLabel flips to the next one.
	/// </summary>
	[SerializeField,Header("세트 효과 텍스트 회전")] private float rotateDescTime = 3f;
	/// <summary>
	/// Multiplier on the flip speed of 90 degrees per second.
	/// </summary>
	[SerializeField] private float rotationSpeed = 3f;
	private List<int> enableSkillList = new List<int>();
	/// <summary>
	/// Returns 0 when rotateIndex is past the end, for example when the list is empty.
	/// </summary>
	private int CurEnableSkillID => enableSkillList.Count > rotateIndex ? enableSkillList[rotateIndex] : 0; 
	private int rotateIndex = 0;

	Coroutine CoRotateDescSetLabel = null;
	/// <summary>
	/// Runs while two or more skills are listed. Every rotateDescTime it advances rotateIndex,
	/// wrapping to 0, and flips the title about X. It turns from 0 to 90, swaps the text at -270
	/// (the same angle as 90), then turns back to 0. With rotationSpeed 3 each half turns at 270
	/// degrees per second, about 1/3 s.
	/// </summary>
	IEnumerator RotateDescSetLabel()
	{
		while (enableSkillList.Count > 1)
		{
			yield return new WaitForSeconds(rotateDescTime);
			
			if (rotateIndex + 1 >= enableSkillList.Count)
				rotateIndex = 0;
			else
				rotateIndex++;

			var _setInfo = GameBridge.GetSetGroupBySkillID(CurEnableSkillID);

			if (_setInfo != null)
			{
				var target = 90f;
				var value = 0.0f;
				while (!value.Approximately(90))
				{
					value = Mathf.MoveTowardsAngle(value, target, 90f * TimerManager.deltaTime * rotationSpeed);
					EraSkillTitle.cachedTransform.eulerAngles = new Vector3(value, 0,0);
					yield return null;
				}

				EraSkillTitle.cachedTransform.eulerAngles = new Vector3(-270, 0, 0);
				EraSkillTitle.text = $"[c][FFBB00]{StringTable.Get(_setInfo.RUNE_SET_TEXT_KEY)}[-][/c]";

				target = 0f;
				value = -270;
				while (!value.Approximately(0))
				{
					value = Mathf.MoveTowardsAngle(value, target, 90f * TimerManager.deltaTime * rotationSpeed);
					EraSkillTitle.cachedTransform.eulerAngles = new Vector3(value, 0,0);
					yield return null;
				}
			}
		}
	}

	/// <summary>
	/// Page count for the leader's era: 1 plus add_slot_count.
	/// </summary>
	int eraPageNumMax;
	EraSkill.EraSetInfo eraSetInfo = null;

	/// <summary>
	/// Stops the previous title rotation before rebuilding, so only one rotation runs. The page
	/// button toggle is on only with more than one page. Only skill ids above zero are listed. The
	/// title and the effect toggle are set when at least one skill exists.
	/// </summary>
	private void UpdateEraUI()
	{
		//Update Era Name & Icon Color
		{
			if (CoRotateDescSetLabel!= null)
				StopCoroutine(CoRotateDescSetLabel);

			var leaderCardProp = GameBridge.GetCardProperty(deckInfo.LeaderCardID);
			eraSetInfo = MainSystem.user.EraSkillData.GetEarSetInfo(leaderCardProp.ERA);
			eraPageNumMax = 1 + eraSetInfo.add_slot_count;

			EraChangeBtnToggle.Set(eraPageNumMax != 1, true);

			for (int i = 0; i < EraIcon.Length; ++i)
				EraIcon[i].spriteName = StringTable.GetEraSprite(leaderCardProp.ERA);
			EraPageLabel.text = string.Format(StringTable.Get("RUNE_TEXT_PAGE"), eraSetInfo.CurPageNo);
			NGUITools.SetActiveSelf(EraPageLabel.gameObject, true);

			rotateIndex = 0;
			enableSkillList.Clear();
			for (int i = 0; i < eraSetInfo.CurPage.apply_set_skill.Length; i++)
			{
				if (eraSetInfo.CurPage.apply_set_skill[i] > 0)
				{
					enableSkillList.Add(eraSetInfo.CurPage.apply_set_skill[i]);
				}
			}

			var isEnableEra = CurEnableSkillID != 0;

			if (isEnableEra)
			{
				EraSkillTitle.cachedTransform.eulerAngles = Vector3.zero;
				EraSkillTitle.text = $"[c][FFBB00]{StringTable.Get(GameBridge.GetSetGroupBySkillID(CurEnableSkillID).RUNE_SET_TEXT_KEY)}[-][/c]";
			}
			EraEffectToggle.value = isEnableEra;

			if (enableSkillList.Count > 1)
			{
				CoRotateDescSetLabel = StartCoroutine(RotateDescSetLabel());
			}
		}
	}

	/// <summary>
	/// Used after deck changes: rebuilds without intro tweens and keeps the current scroll
	/// position.
	/// </summary>
	private void UpdateDeckAndInvenUI()
	{
		if (invenCoroutine != null)
			StopCoroutine(invenCoroutine);
		invenCoroutine = StartCoroutine(UpdateInvenCardUI(false, false));
		UpdateDeckUI(false);
	}

	/// <summary>
	/// Callback from the sort filter. It scrolls back to the origin but plays no intro tween.
	/// </summary>
	private void UpdateSortEvent()
	{
		// A running rebuild is stopped before the new one starts.
		if (invenCoroutine != null)
			StopCoroutine(invenCoroutine);
		invenCoroutine = StartCoroutine(UpdateInvenCardUI(false, true));
	}

	/// <summary>
	/// Returns the pooled item for a card id; creation and event wiring happen once. The UI refresh
	/// runs on every call, so calling it again also updates a card's level, count and training
	/// display.
	/// </summary>
	private CardItem GetInvenCardItem(int _cardId)
	{
		CardItem _card = null;
		if (invenCardDic.TryGetValue(_cardId, out _card) == false)
		{
			_card = invenCardDic[_cardId] = ResourceManager.Instantiate<CardItem>(cardPrefab);
			_card.SetActive(false);
			_card.transform.parent = transform;
			_card.OnClickEvent += OnCardClick;
			_card.OnPressEvent += OnCardPress;
			_card.OnLongPressEvent += OnCardLongPress;
		}

		var cardData = MainSystem.user.GetCard(_cardId);

		_card.UpdateUI(_cardId, cardData, CardInfoEnum.DECKEDIT_CARD_KNOWN);
		_card.UpdateLevelUI(cardData);
		_card.UpdateCountUI(cardData);

		var training = MainSystem.user.GetTrainingStep(_cardId);
		_card.UpdateTrainingUI(training);

		return _card;
	}

	/// <summary>
	/// Deck-slot counterpart of GetInvenCardItem, with its own pool in deckCardDic.
	/// </summary>
	private CardItem GetDeckCardItem(int _cardId)
	{
		CardItem _card = null;
		if (deckCardDic.TryGetValue(_cardId, out _card) == false)
		{
			_card = deckCardDic[_cardId] = ResourceManager.Instantiate<CardItem>(cardPrefab);
			_card.SetActive(false);

			_card.transform.parent = transform;
			_card.OnClickEvent += OnCardClick;
			_card.OnPressEvent += OnCardPress;
			_card.OnLongPressEvent += OnCardLongPress;
		}

		var cardData = MainSystem.user.GetCard(_cardId);

		_card.UpdateUI(_cardId, cardData, CardInfoEnum.DECKEDIT_CARD_KNOWN);
		_card.UpdateLevelUI(cardData);
		_card.UpdateCountUI(cardData);

		var training = MainSystem.user.GetTrainingStep(_cardId);
		_card.UpdateTrainingUI(training);

		return _card;
	}

	/// <summary>
	/// Rank letter for card names: A for a leader, B for a unique card bound to the current leader,
	/// C, D and E for grades 3, 2 and 1, and F for anything else.
	/// </summary>
	private string GetCardSortCode(CardProperty _property)
	{
		if (_property.IsLeader)
			return "A";
		if (_property.IsUnique && _property.BOUND.Value == deckInfo.LeaderCardID)
			return "B";
		if (_property.GRADE.Value == 3)
			return "C";
		if (_property.GRADE.Value == 2)
			return "D";
		if (_property.GRADE.Value == 1)
			return "E";
		return "F";
	}

	public void OnApplyTooltipText()
	{
		if(tooltipLabel != null) tooltipLabel.text = StringTable.GetRuneDungeonInfo(scheduleData.DUNGEON_GROUP_ID);
	}
	#endregion

	#region Era
	/// <summary>
	/// Opens the rune set list popup for the current deck.
	/// </summary>
	public void OnClick_EraHelp() //룬 세트 설명
	{
		var _popup = MainSystem.ui.main.Popup.CreatePopup<EraSkillListPopup>();
		_popup.UpdateUI(deckInfo);
	}

	public void OnClick_SortMenu()
	{
		sortFilter.SetActive(!sortFilter.IsActive);
	}

	public void OnClick_Left()
	{
	}

	public void OnClick_Right()
	{
	}

	public void OkCrystalhBuyAction()
	{
	}
	#endregion

	#region 덱 변경
	/// <summary>
	/// Changes the page locally before the request, wrapping page 1 to eraPageNumMax. On success it
	/// takes the server's current_slot_info_no and rebuilds the era and deck views.
	/// </summary>
	public void OnClick_EraPageLeft()
	{
		if (eraSetInfo.CurPageNo <= 1)
			eraSetInfo.CurPageNo = eraPageNumMax;
		else
			eraSetInfo.CurPageNo--;

		WWWHelper.RuneChangeCurrentPageNo(eraSetInfo.era_id, eraSetInfo.CurPageNo, (_response) =>
		{
			if (WWWError.IsSuccess(_response))
			{
				eraSetInfo.CurPageNo = _response.current_slot_info_no;
				UpdateEraUI();
				UpdateDeckUI(false);
				return true;
			}

			return false;
		});
	}

	/// <summary>
	/// Wraps from the last page to 1; e.g. with 3 pages, page 3 becomes 1. The server reply then
	/// decides the final page.
	/// </summary>
	public void OnClick_EraPageRight()
	{
		if (eraSetInfo.CurPageNo >= eraPageNumMax)
			eraSetInfo.CurPageNo = 1;
		else
			eraSetInfo.CurPageNo++;

		WWWHelper.RuneChangeCurrentPageNo(eraSetInfo.era_id, eraSetInfo.CurPageNo, (_response) =>
		{
			if (WWWError.IsSuccess(_response))
			{
				eraSetInfo.CurPageNo = _response.current_slot_info_no;
				UpdateEraUI();
				UpdateDeckUI(false);
				return true;
			}

			return false;
		});
	}

	public void OnClick_SynergyGuide()
	{
		MainSystem.ui.main.Popup.CreatePopup<RuneDungeonSynergyGuidePopup>();
	}

	/// <summary>
	/// Passes the leader's era id to the RuneGrow scene through the static startEraID. If the
	/// leader property or era info is missing, the old static value stays.
	/// </summary>
	public void OnClick_RuneGrow()
	{
		var leaderCardProp = GameBridge.GetCardProperty(deckInfo.LeaderCardID);
		if (leaderCardProp != null)
		{
			var eraInfo = MainSystem.user.EraSkillData.GetEarSetInfo(leaderCardProp.ERA);
			if (eraInfo != null)
			{
				RuneGrow.startEraID = eraInfo.era_id;
			}
		}

		MainSystem.RunSystemCoroutine(MainSystem.LoadNextSceneAync(SceneEnum.RuneGrow.ToString(), string.Empty));
	}
	#endregion

	#region 게임 플레이 버튼
	/// <summary>
	/// Acts only when no plays remain. If the user has less cash than the price, it opens the cash
	/// shop and refreshes the UI afterwards. Otherwise it asks for confirmation, then buys a play
	/// and copies the returned counters and balances.
	/// </summary>
	public void OnClick_Charge()
	{
		if (IsChargePlayTicket() == false)
			return;

		int needCash = CalcPlayableCash();

		if (needCash > MainSystem.user.Cash)
		{
			ShopUI.ChargePopup.Show(ProductPriceEnum.Cash, () => { UpdateUI(); });
			return;
		}

		MainSystem.ui.main.Popup.CreatePopup<AlertPricePopup>()
			.UpdateUI(
				StringTable.Get("DUNGEON_ADDITIONAL_PLAY_TITLE"),
				StringTable.Get("DUNGEON_ADDITIONAL_PLAY_DESC"),
				ProductPriceEnum.Cash,
				StringTable.GetNumber("N0", needCash),
				() =>
				{
					WWWHelper.Dungeonbuyplayticket(needCash, (res) =>
					{
						if (WWWError.IsSuccess(res))
						{
							MainSystem.user.runeDungeon.playInfo.play_count = res.play_info.play_count;
							MainSystem.user.runeDungeon.playInfo.add_reward_play_count = res.play_info.add_reward_play_count;
							MainSystem.user.runeDungeon.playInfo.use_cash_count = res.play_info.use_cash_count;
							MainSystem.user.Gold = res.balance_gold;
							MainSystem.user.Cash = res.balance_cash;
							MainSystem.user.Mileage = res.balance_mileage;

							playCountLabel.text = string.Format(StringTable.Get("DUNGEON_TEXT_REMAIN"), GameBridge.Setting.DUNGEON_PLAY_AMOUNT - res.play_info.play_count + res.play_info.use_cash_count);

							// Recomputes from the updated counters to switch between the play
							// buttons and the charge button.
							var isChargeable = IsChargePlayTicket();
							playGroup.SetActive(!isChargeable);
							clearTicketGroup.SetActive(!isChargeable);
							chargeGroup.SetActive(isChargeable);
							return true;
						}
						// 서버 데이터 갱신 필요
						else if (WWWError.IsError(res, WWWError.OldDataHash))
						{
							MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("DUNGEON_NOTICE_CHANGE"), true, RequestSyncDungeonInfo);
							return true;
						}

						return false;
					});
				});
	}

	/// <summary>
	/// With the clear-ticket toggle on, this opens the clear-ticket popup and resets the toggle
	/// instead of starting a battle.
	/// </summary>
	public void OnClick_BattleStart()
	{
		if (toggleUseClearTicket)
		{
			var popup = MainSystem.ui.main.Popup.CreatePopup<RuneDungeonUseClearticketPopup>();
			popup.SetHasSynergyCard(hasSynergyCard);
			popup.SetUpdateCallback(this);
			ResetCheckClearTicket();
			return;
		}

		// Set level
		var dungeonId = MainSystem.user.runeDungeon.dungeonId;
		var dungeonList = GameBridge.GetRuneDungeonList(dungeonId);
		var dungeonStages = GameBridge.GetRuneDungeonStageList(dungeonId);

		// Random Stage
		int randomIndex = UnityEngine.Random.Range(0, dungeonStages.Count);

		// Eras 2 and below use Off_Rune_AT; higher eras use Off_Rune.
		if (dungeonList.DUNGEON_ERA.Value <= 2)
			MainSystem.level.SetMode(BattleEnum.Off_Rune_AT);
		else
			MainSystem.level.SetMode(BattleEnum.Off_Rune);

		//Check Full
		if (InventorySystem.CheckRuneInventoryFull())
			return;

		// Balances before the request, kept for the play log.
		var beforeCash = MainSystem.user.Cash;
		var beforeGold = MainSystem.user.Gold;
		var beforeClearTicketCount = InventorySystem.Common.GetItemCount(CLEAR_TICKET_ITEM_ID);

		// An extra play, one at or past the free amount, sends the CalcPlayableCash price; a free
		// play sends 0.
		bool isExtraPlay = MainSystem.user.runeDungeon.playInfo.play_count >= GameBridge.Setting.DUNGEON_PLAY_AMOUNT;
		int payCashAtStart = (isExtraPlay && CalcPlayableCash() > 0) ? CalcPlayableCash() : 0;

		WWWHelper.GamestartForPve(dungeonStages[randomIndex].DUNGEON_STAGE_ID, (int)RewardContents.Rune_Dungeon, payCashAtStart, (res) => {
			if (WWWError.IsSuccess(res))
			{
				// Clears the existing player and match user data, then adds this user's deck
				// before the level loads.
				UnitManager.PlayerDatas.Clear();
				MainSystem.ClearMatchUser();
				AddPlayerData();

				NMLogSender.CombatDataQuestPlay(
					dungeonStages[randomIndex].DUNGEON_STAGE_ID,
					dungeonId,
					hasSynergyCard,
					MainSystem.user.runeDungeon.playInfo.play_count,
					beforeCash,
					beforeCash - res.balance_cash,
					res.balance_cash,
					beforeGold,
					beforeGold - res.balance_gold,
					res.balance_gold,
					CLEAR_TICKET_ITEM_ID,
					beforeClearTicketCount,
					res.balance_ticket);

				MainSystem.RunSystemCoroutine(NextRuneGameLoadLevel(dungeonStages[randomIndex].DUNGEON_STAGE_ID));
				return true;
			}

			// 서버 데이터 갱신 필요
			else if (WWWError.IsError(res, WWWError.OldDataHash))
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("DUNGEON_NOTICE_CHANGE"), true, RequestSyncDungeonInfo);
				return true;
			}

			return false;
		});
	}

	public void ResetCheckClearTicket()
	{
		toggleUseClearTicket = false;
		clearTicket.SetActive(toggleUseClearTicket);
	}

	/// <summary>
	/// Turning the toggle on needs at least one clear ticket; turning it off always works.
	/// </summary>
	public void OnToggle_ClearTicket()
	{
		if(toggleUseClearTicket == false && InventorySystem.Common.GetItemCount(CLEAR_TICKET_ITEM_ID) <= 0)
		{
			MainSystem.ui.main.Popup.CreateToast(StringTable.Get("DUNGEON_NOTICE_NONE_CLEARTICKET"));
			return;
		}
		
		toggleUseClearTicket = !toggleUseClearTicket;
		clearTicket.SetActive(toggleUseClearTicket);
	}
	#endregion

	#region 카드 버튼 이벤트
	/// <summary>
	/// Owned cards open the popup in the rune dungeon mode and unowned ones in the unknown mode.
	/// Decomposing or leveling a card redraws the whole UI, and the card's alarm badge is cleared.
	/// </summary>
	private void OnCardClick(CardItem _cardItem)
	{
		var cardInfo = MainSystem.ui.main.Popup.CreatePopup<CardCommandPopup>();
		cardInfo.UpdateUI(_cardItem, MainSystem.user.IsCardInInventory(_cardItem.CardId) ? CardInfoEnum.RUNEDUNGEON_DECKEDIT : CardInfoEnum.DECKEDIT_CARD_UNKNOWN);

		cardInfo.leaderTraining.OnDecompose += _cardID =>
		{
			UpdateUI();
		};

		cardInfo.cardInfo.OnLevelUpEvent += (level, count) =>
		{
			UpdateUI();
		};

		MainSystem.alarm.Card.Clear(_cardItem.CardId);
		_cardItem.UpdateBadgeUI(0);
	}

	/// <summary>
	/// Ignores area-restricted cards, presses during an inventory rebuild and cards already in the
	/// deck, so only inventory cards can start a drag. The handlers are removed before being added
	/// so each is attached once.
	/// </summary>
	private void OnCardPress(CardItem _cardItem)
	{
		if (_cardItem.IsAreaRestrictToggle())
			return;
		if (invenCoroutine != null)
			return;
		if (IsUsedCard(_cardItem.CardId))
			return;

		_cardItem.OnDragEvent -= OnCardDrag;
		_cardItem.OnDragEvent += OnCardDrag;
		_cardItem.OnReleaseEvent -= OnCardRelease;
		_cardItem.OnReleaseEvent += OnCardRelease;

		pressed = _cardItem;
		pressed.UpdateSelectUI(true);
		pressed.UpdateAvailableUniqueUI(false);
		pressed.UpdateAvailableBaseEraUIProc(false);
		pressed.UpdateAvailableStartEraUIProc(false);
		// A looping yoyo scale to 1.1 over 0.5 s marks the press until StopTouchTween kills it.
		pressed.transform.DOScale(1.1f, 0.5f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
	}

	private void OnCardLongPress(CardItem _cardItem)
	{
	}
	#endregion

	#region 카드 드래그 : 덱 구성 제어
	/// <summary>
	/// Passed to Util.CardDrag.IsDragThreshold_Up to decide when a press becomes a drag.
	/// </summary>
	[SerializeField]
	private float dragThreshold_Ratio = 0.13f;

	/// <summary>
	/// Lifts the card once the upward threshold is passed, and the lifted card then follows the
	/// touch. Without a lift, a horizontal total movement over 10 pixels counts as scrolling and
	/// the press tween stops.
	/// </summary>
	private void OnCardDrag(CardItem _card, Vector2 _delta)
	{
		if (dragging == null)
		{
			if (Util.CardDrag.IsDragThreshold_Up(dragThreshold_Ratio))
			{
				SelectCard(_card);
			}
		}

		if (dragging != null)
		{
			dragging.transform.position = UICamera.currentCamera.ScreenToWorldPoint(UICamera.currentTouch.pos);
		}
		else if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 10f)
		{
			StopTouchTween(false);
		}
	}

	/// <summary>
	/// Detaches the drag handlers, so another press must reattach them. A release without a lift
	/// only shows the unique-card markers.
	/// </summary>
	private void OnCardRelease(CardItem _card)
	{
		StopTouchTween(false);

		_card.OnDragEvent -= OnCardDrag;
		_card.OnReleaseEvent -= OnCardRelease;

		if (dragging == null)
		{
			if (_card.IsUnique)
				_card.UpdateAvailableUniqueUI(true);

			return;
		}

		int _fromCardId = 0;
		int _toCardId = 0;

		// The dragged card's collider is off, so the hovered object is whatever lies under the
		// touch.
		var _hitObject = UICamera.hoveredObject;

		if (_hitObject != null)
		{
			var _hitCard = _hitObject.GetComponent<CardItem>();
			if (_hitCard != null)
			{
				// An inventory card dropped on a deck card gives from = dragged and to = hit. A
				// deck card dropped on an inventory card swaps the roles, so from is always the
				// incoming card. Any other case leaves both ids at 0.
				if (deckInfo.Contains(_hitCard.CardId))
				{
					if (deckInfo.Contains(dragging.CardId) == false)
					{
						_toCardId = _hitCard.CardId;
						_fromCardId = dragging.CardId;
					}
				}
				else
				{
					if (deckInfo.Contains(dragging.CardId))
					{
						_toCardId = dragging.CardId;
						_fromCardId = _hitCard.CardId;
					}
				}
			}
		}

		DeselectCard();

		// 0 means no swap was found. Both views are redrawn to put the cards back in place.
		if (_fromCardId == 0 || _toCardId == 0)
		{
			UpdateDeckAndInvenUI();
		}
		else
		{
			UpdateDeckList(_fromCardId, _toCardId);
		}

		_card.UpdateDragUI(false);
	}

	/// <summary>
	/// Checks locally first: the incoming card must be outside the deck, owned and available for
	/// deckInfo[0]'s leader, and a leader may only replace a leader. Any failure only redraws.
	/// </summary>
	private void UpdateDeckList(int _fromCardId, int _toCardId)
	{
		var cardFrom = GameBridge.GetCardProperty(_fromCardId);
		var cardTo = GameBridge.GetCardProperty(_toCardId);
		var leaderProp = GameBridge.GetCardProperty(deckInfo[0].CardId);
		if (deckInfo.Contains(_fromCardId)
			|| !MainSystem.user.IsCardInInventory(_fromCardId)
			|| !cardFrom.IsAvailable(leaderProp)
			|| cardFrom.IsLeader != cardTo.IsLeader
		)
		{
			UpdateDeckAndInvenUI();
			return;
		}

		// Sends the full new deck with the faction. On success the returned deck replaces the
		// stored one and deckInfo reloads from the team's array. On failure an alert shows the
		// result code, then the dungeon info is refetched and UpdateData runs.
		WWWHelper.DungeonPlayDeckUpdate(GetUpdatedDeckList(_fromCardId, _toCardId), teamType.ToInt(), _response =>
		{
			if(WWWError.IsSuccess(_response))
			{
				MainSystem.user.runeDungeon.deckInfo = _response.dungeon_deck_info;
				deckInfo.UpdateDeckList(teamType == TeamType.Dark ? MainSystem.user.runeDungeon.deckInfo.dark_deck : MainSystem.user.runeDungeon.deckInfo.light_deck );
				UpdateDeckAndInvenUI();
				AudioManager.PlaySFX2D(changeSe, AudioLoopType.NonLoop);
				return true;
			}
			// 덱 저장 실패 토스트 및 데이터 요청
			else
			{
				MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("SHOP_MSG_FAIL_6"), _response.resultCode), false, () =>
				{
					// 데이터 요청
					WWWHelper.GetDungeonInfo((_res) =>
					{
						if (WWWError.IsSuccess(_res))
						{
							MainSystem.user.runeDungeon.SetData(_res.play_info, _res.dungeon_deck_info, _res.dungeon_info, _res.schedule_info);
							UpdateData();
							return true;
						}

						return false;
					});
				});
				return true;
			}
		});
	}

	/// <summary>
	/// Disables the inventory scroll and stops the press tween at once. It moves the card into
	/// dragPanel with its collider off and clipping disabled, then marks deck slots that cannot
	/// take it.
	/// </summary>
	private void SelectCard(CardItem _select)
	{
		invenCardScroll.enabled = false;
		StopTouchTween(true);
		draggingParent = _select.transform.parent;
		dragging = _select;
		dragging.UpdateDragUI(true);
		dragging.transform.parent = dragPanel.transform;
		dragging.GetComponent<Collider2D>().enabled = false;
		pressed = dragging;

		pressed.transform.DOScale(1f, 0.1f).SetEase(Ease.Linear);
		CustomClippingChild.SetEnable(dragging, false);
		NGUITools.MarkParentAsChanged(dragging.gameObject);

		// RestrictDeckCards
		UpdateRestrictMyDeckUI();
	}

	/// <summary>
	/// Unity's bool conversion on dragging is false for null. The scroll view is re-enabled in
	/// every case.
	/// </summary>
	private void DeselectCard()
	{
		if (dragging)
		{
			dragging.GetComponent<Collider2D>().enabled = true;
			dragging.transform.parent = draggingParent;
			CustomClippingChild.SetEnable(dragging, true);
			NGUITools.MarkParentAsChanged(dragging.gameObject);
			dragging = null;
		}

		invenCardScroll.enabled = true;
	}

	/// <summary>
	/// An immediate stop snaps the scale and forgets pressed. Otherwise the card tweens back to 1
	/// over 0.25 s and the reference stays, so a later call finds it again.
	/// </summary>
	private void StopTouchTween(bool _isImmediate)
	{
		if (pressed == null)
			return;

		pressed.UpdateSelectUI(false);
		pressed.transform.DOKill(false);

		if (_isImmediate)
		{
			pressed.transform.localScale = Vector3.one;
			pressed = null;
		}
		else
		{
			pressed.transform.DOScale(1f, 0.25f).SetEase(Ease.Linear);
		}
	}

	/// <summary>
	/// Does nothing for a dragged card already in the deck. Otherwise every deck slot updates its
	/// restricted marker against the dragged card.
	/// </summary>
	private void UpdateRestrictMyDeckUI()
	{
		if (dragging.IsInDeck)
			return;

		for (int i = 0; i < deckInfo.Count; i++)
		{
			var deckData = deckInfo[i];
			var card = GetDeckCardItem(deckData.CardId);
			if (card == null)
				continue;

			card.UpdateRestrictUI(IsRestrict(dragging, card));
		}
	}

	/// <summary>
	/// A slot is restricted when leader status or faction differ, when it is area-restricted, or
	/// when both cards are unique with different card ids.
	/// </summary>
	private bool IsRestrict(CardItem _dragging, CardItem _deck)
	{
		if (_dragging.IsLeader != _deck.IsLeader)
			return true;
		if (_dragging.FactionId != _deck.FactionId)
			return true;
		if (_deck.IsAreaRestrictToggle())
			return true;
		if (_dragging.IsUnique && _deck.IsUnique && dragging.CardId != _deck.CardId)
			return true;

		return false;
	}

	/// <summary>
	/// The slot holding _toCardId gets _fromCardId and the other slots keep their cards. If the
	/// incoming card is a leader, each unique card not available with it is replaced by another
	/// unique from the pool, or a non-unique one when none is found. Example: [L1, a, u1] with L2
	/// for L1 and u1 not allowed gives [L2, a, x].
	/// </summary>
	private int[] GetUpdatedDeckList(int _fromCardId, int _toCardId)
	{
		var cardFrom = GameBridge.GetCardProperty(_fromCardId);
		var deckList = new int[deckInfo.Count];
		for (int i = 0; i < deckList.Length; i++)
		{
			var card = GameBridge.GetCardProperty(deckInfo[i].CardId);
			if (_toCardId == card.CARD_ID)
			{
				deckList[i] = _fromCardId;
			}
			else
			{
				if (cardFrom.IsLeader && !card.IsAvailable(cardFrom) && card.IsUnique)
					card = FindAvailableCard(deckList, _fromCardId, true);
				if(card == null)
					card = FindAvailableCard(deckList, _fromCardId, false);

				deckList[i] = card.CARD_ID;
			}
		}

		return deckList;
	}

	/// <summary>
	/// Returns the first pooled card that is owned, not a leader, available with the given leader,
	/// matching the requested uniqueness and absent from the partial list. Non-unique cards must
	/// also be outside the current deck. Returns null if no card fits; the order follows dictionary
	/// enumeration.
	/// </summary>
	private CardProperty FindAvailableCard(int[] _cardIdList, int _leaderCardId, bool _isUnique)
	{
		var captainProperty = GameBridge.GetCardProperty(_leaderCardId);
		foreach (var item in invenCardDic)
		{
			var property = GameBridge.GetCardProperty(item.Key);
			if (false == MainSystem.user.IsCardInInventory(property.CARD_ID))
				continue;
			if (property.IsLeader)
				continue;
			if (!property.IsAvailable(captainProperty))
				continue;
			if (_isUnique != property.IsUnique)
				continue;
			if (Array.IndexOf<int>(_cardIdList, property.CARD_ID) != -1)
				continue;
			if (!_isUnique && IsUsedCard(property.CARD_ID))
				continue;
			return property;
		}

		return null;
	}
	#endregion

	private void AddPlayerData()
	{
		// Set Faction
		TeamType faction = (TeamType)(deckInfo.LeaderCardID / 1000);

		UnitManager.ChooseTeam(faction, TeamType.Unknown);
		int[] deckCards = new int[deckInfo.Count];
		for (int i = 0; i < deckInfo.Count; i++)
		{
			// Packs each card as id * 100 + level, e.g. card 2015 at level 7 becomes 201507.
			deckCards[i] = deckInfo[i].CardId * 100 + MainSystem.user.GetCard(deckInfo[i].CardId).GetLevel();
		}
		CardData leaderCard = MainSystem.user.GetCard(deckInfo.LeaderCardID);

		PlayerData _playerData = new PlayerData();
		_playerData.usn = MainSystem.usn;
		_playerData.nickname = MainSystem.user.Nick;
		_playerData.team = faction;
		_playerData.isEscaped = false;
		_playerData.SetHeroID(deckCards[0]);
		_playerData.eraSkillId = Util.GetEraSkillId(deckCards);
		_playerData.accountLevel = (faction == TeamType.Dark) ? MainSystem.user.DarkLevel : MainSystem.user.LightLevel;

		UnitManager.AddPlayerData(_playerData);

		Nullable<MatchUserData> matchUserData = null;
		// A match user entry is created only if none exists yet for this usn; tier and clan fields
		// are set to 0.
		if (!MainSystem.GetMatchUserData(_playerData.usn, out matchUserData))
		{
			PktMatchUserSimpleInfo matchUser = new PktMatchUserSimpleInfo();
			matchUser.usn = _playerData.usn;
			matchUser.leaderCardId = deckCards[0];
			matchUser.foilID = leaderCard != null ? leaderCard.GetFoilId() : 0;
			matchUser.nick = _playerData.nickname;
			matchUser.faction = (int)_playerData.team;
			matchUser.tierCode = 0;
			matchUser.clanNo = 0;
			matchUser.clanMemberGrade = 0;
			for (int i = 0; i < deckCards.Length; i++)
				matchUser.deckinfo.Add(deckCards[i]);
			matchUser.clanName = MainSystem.user.ClanName;
			MainSystem.AddMatchUser(new MatchUserData(matchUser));
		}
	}

	/// <summary>
	/// With camera events locked and the back button off, it fades in, sets the level and stage ids
	/// from the stage table and changes to RuneGame. It hides the model and menu, loads the map
	/// prefab for the level and team, and finally hides the background.
	/// </summary>
	private IEnumerator NextRuneGameLoadLevel(int stageId)
	{
		using (DisableCameraEventScope.Lock())
		{
			BackButtonScope.Use = false;
			yield return Loading.FadeInTransition();

			StageListProperty stageListProp = GameBridge.GetStageList(stageId);
			MainSystem.level.SetId(stageListProp.RESOURCE_LEVEL.Value);
			MainSystem.level.SetStageId(stageId);

			yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(
				SceneEnum.RuneGame, () =>
				{
					MainSystem.ui.main.Model.Hide();
					MainSystem.ui.main.UnloadMenu();
				}));

			string nextLevel = MapInfo.GetMapPrefabName(stageListProp.RESOURCE_LEVEL.Value, UnitManager.MyTeam);
			yield return MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(nextLevel));

			MainSystem.ShowBackground(false, false);
		}
	}

	/// <summary>
	/// Writes "min~max" into the label at EQUIP_VALUE - 1 for each EQUIP drop; e.g. value 2, min 3,
	/// max 5 puts "3~5" in rewardRangeLabel[1]. Other goods types are skipped, and labels without a
	/// matching drop keep their text.
	/// </summary>
	public void UpdateRewardRange()
	{
		var dropList = GameBridge.GetRuneDungeonDrop(MainSystem.user.runeDungeon.dungeonId);

		if (dropList == null)
			return;

		for (int i = 0; i < dropList.Count; ++i)
		{
			var goodsType = (GoodsType)(int) dropList[i].GOODS_TYPE;
			if (goodsType == GoodsType.EQUIP)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendFormat("{0}~{1}", dropList[i].EQUIP_MIN_GRADE, dropList[i].EQUIP_MAX_GRADE);
				rewardRangeLabel[dropList[i].EQUIP_VALUE - 1].text = builder.ToString();
			}
		}
	}

	/// <summary>
	/// The mission level follows the position in the difficulty list: 0, 1 and 2 map to LEVEL_1,
	/// LEVEL_2 and LEVEL_3. Any other position gives 0 and leaves the label, color, check sprite
	/// and hasSynergyCard unchanged.
	/// </summary>
	public void UpdateSynergyRequirement()
	{
		requiredMissionLevel = 0;

		switch (dungeonIdOrder)
		{
			case 0:
				requiredMissionLevel = GameBridge.Setting.DUNGEON_MISSION_LEVEL_1;
				break;
			case 1:
				requiredMissionLevel = GameBridge.Setting.DUNGEON_MISSION_LEVEL_2;
				break;
			case 2:
				requiredMissionLevel = GameBridge.Setting.DUNGEON_MISSION_LEVEL_3;
				break;
		}

		if (requiredMissionLevel > 0)
		{
			synergyRequirementLabel.text = string.Format(StringTable.Get("DUNGEON_TEXT_MISSION_CARD_LEVEL_DESC"), requiredMissionLevel);

			hasSynergyCard = MainSystem.user.HasMissionCard(deckInfo, requiredMissionLevel);
			if (hasSynergyCard)
			{
				synergyRequirementLabel.color = Color.white;
				synergyCheckSprite.gameObject.SetActive(true);
			}
			else
			{
				synergyRequirementLabel.color = Color.gray;
				synergyCheckSprite.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Wraps to the first entry; with 3 entries, order 2 becomes 0. Only the difficulty and synergy
	/// parts are redrawn.
	/// </summary>
	public void OnChangeNextDifficulty()
	{
		if (listDatas == null)
			return;
		++dungeonIdOrder;
		dungeonIdOrder %= listDatas.Count;

		MainSystem.user.runeDungeon.dungeonId = listDatas[dungeonIdOrder].DUNGEON_ID;
		UpdateDifficulty();
		UpdateSynergyRequirement();
	}

	/// <summary>
	/// Moving back from the first entry wraps to the last one, Count - 1.
	/// </summary>
	public void OnChangePrevDifficulty()
	{
		if (listDatas == null)
			return;
		--dungeonIdOrder;

		if (dungeonIdOrder < 0)
			dungeonIdOrder = listDatas.Count - 1;

		dungeonIdOrder %= listDatas.Count;

		MainSystem.user.runeDungeon.dungeonId = listDatas[dungeonIdOrder].DUNGEON_ID;
		UpdateDifficulty();
		UpdateSynergyRequirement();
	}

	/// <summary>
	/// The label shows dungeonId % 10, e.g. 1023 gives "3". The left arrow hides on the first
	/// entry. The right arrow hides on the last entry or when the next entry's recommended tier is
	/// above the user's highest tier.
	/// </summary>
	public void UpdateDifficulty()
	{
		if (difficulityLabel != null)
			difficulityLabel.text = (MainSystem.user.runeDungeon.dungeonId % 10).ToString();

		UpdateRewardRange();


		if (dungeonIdOrder == 0)
			difficulityLeft.SetActive(false);
		else
			difficulityLeft.SetActive(true);

		if ((dungeonIdOrder + 1) >= listDatas.Count)
		{
			difficulityRight.SetActive(false);
		}
		else
		{
			if (listDatas[dungeonIdOrder + 1].DUNGEON_RECOMMEND_TIER > MainSystem.user.HighestTier)
			{
				difficulityRight.SetActive(false);
			}
			else
			{
				difficulityRight.SetActive(true);
			}
		}
	}

	#region 드래그 : 던전 스와이프 이벤트 처리
	/// <summary>
	/// 0 means no swipe is armed, 1 opens the edit block and -1 closes it.
	/// </summary>
	private int swipeDir = 0;

	public float swipeThreshold = 100f;
	public float swipeTime = 0.2f;
	public BoxCollider2D swipeField;

	/// <summary>
	/// Does nothing while a popup is open. Otherwise it disarms the swipe, and a press that starts
	/// inside swipeField arms it in the direction that toggles the current state.
	/// </summary>
	private void OnFallbackPress(GameObject _object, bool _isPressed)
	{
		if(MainSystem.ui.main.Popup.IsEmpty == false)
			return;

		swipeDir = 0;

		if (!_isPressed) return;
		Vector2 touch = UICamera.currentTouch.pos;
		touch = UICamera.currentCamera.ScreenToWorldPoint(touch);

		if (swipeField.OverlapPoint(touch))
		{
			swipeDir = deckEditmodeToggle ? -1 : 1;
		}
	}

	/// <summary>
	/// Disarms the swipe once currentTouch.deltaTime exceeds swipeTime. An armed swipe fires once
	/// when the total y movement along swipeDir passes the threshold; e.g. with swipeDir 1 and
	/// threshold 100, a total of 120 toggles and -120 does not.
	/// </summary>
	public void OnFallbackDrag(GameObject _object, Vector2 _delta)
	{
		if (UICamera.currentTouch.deltaTime > swipeTime) swipeDir = 0;

		if (swipeDir != 0)
		{
			_delta = UICamera.currentTouch.totalDelta;
			if (swipeDir * _delta.y > swipeThreshold)
			{
				swipeDir = 0;
				OnToggleDeckEdit();
			}
		}
	}
	#endregion

	#region 버튼 컨트롤 : On/Off Toggle

	/// <summary>
	/// Opening hides centerBlock at once. Closing plays the tween in reverse and leaves centerBlock
	/// hidden until OnDeckTransitionCompleted.
	/// </summary>
	public void OnToggleDeckEdit()
	{
		deckEditmodeToggle = !deckEditmodeToggle;

		if (deckEditmodeToggle)
		{
			deckEditBlock.PlayForward();

			centerBlock.SetActive(false);
		}
		else
		{
			deckEditBlock.PlayReverse();
		}

		offEditButton.SetActive(!deckEditmodeToggle);
		onEditButton.SetActive(deckEditmodeToggle);
	}

	/// <summary>
	/// Only the closed state shows centerBlock again; after opening it stays hidden.
	/// </summary>
	public void OnDeckTransitionCompleted() // 애니메이션 끝난 후에 호출하면 됨
	{
		if (!deckEditmodeToggle)
			centerBlock.SetActive(true);
	}

	#endregion

	#region 리파지토리

	/// <summary>
	/// Removes the global UICamera handlers added in InitData before base cleanup.
	/// </summary>
	protected override void OnDestroy()
	{
		UICamera.onPress -= OnFallbackPress;
		UICamera.onDrag -= OnFallbackDrag;

		base.OnDestroy();
	}

	/// <summary>
	/// Refetches the dungeon info, stores it and fades to the lobby on success.
	/// </summary>
	public void RequestSyncDungeonInfo()
	{
		WWWHelper.GetDungeonInfo((_response) =>
		{
			if(WWWError.IsSuccess(_response))
			{
				MainSystem.user.runeDungeon.SetData(_response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info);
				MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.RuneDungeonLobby));
				return true;
			}

			return false;
		});
	}

	/// <summary>
	/// Does nothing until add_reward_play_count reaches DUNGEON_REWARD_MAX. On success the counter
	/// is set to 0 locally and the reward is shown.
	/// </summary>
	public void CheckAttandanceReward()
	{
		if (MainSystem.user.runeDungeon.playInfo.add_reward_play_count < GameBridge.Setting.DUNGEON_REWARD_MAX)
			return;
		WWWHelper.DungeonGetBonus((_response) => {
			bool isSuccess = false;
			if(WWWError.IsSuccess(_response))
			{
				var rewardInfo = _response.bonus_reward_list;
				// Get Reward
				MainSystem.user.runeDungeon.playInfo.add_reward_play_count = 0;
				OnAttandanceReward(rewardInfo);
				isSuccess = true;
			}

			return isSuccess;
		});
	}

	/// <summary>
	/// Shows the reward popup, adds the runes and materials to inventory and logs the reward. It
	/// then refetches the dungeon info and rebuilds the screen with UpdateData.
	/// </summary>
	public void OnAttandanceReward(WWWResponse.Reward reward)
	{
		var popup = MainSystem.ui.main.Popup.CreatePopup<RuneDungeonAdditionalRewardPopup>();
		popup.SetReward(reward);
		popup.UpdateUI();

		InventorySystem.Equip.AddItemList(reward.RewardRuneList);
		InventorySystem.Common.AddList(reward.RewardRuneMaterialList);
		NMLogSender.CombatDataQuestAttendanceReward(reward);

		WWWHelper.GetDungeonInfo((_response) =>
		{
			if (WWWError.IsSuccess(_response))
			{
				MainSystem.user.runeDungeon.SetData(_response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info);
				UpdateData();
				return true;
			}

			return false;
		});
	}
	#endregion
}
