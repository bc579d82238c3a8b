/*
 * Holds the player's common and equipment inventories as static instances, plus the rune capacity.
 * Init, InitCommon and InitEquip clear an inventory and reload it from login data; a null list
 * leaves that inventory empty. Rune usage counts rune equipment slots and rune upgrade common
 * slots together against runeMaxCount. CheckRuneInventoryFull shows a yes/no popup when the
 * inventory is full. Choosing yes starts a coroutine that clears popups and opens rune management,
 * either by loading RuneGrow or by pressing its manage button if that scene is already current.
 */
using System.Collections;
using System.Collections.Generic;
public static class InventorySystem
{
    public static CommonInventory Common
    {
        get
        {
            return commonItems;
        }
    }

    public static EquipInventory Equip
    {
        get
        {
            return equipmentItems;
        }
    }

    public static int RuneMaxCount
    {
        get
        {
            return runeMaxCount;
        }
        set
        {
            runeMaxCount = value;
        }
    }

    public static int RuneCurCount
    {
        get
        {
            // Rune usage is the sum of both slot counts: 40 rune slots and 8 upgrade slots give
            // 48.
            var equipSloat = Equip.GetSlotCount(EquipInventory.Type.Rune);
            var commonSloat = Common.GetSlotCount(CommonInventory.Type.RuneUpgrade);

            return equipSloat + commonSloat;
        }
    }

    static CommonInventory commonItems = new CommonInventory();
    static EquipInventory equipmentItems = new EquipInventory();
    /// <summary>
    /// Stays 0 until Init or the setter runs. With 0, isRuneInventoryFull reports full, since any
    /// count is ≥ 0.
    /// </summary>
    static int runeMaxCount = 0;
    
    public static void Clear()
    {
        commonItems.Clear();
        equipmentItems.Clear();
    }

    public static void Init(WWWResponse.Login.Item[] _commonList, WWWResponse.Login.EquipItem[] _equipList, int _runeInventoryMaxCount)
    {
        InitCommon(_commonList);
        InitEquip(_equipList);
        runeMaxCount = _runeInventoryMaxCount;
    }

    public static void InitCommon(WWWResponse.Login.Item[] _commonList)
    {
        commonItems.Clear();
        if (_commonList != null)
        {
            commonItems.Init(_commonList);
        }
    }

    public static void InitEquip(WWWResponse.Login.EquipItem[] _equipList)
    {
        equipmentItems.Clear();
        if (_equipList != null)
        {
            equipmentItems.Init(_equipList);
        }
    }

    public static bool isRuneInventoryFull()
    {
        // Reaching capacity counts as full: 50 used of 50 is full.
        return (RuneCurCount >= runeMaxCount);
    }

    // 룬 인벤토리를 체크하고 꽉차있으면 안내후 이동하길 바라는 상황에서 씀.
    public static bool CheckRuneInventoryFull()
    {
        bool isFull = isRuneInventoryFull();

        if (isFull)
        {
            GotoRuneManageAlertPopup();
        }
        return isFull;
    }

    public static void GotoRuneManageAlertPopup()
    {
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, StringTable.Get("RUNE_TEXT_INVENTORY_FULL"), true, GotoRuneManageRoutine);
    }

    static void GotoRuneManageRoutine()
    {
        MainSystem.RunSystemCoroutine(GoToRuneManage());
    }

    private static IEnumerator GoToRuneManage()
    {
        MainSystem.ui.main.Popup.ClearPopup();

        // From any other scene, RuneGrow is loaded with "RuneManage". Inside RuneGrow, the current
        // scene's manage button is used instead, and nothing happens if the current UI is not a
        // RuneGrow.
        if (MainSystem.GetCurScene() != SceneEnum.RuneGrow)
        {
            yield return MainSystem.LoadNextSceneAync("RuneGrow", "RuneManage");
        }
        else
        {
            var sceneRuneGrow = MainSystem.ui.current as RuneGrow;
            if (null != sceneRuneGrow)
            {
                sceneRuneGrow.OnClickManageBtn();
            }
        }
    }
}
