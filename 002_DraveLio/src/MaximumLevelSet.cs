/*
 * Fills six labels with the friendly-battle maximum levels from GameBridge.Setting, one for the
 * player and five for card rarities, each prefixed by a localized word.
 */
using UnityEngine;

public class MaximumLevelSet : MonoBehaviour
{
    public UILabel maximumLevel_Tower;
    public UILabel maximumLevel_Legend;
    public UILabel maximumLevel_Unique;
    public UILabel maximumLevel_Epic;
    public UILabel maximumLevel_Rare;
    public UILabel maximumLevel_Normal;

    private void Start()
    {
        // Passing a literal "{0}" as the second argument keeps that placeholder in the result. The
        // second Format can then insert each level after the localized prefix.
        string textFormat = string.Format("{0} {1}", StringTable.Get("LEVEL_1"), "{0}");

        maximumLevel_Tower.text = string.Format(textFormat, GameBridge.Setting.FRIENDLY_BATTLE_PLAYER_LV);
        maximumLevel_Legend.text = string.Format(textFormat, GameBridge.Setting.FRIENDLY_BATTLE_CARD_LV_LEGEND);
        maximumLevel_Unique.text = string.Format(textFormat, GameBridge.Setting.FRIENDLY_BATTLE_CARD_LV_UNIQUE);
        maximumLevel_Epic.text = string.Format(textFormat, GameBridge.Setting.FRIENDLY_BATTLE_CARD_LV_EPIC);
        maximumLevel_Rare.text = string.Format(textFormat, GameBridge.Setting.FRIENDLY_BATTLE_CARD_LV_RARE);
        maximumLevel_Normal.text = string.Format(textFormat, GameBridge.Setting.FRIENDLY_BATTLE_CARD_LV_NORMAL);
    }
}
