/*
 * Holds one member's card donation request, built from a donation packet, and answers whether the
 * local user may donate more. Each check adds cacheCnt on top of the stored counts, so it must be
 * kept current before checks run. Limits come from clan donation info, the user's tier and the
 * card's property.
 */
using UnityEngine;
using TORRALOR;

namespace ClanUI
{
    public class ClanDonationInfo
    {
        public long usn;
        public long time;
        public long validTime;
        public string nick;
        public int cardId;
        public int cacheCnt = 0;
        public int cnt;
        public int cntMax;
        public bool bAlarmBadge = false;
        CardProperty _cardProp = null;
        /// <summary>
        /// Looks up the card property on first use and reuses it afterwards.
        /// </summary>
        CardProperty CardProp
        {
            get
            {
                if (_cardProp == null)
                    _cardProp = GameBridge.GetCardProperty(cardId);
                return _cardProp;
            }
        }
        public ClanDonationInfo(PktCardDonationInfo _info)
        {
            usn = _info.usn;
            time = _info.timestamp;
            cardId = _info.cardId;
            // The nickname is URL-decoded and then stripped of the guest word.
            nick = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(_info.nick));
            cnt = _info.totalCardCnt;
            cntMax = _info.maxCard;
            validTime = _info.initTimestamp;
        }

        /// <summary>
        /// 해당카드의 기부 보상값 체크
        /// </summary>
        /// <returns></returns>
        public bool CheckCardDonationValue()
        {
            int accumulateValue = MainSystem.user.clanData.donationInfo.donation_stack_value;
            int maxAccumulateValue = MainSystem.user.clanData.donationInfo.donation_max_stack_value;

            // Example: stack value 10, cacheCnt 2, accumulated 50 and max 80 give 10 × 3 + 50 =
            // 80, which is within 80, so true.
            return CardProp.DONATION_STACK_VALUE * (cacheCnt + 1) + accumulateValue <= maxAccumulateValue;
        }

        /// <summary>
        /// 기부 가능한 카드 갯수 초과
        /// </summary>
        /// <returns></returns>
        public bool CheckDonatedCnt(int _cnt)
        {
            TierProperty tierProperty = GameBridge.FindTier(MainSystem.user.CurrentHighTier);
            // Grades other than 1 to 3 keep -1, and a limit of 0 or less also returns false.
            int limmitValue = -1;

            if (CardProp.GRADE == 1)
                limmitValue = tierProperty.DONATION_CARD_GRADE1_VALUE;
            else if (CardProp.GRADE == 2)
                limmitValue = tierProperty.DONATION_CARD_GRADE2_VALUE;
            else if (CardProp.GRADE == 3)
                limmitValue = tierProperty.DONATION_CARD_GRADE3_VALUE;

            if (limmitValue > 0)
            {
                int donatedValue = 0;
                DonationInfo.Donation_List usns = MainSystem.user.clanData.donationInfo.donation_list.Find(item => item.usn == this.usn);
                if (usns != null)
                    donatedValue = usns.cnt;

                // Example: 3 already donated, asking 1 with cacheCnt 1 and limit 5 gives 5, which
                // is within 5, so true.
                return donatedValue + _cnt + cacheCnt <= limmitValue;
            }

            return false;
        }

        /// <summary>
        /// 보유 카드가 요청 카드보다 많은지
        /// </summary>
        /// <returns></returns>
        public bool CheckMyCardCnt()
        {
            CardData data = MainSystem.user.GetCard(cardId);
            // At least one owned copy must remain after subtracting cacheCnt.
            if (data != null && data.GetCount() - cacheCnt > 0)
                return true;
            return false;
        }

        public bool CheckDonationMaxCnt(int _addCnt)
        {
            // Example: cnt 4, cacheCnt 1, adding 1 with cntMax 6 gives 6, which is allowed.
            return (cnt + cacheCnt + _addCnt) <= cntMax;
        }
    }
}
