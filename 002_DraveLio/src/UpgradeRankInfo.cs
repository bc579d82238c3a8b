/*
 * Shows the rank that comes after a given tier code, or a max-tier notice when that code is
 * already the highest. Tier codes pack tier and division as tier*100 + division. Init finds the
 * next tier and division, then fills the title, point label and sprites from the string table and
 * tier lookups.
 */
using UnityEngine;

public class UpgradeRankInfo : MonoBehaviour
{
    public UILabel RankTitle;
    public UISprite TierSprite;
    public UISprite GradeSprite;
    public UISprite MedalSprite;
    public UILabel NextTierScoreLabel;

    public UILabel MaxTierLabel;

    private int _TierCode = 1;
    private int _GradeCode = 1;

    public void Init(int prevTierCode, int currentTierCode)
    {
        int currentTier = currentTierCode / 100;
        int currentDivision = currentTierCode % 100;

        TierProperty maxTier = GameBridge.FindTier(GameBridge.GetMaxTierId(), 1);
        // If the max tier lookup yields null, no widget is changed.
        if (maxTier == null)
            return;

        // At the max tier there is no next rank, so only the title and max label remain visible.
        if ((int)maxTier.TIER_CODE == currentTierCode)
        {
            RankTitle.text = StringTable.Get("TIER_MSG_NEXT_TIER");
            MaxTierLabel.gameObject.SetActive(true);
            MedalSprite.gameObject.SetActive(false);
            NextTierScoreLabel.gameObject.SetActive(false);
            TierSprite.gameObject.SetActive(false);
            GradeSprite.gameObject.SetActive(false);
            return;
        }

        MaxTierLabel.gameObject.SetActive(false);

        int tierCode = currentTierCode;
        int tier = currentTierCode / 100;
        int division = currentTierCode % 100;

        // Tiers above the configured threshold have one division, so the next rank is the next
        // tier at division 1.
        if (currentTier > GameBridge.Setting.THREE_GRADE_CHECK.Value)
        {
            tier++;
            division = 1;
        }
        else
        {
            // Otherwise the division steps up and wraps at 4: code 203 becomes 204, read as tier 3
            // division 1.
            int temp;
            temp = tierCode + 1;
            tier = temp / 100;
            division = temp % 100;

            if (division == 4)
            {
                tier++;
                division = 1;
            }
        }

        TierProperty nextTier = GameBridge.FindTier(tier, division);
        // If no tier matches, the point label keeps its earlier text and visibility.
        if (nextTier != null)
        {
            NextTierScoreLabel.text = string.Format(StringTable.Get("TIER_MSG_NEXT_POINT"), nextTier.TIER_POINT);
            NextTierScoreLabel.gameObject.SetActive(true);
        }

        // The title names a new tier when the tier number changed, otherwise a new division.
        if (tier > currentTier)
        {
            RankTitle.text = StringTable.Get("TIER_MSG_NEXT_TIER");
        }
        else if (tier < currentTier)
        {
            RankTitle.text = StringTable.Get("TIER_MSG_NEXT_TIER");
        }
        else if (division > currentDivision)
        {
            RankTitle.text = StringTable.Get("TIER_MSG_NEXT_DIVISION");
        }
        else if (division < currentDivision)
        {
            RankTitle.text = StringTable.Get("TIER_MSG_NEXT_DIVISION");
        }

        TierSprite.spriteName = StringTable.GetTierSprite(tier);
        GradeSprite.spriteName = StringTable.GetTierGradeSprite(tier, division);

        TierSprite.gameObject.SetActive(true);
        GradeSprite.gameObject.SetActive(true);
        MedalSprite.gameObject.SetActive(true);
    }
}
