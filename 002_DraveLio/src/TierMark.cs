using UnityEngine;

public class TierMark : MonoBehaviour
{
	[SerializeField]
	private UISprite	tierSprite;
	[SerializeField]
	private UISprite	tierGradeSprite;
	[SerializeField]
	private UILabel		tierLabel;
	[SerializeField]
	private UILabel		tierNameLabel;

	/// <summary>
	/// A tier value packs line and grade as line * 100 + grade, so 1203 means line 12, grade 3;
	/// optional labels may be left unassigned.
	/// </summary>
	public void SetTier(int _tier)
	{
		tierSprite.spriteName = StringTable.GetTierSprite(_tier / 100);

		if (tierGradeSprite != null)
		{
			tierGradeSprite.spriteName = StringTable.GetTierGradeSprite(_tier / 100, _tier % 100);
		}
		if (tierLabel != null)
		{
			tierLabel.text = StringTable.GetTier(_tier / 100);
		}
		if (tierNameLabel != null)
		{
			tierNameLabel.text = StringTable.GetTierName(_tier / 100);
		}
	}
}
