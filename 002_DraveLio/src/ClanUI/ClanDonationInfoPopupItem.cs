/*
 * Fills one tier panel of the donation info popup from a tier property: tier sprite and name,
 * required and donatable card amounts for common and rare grades, the shared donation cooldown
 * text and the tier's daily limit.
 */
using TORRALOR;
using UnityEngine;
using static Util;
namespace ClanUI
{
    public class ClanDonationInfoPopupItem : MonoBehaviour
    {
        [SerializeField] UILabel titleLabel;
        [SerializeField] UISprite tier;
        [SerializeField] LadderRankingUI.DonationItem[] requireCardItem;
        [SerializeField] LadderRankingUI.DonationItem[] donationCardItem;
        [SerializeField] UILabel donationLimitLabel;
        [SerializeField] UILabel donationRequireLabel;

        public void UpdateUI(TierProperty _tierProperty)
        {
            tier.spriteName = StringTable.GetTierSprite(_tierProperty.TIER_ID);
            titleLabel.text = StringTable.GetTierName(_tierProperty.TIER_ID);

            // Index 0 shows the common grade and index 1 the rare grade, for both the required and
            // the donatable rows.
            requireCardItem[0].UpdateUI(CardGradeEnum.COMMON, _tierProperty.REQUIRE_CARD_GRADE1_VALUE);
            requireCardItem[1].UpdateUI(CardGradeEnum.RARE, _tierProperty.REQUIRE_CARD_GRADE2_VALUE);
            donationCardItem[0].UpdateUI(CardGradeEnum.COMMON, _tierProperty.DONATION_CARD_GRADE1_VALUE);
            donationCardItem[1].UpdateUI(CardGradeEnum.RARE, _tierProperty.DONATION_CARD_GRADE2_VALUE);
            // The configured cooldown is multiplied by 60 before being formatted into the shared
            // require text, so it is the same for every tier.
            donationRequireLabel.text = string.Format(StringTable.Get("DONATION_TITLE_REQUIRE"), TimeUtil.GetTimeText(GameBridge.Setting.DONATION_COOLTIME * 60));
            donationLimitLabel.text = StringTable.GetNumber("G", _tierProperty.DONATION_DAY_LIMIT);
        }
    }
}
