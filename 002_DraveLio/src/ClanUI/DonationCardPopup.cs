/*
 * Lets the user pick a card to request as a clan donation. UpdateUI looks up the user's highest
 * tier and derives the highest grade allowed from which required-card counts are positive. It then
 * shows the matching grade icons and counts and fills the grid with one item per owned, enabled
 * card at or below that grade. Choosing a card ends in RequestDonation, which asks for
 * confirmation, ensures the clan connection, sends the request, and handles success and a set of
 * known failure codes. Show creates and fills the popup.
 */
using DraveLio;
using UnityEngine;

namespace ClanUI
{
    public class DonationCardPopup : BasePopup
    {
        [SerializeField, Header("Card")] private UITable table;
        [SerializeField] private GameObject[] cardGradeObject;
        [SerializeField] private UILabel commonCardCntLabel;
        [SerializeField] private UILabel rareCardCntLabel;
        [SerializeField] private UILabel epicCardCntLabel;

        [SerializeField, Header("Scroll")] private UIScrollView scrollView;
        [SerializeField] private UIGrid grid;
        [SerializeField] private DonationSelectCardItem selectItem;

        private int selectCardId = -1;

	    private TierProperty myTierInfo = null;
	    /// <summary>
	    /// Highest card grade the user may request, compared numerically with each card's GRADE.
	    /// </summary>
	    private CardGradeEnum limitGrade;

        private const string CARDLABEL_FORMAT = "x{0}";

        public void UpdateUI()
        {
            // FindTier can return null; limitGrade then stays COMMON.
            myTierInfo = GameBridge.FindTier(MainSystem.user.CurrentHighTier);
	        limitGrade = CardGradeEnum.COMMON;
			// A positive grade-3 count allows epic; otherwise a positive grade-2 count allows
			// rare; otherwise the grade stays common.
			if (myTierInfo != null && myTierInfo.REQUIRE_CARD_GRADE3_VALUE > 0)
			{
				limitGrade = CardGradeEnum.EPIC;
			}
			else if (myTierInfo != null && myTierInfo.REQUIRE_CARD_GRADE2_VALUE > 0)
			{
				limitGrade = CardGradeEnum.RARE;
			}

			UpdateRequestCardLabel();
			UpdateDonationCardList();
		}

		private void UpdateRequestCardLabel()
		{
			if(myTierInfo != null)
			{
				for(int i = 0; i < cardGradeObject.Length; i++)
				{
					// Object i is active only when i is below the numeric value of limitGrade, and
					// table.Reposition then lays out the active ones.
					NGUITools.SetActiveSelf(cardGradeObject[i], i < (int)limitGrade);
				}

				table.Reposition();
				// All three counts are written whether or not their grade object is visible.
				commonCardCntLabel.text = string.Format(CARDLABEL_FORMAT, myTierInfo.REQUIRE_CARD_GRADE1_VALUE);
				rareCardCntLabel.text = string.Format(CARDLABEL_FORMAT, myTierInfo.REQUIRE_CARD_GRADE2_VALUE);
				epicCardCntLabel.text = string.Format(CARDLABEL_FORMAT, myTierInfo.REQUIRE_CARD_GRADE3_VALUE);
			}
		}

		private void UpdateDonationCardList()
		{
			var cardDataIndex = GameBridge.GetCardContainer();
			// A card is listed only when it is enabled, its grade is at most limitGrade and it is
			// in the inventory. A null result from GetCard or a failed instantiation skips that
			// card.
			for (int i = 0; i < cardDataIndex.Count; i++)
			{
				var cardData = cardDataIndex.GetAt(i);
				if (cardData.IsDisabled == false
					&& cardData.GRADE <= (int)limitGrade
					&& MainSystem.user.IsCardInInventory(cardData.CARD_ID))
				{
					CardData card = MainSystem.user.GetCard(cardData.CARD_ID);
					var cardItem = ResourceManager.Instantiate(selectItem) as DonationSelectCardItem;
					if (null != cardItem && card != null)
					{
						cardItem.transform.parent = grid.transform;
						cardItem.transform.localScale = Vector3.one;
						cardItem.UpdateUI(card, RequestDonation);
						// The name packs faction, grade and id into one number. For example,
						// faction 2, grade 3 and id 1234 give 20000000+3000000+1234 = "23001234".
						cardItem.name = (cardData.FACTION * 10000000 + cardData.GRADE * 1000000 + cardData.CARD_ID).ToString();
						cardItem.gameObject.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// Ids of 0 or below show the choice-card toast instead of a confirmation.
		/// </summary>
		public void RequestDonation(int selectCardId)
        {
            if (this == null)
            {
                return;
            }

            if (selectCardId > 0)
            {
                // The confirmation text holds the card name and the cooldown text.
                // DONATION_COOLTIME is multiplied by 60 before formatting, so 30 becomes 1800.
                var desc = string.Format(StringTable.Get("DONATION_MSG_REQUIRE"), StringTable.GetCardName(selectCardId), TimeUtil.GetTimeText(GameBridge.Setting.DONATION_COOLTIME * 60));

                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, desc, true, () =>
                {
                    // The request is sent only while clanClient.IsConnecting is true. Otherwise,
                    // this confirmation just starts a connection when the user has a clan, and
                    // does nothing without one.
                    if (MainSystem.clanClient.IsConnecting == false)
                    {
                        if (MainSystem.user.ClanId != 0)
                        {
                            MainSystem.clanClient.TryConnect();
                            return;
                        }
                    }
                    else
                    {
                        WWWHelper.ClanCardRequire(selectCardId, (_response) =>
                        {
                            if (WWWError.IsSuccess(_response))
                            {
                                // Stores init_time offset by the current server time.
                                MainSystem.user.clanData.donationInfo.require_init_time = _response.init_time + TimerManager.currServerTime;

                                var clan = MainSystem.ui.current as Clan;
                                if (clan != null
                                    && clan.CurrentPage == ClanUIPage.ClanDonation)
                                {
                                    clan.clanDonation.UpdateDonationInfo();
                                }

                                // A local notification is scheduled only for a positive init_time.
                                if (_response.init_time > 0)
                                {
                                    DraveLioDK.SetLocalNotification(LocalNotificationEnum.DONATION_REQUIRE, _response.init_time);						
                                }

                                NMLogSender.CardRequire(MainSystem.user.ClanId, _response.card_id);

                                MainSystem.alarm.CheckClanDonationCooltimeNews();
                                OnCloseClick();

                                return true;
                            }
                            else if(_response.resultCode == -50 || 
                                        _response.resultCode == -51 ||
                                        _response.resultCode == -52 || 
                                        _response.resultCode == -54)
                            {
                                // Codes -50, -51, -52 and -54 close this popup first and then show
                                // a failure alert containing the code. Any other failure returns
                                // false and leaves the popup open.
                                OnCloseClick();

                                var failDesc = string.Format(StringTable.Get("DONATION_MSG_FAIL1"), _response.resultCode);
                                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, failDesc, false);

                                return true;
                            }
                            return false;
                        });
                    }
                });
            }
            else
            {
                MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("CHOICE_CARD_ERROR"));
            }
        }

        /// <summary>
        /// Creates the popup and fills it immediately.
        /// </summary>
        public static void Show()
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<DonationCardPopup>();
            popup.UpdateUI();
        }
    }
}
