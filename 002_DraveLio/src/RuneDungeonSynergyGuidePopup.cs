/*
 * Fills the reward guide for the dungeon in MainSystem.user.runeDungeon.dungeonId with the era
 * reward text and sprite and the grade range of that dungeon's drops.
 */
using UnityEngine;

public class RuneDungeonSynergyGuidePopup : BasePopup
{
    [SerializeField] UILabel rewardDescLabel;
    [SerializeField] UISprite rewardEraSprite;
    [SerializeField] UILabel[] rewardRangeLabel;

    public override void Start()
    {
        base.Start();
        UpdateUI();
    }

    public void UpdateUI()
    {
        int dungeonId = MainSystem.user.runeDungeon.dungeonId;
        RuneDungeonData.List _data = GameBridge.GetRuneDungeonList(dungeonId);
        
        // Without stage data the method returns before touching any label, leaving them unchanged.
        if (_data == null)
            return;
        
        rewardDescLabel.text = string.Format(StringTable.Get( "DUNGEON_TITLE_OBTAIN_GRADE"), StringTable.GetEra(_data.DUNGEON_ERA.Value), StringTable.Get( "RUNE_TEXT_RUNE"));
		rewardEraSprite.spriteName = StringTable.GetEraSprite(_data.DUNGEON_ERA.Value);

        System.Collections.Generic.List<RuneDungeonData.Drop> dataList = GameBridge.GetRuneDungeonDrop(dungeonId);
        if (dataList == null)
            return;

        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        for (int i = 0; i < dataList.Count; i++)
        {
            // Only the first drop with goods type 30 is used, formatted as "min~max", e.g. grades
            // 3 and 5 give "3~5"; if none matches, every range label gets an empty string.
            if ((int)dataList[i].GOODS_TYPE == 30)
            {
                builder.AppendFormat("{0}~{1}", dataList[i].EQUIP_MIN_GRADE, dataList[i].EQUIP_MAX_GRADE);
                break;
            }
        }
        
        for (int i = 0; i < rewardRangeLabel.Length; i++)
        {
            rewardRangeLabel[i].text = builder.ToString();
        }
    }
}
