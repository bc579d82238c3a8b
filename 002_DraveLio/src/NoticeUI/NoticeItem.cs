/*
 * Shows one notice entry: its title, body text, an optional downloaded image, a preview of its
 * first reward, detail and reward buttons, and a countdown. UpdateUI stores the notice that every
 * other method reads, fills the widgets, restarts the countdown coroutine, marks the notice as
 * checked and resizes the background. Claiming runs from OnReceiveClick, through an optional
 * card-choice popup, to WWWHelper.NoticeReward, whose reply OnNoticeRewardResponse applies, logs
 * and stamps before raising OnBadgeChangeEvent. TimerAsync raises OnTimeEndEvent once the notice's
 * timer completes.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace NoticeUI
{
	public class NoticeItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel infoTitleLabel = null;

		[SerializeField]
		private UILabel infoTimeLabel = null;

		[SerializeField]
		private UITexture descTexture = null;

		[SerializeField]
		private UILabel[] descLabel = null;

		[SerializeField]
		private TextureDownloader descTextureDownloader = null;

		[SerializeField]
		private UIToggle rewardVisibleToggle = null;

		[SerializeField]
		private GameObject rewardDefaultToggle = null;

		[SerializeField]
		private PackImgSetting rewardDefaultSprite = null;

		[SerializeField]
		private GameObject rewardCardToggle = null;

		[SerializeField]
		private CardItem rewardCardPrefab = null;

		[SerializeField]
		private GameObject rewardCardSelectToggle = null;

		[SerializeField]
		private UITweener[] rewardStampTweener = null;

		[SerializeField]
		private GameObject buttonToggle = null;

		[SerializeField]
		private GameObject buttonDetailToggle = null;

		[SerializeField]
		private GameObject buttonRewardToggle = null;

		[SerializeField]
		private UIToggle buttonRewardStateToggle = null;

		[SerializeField]
		private UIGrid buttonGrid = null;

		[SerializeField]
		private UISprite contentBackgroundSprite = null;

		[SerializeField]
		private Transform contentParent = null;

		[SerializeField]
		private UITable contentTable = null;

		/// <summary>
		/// Only y (top) and w (bottom) are read, by CalculateBounds, to offset the content and pad
		/// the background height.
		/// </summary>
		[SerializeField]
		private Vector4 contentMargin = Vector4.zero;

		[SerializeField]
		[Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
		private RuneItem slotPrefab = null;

		[SerializeField]
		[Header("동적 생성된 Prefab의 Parent Transform")]
		private Transform prefabParent = null;

		[SerializeField]
		private UIToggle runeIconToggle = null;
		private RuneItem _runeIcon = null;
		/// <summary>
		/// Creates the rune icon from slotPrefab under prefabParent on first use and raises every
		/// child widget's depth by 7. When prefabParent is unassigned nothing is created and this
		/// returns null.
		/// </summary>
		private RuneItem RuneIcon
		{
			get
			{
				if (null != prefabParent && null == _runeIcon)
				{
					_runeIcon = UnityEngine.Object.Instantiate<RuneItem>(slotPrefab, prefabParent);
					UIWidget[] uiWidget = _runeIcon.GetComponentsInChildren<UIWidget>();
					for (int i = 0, iMax = uiWidget.Length; i < iMax; i++)
					{
						uiWidget[i].depth = uiWidget[i].depth + 7;
					}
				}

				return _runeIcon;
			}
		}

		/// <summary>
		/// Set by UpdateUI; the click handlers, the reward response and the timer all read it.
		/// </summary>
		private NoticeData notice = null;

		public event Action<NoticeItem> OnTimeEndEvent = null;
		public event Action OnBadgeChangeEvent = null;

		/// <summary>
		/// Kept so a repeated UpdateUI can stop the previous countdown before starting a new one.
		/// </summary>
		private Coroutine timerCoroutine = null;

		/// <summary>
		/// Stamp tweeners stay disabled and all three reward views stay hidden until UpdateUI
		/// learns the reward type and claim state.
		/// </summary>
		private void Awake()
		{
			for (int i = 0; i < rewardStampTweener.Length; ++i)
			{
				rewardStampTweener[i].enabled = false;
			}

			rewardDefaultToggle.SetActive(false);
			rewardCardToggle.SetActive(false);
			rewardCardSelectToggle.SetActive(false);
		}

		public void UpdateUI(NoticeData _notice)
		{
			notice = _notice;

			infoTitleLabel.text = notice.Title;

			// Only the first entry of RewardList is previewed, even when the notice carries
			// several rewards.
			bool visible = IsRewardVisible();
			rewardVisibleToggle.value = visible;

			if (visible)
			{
				WWWResponse.Notice.Reward reward = notice.RewardList[0];
				ProductEnum productType = (ProductEnum)reward.Item_type;

				runeIconToggle.value = (ProductEnum.Rune == productType || ProductEnum.RuneMaterial == productType);

				// The sprite view serves every type except Card and CardSelect, which have their
				// own views.
				rewardDefaultToggle.SetActive((ProductEnum.Card != productType && ProductEnum.CardSelect != productType));
				rewardCardToggle.SetActive(ProductEnum.Card == productType);
				rewardCardSelectToggle.SetActive(ProductEnum.CardSelect == productType);

				switch (productType)
				{
					case ProductEnum.Gold:
						rewardDefaultSprite.Set(StringTable.GetGoldSprite(reward.Item_value), string.Empty);
						break;
					case ProductEnum.Cash:
						rewardDefaultSprite.Set(StringTable.GetCashSprite(reward.Item_value), string.Empty);
						break;
					case ProductEnum.Mileage:
						rewardDefaultSprite.Set(StringTable.GetPriceSprite(ProductPriceEnum.Mileage), string.Empty);
						break;
					case ProductEnum.EventToken:
						TokenEventProperty eventProperty = GameBridge.GetTokenEventProperty(reward.Item_value);
						if (null != eventProperty)
						{
							rewardDefaultSprite.Set(eventProperty.COIN_IMG_BIG, string.Empty);
						}
						break;
					case ProductEnum.Card:
						// Creates a card view under the card toggle, reset to zero offset and unit
						// scale so it sits at the toggle's origin.
						CardItem cardItem = ResourceManager.Instantiate<CardItem>(rewardCardPrefab);
						cardItem.transform.parent = rewardCardToggle.transform;
						cardItem.transform.localPosition = Vector3.zero;
						cardItem.transform.localScale = Vector3.one;
						cardItem.UpdateUI(reward.Item_value, 0, CardInfoEnum.NONE);
						break;
					case ProductEnum.Pack:

						// Falls back to this resource with no effect when the pack lookup returns
						// null.
						string path = "CARDPACK_01";
						string effect = string.Empty;
						PackProperty packProperty = GameBridge.GetPack(reward.Item_value, true);
						if (null != packProperty)
						{
							path = packProperty.RESOURCE;
							effect = packProperty.EFFECT;
						}
						rewardDefaultSprite.Set(path, effect);
						break;

					case ProductEnum.PremiumBooster:
						rewardDefaultSprite.Set(StringTable.GetPremiumBoosterSprite(reward.Item_value), string.Empty);
						break;
					case ProductEnum.ETC_Material:
						CommonItemProperty commonItemProperty = GameBridge.GetCommonItemProperty(reward.Item_value);
						if (null != commonItemProperty)
						{
							rewardDefaultSprite.Set(commonItemProperty.RESOURCE, string.Empty);
						}
						break;
					case ProductEnum.Rune:
						RuneIcon.UpdateUI(30, Equipment.SubType.Rune, reward.Item_value);
						RuneIcon.EnableCollider(false);
						break;
					case ProductEnum.RuneMaterial:
						commonItemProperty = GameBridge.GetCommonItemProperty(reward.Item_value);
						if (null != commonItemProperty)
						{
							// The second argument is the reward value modulo 10, so a value of
							// 1023 passes 3.
							RuneIcon.UpdateMaterial(commonItemProperty.ICON_RESOURCE, reward.Item_value % 10, -1, false);
							RuneIcon.EnableCollider(false);
						}
						break;
					case ProductEnum.RunePack:
						RunePackProperty runePackProperty = GameBridge.GetRunePack(reward.Item_value, true);
						if (null != runePackProperty)
						{
							rewardDefaultSprite.Set(runePackProperty.RESOURCE, runePackProperty.RESOURCE_EFFECT);
						}
						else
						{
							rewardDefaultSprite.Set("CARDPACK_01", string.Empty);
						}
						break;
				}

				// Runs for every visible reward, including the card and rune cases that never set
				// the sprite.
				rewardDefaultSprite.MakePixelPerfectBasedOnWidth();
			}

			// For an already claimed notice the stamps start at tweenFactor 1, so they show their
			// end state at once instead of animating.
			if (notice.IsRewarded)
			{
				for (int i = 0; i < rewardStampTweener.Length; ++i)
				{
					rewardStampTweener[i].tweenFactor = 1.0f;
					rewardStampTweener[i].Play(isForward: true);
				}
			}

			for (int i = 0; i < descLabel.Length; ++i)
			{
				// Content holds literal backslash-n pairs; each becomes a real line break, so
				// "A\nB" shows on two lines.
				descLabel[i].text = notice.Content.Replace("\\n", "\n");
			}

			if (string.IsNullOrEmpty(notice.ImageUrl))
			{
				descTexture.gameObject.SetActive(false);
			}
			else
			{
				descTexture.gameObject.SetActive(true);
				descTextureDownloader.Download(descTexture, notice.ImageUrl);
			}

			// The button row appears when either a link or a reward exists, and the reward state
			// toggle is on only while the reward is unclaimed.
			buttonToggle.SetActive(notice.IsUrlExist || notice.IsRewardExist);
			buttonDetailToggle.SetActive(notice.IsUrlExist);
			buttonRewardToggle.SetActive(notice.IsRewardExist);
			buttonRewardStateToggle.value = !notice.IsRewarded;

			// Rearranges the grid after the buttons are shown or hidden so hidden ones leave no
			// gap.
			buttonGrid.Reposition();

			if (null != timerCoroutine)
			{
				StopCoroutine(timerCoroutine);
			}
			timerCoroutine = StartCoroutine(TimerAsync(notice.EndTime));

			MainSystem.alarm.Notice.Check(notice.NoticeId);

			// Runs last so the measured bounds include the text and image state set above.
			CalculateBounds();
		}

		[ContextMenu("Execute Content")]
		private void CalculateBounds()
		{
			contentParent.transform.localPosition = Vector3.down * contentMargin.y;
			contentTable.Reposition();

			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(contentParent);
			contentBackgroundSprite.height = Mathf.CeilToInt(bounds.size.y + contentMargin.y + contentMargin.w);
		}

		/// <summary>
		/// True only when rewards exist and the first reward's type is not 9.
		/// </summary>
		private bool IsRewardVisible()
		{
			if (notice.IsRewardExist && 
				notice.RewardList[0].Item_type != 9)
			{
				return true;
			}

			return false;
		}

		public void OnDetailClick()
		{
			if (notice.IsUrlExist)
			{
				Application.OpenURL(notice.LinkUrl);
			}
		}

		/// <summary>
		/// Does nothing without a reward or after it was claimed. Type 10 opens a card-choice popup
		/// whose pick leads to a card info popup; its confirmation closes the choice popup and
		/// sends the chosen card id. Every other type sends 0 as the card id.
		/// </summary>
		public void OnReceiveClick()
		{
			if (!notice.IsRewardExist || notice.IsRewarded)
			{
				return;
			}

			MissionSelectCardPack popup = null;

			WWWResponse.Notice.Reward _reward = notice.RewardList[0];
			if (_reward.Item_type == 10)
			{
				popup = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
				popup.OnReceiveClickEvent = (selected) =>
				{
					CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN)
						.UpdateSelectCardUI(selected.currentCardID, _reward.reward_pick.reward_pick_count, (_cardID) =>
						{
							// Unity's overloaded null check returns early if this item was
							// destroyed while the popups were open.
							if (null == this)
							{
								return;
							}

							if (null != popup)
							{
								popup.Close();
							}

							WWWHelper.NoticeReward(notice.NoticeId, _cardID, OnNoticeRewardResponse);
						});
				};
				popup.UpdateUI(_reward.reward_pick.reward_pick_card_list, _reward.reward_pick.reward_pick_count);
				popup.UpdateTitleUI(_reward.Item_value, _reward.reward_pick.reward_pick_count);
				popup.UpdateDescUI("CHOICE_CARD_MSG");
			}
			else
			{
				WWWHelper.NoticeReward(notice.NoticeId, 0, OnNoticeRewardResponse);
			}
		}

		/// <summary>
		/// Returns true for every case it handles, success or the two known result codes, and false
		/// for other failures.
		/// </summary>
		private bool OnNoticeRewardResponse(WWWResponse.NoticeReward _response)
		{
			if (WWWError.IsSuccess(_response))
			{
				StringBuilder packSb = new StringBuilder();
				StringBuilder runePackSb = new StringBuilder();
				// Read before InitTermList so the log gets the term expiry time from before and
				// after the claim.
				long termExpireTime = MainSystem.user.GetTermExpireTime(1);

				MainSystem.user.InitTermList(_response.term_list, _response.premium_booster);

				bool openPack = false;
				int openPackID = 0;
				int openRunePackID = 0;
				ProductEnum check = ProductEnum.Pack;

				// Walks every reward, not only the previewed one. Currencies show a floating
				// effect started from a copy of the default reward view; card, material, rune and
				// pack types request the open popup. For several packs the ids are joined with
				// commas, but the last one wins: Pack 5 then Pack 7 gives "5,7" and openPackID 7.
				for (int i = 0; i < notice.RewardList.Length; ++i)
				{
					WWWResponse.Notice.Reward reward = notice.RewardList[i];
					ProductEnum productType = (ProductEnum)reward.Item_type;
					switch (productType)
					{
						// 미리보기 보상에만 노출된 보상 (입수사유에 없음)
						case ProductEnum.Exp:
							break;
						case ProductEnum.LightExp:
							break;
						case ProductEnum.DarkExp:
							break;
						case ProductEnum.DailyTicket:
							break;
						case ProductEnum.RandomGacha:
							break;
						case ProductEnum.PremiumBoosterExtend:
							break;
						case ProductEnum.FoilCard:
							break;
						case ProductEnum.OneGradeCard:
							break;

						case ProductEnum.Gold:
						case ProductEnum.Cash:
						case ProductEnum.PremiumBooster:
						case ProductEnum.Mileage:
						case ProductEnum.EventToken:
							MainSystem.ui.main.Menu.ShowRewardEffect(productType, rewardDefaultToggle.ToCopy().ToFloating());
							break;

						// 보상 팝업
						case ProductEnum.Card:
						case ProductEnum.Package:
						case ProductEnum.CardSelect:
						case ProductEnum.ETC_Material:
						case ProductEnum.Rune:
						case ProductEnum.RuneMaterial:
							openPack = true;
							break;
						case ProductEnum.Pack:
							if (packSb.Length > 0)
							{
								packSb.Append(',');
							}
							packSb.Append(reward.Item_value);
							openPack = true;
							openPackID = reward.Item_value;
							check = productType;
							break;
						case ProductEnum.RunePack:
							if (runePackSb.Length > 0)
							{
								runePackSb.Append(',');
							}
							runePackSb.Append(reward.Item_value);
							openPack = true;
							openRunePackID = reward.Item_value;
							// A rune pack also becomes the id shown by the open popup, replacing
							// any earlier pack id.
							openPackID = openRunePackID;
							check = productType;
							break;
					}
				}

				// 로그 타임용 레거시
				long goldLog = MainSystem.user.Gold;
				// Balances are read before ApplyResource so the log can record each one before and
				// after the reward.
				long cashLog = MainSystem.user.Cash;
				long mileageLog = MainSystem.user.Mileage;

				MainSystem.user.ApplyResource(_response);

				// The event coin balance changes only when the reply reports a positive added
				// amount.
				if (0 < _response.added_coin)
				{
					MainSystem.user.SetEventCoin(_response.added_coin_id, _response.balance_coin);
				}

				NMLogSender.NoticeReward(
					notice.NoticeId, 
					MainSystem.user.DarkExp,
					MainSystem.user.DarkExp,
					MainSystem.user.LightExp, 
					MainSystem.user.LightExp,
					cashLog,
					MainSystem.user.Cash, 
					goldLog,
					MainSystem.user.Gold,
					mileageLog,
					MainSystem.user.Mileage,
					termExpireTime, 
					MainSystem.user.GetTermExpireTime(1),
					packSb.ToString(), openRunePackID, _response);

				if (openPack)
				{
					OpenPopup.Show(openPackID, _response, check);
				}

				// Marks the claim locally and plays the stamps from factor 0, so they animate this
				// time.
				notice.IsRewarded = true;
				buttonRewardStateToggle.value = false;

				for (int i = 0; i < rewardStampTweener.Length; ++i)
				{
					rewardStampTweener[i].tweenFactor = 0.0f;
					rewardStampTweener[i].Play(isForward: true);
				}

				// Refreshes whichever of these three screens is current, since they show balances
				// or items the reward may have changed.
				if (MainSystem.ui.current is DeckEdit)
				{
					MainSystem.ui.Get<DeckEdit>().UpdateUI();
				}
				else if (MainSystem.ui.current is Reward_v2)
				{
					MainSystem.ui.Get<Reward_v2>().UpdateUI();
				}
				else if (MainSystem.ui.current is ShopUI.Shop)
				{
					MainSystem.ui.Get<ShopUI.Shop>().UpdateListUI();
				}

				OnBadgeChangeEvent?.Invoke();
				return true;
			}
			else if (_response.resultCode == -10)
			{
				// Treated as already claimed: shows a toast and stamps the item the same way as a
				// success, without applying resources.
				MainSystem.ui.main.Popup.CreateToast("RECORD_MSG_COMPLETE");
				notice.IsRewarded = true;
				buttonRewardStateToggle.value = false;

				for (int i = 0; i < rewardStampTweener.Length; ++i)
				{
					rewardStampTweener[i].tweenFactor = 0.0f;
					rewardStampTweener[i].Play(isForward: true);
				}

				OnBadgeChangeEvent?.Invoke();
				return true;
			}
			else if (_response.resultCode == 68)
			{
				// Shows the rune management alert and leaves the notice unclaimed, so the button
				// stays active.
				InventorySystem.GotoRuneManageAlertPopup();
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Each frame, shows the remaining time while the reward is unclaimed and otherwise hides
		/// the label. It checks completion after the update, so the label is written once even for
		/// an expired timer, then raises OnTimeEndEvent a single time.
		/// </summary>
		private IEnumerator TimerAsync(LeftTimer _timer)
		{
			while (true)
			{
				if (notice.IsRewardExist && !notice.IsRewarded)
				{
					infoTimeLabel.text = _timer.LeftTimeText;
				}
				else
				{
					infoTimeLabel.gameObject.SetActive(false);
				}

				if (_timer.IsComplete)
				{
					break;
				}

				yield return null;
			}

			OnTimeEndEvent?.Invoke(this);
		}
	}
}
