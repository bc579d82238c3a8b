/// <summary>
/// Dropdown option whose text is looked up from the string table by filterText and whose value is
/// filterValue; Awake shows the text.
/// </summary>
public class ClanChatFilterItem : DropdownOptionItem<int>
{
    [UnityEngine.SerializeField] string filterText = string.Empty;
    [UnityEngine.SerializeField] int filterValue = 0;

    public override string Text => StringTable.Get(filterText);
    
    public override int Value => filterValue;

    void Awake()
    {
        optionLabel.text = Text;
    }
}
