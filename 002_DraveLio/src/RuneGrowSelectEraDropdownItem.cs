/*
 * Dropdown option with an inspector-set integer value; Awake shows the string-table text for key
 * ERA_<value> (ERA_3 for 3) and the matching era sprite.
 */
using UnityEngine;

public class RuneGrowSelectEraDropdownItem : DropdownOptionItem<int>
{
    [SerializeField]
    private UISprite eraSprite;
    [SerializeField]
    private int value;

    public override string Text { get { return StringTable.Get(string.Format("ERA_{0}", Value)); } }
    public string SpriteName { get { return StringTable.GetEraSprite(value); } }
    public override int Value { get { return value; } }

    private void Awake()
    {
        optionLabel.text = Text;
        eraSprite.spriteName = SpriteName;
    }
}
