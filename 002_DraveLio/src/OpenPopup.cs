/*
 * Shows the rewards of an opened pack one item at a time, then flies each one to its destination
 * and closes. A static Show checks that the reward is not empty. It may first send a drawn wild
 * card to the server for exchange. It then creates the popup and calls SetPersonalCardPackData and
 * then UpdateUI. UpdateUI turns every reward into a BaseAddedData entry, applies it to the user's
 * data or inventory, sorts the list and starts StartAsync. Each OnNextClick advances itemIndex and
 * runs Appear, whose coroutines flip the card, copy it into the bottom list and fill the info
 * area. The isNextClickReady gate keeps the steps in order until ClosePopupAsync runs afterAction
 * and pops the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class OpenPopup : BasePopup
{
#region Inspector
	[SerializeField]
	protected float autoStartTime = 1f;

	[SerializeField]
	protected GameObject cardAreaToggle = null;
	[SerializeField]
	protected UIGrid cardAreaGrid = null;
	[SerializeField]
	protected AddedCardItem cardAreaPrefab = null;
	[SerializeField]
	protected UITweener cardAreaTweener = null;
	[SerializeField]
	protected UITable infoAreaContentTable = null;
	[SerializeField]
	protected GameObject infoAreaMessageToggle = null;
	[SerializeField]
	protected UILabel infoAreaMessageText = null;
	[SerializeField]
	protected UITweener[] infoAreaNewTweener = null;
	[SerializeField]
	protected UIToggle infoAreaUniqueToggle = null;
	[SerializeField]
	protected UILabel infoAreaTypeLabel = null;
	[SerializeField]
	protected UILabel infoAreaTipLabel = null;
	[SerializeField]
	protected UIToggle infoAreaToogle = null;
	[SerializeField]
	protected UILabel infoAreaNameLabel = null;
	[SerializeField]
	protected UILabel infoAreaLevelLabel = null;
	[SerializeField]
	protected UILabel infoAreaBoundedLabel = null;
	[SerializeField]
	protected UISprite infoAreaCountSlider = null;
	[SerializeField]
	protected UILabel infoAreaCountLabel = null;
	[SerializeField]
	protected UITable infoAreaCountTable = null;
	[SerializeField]
	protected UITweener infoAreaTweener = null;
	[SerializeField]
	protected AudioClip[] infoAreaAppearSe = null;

	[SerializeField]
	protected UILabel infoAreaProgressLabel = null;


	[Header("- UI ANI")]
	[SerializeField]
	protected UIAtlas cardPackAtlas = null;
	[SerializeField]
	protected Vector2 cardPackAtlasSize = new Vector2(2048, 2048);
	[SerializeField]
	protected Renderer cardPackPart1 = null;
	[SerializeField]
	protected Renderer cardPackPart2 = null;
	[SerializeField]
	protected Material cardPackMat = null;
	[SerializeField]
	protected Animation cuttingAni = null;
	/// <summary>
	/// Playback speed that Awake applies to the default clip of cuttingAni.
	/// </summary>
	[SerializeField]
	protected float cuttingAniSpeed = 0.5f;
	[SerializeField]
	protected Transform cuttingGOScaler = null;
	/// <summary>
	/// Effect resource paths, indexed by card grade minus one in AppearAsync. Grades of 0, or
	/// grades above the array length, play no effect.
	/// </summary>
	[SerializeField]
	protected string[] cardEffects = null;
	[SerializeField]
	protected string foilCardEffect = null;
	/// <summary>
	/// Effect resource paths for personal cards, indexed by reveal cycle. The index is clamped to
	/// the last entry, so extra cycles reuse the final effect.
	/// </summary>
	[SerializeField]
	protected string[] personalCardEffect = null;
	[SerializeField]
	protected AudioClip[] personalCardEffectSound = null;
	[SerializeField]
	protected float cardEffectsDelay = 0.1f;
	[SerializeField]
	protected Transform cardEffectPosition = null;
	[SerializeField]
	protected float cardMoveTime = 1f;
	/// <summary>
	/// Runtime copy of cardPackMat, built once by SetCardPackMaterial and shared by both pack
	/// halves.
	/// </summary>
	private Material cardPackMat_;

	[Header("- Bottom list")]
	[SerializeField]
	protected UIPanel bottomPanel = null;
	[SerializeField]
	protected UIScrollView bottomScrollView = null;
	[SerializeField]
	protected UIGrid bottomGrid = null;
	[SerializeField]
	protected float bottomCardOpenTime = 0.2f;
	[SerializeField]
	protected float bottomCardMoveTime = 0.1f;
	/// <summary>
	/// Amount passed to bottomScrollView.Scroll by DragScrollRight when the bottom list is wider
	/// than its panel.
	/// </summary>
	[SerializeField]
	protected float listScrollValue = 1f;

	[SerializeField]
	protected GameObject starterAreaToggle = null;
	[SerializeField]
	protected UILabel[] starterAreaLabel = null;

	[SerializeField]
	protected UIPanel skipPanel = null;

	/// <summary>
	/// One entry per reward. After the sort in UpdateUI, list order is reveal order, and
	/// ClosePopupAsync pairs entry i with bottom-grid child i.
	/// </summary>
	protected List<BaseAddedData> itemList = new List<BaseAddedData>();
	/// <summary>
	/// Index of the item on display. It is -1 before the first reveal and reaches itemList.Count
	/// when everything has been shown.
	/// </summary>
	protected int itemIndex;
	/// <summary>
	/// Gate for advancing. OnNextClick clears it. WaitAsync sets it again, or StartRewardInfoAsync
	/// does so for personal cards. While it is false, clicks and the back button do nothing, and
	/// OpenAllCard waits.
	/// </summary>
	protected bool isNextClickReady = true;

	protected int wildCardCount = -1;

	protected Coroutine rotateAsyncRoutine = null;
	protected Coroutine startEnumerator = null;
	protected Coroutine appearCoroutine = null;

	/// <summary>
	/// When set, finishing the last item opens WildCardPopup instead of closing. The close then
	/// happens through ChangeWildCard.
	/// </summary>
	protected bool isGetWildCard = false;
	protected CardProperty wildCardProp = null;
	/// <summary>
	/// Bottom-list copy of the wild card, set by RotateAsync. ChangeCardAsync redraws it as the
	/// card chosen in WildCardPopup.
	/// </summary>
	protected AddedCardItem wildCardWraper = null;

	/// <summary>
	/// Set once by OnSkip. It stops a second skip and cuts WaitAsync to a single frame for non-foil
	/// items.
	/// </summary>
	private bool isSkip;
	#endregion

	#region MonoBehaviour
	void Awake()
	{
		// Puts the info tween at its start so the info area stays hidden until
		// StartRewardInfoAsync plays it.
		infoAreaTweener.ResetToBeginning();
		cardAreaToggle.SetActive(true);

		if (starterAreaToggle != null)
		{
			starterAreaToggle.SetActive(false);
		}

		if (cuttingAni && cuttingAni.clip != null)
		{
			var name = cuttingAni.clip.name;
			cuttingAni[name].speed = cuttingAniSpeed;
		}

		// Calls FadeMenuGroupIfInvisible with true for the left menu and currency groups while the
		// popup lives. OnDestroy makes the same calls with false.
		Menu menu = MainSystem.ui.main.Menu;
		if(null != menu)
		{
			menu.FadeMenuGroupIfInvisible( FadeMenuEnum.LeftMenu, true );
			menu.FadeMenuGroupIfInvisible( FadeMenuEnum.Cash_N_Gold_Resource, true );
		}
	}
	void OnDestroy()
	{
		Menu menu = MainSystem.ui.main.Menu;
		if (menu)
		{
			menu.FadeMenuGroupIfInvisible( FadeMenuEnum.LeftMenu, false );
			menu.FadeMenuGroupIfInvisible( FadeMenuEnum.Cash_N_Gold_Resource, false );
		}
	}
#endregion

#region BasePopup
	public override void Start()
	{
		// Widens the bottom panel's clip to the root window width so the bottom list spans the
		// whole screen.
		UIPanel paRootUiPanel = transform.root.gameObject.GetComponent<UIPanel>();
		if (null != paRootUiPanel)
		{
			Vector4 vClipRegion = bottomPanel.baseClipRegion;
			vClipRegion.z = paRootUiPanel.GetWindowSize().x;
			bottomPanel.baseClipRegion = vClipRegion;
		}

		if( skipPanel != null )
		{
			// Draws the skip panel one depth above the parent popup.
			skipPanel.depth = parent.Depth + 1;
		}
	}

	/// <summary>
	/// Returns true and does nothing else. The popup removes itself through ClosePopupAsync calling
	/// PopPopup.
	/// </summary>
	public override bool Close()
	{
		return true;
	}

	/// <summary>
	/// While the gate is closed the press is swallowed. On the last item it advances, which
	/// finishes the popup. Otherwise it skips: with 5 items and itemIndex 2 it skips, and with
	/// itemIndex 4 it closes.
	/// </summary>
	public override bool OnBackButton()
	{
		if (isNextClickReady)
		{
			if (itemIndex + 1 >= itemList.Count)
			{
				OnNextClick();
			}
			else
			{
				OnSkip();
			}
		}
		return true;
	}
#endregion

#region Function
	/// <summary>
	/// Finds the sprite in cardPackAtlas, or failing that in the atlas of its UIAtlasGroup. If
	/// neither has it, the method returns without changing the material.
	/// </summary>
	protected void SetCardPackMaterial(string _spriteName)
	{
		UIAtlas findAtlas = cardPackAtlas;

		var sprite = findAtlas.GetSprite(_spriteName);
		if (sprite == null)
		{
			var atlasGroup = findAtlas.GetComponent<UIAtlasGroup>();
			if (atlasGroup == null)
			{
				return;
			}

			findAtlas = atlasGroup.Find(_spriteName);
			if (findAtlas == null)
			{
				return;
			}

			sprite = findAtlas.GetSprite(_spriteName);
		}

		if (sprite != null)
		{
			var maxSize = cardPackAtlasSize;
			// Converts the sprite rectangle to UVs and flips y, because sprite y counts from the
			// top while UV v counts from the bottom. For example, x=512, y=0, w=512, h=1024 in a
			// 2048 atlas gives scale (0.25, 0.5) and offset (0.25, 0.5).
			var size = new Vector2((float)sprite.width / maxSize.x, (float)sprite.height / maxSize.y);
			var offset = new Vector2((float)sprite.x / maxSize.x, 1f - (float)(sprite.y + sprite.height) / maxSize.y);

			// The material copy and its textures are set up only on the first call. Later calls
			// change only the scale and offset.
			if (cardPackMat_ == null)
			{
				var externMat = findAtlas.spriteMaterial;
				var mainTex = externMat.GetTexture("_MainTex");
				var alphaTex = externMat.GetTexture("_AlphaTex");
				cardPackMat_ = new Material(cardPackMat);
				cardPackMat_.SetTexture("_MainTex", mainTex);
				cardPackMat_.SetTexture("_AlphaTex", alphaTex);
				cardPackPart1.material = cardPackMat_;
				cardPackPart2.material = cardPackMat_;
			}
			cardPackMat_.SetTextureScale("_MainTex", size);
			cardPackMat_.SetTextureOffset("_MainTex", offset);

			if (cuttingGOScaler)
			{
				// Sets x scale to the sprite's aspect ratio, so a 512×1024 sprite gives 0.5, and
				// the cut object keeps the art's shape.
				cuttingGOScaler.localScale = new Vector3((float)sprite.width / (float)sprite.height,
															cuttingGOScaler.localScale.y,
															cuttingGOScaler.localScale.z);
			}
		}
	}

	protected AddedCardItem GetCard()
	{
		// Every reward gets its own slot, created under cardAreaGrid at unit scale. Appear moves
		// it elsewhere later.
		var result = ResourceManager.Instantiate<AddedCardItem>(cardAreaPrefab);
		result.transform.parent = cardAreaGrid.transform;
		result.transform.localScale = Vector3.one;
		return result;
	}

	void GetGoldCard(long addedGold)
	{
		if (addedGold > 0)
		{
			// Priority 1 sorts gold first. The other fixed priorities are cash 2, mileage 3, event
			// token 4, rune 5, materials 6, card 101, personal 201 and wild card 401. CountAfter
			// holds the user's gold total, not the amount added.
			var baseData = new BaseAddedData(1, ProductEnum.Gold);
			baseData.CountAfter = MainSystem.user.Gold;
			baseData.Slot = GetCard();
			baseData.Slot.UpdateGoldUI(addedGold);

			itemList.Add(baseData);
		}
	}

	void GetCashCard(long addedCash)
	{
		if (addedCash > 0)
		{
			var baseData = new BaseAddedData(2, ProductEnum.Cash);
			baseData.CountAfter = MainSystem.user.Cash;
			baseData.Slot = GetCard();
			baseData.Slot.UpdateCashUI(addedCash);

			itemList.Add(baseData);
		}
	}

	void GetMileageCard(long addedMileage)
	{
		if (addedMileage > 0)
		{
			var baseData = new BaseAddedData(3, ProductEnum.Mileage);
			baseData.CountAfter = MainSystem.user.Mileage;
			baseData.Slot = GetCard();
			baseData.Slot.UpdateMileageUI(addedMileage);

			itemList.Add(baseData);
		}
	}

	void GetEventTokenCard(long addedEventToken, long addedEventTokenID)
	{
		// Needs both a non-zero token id and a positive amount. CountAfter is the current event's
		// coin balance.
		if (addedEventTokenID != 0 && addedEventToken > 0)
		{
			var baseData = new BaseAddedData(4, ProductEnum.EventToken);
			baseData.CountAfter = MainSystem.user.GameEvent.Token.CurrentEvent.BalanceCoin;
			baseData.Slot = GetCard();
			baseData.Slot.UpdateEventTokenUI(addedEventTokenID, addedEventToken);

			itemList.Add(baseData);
		}
	}

	/// <summary>
	/// Reads the user's copy of each card before AddCard runs, so IsNew, Level and CountBefore
	/// describe the state before the draw. Each card is then added to the collection.
	/// </summary>
	void GetCardList(IList<IRewardCard> addedCards, int[] _arrowIds)
	{
		if (addedCards == null)
			return;

		for (int i = 0, count = addedCards.Count; i < count; i++)
		{
			var addedCard = addedCards[i];
			var baseData = new BaseAddedData(101, ProductEnum.Card);

			var ownCard = MainSystem.user.GetCard(addedCard.RewardCardId);

			baseData.CardId = addedCard.RewardCardId;
			baseData.FoilId = addedCard.RewardFoilId;
			baseData.CountAfter = addedCard.RewardCount;
			baseData.IsNew = ownCard == null;

			if (baseData.IsNew)
			{
				baseData.Level = 1;
			}
			else
			{
				baseData.Level = ownCard.GetLevel();
				baseData.CountBefore = ownCard.GetCount();
			}
			CardProperty cardProp = GameBridge.GetCardProperty(baseData.CardId);
			var upgradeProp = GameBridge.GetCardUpgrade((int)cardProp.GRADE, baseData.Level);
			baseData.IsUnique = cardProp.IsUnique;
			baseData.Bound = (int)cardProp.BOUND;
			// CountMax is the card cost of the next upgrade. It is 0 at max level or when there is
			// no upgrade row, and 0 makes GetCardAsync show a full slider.
			baseData.CountMax = (baseData.Level < cardProp.MaxLevel && upgradeProp != null) ? (int)upgradeProp.COST_CARD : 0;
			baseData.Slot = GetCard();
			baseData.Slot.UpdateCardUI(baseData.CardId, addedCard.RewardCount, addedCard.RewardFoilId, true);
			baseData.Slot.isArrow = (_arrowIds != null && Array.IndexOf(_arrowIds, baseData.CardId) >= 0);
			baseData.Slot.UpdateArrowUI(false);
			baseData.Slot.UpdatePersonalUI(false);

			MainSystem.user.AddCard(addedCard);
			itemList.Add(baseData);

			// A TYPE 100 card is the wild card. Priority 401 sorts it after everything else, and
			// isGetWildCard sends the final click to WildCardPopup.
			if (cardProp.TYPE.Value == 100)
			{
				baseData.Priority = 401;

				//마지막에 추가하는 팝업이 아니라 Close시에 액션으로 실행, 이유는 OpenPopup이 Close되면서 바로 WildCard Change를 WWW호출, 응답 계속하기 때문에 Life Cycle문제가 발생함.
				isGetWildCard = true;
				wildCardProp = cardProp;
				wildCardCount = addedCards.Count;
			}
			// The personal check runs after the wild card check, so a card matching
			// arrayPersonalCard ends with priority 201 either way.
			if (arrayPersonalCard != null)
			{
				baseData.Slot.isPersonal = false;
				for (int j = 0; j < arrayPersonalCard.Length; j++)
				{
					if (addedCard.RewardCardId == arrayPersonalCard[j])
					{
						baseData.Slot.isPersonal = true;
						baseData.Priority = 201;
					}
				}
			}
		}
	}

	void GetRuneCardList(IList<IRewardEquipItem> addedRunes)
	{
		if (addedRunes == null)
			return;

		for (int i = 0, count = addedRunes.Count; i < count; i++)
		{
			var addedRune = addedRunes[i];
			// Each rune entry counts as 1 and is added to the equipment inventory. If the RuneGrow
			// screen is showing, its slots and list are refreshed.
			var baseData = new BaseAddedData(5, ProductEnum.Rune);

			baseData.ItemId = addedRune.RewardID;
			baseData.CountAfter = 1;
			baseData.Slot = GetCard();
			baseData.Slot.UpdateRuneUI(addedRune.RewardID, 1);

			InventorySystem.Equip.AddItem(addedRune.RewardISN, addedRune.RewardID);
			if (MainSystem.ui.current is RuneGrow)
				MainSystem.ui.Get<RuneGrow>().Update_Slot_N_List( false, false );

			itemList.Add(baseData);
		}
	}

	void GetRuneMaterialCardList(IList<IRewardCommonItem> addedRuneMaterials)
	{
		if (addedRuneMaterials != null)
		{
			for (int i = 0, count = addedRuneMaterials.Count; i < count; i++)
			{
				var addedRuneMaterial = addedRuneMaterials[i];
				// Rune materials and common items share priority 6, and their counts go into the
				// common inventory.
				var baseData = new BaseAddedData(6, ProductEnum.RuneMaterial);

				baseData.ItemId = addedRuneMaterial.RewardID;
				baseData.CountAfter = addedRuneMaterial.RewardCount;
				baseData.Slot = GetCard();
				baseData.Slot.UpdateRuneMaterialUI(addedRuneMaterial.RewardID, addedRuneMaterial.RewardCount);

				InventorySystem.Common.Add(addedRuneMaterial.RewardID, addedRuneMaterial.RewardCount);

				itemList.Add(baseData);
			}
		}
	}


	void GetCommonItemCardList(IList<IRewardCommonItem> addedCommonItems)
	{
		if (addedCommonItems != null)
		{
			for (int i = 0, count = addedCommonItems.Count; i < count; i++)
			{
				var addedCommonItem = addedCommonItems[i];
				var baseData = new BaseAddedData(6, ProductEnum.ETC_Material);

				baseData.ItemId = addedCommonItem.RewardID;
				baseData.CountAfter = addedCommonItem.RewardCount;
				baseData.Slot = GetCard();
				baseData.Slot.UpdateCommonItemUI(addedCommonItem.RewardID, addedCommonItem.RewardCount);

				itemList.Add(baseData);
				InventorySystem.Common.Add(addedCommonItem.RewardID, addedCommonItem.RewardCount);
			}
		}
	}

	int[] arrayPersonalCard = null;
	private PersonalPackProperty PersonalPackData = null;

	/// <summary>
	/// Resets the personal card ids on every call. With a null product, PersonalPackData keeps its
	/// old value, which is null on a new popup.
	/// </summary>
	void SetPersonalCardPackData(ProductData _product)
	{
		arrayPersonalCard = null;
		if(null != _product)
		{
			if(null != _product)
				arrayPersonalCard = _product.PersonalCard;
			PersonalPackData = GameBridge.GetPersonalCardPackData(_product.ProductValue);
		}
	}


	public void UpdateUI(string _resource, IRewardCardPack _reward, int[] _arrowIds)
	{
		if(string.IsNullOrEmpty(_resource))
		{//이미지 정보가 없으면 기본이미지 보여줌
			// Rewards must all be collected before the sort, and the sort before the visibility
			// loop, because only index 0 of the sorted list starts visible.
			_resource = "CARDPACK_01";
		}
		SetCardPackMaterial(_resource);

		GetGoldCard(_reward.RewardGold);
		GetCashCard(_reward.RewardCash);
		GetMileageCard(_reward.RewardMileage);
		GetEventTokenCard(_reward.RewardEventCoin, _reward.RewardEventCoinID);
		GetCardList(_reward.RewardCardList, _arrowIds);
		GetRuneCardList(_reward.RewardRuneList);
		GetRuneMaterialCardList(_reward.RewardRuneMaterialList);
		GetCommonItemCardList(_reward.RewardCommonItemList);

		itemList.Sort();

		for (int i = 0; i < itemList.Count; ++i)
		{
			itemList[i].Slot.gameObject.SetActive(i == 0);
		}

		if( skipPanel != null )
		{
			// The skip button only appears when there is more than one item.
			skipPanel.gameObject.SetActive( itemList.Count > 1 );
		}

		cardAreaGrid.Reposition();

		// -1 makes the first OnNextClick, from StartAsync or a click, land on item 0.
		itemIndex = -1;

		if (startEnumerator != null)
		{
			StopCoroutine(startEnumerator);
		}
		startEnumerator = StartCoroutine(StartAsync());
	}

	protected virtual bool Appear()
	{
		// Sets the flag that ends a still-running StartRewardInfoAsync cycle loop for the previous
		// item.
		StartRewardInfoSkip = true;

		if (itemIndex - 1 >= 0)
		{
			NGUITools.SetActiveSelf(itemList[itemIndex - 1].Slot.gameObject, false);
		}

		var item = itemList[itemIndex];

		if (infoAreaProgressLabel)
		{
			// Shows a 1-based counter, for example "3 / 7" when itemIndex is 2.
			infoAreaProgressLabel.text = string.Format("{0} / {1}", itemIndex + 1, itemList.Count);
		}

		item.Slot.transform.parent = cardAreaTweener.transform;
		item.Slot.transform.localPosition = Vector3.zero;
		item.Slot.transform.localScale = Vector3.one;


		if (itemIndex + 1 < itemList.Count)
		{
			// Shows the next slot squashed to 0.1 on x and grows it back to full width over the
			// card tween's duration.
			var nextSlot = itemList[itemIndex + 1].Slot;
			nextSlot.gameObject.SetActive(true);

			var trans = nextSlot.transform;
			trans.localScale = new Vector3(0.1f, 1f, 1f);
			trans.DOScale(Vector3.one, cardAreaTweener.duration).SetEase(Ease.Linear);
		}

		cardAreaTweener.Play(true);
		cardAreaTweener.ResetToBeginning();

		if (appearCoroutine != null)
		{
			StopCoroutine(appearCoroutine);
		}
		// With a single argument, C# picks the AppearAsync overload without optional parameters,
		// which resets the info area. The call at 545 runs the sound and effect overload.
		appearCoroutine = StartCoroutine(AppearAsync(item));

		bool isPersonalType = false;
		isPersonalType = item.Slot.isPersonal;

		rotateAsyncRoutine = StartCoroutine(RotateAsync(item));
		StartCoroutine(AppearAsync(item, isPersonalType));
		// Returning true lets OnNextClick start WaitAsync. Personal cards return false, and
		// StartRewardInfoAsync reopens the gate after their cycles.
		if (!isPersonalType)
		{
			return true;
		}
		return false;
	}

	public virtual void OnNextClick()
	{
		if (!isNextClickReady)
		{
			return;
		}

		// If the previous item's flip is still running, its bottom-list copy is finished and
		// scrolled into view at once, so a fast click still leaves the copy in the list.
		if (rotateAsyncRoutine != null)
		{
			RotateAsync_EndProcess();
			DragScrollRight();
			StopCoroutine(rotateAsyncRoutine);
		}

		isNextClickReady = false;

		if (startEnumerator != null)
		{
			StopCoroutine(startEnumerator);
		}

		if (appearCoroutine != null)
		{
			StopCoroutine(appearCoroutine);
		}

		if (starterAreaToggle != null)
		{
			starterAreaToggle.SetActive(false);
		}

		itemIndex++;

		// Past the last item. The wild card path leaves the gate closed, so no further click acts
		// until ChangeWildCard closes the popup.
		if (itemIndex >= itemList.Count)
		{
			if (isGetWildCard)
			{
				NGUITools.SetActiveSelf(cardAreaToggle, false);
				MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>().UpdateUI(wildCardProp, false, new WildCardPopup.afterActionProc(ChangeWildCard));
				return;
			}
			StartCoroutine(ClosePopupAsync());
			return;
		}

		if (skipPanel != null)
		{
			// Hides skip once the item being shown is the last one.
			skipPanel.gameObject.SetActive(itemIndex < itemList.Count - 1);
		}

		bool isWait = true;
		if (itemIndex < itemList.Count)
		{
			isWait = Appear();
		}

		if (isWait)
		{
			StartCoroutine(WaitAsync());
		}
	}

	public void OnSkip()
	{
		// Only one skip per popup, and only while items remain.
		if (itemIndex < itemList.Count && !isSkip)
		{
			isSkip = true;
			StartCoroutine(OpenAllCard());
		}
	}

	IEnumerator OpenAllCard()
	{
		skipPanel.gameObject.SetActive(false);

		// Calls OnNextClick Count-1-itemIndex times, waiting on the gate each time, and stops on
		// the last item without closing. With 5 items and itemIndex 1 it makes three calls and
		// ends at index 4.
		for (int i = itemIndex; i < itemList.Count - 1; i++)
		{
			while (!isNextClickReady)
			{
				yield return null;
			}
			OnNextClick();
		}

		skipPanel.gameObject.SetActive(false);
	}

	public void CardShow(bool isShow)
	{
		cardAreaToggle.gameObject.SetActive(isShow);
		bottomPanel.gameObject.SetActive(isShow);
	}

	/// <summary>
	/// Callback from WildCardPopup. It redraws the wild card copy as the chosen card and closes
	/// after one second.
	/// </summary>
	public void ChangeWildCard(int cardID, int cardCount)
	{
		StartCoroutine(ChangeCardAsync(cardID, cardCount, 1f));
	}

	private bool StartRewardInfoSkip = false;
	protected System.Collections.IEnumerator StartRewardInfoAsync(BaseAddedData _item)
	{
		// Cleared here and set again by the next Appear, which is how a newer reveal ends this
		// item's cycle loop.
		StartRewardInfoSkip = false;
		//UI
		if (_item.Type == ProductEnum.Card)
		{
			if (infoAreaLevelLabel != null)
			{
				infoAreaLevelLabel.gameObject.SetActive(true);
			}

			if (infoAreaUniqueToggle != null)
			{
				infoAreaUniqueToggle.value = _item.IsUnique;
			}

			if (infoAreaTipLabel != null)
			{
				infoAreaTipLabel.text = StringTable.Get(string.Format("CARD_TIP_{0}", _item.CardId));
			}

			if (infoAreaTypeLabel != null)
			{
				if (_item.FoilId != 0)
				{
					infoAreaTypeLabel.text = StringTable.Get(string.Format("CARD_GRADE_F_{0}", (int)_item.Slot.Grade));
				}
				else
				{
					infoAreaTypeLabel.text = StringTable.Get(string.Format("CARD_GRADE_2_{0}", (int)_item.Slot.Grade));
				}
			}

			if (infoAreaNameLabel != null)
			{
				infoAreaNameLabel.text = StringTable.GetCardName(_item.CardId);
			}

			if (infoAreaLevelLabel != null)
			{
				infoAreaLevelLabel.text = StringTable.GetLevel(_item.Level);
			}

			// The bound card name is shown only for unique cards.
			if (infoAreaUniqueToggle.value)
			{
				infoAreaBoundedLabel.text = StringTable.GetCardName(_item.Bound);
			}
		}
		else if (_item.Type == ProductEnum.Rune)
		{
			Equipment.Property prop = GameBridge.GetEquipment(Equipment.SubType.Rune, _item.ItemId);

			infoAreaTypeLabel.text = StringTable.GetEra(prop.EQUIP_ERA);
			infoAreaNameLabel.text = prop.NAME;
			if (infoAreaTipLabel != null)
				infoAreaTipLabel.text = string.Format("{0} {1}", prop.SkillProp.GetDescString, prop.SkillProp.Abil1ParamString);
			NGUITools.SetActiveSelf(infoAreaCountTable.gameObject, false);
		}
		else if (_item.Type == ProductEnum.RuneMaterial)
		{
			CommonItemProperty prop = GameBridge.GetCommonItemProperty(_item.ItemId);
			infoAreaTypeLabel.text = prop.NAME;
			if (infoAreaTipLabel != null)
				infoAreaTipLabel.text = StringTable.Get(string.Format("RUNE_PROMOTION_DESC_{0}", _item.ItemId % 10));
			NGUITools.SetActiveSelf(infoAreaNameLabel.gameObject, false);
			NGUITools.SetActiveSelf(infoAreaCountTable.gameObject, false);
		}
		else if (_item.Type == ProductEnum.ETC_Material)
		{
			infoAreaTypeLabel.text = StringTable.GetProductName(_item.Type, _item.ItemId);
			NGUITools.SetActiveSelf(infoAreaNameLabel.gameObject, false);
			NGUITools.SetActiveSelf(infoAreaCountTable.gameObject, false);
		}
		else
		{
			infoAreaLevelLabel.gameObject.SetActive(false);
			infoAreaUniqueToggle.value = false;
			infoAreaTypeLabel.text = StringTable.Get("CARD_GRADE_2_0");
			if (_item.Type == ProductEnum.Gold)
			{
				infoAreaNameLabel.text = StringTable.Get(string.Format("ITEM_1"));
			}
			else if (_item.Type == ProductEnum.Cash)
			{
				infoAreaNameLabel.text = StringTable.Get(string.Format("ITEM_2"));
			}
			else if (_item.Type == ProductEnum.EventToken)
			{
				infoAreaNameLabel.text = StringTable.Get(string.Format("COIN_EVENT_RESOURCE"));
			}
			infoAreaCountSlider.fillAmount = 1f;
		}
		if (infoAreaCountTable != null)
		{
			infoAreaCountTable.Reposition();
		}
		if (infoAreaContentTable != null)
		{
			infoAreaContentTable.Reposition();
		}
		infoAreaTweener.Play(true);

		// For cards the counter runs from the owned count to the owned count plus the draw, so 3
		// owned and 2 drawn gives 3 to 5. Other items start at 0.
		float from = _item.CountBefore;
		float to = from + _item.CountAfter;

		int amount = 0;
		// Starting at minus the info tween's duration holds the counter at its start value,
		// because Mathf.Lerp clamps t below 0. It only moves after the tween ends, then runs over
		// 0.1 s.
		float position = -infoAreaTweener.duration;
		float duration = 0.1f;
		var personalCard = rotateAsyncObject;
		if (_item.Type == ProductEnum.Card)
		{
			// A personal card is revealed GetCycle times. The first pass shows
			// PERSONALIZE_CARD_MIN, and later passes take amounts from GetDirection.
			int CycleCount = 1;
			if (_item.Slot.isPersonal)
			{
				if (PersonalPackData != null)
				{
					CycleCount = PersonalPackData.GetCycle((int)_item.CountAfter);
					amount = PersonalPackData.PERSONALIZE_CARD_MIN;
					to = from + amount;

					_item.Slot.UpdateCardUI(_item.CardId, amount, _item.FoilId, true);
					if (personalCard != null)
						personalCard.UpdateCardUI(_item.CardId, amount, _item.FoilId, true);
				}
			}
			StartCoroutine(GetCardAsync(from, to, position, duration, _item));

			for (int i = 0; i < CycleCount; i++)
			{
				if(StartRewardInfoSkip)
				{
					break;
				}
				float ChangeDelay = 0f;
 				// Each cycle waits up to 1.68 s, or until a newer item sets the skip flag.
 				while(!StartRewardInfoSkip)
 				{
					yield return null;
					ChangeDelay += Time.deltaTime;
					if (ChangeDelay >= 1.68f)
 					{
 						break;
 					}
				}

				if (_item.Slot.isPersonal && PersonalPackData != null && i < CycleCount)
				{
					// The next cycle counts from the previous total to CountBefore plus the new
					// amount. It replays the personal effect for cycle i+1 and updates both slot
					// copies.
					amount = PersonalPackData.GetDirection(i);
					from = to;
					to = _item.CountBefore + amount;
					StartCoroutine(AppearAsync(_item, _item.Slot.isPersonal, i + 1));
					yield return new WaitForSeconds(cardAreaTweener.duration + cardEffectsDelay);
					if(_item.Slot != null)
						_item.Slot.UpdateCardUI(_item.CardId, amount, _item.FoilId, true);
					if (personalCard != null)
						personalCard.UpdateCardUI(_item.CardId, amount, _item.FoilId, true);
					StartCoroutine(GetCardAsync(from, to, position, duration, _item));
					ChangeDelay = 0f;
					while (ChangeDelay < 0.37f)
					{
						yield return null;
						ChangeDelay += Time.deltaTime;
					}
				}


			}
			if (!_item.Slot.isPersonal)
			{
				_item.Slot.UpdateCardUI(_item.CardId, (int)_item.CountAfter, _item.FoilId, true);
				if (personalCard != null)
					personalCard.UpdateCardUI(_item.CardId, (int)_item.CountAfter, _item.FoilId, true);
			}
			else if (!isNextClickReady)
			{
				yield return new WaitForSeconds(1.3f);
				isNextClickReady = true;
			}
		}
		else
		{
			while (true)
			{
				// Counts non-card items up to their total in whole numbers, using the same delayed
				// start as the card counter.
				var count = Mathf.Lerp(from, to, position / duration);
				infoAreaCountLabel.text = StringTable.GetNumber("N0", Math.Round(count));

				if (position >= duration)
				{
					break;
				}

				yield return null;
				position += TimerManager.deltaTime;
			}
		}
		yield break;
	}

	protected System.Collections.IEnumerator GetCardAsync(float _from, float _to, float _position, float _duration, BaseAddedData _item)
	{
		while (true)
		{
			// Shows "count / needed" and fills the slider by count/CountMax. For example, 5 of 10
			// gives 0.5, and the slider is full when CountMax is 0.
			var count = Mathf.Lerp(_from, _to, _position / _duration);
			if (infoAreaCountLabel != null)
			{
				infoAreaCountLabel.text = string.Format("{0} / {1}", Mathf.RoundToInt(count), StringTable.GetCardNeedCount(_item.CountMax));
			}

			if (infoAreaCountSlider != null)
			{
				infoAreaCountSlider.fillAmount = (_item.CountMax != 0) ? count / _item.CountMax : 1f;
				infoAreaCountSlider.spriteName = StringTable.GetCardNeedSliderSpriteName(_item.CountMax);
			}

			if (_position >= _duration)
			{
				break;
			}

			yield return null;
			_position += TimerManager.deltaTime;
		}
	}

	/// <summary>
	/// Reveals the bottom-list copy, enables its collider and asks the grid to lay out again. Both
	/// the normal end of RotateAsync and an interrupting OnNextClick call it.
	/// </summary>
	protected void RotateAsync_EndProcess()
	{
		if (null != rotateAsyncObject)
		{
			NGUITools.SetActiveSelf(rotateAsyncObject.gameObject, true);

			BoxCollider2D paCollider = rotateAsyncObject.GetComponent<BoxCollider2D>();
			if (null != paCollider)
			{
				paCollider.enabled = true;
			}

			bottomGrid.repositionNow = true;
		}
	}

	protected void DragScrollRight()
	{
		// Scrolls only when the list content is wider than the visible clip region.
		var viewRegion = bottomPanel.finalClipRegion;
		var scrollBounds = bottomScrollView.bounds;

		if (viewRegion.z < scrollBounds.size.x)
		{
			bottomScrollView.Scroll(listScrollValue);
		}
	}

	/// <summary>
	/// Bottom-list copy of the current item. StartRewardInfoAsync also updates its count for
	/// personal cards.
	/// </summary>
	protected AddedCardItem rotateAsyncObject = null;

	protected System.Collections.IEnumerator RotateAsync(BaseAddedData _item)
	{
		// The copy is cloned from the slot, set to its flipped state, parented to the bottom grid
		// and kept hidden until the flip ends.
		rotateAsyncObject = ResourceManager.Instantiate<AddedCardItem>(_item.Slot);
		rotateAsyncObject.FinishRotateCard();
		rotateAsyncObject.gameObject.SetParent(bottomGrid.transform);

		NGUITools.SetActiveSelf(rotateAsyncObject.gameObject, false);

		//추가된 아이템이 Arrow Card인지 설정한다
		rotateAsyncObject.UpdateArrowUI(_item.Slot.isArrow);
		rotateAsyncObject.UpdatePersonalUI(_item.Slot.isPersonal);

		if (_item.Type == ProductEnum.Card)
		{
			rotateAsyncObject.UpdateCardUI(_item.CardId, (int)_item.CountAfter, _item.FoilId, true);
		}
		if (_item.Slot.cardId != 0)
		{
			CardProperty prop = GameBridge.GetCardProperty(_item.Slot.cardId);
			if (prop != null && prop.TYPE == 100)
			{
				wildCardWraper = rotateAsyncObject;
			}
		}

		// Waits for the card tween and effect delay, the same wait AppearAsync uses, so sound,
		// effect and flip line up.
		yield return new WaitForSeconds(cardAreaTweener.duration + cardEffectsDelay);

		if (_item.Type == ProductEnum.Card && _item.FoilId != 0)
		{
			_item.Slot.ShakeCard();
			yield return new WaitForSeconds(_item.Slot.GetShakeCardDuration());
		}

		_item.Slot.RotateCard();

		while (!_item.Slot.IsRotateEnd())
		{
			yield return null;
		}

		RotateAsync_EndProcess();

		//정보영역 토글
		NGUITools.SetActiveSelf(infoAreaMessageToggle, false);

		if (_item.Type == ProductEnum.Card)
		{
			if (_item.Slot.isPersonal)
			{
				NGUITools.SetActiveSelf(infoAreaMessageToggle, true);
				infoAreaMessageText.text = StringTable.Get("SHOP_CARDPACK_DIRECTION_1");
			}
			else if (_item.FoilId != 0)
			{
				NGUITools.SetActiveSelf(infoAreaMessageToggle, true);
				infoAreaMessageText.text = string.Format(StringTable.Get("CARD_NEW_FOIL"), StringTable.GetCardName(_item.CardId));
			}
		}

		// The new-card message is set last, so it replaces the personal or foil message.
		if (_item.IsNew)
		{
			NGUITools.SetActiveSelf(infoAreaMessageToggle, true);
			infoAreaMessageText.text = StringTable.Get("CARD_NEW");
		}

		// CardTip
		if (_item.Type == ProductEnum.Card)
		{
			NGUITools.SetActiveSelf(infoAreaTipLabel.gameObject, true);
		}

		if (_item.Type == ProductEnum.Rune || _item.Type == ProductEnum.RuneMaterial)
		{
			NGUITools.SetActiveSelf(infoAreaTipLabel.gameObject, true);
		}

		// 정보영역 뿌리기
		infoAreaToogle.value = true;
		StartCoroutine(StartRewardInfoAsync(_item));

		// Two frames pass before scrolling, so the grid's requested reposition can take effect
		// first.
		yield return null;
		yield return null;

		// 신규면서 카드가 꽉 차 있는 상태라 손끝에서 숨어있는 경우 땡겨준다
		DragScrollRight();

		// Cleared at the natural end so OnNextClick does not finish this item a second time.
		rotateAsyncRoutine = null;
	}

	protected System.Collections.IEnumerator AppearAsync(BaseAddedData _item, bool isPersonal = false, int cycle = 0)
	{
		yield return new WaitForSeconds(cardAreaTweener.duration + cardEffectsDelay);
		// Foil handling applies only to the first reveal, cycle 0. Later personal cycles never
		// shake.
		bool isFoilCard = (_item.Type == ProductEnum.Card && _item.FoilId != 0 && cycle == 0);


		if(!isPersonal)
		{

			AudioClip sound = null;
			// The grade picks the appear sound, and foil cards use entry 4 instead, so the array
			// needs five entries.
			switch (_item.Slot.Grade)
			{
				case CardGradeEnum.UNIQUE:
					sound = infoAreaAppearSe[2];
					break;

				case CardGradeEnum.EPIC:
					sound = infoAreaAppearSe[1];
					break;

				case CardGradeEnum.LEADER:
					sound = infoAreaAppearSe[3];
					break;

				default:
					sound = infoAreaAppearSe[0];
					break;
			}
			if (isFoilCard)
			{ //Foil Card는 Shake Sound재생 한 후 Effect를 출력
				sound = infoAreaAppearSe[4];
			}
			if (sound != null)
			{
				AudioManager.PlaySFX2D(sound);
			}
		}
		if (isFoilCard)
		{
			yield return new WaitForSeconds(_item.Slot.GetShakeCardDuration());
		}

		if (!isPersonal)
		{
			int CardIndex = (int)_item.Slot.Grade;
			//카드 이펙트
			if (CardIndex >= 1 && cardEffects.Length >= CardIndex)
			{
				int cardEffectIndex = CardIndex - 1;
				GameObject origin = ResourceManager.Load<GameObject>(cardEffects[cardEffectIndex]);
				if (isFoilCard)
				{
					origin = ResourceManager.Load<GameObject>(foilCardEffect);
				}
				if (origin != null)
				{
					Vector3 position = origin.transform.localPosition;
					Vector3 scale = origin.transform.localScale;
					var gO = ResourceManager.Instantiate(origin, cardEffectPosition);
					gO.transform.localPosition = position;
					gO.transform.localScale = scale;

					GraphicsUtil.EffectUtil.PlayRecursive(gO);
				}
			}
		}
		else
		{
			// The cycle is clamped to the array. With 3 effects, cycle 5 uses index 2, and the
			// message key uses index+1.
			int CardIndex = Mathf.Min(Mathf.Max(cycle, 0), personalCardEffect.Length - 1);
			GameObject origin = ResourceManager.Load<GameObject>(personalCardEffect[CardIndex]);
			Vector3 position = origin.transform.localPosition;
			Vector3 scale = origin.transform.localScale;
			var gO = ResourceManager.Instantiate(origin, cardEffectPosition);
			gO.transform.localPosition = position;
			gO.transform.localScale = scale;
			GraphicsUtil.EffectUtil.PlayRecursive(gO);
			
			infoAreaMessageText.text = StringTable.Get(string.Format("SHOP_CARDPACK_DIRECTION_{0}", CardIndex+1));
			_item.Slot.UpdateCardTween();

			if (personalCardEffectSound != null)
				if(CardIndex < personalCardEffectSound.Length)
					AudioManager.PlaySFX2D(personalCardEffectSound[CardIndex]);
		}
	}

	IEnumerator DisappearAsync(BaseAddedData _item, GameObject _obj)
	{
		if (_obj == null)
		{
			yield break;
		}
		// Moves the copy up one level, out of the bottom grid, before it flies off.
		_obj.transform.parent = _obj.transform.parent.parent;

		var moveAnim = "Card_Info_ExpFloating";
		var anim = _obj.GetComponent<Animation>();
		if (anim != null && anim.GetClip(moveAnim) != null)
		{
			// Speed 1/cardMoveTime stretches the clip by cardMoveTime. A 1 s clip with
			// cardMoveTime 2 plays in 2 s.
			anim[moveAnim].speed = 1f / cardMoveTime;
			anim.Play(moveAnim);
		}

		// Hands the copy to the menu's reward effect for its type. Mileage has no branch, so its
		// copy only plays the animation.
		if (_item.Type == ProductEnum.Card)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Card, _obj);
		}
		else if (_item.Type == ProductEnum.Cash)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Cash, _obj);
		}
		else if (_item.Type == ProductEnum.Gold)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Gold, _obj);
		}
		else if (_item.Type == ProductEnum.EventToken)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.EventToken, _obj);
		}
		else if (_item.Type == ProductEnum.ETC_Material)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.ETC_Material, _obj);
		}
		else if (_item.Type == ProductEnum.Rune)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Rune, _obj);
		}
		else if (_item.Type == ProductEnum.RuneMaterial)
		{
			MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.RuneMaterial, _obj);
		}

		yield break;
	}

	IEnumerator DisappearInGameAsync(BaseAddedData _item, GameObject _obj, bool _lastItem)
	{
		if (_obj == null)
		{
			yield break;
		}

		_obj.transform.parent = _obj.transform.parent.parent;

		var moveAnim = "Card_Info_ExpFloating";
		var anim = _obj.GetComponent<Animation>();
		if (anim != null && anim.GetClip(moveAnim) != null)
		{
			anim[moveAnim].speed = 1f / cardMoveTime;
			anim.Play(moveAnim);
		}

		// In a game screen, the copy goes to the result's reward table instead, with a flag
		// marking the last one.
		Game ui_game = MainSystem.ui.current as Game;
		if (ui_game != null && ui_game.ingameResult != null && ui_game.ingameResult.PvPToggle != null)
			ui_game.ingameResult.PvPToggle.MoveToMultiRewardTable( _obj, (int)_item.Slot.Grade, _lastItem);


		yield break;
	}

	protected virtual IEnumerator WaitAsync()
	{
		// Reads the entry at itemIndex, so it must only run after OnNextClick has moved to a valid
		// item. Foil cards wait 3 s, skipping waits one frame, and all others wait 0.5 s.
		var item = itemList[itemIndex];
		if (item.Type == ProductEnum.Card && item.FoilId != 0)
		{
			yield return new WaitForSeconds(3f);
		}
		else if (isSkip)
		{
			yield return null;
		}
		else
		{
			yield return new WaitForSeconds(0.5f);
		}
		isNextClickReady = true;
	}

	protected IEnumerator StartAsync()
	{
		yield return new WaitForSeconds(autoStartTime);
		OnNextClick();
	}

	IEnumerator ChangeCardAsync(int cardId, int cardCount, float sec)
	{
		// Foil 0 is passed, so the exchanged card is drawn without foil. The wait uses
		// TimerManager time.
		wildCardWraper.UpdateCardUI(cardId, cardCount, 0, true);
		while (sec > 0)
		{
			yield return null;
			sec -= TimerManager.deltaTime;
		}
		yield return ClosePopupAsync();
	}

	protected IEnumerator ClosePopupAsync()
	{
		NGUITools.SetActiveSelf(cardAreaToggle, false);

		// 베팅 배틀에서 받은 보상 카드들 손끝에서 꺼내 인게임 라벨로 들어가게 처리
		var childs = bottomGrid.GetChildList();
		// Pairs itemList[i] with bottom-grid child i. Items without a matching child are passed
		// over. In a game the items leave 0.25 s apart, otherwise bottomCardMoveTime apart.
		bool isInGame = MainSystem.ui.current is Game;

		for (int i = 0; i < itemList.Count; ++i)
		{
			if (i < childs.Count)
			{
				if (isInGame)
				{
					StartCoroutine(DisappearInGameAsync(itemList[i], childs[i].gameObject, i >= itemList.Count - 1));
					yield return new WaitForSeconds(0.25f);
					continue;
				}
				
				StartCoroutine(DisappearAsync(itemList[i], childs[i].gameObject));
				yield return new WaitForSeconds(bottomCardMoveTime);
			}
		}

		// Waits one full flight time so the last item lands before afterAction runs and the popup
		// is popped.
		yield return new WaitForSeconds(cardMoveTime);

		if (afterAction != null)
		{
			afterAction();
		}

		MainSystem.ui.main.Popup.PopPopup(parent);
	}

	IEnumerator AppearAsync(BaseAddedData _item)
	{
		NGUITools.SetActiveSelf(infoAreaMessageToggle, false);
		NGUITools.SetActiveSelf(infoAreaTipLabel.gameObject, false);
		infoAreaToogle.value = false;
		// Hides the message and tip, then waits the card tween minus the info tween before
		// restarting every "new" tweener from 0, for new items only.
		yield return new WaitForSeconds(cardAreaTweener.duration - infoAreaTweener.duration);

		if (!_item.IsNew)
		{
			yield break;
		}

		for (int i = 0; i < infoAreaNewTweener.Length; ++i)
		{
			var tween = infoAreaNewTweener[i];
			if (tween == null)
			{
				continue;
			}
			tween.tweenFactor = 0f;
			tween.PlayForward();
		}
	}

	/// <summary>
	/// Returns true if any reward category is non-empty. Show opens nothing when this is false.
	/// </summary>
	public static bool IsRewardExists(IRewardCardPack _reward)
	{
		if (_reward.RewardGold > 0)
		{
			return true;
		}

		if (_reward.RewardCash > 0)
		{
			return true;
		}

		if (_reward.RewardMileage > 0)
		{
			return true;
		}

		if (_reward.RewardCardList != null && _reward.RewardCardList.Length > 0)
		{
			return true;
		}

		if (_reward.RewardEventCoin > 0)
		{
			return true;
		}

		if (_reward.RewardRuneList != null && _reward.RewardRuneList.Length > 0)
		{
			return true;
		}

		if (_reward.RewardRuneMaterialList != null && _reward.RewardRuneMaterialList.Length > 0)
		{
			return true;
		}

		if (_reward.RewardCommonItemList != null && _reward.RewardCommonItemList.Length > 0)
		{
			return true;
		}
		return false;
	}

	public static OpenPopup PersonalCardPackShow(ProductData _product, int _packId, IRewardCardPack _reward, ProductEnum _type = ProductEnum.Pack, int[] _arrowIds = null)
	{
		// Same as Show, but passes the product so personal card data is set up.
		return Show(GetImageFromPack(_packId, _type), _reward, _arrowIds, _product);
	}
	public static OpenPopup Show(int _packId, IRewardCardPack _reward, ProductEnum _type = ProductEnum.Pack, int[] _arrowIds = null)
	{
		return Show(GetImageFromPack(_packId, _type), _reward, _arrowIds);
	}

	public static string GetImageFromPack(int _packId, ProductEnum _type)
	{
		var resource = string.Empty;

		// Pack id 0, or any type other than the three handled, returns an empty string, and
		// UpdateUI then uses its default image.
		if (_packId != 0)
		{
			switch (_type)
			{
				case ProductEnum.OneGradeCard:
					{
						var packProperty = GameBridge.GetPack(_packId, false);
						if (packProperty != null)
						{
							resource = packProperty.RESOURCE_OPEN_SCENE;
							if (!string.IsNullOrEmpty(resource))
							{
								break;
							}

							resource = packProperty.RESOURCE;
						}
					}
					break;

				case ProductEnum.Pack:
					{
						var packProperty = GameBridge.GetPack(_packId, false);
						if (packProperty != null)
						{
							// Pack and OneGradeCard prefer RESOURCE_OPEN_SCENE and fall back to
							// RESOURCE when it is empty.
							resource = packProperty.RESOURCE_OPEN_SCENE;
							if (!string.IsNullOrEmpty(resource))
							{
								break;
							}

							resource = packProperty.RESOURCE;
						}
					}
					break;

				case ProductEnum.RunePack:
					{
						if (string.IsNullOrEmpty(resource))
						{
							RunePackProperty prop = GameBridge.GetRunePack(_packId, true);
							if (prop != null)
							{
								resource = prop.RESOURCE;
							}
						}
					}
					break;
			};
		}
		return resource;
	}
	public static OpenPopup Show(string _resource, IRewardCardPack _reward, int[] _arrowIds = null, ProductData _product = null)
	{
		if (IsRewardExists(_reward))
		{
			// When an exchange starts, null is returned now. The server callback calls Show again
			// later with the edited reward.
			if(CheckNeedToAsync(_resource, _reward))
			{
				return null;
			}

			var popup = MainSystem.ui.main.Popup.CreatePopup<OpenPopup>();
			popup.SetPersonalCardPackData(_product);
			popup.UpdateUI(_resource, _reward, _arrowIds);
			return popup;
		}
		return null;
	}

	public static void AsyncWildCardChangeProc(string _resource, IRewardCardPack _reward, IRewardCard _wildCard)
	{
		WWWHelper.WildCardChange(_wildCard.RewardCardId, 0, (WWWResponse.WildCardChange response) =>
		{
			// Failure codes -100, -101 and -102 each show their own alert and return true. Any
			// other failure returns false.
			if (WWWError.IsSuccess(response) == false)
			{
				if (response.resultCode == -100)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_100");
					return true;
				}
				else if (response.resultCode == -101)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_101");
					return true;
				}
				else if (response.resultCode == -102)
				{
					MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "WILDCARD_ERROR_102");
					return true;
				}
				return false;
			}

			NMLogSender.ChangeWildCard(response, 1);

			// Takes the exchanged count off the owned wild card and removes the card from the list
			// at zero or below.
			CardData ownWildCard = MainSystem.user.GetCard(response.wild_card_id);

			if (ownWildCard != null)
			{
				ownWildCard.AddCount(-response.obtain_card_count);
				if (ownWildCard.GetCount() <= 0)
				{
					MainSystem.user.CardList.Remove(ownWildCard.GetCardId());
				}
			}

			// Clears the marker that CheckNeedToAsync set before the request.
			MainSystem.user.ChangingWildCard = -1;

			IRewardCard[] cardlist = _reward.RewardCardList;

			// Only the first reward entry with the wild card's id is replaced, with the obtained
			// card and foil 0.
			for (int i = 0; i < cardlist.Length; ++i)
			{
				if (cardlist[i].RewardCardId == _wildCard.RewardCardId)
				{
					cardlist[i].Set(response.obtain_card_id, response.obtain_card_count, 0);
					break;
				}
			}
			// Opens the popup for the edited reward. Arrow ids and the product are not passed on,
			// so they are null here.
			Show(_resource, _reward);
			return true;
		});
	}

	/// <summary>
	/// Returns true when the wild card is being exchanged on the server first; the caller must then
	/// show nothing, because the callback re-enters Show with the swapped list. Exchange only
	/// happens when the drawn wild card (TYPE 100) matches no enabled owned card and no other enabled
	/// drawn card by grade and faction, where a GRADE or FACTION of 0 matches any.
	/// </summary>
	public static bool CheckNeedToAsync(string _resource, IRewardCardPack _reward)
	{
		CardProperty originWildCardProp = null;
		IRewardCard originWildCard = null;
		IRewardCard[] cardlist = _reward.RewardCardList;
		int count = cardlist != null ? cardlist.Length : 0;

		if (cardlist != null && count > 0)
		{
			// Only the first TYPE 100 card in the draw is considered.
			for (int i = 0; i < count; ++i)
			{
				IRewardCard Card = cardlist[i];
				if (Card.RewardCardId > 0)
				{
					CardProperty Prop = GameBridge.GetCardProperty(Card.RewardCardId);
					if (Prop != null)
					{
						if (Prop.TYPE == 100)
						{
							originWildCard = Card;
							originWildCardProp = Prop;
							break;
						}
					}
				}
			}

			if (originWildCardProp == null)
			{
				return false;
			}

			//출력될 Card들의 등급을 확인하여 Card Level UP 재료가 하나도 없으면 Change 후 새로운 OpenPopup 실행
			ListMap<int, CardData> currentCardList = MainSystem.user.CardList;
			// Any enabled owned card, other than the wild card itself or another wild card, that fits
			// the wild card's grade and faction means it can be used as level-up material, so no
			// exchange is needed.
			for (int i = 0; i < currentCardList.Count; ++i)
			{
				CardProperty prop = currentCardList.GetAt(i).CardProp;
				if (originWildCardProp.CARD_ID.Value == prop.CARD_ID.Value || prop.TYPE.Value == 100 || prop.IsDisabled)
				{
					continue;
				}
				else
				{
					if (originWildCardProp.GRADE == 0 || originWildCardProp.GRADE.Value == prop.GRADE.Value)
					{
						if (originWildCardProp.FACTION == 0 || originWildCardProp.FACTION.Value == prop.FACTION.Value)
						{
							return false;
						}
					}
				}
			}
			// Same grade and faction test, applied to the other cards in this draw. For example, a
			// grade 3 wild card with faction 0 stops here if a grade 3 card was drawn, even when
			// no owned card matched.
			for (int i = 0; i < count; ++i)
			{
				IRewardCard Card = cardlist[i];
				if (Card.RewardCardId > 0)
				{
					CardProperty Prop = GameBridge.GetCardProperty(Card.RewardCardId);
					if (Prop != null)
					{
						if (Prop.TYPE != 100 && Prop.TYPE.Value != 100 && !Prop.IsDisabled)
						{
							if (originWildCardProp.GRADE == 0 || originWildCardProp.GRADE.Value == Prop.GRADE.Value)
							{
								if (originWildCardProp.FACTION == 0 || originWildCardProp.FACTION.Value == Prop.FACTION.Value)
								{
									return false;
								}
							}
						}
					}
				}
			}


			// Marks the wild card as being exchanged before sending the request. The callback
			// resets it to -1.
			MainSystem.user.ChangingWildCard = originWildCard.RewardCardId;
			AsyncWildCardChangeProc(_resource, _reward, originWildCard);
			return true;
		}
		return false;
	}
#endregion

#region Data
	/// <summary>
	/// One revealed reward. Counts feed the info counter, and Slot is the card shown in the middle.
	/// </summary>
	public class BaseAddedData : IComparable<BaseAddedData>
	{
		public int Priority;
		public bool IsNew;
		public float CountBefore;
		/// <summary>
		/// What it holds depends on type: the drawn count for cards and materials, 1 for runes, and
		/// the balance after the reward for gold, cash, mileage and event token.
		/// </summary>
		public float CountAfter;
		public int CountMax;
		public AddedCardItem Slot;
		public int CardId;
		public int FoilId;
		public int Level;
		public bool IsUnique;
		public int Bound;
		public int ItemId;

		public ProductEnum Type { get; private set; }

		public BaseAddedData(int _priority, ProductEnum _type)
		{
			Priority = _priority;
			Type = _type;
			IsNew = false;
			CountBefore = 0f;
		}

		public int CompareTo(BaseAddedData _other)
		{
			// Sorts ascending by Priority, then slot grade, then card id. Gold comes before cards
			// and the wild card comes last, and two plain cards sort by lower grade first.
			int result = Priority.CompareTo(_other.Priority);
			if (result == 0)
			{
				result = Slot.Grade.CompareTo(_other.Slot.Grade);
			}
			if (result == 0)
			{
				result = CardId.CompareTo(_other.CardId);
			}
			return result;
		}
	}
#endregion

#region Action
	public delegate void afterActionProc();
	/// <summary>
	/// Run by ClosePopupAsync after the items have flown out and before the popup is popped.
	/// </summary>
	public afterActionProc afterAction;
#endregion

}
