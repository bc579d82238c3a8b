/*
 * Dropdown option carrying an Inspector-set integer quality, whose label is resolved from the
 * string table once in Awake.
 */
using UnityEngine;

public class QualityItem : DropdownOptionItem<int>
{
    [SerializeField]
    private string code = string.Empty;
    [SerializeField]
    private bool isOptionTextCode = true;
    [SerializeField]
    private int quality;

    public override string Text
    {
        get
        {
            // With code "HIGH" the key becomes "OPTION_HIGH"; otherwise the code itself is used as
            // the key.
            if (this.isOptionTextCode)
            {
                return StringTable.Get(string.Format("OPTION_{0}", this.code));
            }
            return StringTable.Get(this.code);
        }
    }

    public override int Value
    {
        get
        {
            return this.quality;
        }
    }

    private void Awake()
    {
        this.optionLabel.text = this.Text;
    }
}
