/*
 * Shows one tier's name with a point threshold per grade, using grade number i+1 for label i.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class TierRangeItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel tierLabel;

		[SerializeField]
		private UISprite[] gradeSprite;

		[SerializeField]
		private UILabel[] pointLabel;

		public void UpdateUI(int _tier)
		{
			tierLabel.text = StringTable.GetTier(_tier);
			for (int i = 0; i < pointLabel.Length; i++)
			{
				TierProperty tierProperty = GameBridge.FindTier(_tier, i + 1);
				if (tierProperty != null)
				{
					// Grade sprites may be fewer than point labels; extra labels get text only,
					// and grades without tier data are left unchanged.
					if (i < gradeSprite.Length)
					{
						gradeSprite[i].spriteName = StringTable.GetTierGradeSprite(_tier, i + 1);
					}
					pointLabel[i].text = $"{StringTable.GetNumber("G", tierProperty.TIER_POINT)} +";
				}
			}
		}
	}
}
