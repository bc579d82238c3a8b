/*
 * Fills a booster guide whose percentage text and second time are both derived from the
 * STORAGE_BOOSTER_1 setting.
 */
using System.Text;
using TORRALOR;
using UnityEngine;

namespace ShopUI
{
	public class BoosterGuidePopup : BasePopup
	{
		[SerializeField]
		private UILabel[] reduceAreaTimeLabel;

		[SerializeField]
		private UILabel reduceAreaExplainLabel;

		public void UpdateUI()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format(StringTable.Get("PACKSLOT_PREMIUM_GUIDE_2_2"), Mathf.RoundToInt((float)GameBridge.Setting.STORAGE_BOOSTER_1 * 100f)));
			reduceAreaTimeLabel[0].text = TimeUtil.GetTimeText(28800L);
			// For example, a setting of 0.5 shows 50 in the text and passes 14400 to GetTimeText
			// here.
			reduceAreaTimeLabel[1].text = TimeUtil.GetTimeText(Mathf.RoundToInt(28800f * (float)GameBridge.Setting.STORAGE_BOOSTER_1));
			reduceAreaExplainLabel.text = stringBuilder.ToString();
		}
	}
}
