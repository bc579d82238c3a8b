/*
 * Runs a collection screen on top of SceneUIRoot: one page per collection entry in a centred grid,
 * the cards of the centred page below it, and panels showing mission progress and rewards for the
 * page's group and for the selected card. Start places the pages around the starting page that
 * InitFirstCollection picks. Centring a page, whether from UICenterOnChild, the arrow buttons or a
 * horizontal drag, calls SelectCollection, which rebuilds the card list and group panel; clicking
 * a card then fills the card mission panel. Reward buttons send a request whose response callback
 * applies the reward, shows a popup or toast, and refreshes both panels from the shared
 * selectedCollection and selectedCollectionCard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Mission;

namespace CollectionUI
{
	public class Collection : SceneUIRoot
	{
		/// <summary>
		/// Badge text for a card whose mission is complete but whose reward has not been received
		/// yet.
		/// </summary>
		private const string STATE_MISSION_CLEAR = "!";

		[SerializeField] private PageItem collectionPrefab;

		[SerializeField] private UIGrid collectionGrid;
		[SerializeField] private UICenterOnChild collectionCenter;
		[SerializeField] private ResourceItem collectionResource;
		[SerializeField] private UIPlayTween collectionLeftToggle;
		[SerializeField] private UIPlayTween collectionRightToggle;
		[SerializeField] private AudioClip collectionAudioClip;

		[SerializeField] private UIGrid cardGrid;
		[SerializeField] private CardItem cardPrefab;
		/// <summary>
		/// Selection highlights: index 0 is used for leader cards and index 1 for all other cards.
		/// Both are hidden until a card is selected.
		/// </summary>
		[SerializeField] private Transform[] cardSelect;

		/// <summary>
		/// A press must start inside this collider for the drag gesture to be armed.
		/// </summary>
		[SerializeField] private Collider2D gestureCollider;

		[SerializeField] private UILabel missionTitleLabel;
		[SerializeField] private UILabel missionDescLabel;
		[SerializeField] private UILabel missionProgressLabel;
		[SerializeField] private UISprite missionProgressSprite;
		[SerializeField] private MissionReward missionRewardSprite;
		[SerializeField] private UILabel missionRewardCountLabel;
		[SerializeField] private GameObject[] missionStateToggle;

		[SerializeField] private UILabel groupTitleLabel;
		[SerializeField] private UILabel groupDescLabel;
		[SerializeField] private MissionReward groupRewardSprite;
		[SerializeField] private UILabel groupRewardLabel;
		[SerializeField] private UILabel groupProgressLabel;
		[SerializeField] private UISprite groupProgressSprite;
		[SerializeField] private GameObject[] groupStateToggle;
		/// <summary>
		/// Horizontal drag distance, from the touch's totalDelta, that turns a drag into a page
		/// change in either direction.
		/// </summary>
		[SerializeField] private float gestureThreshold = 25.0f;

		/// <summary>
		/// Page to open on, and the card to auto-select the first time a page is centred; the card
		/// index is reset to 0 after that first use.
		/// </summary>
		private int firstCollectionIndex;
		private int firstCollectionCardIndex;

		private List<PageItem> collectionItemList = new List<PageItem>();
		/// <summary>
		/// Card properties of the current page keyed by CARD_ID, rebuilt by UpdateCardListUI and
		/// read by GetCardMissionData.
		/// </summary>
		private Dictionary<int, CollectionCardProperty> collectionCardPropTable = new Dictionary<int, CollectionCardProperty>();
		/// <summary>
		/// Pooled card items reused by position; the list only grows, and unused items are
		/// deactivated.
		/// </summary>
		private List<CardItem> cardList = new List<CardItem>();

		private PageItem selectedCollection;
		private CardItem selectedCollectionCard;

		protected override void Awake()
		{
			base.Awake();
			for (int i = 0; i < cardSelect.Length; ++i)
				cardSelect[i].gameObject.SetActive(false);
		}

		protected override IEnumerator Start()
		{
			collectionCenter.onCenter += OnCollectionCenter;

			// Must run before the loop, because each page's x offset depends on
			// firstCollectionIndex.
			InitFirstCollection();
			ListMap<int, CollectionProperty> collectionTable = GameBridge.GetCollectionTable();
			for (int i = 0; i < collectionTable.Count; ++i)
			{
				PageItem collection = ResourceManager.Instantiate<PageItem>(collectionPrefab);
				collection.transform.parent = collectionGrid.transform;
				// Offsets the pages so the starting page sits at x 0; with cellWidth 600 and
				// firstCollectionIndex 2, page 0 goes to -1200 and page 2 to 0.
				collection.transform.localPosition = new Vector3(collectionGrid.cellWidth * (i - firstCollectionIndex), 0.0f);
				collection.transform.localScale = Vector3.one;
				collection.UpdateUI(collectionTable.GetAt(i));
				collectionItemList.Add(collection);
			}
			yield return StartCoroutine(base.Start());
			// Press handling is hooked only after the base start has finished.
			UICamera.onPress += OnCardListPress;
		}

		protected override void OnDestroy()
		{
			// UICamera events are static, so both handlers are removed here; onDrag may still be
			// attached if a press was armed.
			UICamera.onPress -= OnCardListPress;
			UICamera.onDrag -= OnCardListDrag;
			base.OnDestroy();
		}

		public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
		{
			// Closing runs on MainSystem's coroutine runner rather than this component's
			// StartCoroutine.
			MainSystem.RunSystemCoroutine(CloseAsync());
			yield return null;
		}

		public ResourceItem GetCollectionResource()
		{
			return collectionResource;
		}

		/// <summary>
		/// Picks the starting page from the gallery missions. A group mission (MissionCode equals
		/// GroupCode) counts as clear by its group state and any other mission by its own state;
		/// only exactly Complete counts, so already received missions are skipped. Among clear
		/// missions the smallest MissionCode wins. If none is clear, the id stored under
		/// "CharacterGallery.LatestMissionId" is used. The chosen code is then matched against page
		/// group ids (card 0) or against card mission ids (that card's index).
		/// </summary>
		private void InitFirstCollection()
		{
			MissionWrapper latestMission = null;
			List<MissionWrapper> galleryMissionList = MainSystem.mission.GetCharacterGalleryList();
			for (int i = 0; i < galleryMissionList.Count; ++i)
			{
				MissionWrapper mission = galleryMissionList[i];
				bool isClear;
				if (mission.MissionCode == mission.GroupCode)
					isClear = (mission.CurrentGroupState == MissionState.Complete);
				else
					isClear = (mission.CurrentMissionState == MissionState.Complete);
				// The smaller code replaces the current pick, so codes 12 and 7 both clear leave
				// 7.
				if (isClear && (latestMission == null || mission.MissionCode < latestMission.MissionCode))
					latestMission = mission;
			}

			if (latestMission == null)
			{
				int unlockMissionId = DraveLioDK.GetInt("CharacterGallery.LatestMissionId", 0);
				latestMission = MainSystem.mission.GetCharacterGallery(unlockMissionId);
			}

			if (latestMission != null)
			{
				ListMap<int, CollectionProperty> collectionTable = GameBridge.GetCollectionTable();
				for (int i = 0; i < collectionTable.Count; ++i)
				{
					CollectionProperty collectionProp = collectionTable.GetAt(i);
					// A match on the group itself opens the page with its first card.
					if (collectionProp.MISSION_GROUP_ID == latestMission.MissionCode)
					{
						firstCollectionIndex = i;
						this.firstCollectionCardIndex = 0;
						return;
					}

					List<CollectionCardProperty> cardPropList = GameBridge.GetCollectionCardList(collectionProp.MISSION_GROUP_ID);
					for (int j = 0; j < cardPropList.Count; ++j)
					{
						CollectionCardProperty cardProp = cardPropList[j];
						if (cardProp.CHARACTER_MISSION_ID == latestMission.MissionCode)
						{
							firstCollectionIndex = i;
							this.firstCollectionCardIndex = j;
							return;
						}
					}
				}
			}

			// Reached when no mission was found or no page or card matched its code.
			firstCollectionIndex = 0;
			firstCollectionCardIndex = 0;
		}

		/// <summary>
		/// Needs selectedCollectionCard to be set; returns null when the card id is not in the
		/// current page's table.
		/// </summary>
		private MissionWrapper GetCardMissionData()
		{
			CollectionCardProperty cardProp;
			if (!collectionCardPropTable.TryGetValue(selectedCollectionCard.CardId, out cardProp))
				return null;
			return MainSystem.mission.GetCharacterGallery(cardProp.CHARACTER_MISSION_ID);
		}

		private MissionWrapper GetCollectionMissionData()
		{
			// The page id serves as the group mission id.
			return MainSystem.mission.GetCharacterGallery(selectedCollection.GetId());
		}

		/// <summary>
		/// Refills the card grid for the selected page, reusing pooled items by position and
		/// creating new ones only past the pool size. OnClickEvent is hooked once, at creation, so
		/// reused items are not subscribed twice. If the previous page had 5 cards and this one has
		/// 3, items 3 and 4 are hidden by the second loop.
		/// </summary>
		private void UpdateCardListUI()
		{
			collectionCardPropTable.Clear();

			List<CollectionCardProperty> cardPropList = GameBridge.GetCollectionCardList(selectedCollection.GetId());
			int i = 0;
			for (; i < cardPropList.Count; ++i)
			{
				CollectionCardProperty cardProp = cardPropList[i];
				int cardId = cardProp.CARD_ID;
				collectionCardPropTable[cardId] = cardProp;

				MissionWrapper cardMission = MainSystem.mission.GetCharacterGallery(cardProp.CHARACTER_MISSION_ID);
				string badgeMessage = string.Empty;
				if (cardMission != null)
				{
					// Receive orders at or above Complete here, so the badge shows only while a
					// completed reward is still unclaimed.
					bool isCompleted = cardMission.CurrentMissionState >= MissionState.Complete;
					bool isReceived = cardMission.CurrentMissionState == MissionState.Receive;
					if (isCompleted && !isReceived)
						badgeMessage = STATE_MISSION_CLEAR;
				}

				CardItem cardItem = null;
				if (i < cardList.Count)
				{
					cardItem = cardList[i];
				}
				else
				{
					cardItem = ResourceManager.Instantiate<CardItem>(cardPrefab);
					cardItem.transform.parent = cardGrid.transform;
					cardItem.transform.localScale = Vector3.one;
					cardItem.OnClickEvent += SelectCollectionCard;
					cardList.Add(cardItem);
				}

				// True when the user does not own the card; owned cards never get the tier lock.
				bool isDivest = (MainSystem.user.GetCard(cardId) == null);

				cardItem.SetActive(true);
				cardItem.UpdateUI(cardId, MainSystem.user.GetCard(cardId), CardInfoEnum.LOCK_TIER);
				cardItem.UpdateLevelUI(1);
				cardItem.UpdateCountUI(0);
				cardItem.UpdateBadgeUI(badgeMessage);
				cardItem.UpdateGrayUI(true, isDivest);
				cardItem.UpdateGrayLeaderUI(isDivest);
				if (!isDivest)
				{
					cardItem.UpdateLock2UI(false);
				}
				else
				{
					// The faction tier is divided by 100 before comparing: tier 350 gives 3, so a
					// card with UnlockTier 4 stays locked.
					bool lockTier2 = (MainSystem.user.GetTier(cardItem.FactionId) / 100 < cardItem.UnlockTier);
					cardItem.UpdateLock2UI(lockTier2);
				}
			}

			for (; i < cardList.Count; ++i)
				cardList[i].SetActive(false);

			// Reposition after activation changes so hidden items leave no gaps.
			cardGrid.Reposition();
		}

		private void UpdateCollectionMissionUI()
		{
			// When no group mission is found, the panel keeps whatever the previous page showed.
			MissionWrapper mission = GetCollectionMissionData();
			if (mission != null)
			{
				groupTitleLabel.text = selectedCollection.GetTitle();
				groupDescLabel.text = selectedCollection.GetDesc();
				groupRewardSprite.UpdateUI(mission.CurMissionInfo, false);
				groupRewardLabel.text = string.Format("{0} x{1}", StringTable.GetProductName((ProductEnum)mission.CurMissionInfo.REWARD_TYPE, mission.CurMissionInfo.REWARD_ID), mission.CurMissionInfo.REWARD_VALUE);
				groupProgressLabel.text = string.Format("{0} / {1}", mission.MissionProceed, mission.MissionMaximum);
				// The float cast avoids integer division; 3 of 5 gives a fill of 0.6.
				groupProgressSprite.fillAmount = (float)mission.MissionProceed / mission.MissionMaximum;
				bool isCompleted = mission.CurrentGroupState >= MissionState.Complete;
				bool isReceived = mission.CurrentGroupState == MissionState.Receive;
				// Exactly one of the three state objects is active: in progress, claimable, or
				// received.
				groupStateToggle[0].SetActive(!isCompleted);
				groupStateToggle[1].SetActive(isCompleted && !isReceived);
				groupStateToggle[2].SetActive(isCompleted && isReceived);
			}
		}

		private void UpdateCardMissionUI()
		{
			Transform targetSelect = cardSelect[selectedCollectionCard.IsLeader ? 0 : 1];
			for (int i = 0; i < cardSelect.Length; ++i)
				cardSelect[i].gameObject.SetActive(cardSelect[i] == targetSelect);

			// Re-parenting makes the highlight follow the card at a fixed offset.
			targetSelect.transform.parent = selectedCollectionCard.transform;
			targetSelect.transform.localPosition = new Vector3(-8.0f, 24.0f);

			MissionWrapper mission = GetCardMissionData();
			if (mission != null)
			{
				missionTitleLabel.text = string.Format(StringTable.Get("COLLECTION_CARD_MISSION_TITLE"), StringTable.GetCardName(selectedCollectionCard.CardId));
				missionDescLabel.text = mission.CurMissionInfo.Explain;
				missionRewardSprite.UpdateUI(mission.CurMissionInfo, true);
				missionRewardCountLabel.text = string.Format("x{0}", mission.CurMissionInfo.REWARD_VALUE);
				missionProgressLabel.text = string.Format("{0} / {1}", mission.MissionProceed, mission.MissionMaximum);
				missionProgressSprite.fillAmount = (float)mission.MissionProceed / mission.MissionMaximum;
				bool isCompleted = mission.CurrentMissionState >= MissionState.Complete;
				bool isReceived = mission.CurrentMissionState == MissionState.Receive;
				missionStateToggle[0].SetActive(!isCompleted);
				missionStateToggle[1].SetActive(isCompleted && !isReceived);
				missionStateToggle[2].SetActive(isCompleted && isReceived);

				// Keeps the card's badge in step with the state just shown, which matters after a
				// reward claim.
				if (isCompleted && !isReceived)
					selectedCollectionCard.UpdateBadgeUI(STATE_MISSION_CLEAR);
				else
					selectedCollectionCard.UpdateBadgeUI(string.Empty);
			}
		}

		private void SelectCollection(PageItem _collectionItem)
		{
			// On the first selection nothing is deselected and no sound plays; on later changes
			// the card selection is cleared.
			if (selectedCollection != null)
			{
				selectedCollection.Deselect();
				selectedCollectionCard = null;
				AudioManager.PlaySFX2D(collectionAudioClip, AudioLoopType.NonLoop);
			}

			selectedCollection = _collectionItem;
			UpdateCardListUI();
			UpdateCollectionMissionUI();

			int collectionIndex = collectionItemList.IndexOf(selectedCollection);
			// Arrows reflect the page's position: with 4 pages, index 0 shows only the right arrow
			// and index 3 only the left.
			collectionLeftToggle.Play(collectionIndex > 0);
			collectionRightToggle.Play(collectionIndex < collectionItemList.Count - 1);
		}

		private void SelectCollectionCard(CardItem _cardItem)
		{
			selectedCollectionCard = _cardItem;

			// Clears the page's previous card mark before marking the new card.
			selectedCollection.Deselect();
			selectedCollection.Select(selectedCollectionCard.CardId);

			UpdateCardMissionUI();
		}

		private void OnCollectionCenter(GameObject _arg0)
		{
			PageItem collectionItem = _arg0.GetComponent<PageItem>();
			// Re-centring the page that is already selected does nothing.
			if (collectionItem == null || collectionItem == selectedCollection)
				return;
			SelectCollection(collectionItem);

			// Only the first centring uses the remembered card index; later pages select card 0 if
			// the page has any cards.
			if (firstCollectionCardIndex >= 0 && firstCollectionCardIndex < cardList.Count)
				SelectCollectionCard(cardList[firstCollectionCardIndex]);
			firstCollectionCardIndex = 0;
		}

		public void OnLeftClick()
		{
			// If no page is selected, IndexOf gives -1, so left does nothing and right centres
			// page 0.
			int index = collectionItemList.IndexOf(selectedCollection);
			--index;
			if (index >= 0)
				collectionCenter.CenterOn(collectionItemList[index].transform);
		}

		public void OnRightClick()
		{
			int index = collectionItemList.IndexOf(selectedCollection);
			++index;
			if (index < collectionItemList.Count)
				collectionCenter.CenterOn(collectionItemList[index].transform);
		}

		public void OnBackClick()
		{
			MainSystem.RunSystemCoroutine(CloseAsync());
		}

		/// <summary>
		/// Sends the claim with the mission code, its type, two zeros and the current week. The
		/// callback applies resources and the mission point ticket, then gives the reward by type
		/// before refreshing both panels.
		/// </summary>
		private void RequestMissionReward(MissionWrapper _missionData, bool _isCardMission)
		{
			MainSystem.mission.RequestMissionReward(
				_missionData.MissionCode,
				_missionData.CurMissionInfo.MISSION_Type,
				0, 0, (int)MainSystem.mission.CurrentWeek,
				(WWWResponse.MissionReward _response) =>
				{
					MainSystem.user.ApplyResource(_response);
					MainSystem.user.Ticket = _response.mission_point;

					ProductEnum itemType = (ProductEnum)_missionData.CurMissionInfo.REWARD_TYPE;
					int valueId = _missionData.CurMissionInfo.REWARD_ID;
					int valueCount = _missionData.CurMissionInfo.REWARD_VALUE;
					if (itemType == ProductEnum.Pack || itemType == ProductEnum.RunePack)
					{
						// Packs open their own popup, and no toast is shown for them.
						OpenPopup.Show(valueId, _response, itemType);
					}
					else if (itemType == ProductEnum.Card)
					{
						CardProperty cardProp = GameBridge.GetCardProperty(valueId);
						// For wild cards the toast shows the card id and count that the popup
						// reports back, not the mission's values.
						if (cardProp.IsWildCard)
						{
							MainSystem.user.AddCardList(_response.RewardCardList);
							WildCardPopup popup = MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>();
							popup.UpdateUI(cardProp, false, (int _cardId, int _count) =>
							{
								ShowRewardToast(itemType, _cardId, _count);
							});
						}
						else
						{
							MainSystem.user.AddCardList(_response.RewardCardList);
							ShowRewardToast(itemType, valueId, valueCount);
						}
					}
					else if (itemType == ProductEnum.Rune)
					{
						InventorySystem.Equip.AddItemList(_response.RewardRuneList);
						ShowRewardToast(itemType, valueId, valueCount);
					}
					else if (itemType == ProductEnum.RuneMaterial)
					{
						InventorySystem.Common.AddList(_response.RewardRuneMaterialList);
						ShowRewardToast(itemType, valueId, valueCount);
					}
					else if (itemType == ProductEnum.ETC_Material)
					{
						InventorySystem.Common.AddList(_response.RewardCommonItemList);
						ShowRewardToast(itemType, valueId, valueCount);
					}
					else
					{
						MainSystem.user.AddCardList(_response.RewardCardList);
						ShowRewardToast(itemType, valueId, valueCount);
					}

					UpdateCardMissionUI();
					UpdateCollectionMissionUI();

					// Only card missions play the page completion effect, for the card that is
					// selected when the response arrives.
					if (_isCardMission)
						StartCoroutine(ShowCompleteEffectAsync(selectedCollection, selectedCollectionCard.CardId));
				});
		}

		private void ShowRewardToast(ProductEnum _type, int _value, int _count)
		{
			StartCoroutine(ShowRewardToastAsync(_type, _value, _count));
		}

		public void OnCardMissionRewardClick()
		{
			MissionWrapper mission = GetCardMissionData();
			if (mission != null)
				RequestMissionReward(mission, true);
		}

		public void OnCollectionMissionRewardClick()
		{
			MissionWrapper mission = GetCollectionMissionData();
			if (mission != null)
				RequestMissionReward(mission, false);
		}

		private void OnCardListPress(GameObject _arg0, bool _arg1)
		{
			// Removing first means repeated presses never stack the drag handler; a release leaves
			// it removed.
			UICamera.onDrag -= OnCardListDrag;
			if (_arg1)
			{
				Vector2 pos = UICamera.currentTouch.pos;
				// Converts the touch to world space so the 2D collider can test it.
				pos = UICamera.currentCamera.ScreenToWorldPoint(pos);
				if (gestureCollider.OverlapPoint(pos))
				{
					UICamera.onDrag += OnCardListDrag;
				}
			}
		}

		public void OnCardListDrag(GameObject _arg0, Vector2 _arg1)
		{
			// A drag past the threshold to the right goes to the previous page and to the left to
			// the next; for example 30 against 25 triggers left. The handler then removes itself,
			// so one gesture moves one page.
			float dragDistance = UICamera.currentTouch.totalDelta.x;
			if (dragDistance > gestureThreshold)
			{
				OnLeftClick();
				UICamera.onDrag -= OnCardListDrag;
			}
			else if (dragDistance < -gestureThreshold)
			{
				OnRightClick();
				UICamera.onDrag -= OnCardListDrag;
			}
		}

		/// <summary>
		/// Camera events and the back button stay locked for 2 seconds plus the resource's line and
		/// end times while the toast plays.
		/// </summary>
		private IEnumerator ShowRewardToastAsync(ProductEnum _type, int _value, int _count)
		{
			using (var cameraRestorer = DisableCameraEventScope.Lock())
			{
				using (var backButton = BackButtonScope.Lock())
				{
					var toastMission = MainSystem.ui.main.Popup.toastMission;
					toastMission.ShowMessage((int)_type, _count, _value, false, () =>
					{
						MainSystem.ui.main.Menu.ShowRewardEffect(_type, Util.ToFloating(Util.ToCopy(toastMission.rewardRoot)));
					});

					yield return new WaitForSeconds(2.0f);
					yield return new WaitForSeconds(collectionResource.completeLineTime + collectionResource.completeEndTime);
				}
			}
		}

		private IEnumerator ShowCompleteEffectAsync(PageItem _collection, int _cardId)
		{
			// The delay lets the toast play before the page marks the card complete.
			yield return new WaitForSeconds(2.2f);
			_collection.Complete(_cardId);
		}

		/// <summary>
		/// Static entry point that fades into the Collection scene with input and the back button
		/// locked.
		/// </summary>
		public static IEnumerator OpenAsync()
		{
			using (var cameraRestorer = DisableCameraEventScope.Lock())
			{
				using (var backButton = BackButtonScope.Lock())
				{
					yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Collection));
				}
			}
		}

		/// <summary>
		/// Fades back to the More scene under the same locks.
		/// </summary>
		private IEnumerator CloseAsync()
		{
			using (var cameraRestorer = DisableCameraEventScope.Lock())
			{
				using (var backButton = BackButtonScope.Lock())
				{
					yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.More));
				}
			}
		}
	}
}
