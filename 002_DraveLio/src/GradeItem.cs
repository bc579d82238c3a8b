/*
 * Dropdown option for a card grade: None shows the all-grades filter text, any other grade a
 * string-table name built from its number, and the value is the grade as an int.
 */
using UnityEngine;

public class GradeItem : DropdownOptionItem<int>
{
	[SerializeField]
	private CardGradeEnum grade;
	public override string Text
	{
		get
		{
			if (grade == CardGradeEnum.None)
				return StringTable.Get("GOODS_GROUP_FILTER_ALL");
			else
				return StringTable.Get(string.Format("CARD_GRADE_3_{0}", (int) grade));
		}
	}
	public override int Value { get { return (int)grade; } }

    void Awake()
    {
        optionLabel.text = Text;
    }
}
