/*
 * Popup for a rune dungeon's drops: UpdateUI requests the dungeon's drop data by id and
 * repositions the grid.
 */
using UnityEngine;

public class RuneDungeonAbleRewardPopup : BasePopup
{
    [SerializeField]    private RuneItem runeItemPrefab;
    [SerializeField]    private GoodsItem goodsItemPrefab;
    [SerializeField]    private UIGrid grid;

    public override void Start()
    {
        base.Start();
    }
    
    public void UpdateUI(int _dungeonId, TeamType _teamType)
    {
        GameBridge.GetRuneDungeonDrop(_dungeonId);

        grid.Reposition();
    }
}
