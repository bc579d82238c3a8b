/*
 * Fills the tooltip's title, description and optional cooldown label, re-anchors the title to
 * whichever label stays visible, then repositions the table; opening also resets the scale to one.
 */
using UnityEngine;

public class SkillTooltip : CommonTooltip
{
	[SerializeField]
	private UILabel nameLabel;

	[SerializeField]
	private UILabel coolTimeLabel;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private UITable table;

	public void UpdateUI(string _title, string _desc, float _coolTime)
	{
		nameLabel.text = _title;
		descLabel.text = _desc;
		if (coolTimeLabel != null)
		{
			// A cooldown of zero or below hides its label, so the title anchors to the description
			// instead.
			if (_coolTime > 0f)
			{
				coolTimeLabel.gameObject.SetActive(true);
				coolTimeLabel.text = string.Format(StringTable.Get("CARD_INFO_SKILL_TIP_COOLTIME"), _coolTime);
				nameLabel.SetAnchor(coolTimeLabel.transform);
			}
			else
			{
				coolTimeLabel.gameObject.SetActive(false);
				nameLabel.SetAnchor(descLabel.transform);
			}
		}
		table.Reposition();
	}

	public override void Open()
	{
		base.Open();
		base.transform.localScale = Vector3.one;
	}
}
