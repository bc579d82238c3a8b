/*
 * Drives one rune equip slot that wraps a RuneItem. It looks up rune data by ISN, switches an
 * equip-ready highlight (frame, tweeners, own collider) on and off, and forwards clicks with slot
 * number, ISN and state to subscribers. Each display update turns off the inner RuneItem's
 * collider.
 */
using DG.Tweening;
using UnityEngine;

public class RuneEquipSlot : MonoBehaviour
{
    public int slotNum;     // 슬롯 넘버
    [SerializeField] public RuneItem slot;  // RuneItem Script

    EquipInventory.ItemRune data = null;


    #region Inspector Field

    [SerializeField] BoxCollider2D _col = null;
    [SerializeField] GameObject _slot_Frame = null;
    [SerializeField] UITweener[] _slot_Tweeners = null;

    [SerializeField]public UnityEngine.AudioClip audioClip;

    #endregion

    [HideInInspector]
    public bool isEquipEnable = false;

    public event System.Action<int, long, RuneItem.State> onClickEvent;

    public void UpdateRuneUI(long _isn)
    {
        EquipInventory.ItemBase _data = InventorySystem.Equip.GetItem(EquipInventory.Type.Rune, _isn);
        // The as cast turns any non-rune item into null, and that null is passed on to
        // slot.UpdateNormal unchanged.
        UpdateRuneUI(_data as EquipInventory.ItemRune);
    }
    
    public void UpdateRuneUI(EquipInventory.ItemRune _data)
    {
        data = _data;
        slot.UpdateNormal(data, false);
        slot.EnableCollider(false);
    }

    public void Update_LockUI(int _slotIndex)
    {
        slot.Update_LockUI(_slotIndex);
        slot.EnableCollider(false);
    }

    public void Update_UnlockUI_Effect(bool _isEnable, int _slotIndex)
    {        
        slot.Update_UnlockUI_Effect(_isEnable, _slotIndex);
        slot.EnableCollider(false);
    }

    public void Update_AddUI(int _slotIndex)
    {
        slot.Update_AddUI(_slotIndex);
        slot.EnableCollider(false);
    }

    public void EnableEquipState()
    {
        // A locked slot gets no highlight, and the early return leaves isEquipEnable as it was.
        if (slot.CurState == RuneItem.State.Lock)
        {
            return;
        }

        // Rewinding every tweener restarts the highlight animation each time the slot is enabled.
        for (int i = 0, max = _slot_Tweeners.Length; i < max; i++)
        {
            _slot_Tweeners[i].ResetToBeginning();
        }

        NGUITools.SetActiveSelf( _slot_Frame, true );

        _col.enabled = true;
        isEquipEnable = true;
    }

    public void DisableEquipState( bool _enableCollider = true )
    {
        // The default of true keeps the slot clickable after the highlight is removed; pass false
        // to block clicks as well.
        _col.enabled = _enableCollider;

        NGUITools.SetActiveSelf( _slot_Frame, false );

        for ( int i = 0, max = _slot_Tweeners.Length; i < max; i++ )
        {
            // Setting tweenFactor to 0 holds each tween at its start pose while the frame is
            // hidden.
            _slot_Tweeners[i].tweenFactor = 0f;
        }

        isEquipEnable = false;
    }

    public void OnClick()
    {
        if (onClickEvent != null)
        {
            AudioManager.PlaySFX2D(audioClip, AudioLoopType.NonLoop);
            // An empty slot reports ISN -1. The sound plays only when a listener is attached.
            onClickEvent(slotNum, data == null ? -1 : data.ISN, slot.CurState);
        }
    }
}
