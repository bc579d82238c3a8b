/*
 * Dropdown option holding a Language, labelled with the localized name looked up through the
 * language's code.
 */
using DraveLio;

public class LanguageItem : DropdownOptionItem<Language>
{
    private Language language;

    public override string Text
    {
        get
        {
            return StringTable.GetOptionLanguage(StringTable.GetLanguageCode(this.language));
        }
    }

    public override Language Value
    {
        get
        {
            return this.language;
        }
    }

    public void UpdateUI(Language _language)
    {
        // Set first, because Text reads this field.
        this.language = _language;
        this.optionLabel.text = this.Text;
    }
}
