/*
 * Chat row for a clan card donation request. It shows the requested card, the viewer's own copies
 * against the cost of their next upgrade, and how far the request has been filled, and lets other
 * members donate. Awake creates one card view under cardParent, and UpdateUI reuses it.
 * OnClickSendBtn checks the daily limit, the tier limit and card ownership, then SendDonation
 * passes the donation to the current Clan screen's cache. SendDonation also advances a temporary
 * slider ahead of the confirmed one.
 */
using UnityEngine;


namespace ClanUI
{
    public class ChatItem_Donation : ChatItem_Date
    {
        [SerializeField] UILabel nickName;

        [Header("Card Image")]
        [SerializeField] CardItem cardPrefab;
        [SerializeField] Transform cardParent;
        [SerializeField] UILabel cardName;
        [SerializeField] UILabel myCardCnt;
        [SerializeField] UILabel donationCnt;
        [SerializeField] UISprite donationSlider;
        [SerializeField] UISprite donationTempSlider;

        [Header("Donation Btn")]
        [SerializeField] GameObject donationBtn;
        [SerializeField] UIToggle donationBtnToggle;
        [SerializeField] UILabel[] donationBtnLabel;

        /// <summary>
        /// These are set by UpdateUI and read by the click handlers, so OnClickSendBtn needs
        /// UpdateUI to have run with a donation and a card property.
        /// </summary>
        CardItem cardItem;
        ClanDonationInfo donation;
        CardProperty _cardProp;

        void Awake()
        {
            cardItem = ResourceManager.Instantiate<CardItem>(cardPrefab);
            cardItem.transform.parent = cardParent;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.transform.localScale = Vector3.one;
        }

        public override void UpdateUI(ChatDisplayInfo data)
        {
            gameObject.SetActive(true);
            donation = data.donation;
            if (donation == null)
                return;

            // If the user does not own the card, it is treated as level 1 with 0 copies.
            var cardLvl = 1;
            var cardCount = 0;
            var cardData = MainSystem.user.GetCard(donation.cardId);

            if (cardData != null)
            {
                cardLvl = cardData.GetLevel();
                cardCount = cardData.GetCount();
            }

            _cardProp = GameBridge.GetCardProperty(donation.cardId);
            if (_cardProp != null)
            {
                cardName.text = StringTable.GetCardName((int)(TORRALOR.NmValue<int, long>)_cardProp.CARD_ID);
                // The needed count is the upgrade cost for the card's grade at its current level,
                // or 0 once the card is at MaxLevel.
                var ExtraNeedCardCnt = (cardLvl < _cardProp.MaxLevel ? (int)(TORRALOR.NmValue<int, long>)GameBridge.GetCardUpgrade((int)(TORRALOR.NmValue<int, long>)_cardProp.GRADE, cardLvl).COST_CARD : 0);
                myCardCnt.text = string.Format("{0} / {1}", cardCount, StringTable.GetCardNeedCount(ExtraNeedCardCnt));
                donationCnt.text = string.Format("{0} / {1}", donation.cnt, donation.cntMax);
                // Both sliders are reset to the confirmed count. For example, 2 of 5 gives 0.4,
                // and any cached amount added by SendDonation disappears on redraw.
                donationSlider.fillAmount = (float)donation.cnt / (float)donation.cntMax;
                donationTempSlider.fillAmount = (float)donation.cnt / (float)donation.cntMax;
                nickName.text = string.Format(StringTable.Get("DONATION_REQUIRE_LIST"), donation.nick);
                cardItem.UpdateUI(donation.cardId, 0, CardInfoEnum.NONE);

                // The donate button is hidden on the user's own request. Otherwise its toggle
                // follows CheckDonatedCnt(1).
                if (donation.usn != MainSystem.user.Usn)
                {
                    donationBtn.gameObject.SetActive(true);
                    if (donation.CheckDonatedCnt(1)) donationBtnToggle.Set(true, true);
                    else donationBtnToggle.Set(false, true);
                }
                else donationBtn.gameObject.SetActive(false);


                // Every label shows the "my request" text on the user's own request and the
                // "donate" text on anyone else's.
                for (int i = 0; i < donationBtnLabel.Length; i++)
                {
                    if (donation.usn == MainSystem.user.Usn)
                    {
                        donationBtnLabel[i].text = StringTable.Get("DONATION_MY_REQUIRE");
                    }
                    else
                    {
                        donationBtnLabel[i].text = StringTable.Get("DONATION");
                    }
                }
            }

            // The date is updated even when no card property was found, which leaves the card
            // fields as they were before.
            UpdateDateUI(donation.time);
        }


        public void OnClickSendBtn()
        {
            // 일일 제한은 무조건 막음
            if (!donation.CheckCardDonationValue())
            {
                MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("DONATION_MSG_LIMIT_DAY"));
                return;
            }

            // 1개 이하일 때 
            if (!donation.CheckDonatedCnt(1))
            {
                var tierProp = GameBridge.FindTier(MainSystem.user.CurrentHighTier);
                if (tierProp != null)
                {
                    var grade = (int)(TORRALOR.NmValue<int, long>)_cardProp.GRADE;
                    var gradeName = StringTable.Get(string.Format("CARD_GRADE_{0}", grade));
                    var commonDonation = -1;
                    if (grade == 1) commonDonation = (int)(TORRALOR.NmValue<int, long>)tierProp.DONATION_CARD_GRADE1_VALUE;
                    else if (grade == 2) commonDonation = (int)(TORRALOR.NmValue<int, long>)tierProp.DONATION_CARD_GRADE2_VALUE;
                    else if (grade == 3) commonDonation = (int)(TORRALOR.NmValue<int, long>)tierProp.DONATION_CARD_GRADE3_VALUE;

                    var limitStr = StringTable.Get("DONATION_MSG_LIMIT_LIST");
                    var finalMsg = string.Format(limitStr, gradeName, commonDonation); // 티어 제한으로 희귀 카드 n장까지만 기부 가능합니다.
                    MainSystem.ui.main.Popup.CreateToastFormat(finalMsg);
                }
                return;
            }

            // 조건 1. 현재 내 카드 중에 갖고 있는가? -> 내가 가지고 있고 최대 곳납치에 도달하지 않음
            var clan = MainSystem.ui.current as Clan;
            // Without enough cards, the lack-of-card toast appears only on the Clan screen and
            // only when no donation to this requester is being cached. In every other case nothing
            // happens.
            if (!donation.CheckMyCardCnt()) // 즉석 기부는 가진 카드 수 까지만 가능한 것으로 우선 기획됨.
            {
                if (clan != null && !clan.clanDonation.IsDonationCaching(donation.usn))
                {
                    MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("DONATION_MSG_LACK_OF_CARD"));
                    return;
                }
            }
            else
            {
                // Sending also requires the request's maximum to allow one more card.
                if (!donation.CheckDonationMaxCnt(1))
                {
                    return;
                }

                SendDonation(clan);
            }
        }

        private void SendDonation(Clan clan)
        {
            if (clan != null)
            {
                clan.clanDonation.CacheDonation(donation, donationBtn.transform);

                donation.cacheCnt++;
                // The temporary slider shows confirmed plus cached cards, capped at cntMax. For
                // example, cnt 3, cacheCnt 2 and cntMax 4 give min(5, 4) / 4 = 1.0.
                donationTempSlider.fillAmount = (float)Mathf.Min(donation.cnt + donation.cacheCnt, donation.cntMax) / (float)donation.cntMax;
            }
        }
    }
}
