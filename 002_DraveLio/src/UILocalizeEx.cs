using UnityEngine;

/// <summary>
/// Writes the game's string-table text for key into the label on the same object whenever it is
/// enabled. Disable it to keep text the code sets itself.
/// </summary>
public class UILocalizeEx : MonoBehaviour
{
    public string key;

    public string value
    {
        set
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null && value != null)
            {
                label.text = value;
            }
        }
    }

    void OnEnable()
    {
        OnLocalize();
    }

    void OnLocalize()
    {
        if (enabled && !string.IsNullOrEmpty(key))
        {
            value = StringTable.Get(key);
        }
    }
}
