/*
 * One region option in the ranking dropdown; its value is the serialized region and its text key
 * uses the enum name, so region 1 looks up TIER_RANK_LOCAL.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class RegionItem : DropdownOptionItem<int>
	{
        [SerializeField] int region;

        public override string Text
        {
            get
            {
                return StringTable.Get(string.Format("TIER_RANK_{0}", (RankingPopup.RegionEnum)region));
            }
        }

        public override int Value
        {
            get
            {
                return region;
            }
        }

        void Awake()
        {
            optionLabel.text = Text;
        }
    }
}
