/*
 * Tier detail popup with three pages chosen by tab: season reward, unlockable card packs and guild
 * donation info. Show creates the popup and calls UpdateUI, which stores the tier in selectTier,
 * sets the title and icon, opens page 0 and fills the light and dark play counters. Each page's
 * refresh reads selectTier, so UpdateUI must run before any page opens. Card pack slots forward
 * clicks to the shared tooltip.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class TierPopup2 : BasePopup
	{
		[SerializeField]
		private UILabel titleLabel;

		[SerializeField]
		private UISprite tier;

		[Header("시즌 보상")]
		[SerializeField]
		private UILabel cashLabel;

		[SerializeField]
		private UISprite cardSprite;

		[SerializeField]
		private UILabel cardLabel;

		[SerializeField]
		private UILabel mileageLabel;

		[SerializeField]
		private GameObject[] tabToggle;

		[SerializeField]
		private GameObject[] pageToggle;

		[SerializeField]
		private UILabel darkPlayCount;

		[SerializeField]
		private UILabel lightPlayCount;

		public string[] color;

		[Header("승리 보상 정보")]
		[SerializeField]
		private VictoryRewardItem[] rewardItem;

		[Header("길드 기부 정보")]
		[SerializeField]
		private DonationItem[] requireCardItem;

		[SerializeField]
		private DonationItem[] donationCardItem;

		[SerializeField]
		private UILabel donationLimitLabel;

		[SerializeField]
		private UILabel donationRequireLabel;

		[SerializeField]
		private CardPackTooltip cardPackTooltip;

		/// <summary>
		/// Tier every page refresh reads; set by UpdateUI.
		/// </summary>
		private int selectTier = 1;

		private void UpdateSeasonRewardUI()
		{
		}

		/// <summary>
		/// Builds a pack key by summing type, faction times 1000, index times 100 and tier; e.g.
		/// GRADE, faction 2, index 3, tier 1 gives 20000+2000+300+1 = 22301. The sum stays
		/// unambiguous only while tier stays below 100 and index below 10.
		/// </summary>
		private int GetCardPackIndex(CardPackType _type, int _factionId, int _selectTier, int _index = 0)
		{
			return (int)_type + _factionId * 1000 + _index * 100 + _selectTier;
		}

		/// <summary>
		/// Fills reward slots in order: slots 0 to 4 take grade packs for index 5 down to 1, slot 5
		/// the faction-free pack, slot 6 the gold reward. Needs at least seven rewardItem entries.
		/// </summary>
		private void UpdateUnlockCardAsync()
		{
			IListMap<int, PackProperty> packContainer = GameBridge.GetPackContainer();
			int num = 0;
			for (int num2 = 5; num2 > 0; num2--)
			{
				int cardPackIndex = GetCardPackIndex(CardPackType.GRADE, MainSystem.user.CurrentFactionId, selectTier, num2);
				CreateRewardItem(num++, packContainer.Get(cardPackIndex));
			}
			int cardPackIndex2 = GetCardPackIndex(CardPackType.FREE, 0, selectTier, 0);
			CreateRewardItem(num++, packContainer.Get(cardPackIndex2));
			CreateRewardItem(num++);
		}

		private void CreateRewardItem(int _index, PackProperty _packProp = null)
		{
			// If the container lookup returns null, the slot falls through to the gold display
			// instead.
			if (_packProp != null)
			{
				VictoryRewardItem victoryRewardItem = rewardItem[_index];
				victoryRewardItem.UpdateUI(_packProp);
				((Object)victoryRewardItem).name = _packProp.RESOURCE;
				// Removing before adding keeps exactly one subscription when the page is reopened.
				victoryRewardItem.OnClickEvent -= OnCardPackClick;
				victoryRewardItem.OnClickEvent += OnCardPackClick;
				victoryRewardItem.OnCloseTooltipEvent -= OnCardPackClose;
				victoryRewardItem.OnCloseTooltipEvent += OnCardPackClose;
			}
			else
			{
				VictoryRewardItem victoryRewardItem2 = rewardItem[_index];
				TierProperty tierProperty = GameBridge.FindTier(selectTier, 1);
				victoryRewardItem2.UpdateUI(tierProperty.BATTLE_REWARD_GOLD, GameBridge.Setting.WIN_CREDIT_LIMIT);
				((Object)victoryRewardItem2).name = "GOLD_REWARD";
			}
		}

		/// <summary>
		/// Fills the required and donatable counts for the two card grades. The cooldown setting is
		/// multiplied by 60 before being formatted as a time.
		/// </summary>
		public void UpdateDonationInfo()
		{
			TierProperty tierProperty = GameBridge.FindTier(selectTier, 1);
			requireCardItem[0].UpdateUI(CardGradeEnum.COMMON, tierProperty.REQUIRE_CARD_GRADE1_VALUE);
			requireCardItem[1].UpdateUI(CardGradeEnum.RARE, tierProperty.REQUIRE_CARD_GRADE2_VALUE);
			donationCardItem[0].UpdateUI(CardGradeEnum.COMMON, tierProperty.DONATION_CARD_GRADE1_VALUE);
			donationCardItem[1].UpdateUI(CardGradeEnum.RARE, tierProperty.DONATION_CARD_GRADE2_VALUE);
			donationRequireLabel.text = string.Format(StringTable.Get("DONATION_TITLE_REQUIRE"), TimeUtil.GetTimeText(GameBridge.Setting.DONATION_COOLTIME * 60));
			donationLimitLabel.text = StringTable.GetNumber("G", tierProperty.DONATION_DAY_LIMIT);
		}

		public void UpdateUI(int _tier)
		{
			selectTier = _tier;
			tier.spriteName = StringTable.GetTierSprite(selectTier);
			titleLabel.text = StringTable.GetTierName(selectTier);
			OpenPage(0);
			UpdatePlayCount();
		}

		public void OnClickSeasonReward()
		{
			OpenPage(0);
		}

		public void OnClickUnlockCard()
		{
			OpenPage(1);
		}

		public void OnClickDonationInfo()
		{
			OpenPage(2);
		}

		/// <summary>
		/// Shows the tab and page whose index matches and hides the rest. An index outside 0 to 2
		/// hides everything and refreshes nothing.
		/// </summary>
		public void OpenPage(int page)
		{
			for (int i = 0; i < tabToggle.Length; i++)
			{
				tabToggle[i].SetActive(page == i);
			}
			for (int j = 0; j < pageToggle.Length; j++)
			{
				pageToggle[j].SetActive(page == j);
			}
			switch (page)
			{
			case 0:
				UpdateSeasonRewardUI();
				break;
			case 1:
				UpdateUnlockCardAsync();
				break;
			case 2:
				UpdateDonationInfo();
				break;
			}
		}

		/// <summary>
		/// Count is capped at the requirement and wrapped in an NGUI color tag: color[0] while
		/// below the requirement, color[1] once it is met. E.g. required 10 and played 12 gives
		/// "[color1] 10/10[-]".
		/// </summary>
		private void UpdatePlayCount()
		{
			int value = GameBridge.Setting.RANKING_REQUIRE_GAME.Value;
			lightPlayCount.text = $"[{((MainSystem.user.LightPlayCount < value) ? color[0] : color[1])}] {Mathf.Min(MainSystem.user.LightPlayCount, value)}/{value}[-]";
			darkPlayCount.text = $"[{((MainSystem.user.DarkPlayCount < value) ? color[0] : color[1])}] {Mathf.Min(MainSystem.user.DarkPlayCount, value)}/{value}[-]";
		}

		private void OnCardPackClick(VictoryRewardItem _card)
		{
			cardPackTooltip.UpdateUI(((Component)_card).gameObject.transform.position, _card.CardPackProperty);
			cardPackTooltip.Open();
		}

		private void OnCardPackClose(VictoryRewardItem _card)
		{
			cardPackTooltip.Close();
		}

		public static void Show(int _tier)
		{
			MainSystem.ui.main.Popup.CreatePopup<TierPopup2>().UpdateUI(_tier);
		}

		private enum CardPackType
		{
			GRADE = 20000,
			MISSION = 30000,
			FREE = 40000
		}
	}
}
