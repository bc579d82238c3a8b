/*
 * Mode entry whose select marker shows only when the chosen BattleEnum equals its own gameMode.
 */
using UnityEngine;

public class FriendshipBattleMode : MonoBehaviour
{
    public GameObject select;
    public UILabel modeName;
    public UISprite modeImage;
    public BattleEnum gameMode;

    public void SetSelect(BattleEnum selectMode)
    {
        select.SetActive(selectMode == gameMode);
    }
}
