/*
 * Explains the season reset. UpdateUI looks up grade 1 of the configured reset tier and shows its
 * sprite, tier labels and a guide text built from three string keys. It then fills four point
 * labels from that grade's point and the serialized delta. Show creates the popup and fills it at
 * once. When the tier lookup returns null, nothing is filled.
 */
using UnityEngine;

namespace LadderRankingUI
{
    public class SeasonResetPopup : BasePopup
    {
        [SerializeField] private UILabel descLabel;
        [SerializeField] private UISprite tierSprite;
        [SerializeField] private UILabel[] tierLabel;
        [SerializeField] private UILabel[] pointLabel;
        /// <summary>
        /// Extra points added on top of the reset tier's point. It is also the base for the cash
        /// bonus shown in pointLabel[3].
        /// </summary>
        [SerializeField] private int delta = 200;

        public void UpdateUI()
        {
            var tier = (int)GameBridge.Setting.TIER_SEASON_RESET;
            var attr = GameBridge.FindTier(tier, 1);
            if (attr != null)
            {
                string tier_name = StringTable.GetTierName(GameBridge.Setting.TIER_SEASON_RESET.Value);
                int point = (int)attr.TIER_POINT;

                tierSprite.spriteName = StringTable.GetTierSprite(tier);
                tierLabel[0].text = StringTable.GetTier(tier);
                tierLabel[1].text = StringTable.GetTierName(tier);
                descLabel.text = new System.Text.StringBuilder()
                        .AppendLine(StringTable.Get("TIER_GUIDE_5"))
                        .AppendFormat(StringTable.Get("TIER_GUIDE_6"), tier_name, point)
                        .AppendLine()
                        .Append(StringTable.Get("TIER_GUIDE_7"))
                    .ToString();

                // With point 1000 and delta 200, the labels read 1200, 1000 and 200. With a bonus
                // rate of 1.5, the fourth label reads 300.
                pointLabel[0].text = StringTable.GetNumber("G", point + delta);
                pointLabel[1].text = StringTable.GetNumber("G", point);
                pointLabel[2].text = StringTable.GetNumber("G", delta);
                pointLabel[3].text = StringTable.GetNumber("N0", Mathf.RoundToInt(delta * (float)GameBridge.Setting.TIER_BONUS_CASH_RATE));
            }
        }

        public static void Show()
        {
            SeasonResetPopup popup = MainSystem.ui.main.Popup.CreatePopup<SeasonResetPopup>();
            popup.UpdateUI();
        }
    }
}
