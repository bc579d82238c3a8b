/*
 * Shows a card grade's icon, name and "x{count}". A zero count hides the item and returns without
 * touching the labels, and nothing here shows it again.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class DonationItem : MonoBehaviour
	{
		[SerializeField] private UISprite	gradeSprite;
		[SerializeField] private UILabel	gradeLabel;
		[SerializeField] private UILabel	countLabel;

		public void UpdateUI(CardGradeEnum _grade, int _count)
		{
			if (_count == 0)
			{
				NGUITools.SetActiveSelf(this.gameObject, false);
				return;
			}

			gradeSprite.spriteName = StringTable.GetGradeIconSprite((int)_grade);
			gradeLabel.text = StringTable.GetGrade((int)_grade);
			countLabel.text = string.Format("x{0}", StringTable.GetNumber("G", _count));
		}
	}
}
