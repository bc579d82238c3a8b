/*
 * Draws one rune slot icon in one of several looks (dungeon equipment, equipped rune, material,
 * locked slot, add slot or empty) by switching the lock, plus, background, rune, faction and
 * grade-pip visuals. Most Update methods record the look in _curState. OnClick uses that state to
 * decide which id it passes to onClickEvent: the rune's ISN, the stored CommonItem_ID, or -1 for a
 * locked slot. The unlock animation is a coroutine that shows the locked look, waits, may play a
 * lazily loaded FX, and then switches to the add look. OnDisable stops and disposes any of these
 * coroutines that are still tracked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RuneItem : MonoBehaviour
{
    [SerializeField]
    private UISprite runeImg;
    [SerializeField]
    private GameObject lockGroup;
    [SerializeField]
    private UISprite backgroundSprite;

    [SerializeField]
    private UISprite plusGroup;
    [SerializeField]
    private UISprite factionImg;

    [SerializeField]
    private BoxCollider2D _collider2D;

    [SerializeField]
    private GameObject gradeGroup;
    [SerializeField]
    private GameObject[] gradeOn;

    [SerializeField]
    private Color[] colors;

    [SerializeField]
    private GameObject newObject;

    [SerializeField]
    private string[] plusSpriteName;
    private int gradeOnLen = 0;

    /// <summary>
    /// Looks chosen by the Update methods; OnClick raises the event for DungeonUI, Normal, Material
    /// and Lock, and does nothing for Add and Empty.
    /// </summary>
    public enum State
    {
        DungeonUI,
        Material,
        Normal,
        Lock,
        Add,
        Empty
    }

    /// <summary>
    /// Rune last passed to UpdateNormal; OnClick reads its ISN in Normal state.
    /// </summary>
    private EquipInventory.ItemRune item;
    /// <summary>
    /// Id that OnClick reports in DungeonUI and Material state; UpdateUI sets it to the equipment
    /// id and UpdateMaterial to its ID argument, which defaults to -1.
    /// </summary>
    private int CommonItem_ID;
    public event System.Action<long> onClickEvent;

    private RuneItem.State _curState = State.Normal;
    public RuneItem.State CurState { get { return _curState; } }

    [Header("UnlockEffect")]
    [SerializeField]
    private UIToggle unlockToggle;
    [SerializeField]
    private Transform unlockFxRoot;
    /// <summary>
    /// Created by the first enabled unlock animation and reused by later ones.
    /// </summary>
    private FX unlockFx;
    [SerializeField]
    private string unlockFxPath = string.Empty;
    /// <summary>
    /// Seconds the unlock animation waits between setting unlockToggle and flipping it back.
    /// </summary>
    [SerializeField]
    private float unlockTime = 1.5f;
    [SerializeField]
    private string unlockSFX_Path;
    /// <summary>
    /// Each started unlock enumerator is kept here so OnDisable can stop and dispose it.
    /// </summary>
    private readonly List<IEnumerator> unlockRoutines = new List<IEnumerator>();
    ///////////////////////////////////////////////
    // for DungeonUI

    public void UpdateUI(int _itemType, Equipment.SubType subType, int _equipId)
    {
        // Only item type 30 is drawn. For any other type, or when no equipment property is found,
        // the visuals and CommonItem_ID keep their earlier values, but the state still becomes
        // DungeonUI.
        if (_itemType == 30)
        {
            Equipment.Property tmp = GameBridge.GetEquipment(subType, _equipId);
            if (tmp != null)
            {
                if (lockGroup != null)
                {
                    NGUITools.SetActiveSelf(lockGroup, false);
                }

                if (plusGroup != null)
                {
                    if (plusGroup.gameObject != null)
                    {
                        NGUITools.SetActiveSelf(plusGroup.gameObject, false);
                    }
                }

                // An empty resource name falls back to the generic sprite for the equipment's
                // EQUIP_VALUE through GetDevelopSpriteName.
                if (string.IsNullOrEmpty(tmp.EQUIP_RESOURCE_NAME))
                {
                    runeImg.spriteName = GetDevelopSpriteName(tmp.EQUIP_VALUE);
                }
                else
                {
                    runeImg.spriteName = tmp.EQUIP_RESOURCE_NAME;
                }
                runeImg.enabled = true;

                factionImg.spriteName = StringTable.GetFactionSprite2(tmp.EQUIP_ERA);
                factionImg.enabled = true;

                gradeGroup.SetActive(true);
                // Lights the first EQUIP_GRADE pips: with five pips and grade 3, indices 0 to 2
                // turn on and 3 to 4 turn off. Grade 0 lights none, and a grade above the pip
                // count lights all.
                for (int i = 0, len = gradeOn.Length; i < len; ++i)
                {
                    gradeOn[i].SetActive(i + 1 <= tmp.EQUIP_GRADE);
                }

                CommonItem_ID = _equipId;
            }
        }

        _curState = State.DungeonUI;
    }

    /// <summary>
    /// Maps EQUIP_VALUE 1 to 4 to the generic attack, defence, support and material sprite names;
    /// any other value gives an empty string.
    /// </summary>
    public string GetDevelopSpriteName(int EQUIP_VALUE) 
    {
        string result = string.Empty;
        switch (EQUIP_VALUE)
        {
            case 1:
                //공격값
                result = "rune_attack";
                break;
            case 2:
                //방어값
                result = "rune_deffence";
                break;
            case 3:
                //지원값
                result = "rune_support";
                break;
            case 4:
                //재료값
                result = "rune_material";
                break;
            default:
                break;
        }

        return result;
    }
    ///////////////////////////////////////////////
    // for Runesmithing

    public void UpdateNormal(EquipInventory.ItemRune _item, bool newIcon = false)
    {
        // A null rune leaves the visuals, the stored item and the state unchanged.
        if (_item != null)
        {
            item = _item;

            Equipment.Property tmp = item.Property;

            NGUITools.SetActiveSelf(lockGroup, false);
            NGUITools.SetActiveSelf(plusGroup.gameObject, false);

            if (string.IsNullOrEmpty(tmp.EQUIP_RESOURCE_NAME))
            {
                runeImg.spriteName = GetDevelopSpriteName(tmp.EQUIP_VALUE);
            }
            else
            {
                runeImg.spriteName = tmp.EQUIP_RESOURCE_NAME;
            }
            runeImg.enabled = true;

            factionImg.spriteName = StringTable.GetFactionSprite2(tmp.EQUIP_ERA);
            factionImg.enabled = true;

            gradeGroup.SetActive(true);
            for (int i = 0, len = gradeOn.Length; i < len; ++i)
            {
                gradeOn[i].SetActive(i + 1 <= tmp.EQUIP_GRADE);
            }

            // Hides the colored slot background that the lock and add looks show.
            NGUITools.SetActiveSelf(backgroundSprite.gameObject, false);
            NGUITools.SetActiveSelf(newObject, newIcon);
            _curState = State.Normal;
        }
    }

    public void UpdateMaterial(string ICON_RESOURCE, int EQUIP_GRADE, int ID = -1, bool newIcon = false)
    {
        // With the default ID of -1, a click in Material state reports -1.
        CommonItem_ID = ID;

        NGUITools.SetActiveSelf(lockGroup, false);
        NGUITools.SetActiveSelf(plusGroup.gameObject, false);

        if (string.IsNullOrEmpty(ICON_RESOURCE))
        {
            // Without an icon name, the generic material sprite (value 4) is used.
            runeImg.spriteName = GetDevelopSpriteName(4);
        }
        else
        {
            runeImg.spriteName = ICON_RESOURCE;
        }

        runeImg.enabled = true;

        // Materials carry no faction, so the faction badge is hidden.
        factionImg.enabled = false;

        gradeGroup.SetActive(true);
        for (int i = 0, len = gradeOn.Length; i < len; ++i)
        {
            gradeOn[i].SetActive(i + 1 <= EQUIP_GRADE);
        }

        NGUITools.SetActiveSelf(backgroundSprite.gameObject, false);
        NGUITools.SetActiveSelf(newObject, newIcon);
        _curState = State.Material;
    }

    public void Update_LockUI(int _slotIndex)
    {
        // Resets any rotation left on the lock group so the lock starts upright.
        lockGroup.transform.localRotation = Quaternion.identity;
        NGUITools.SetActiveSelf(lockGroup, true);
        NGUITools.SetActiveSelf(plusGroup.gameObject, false);

        // _slotIndex must be within the colors array; Update_AddUI uses the same index for both
        // colors and plusSpriteName.
        backgroundSprite.color = colors[_slotIndex];
        NGUITools.SetActiveSelf(backgroundSprite.gameObject, true);

        runeImg.enabled = false;
        factionImg.enabled = false;
        gradeGroup.SetActive(false);
        _curState = State.Lock;
    }

    public void Update_AddUI(int _slotIndex)
    {
        NGUITools.SetActiveSelf(lockGroup, false);

        plusGroup.spriteName = plusSpriteName[_slotIndex];
        plusGroup.enabled = true;
        NGUITools.SetActiveSelf(plusGroup.gameObject, true);

        backgroundSprite.color = colors[_slotIndex];
        NGUITools.SetActiveSelf(backgroundSprite.gameObject, true);

        runeImg.enabled = false;
        factionImg.enabled = false;
        gradeGroup.SetActive(false);

        _curState = State.Add;
    }

    public void Update_EmptyUI()
    {
        NGUITools.SetActiveSelf(lockGroup, false);

        NGUITools.SetActiveSelf(plusGroup.gameObject, false);

        runeImg.enabled = false;
        factionImg.enabled = false;
        gradeGroup.SetActive(false);

        NGUITools.SetActiveSelf(backgroundSprite.gameObject, false);
        _curState = State.Empty;
    }

    /// <summary>
    /// Starts an unlock animation for slot i and records its enumerator. Several can run at once.
    /// </summary>
    public void Update_UnlockUI_Effect(bool _isEnable, int i)
    {
        var routine = Routine_Unlock(_isEnable, i);
        unlockRoutines.Add(routine);
        StartCoroutine(routine);
    }

    private void OnDisable()
    {
        // Disposing an iterator runs the cleanup of Routine_Unlock's using blocks, which releases
        // the camera-event and back-button locks of a routine stopped part way.
        for (int i = 0; i < unlockRoutines.Count; ++i)
        {
            StopCoroutine(unlockRoutines[i]);
            var disposable = unlockRoutines[i] as System.IDisposable;
            if (null != disposable)
            {
                disposable.Dispose();
            }
        }
        // Cleared so that the next enable starts with no tracked routines.
        unlockRoutines.Clear();
    }

    IEnumerator Routine_Unlock(bool _isEnable, int _slotIndex)
    {
        // Camera events and the back button stay locked for the whole animation, until the using
        // blocks end or the enumerator is disposed.
        using (var disableCameraEvent = DisableCameraEventScope.Lock())
        using (var disableBackButton = BackButtonScope.Lock())
        {
            // RuneGrow.isUnlockEffect counts unlock animations in progress; it is raised here and
            // lowered at the end of the routine.
            RuneGrow.isUnlockEffect++;

            // The slot first shows the locked look, whatever it showed before.
            Update_LockUI(_slotIndex);

            if (null != unlockToggle)
            {
                // unlockToggle holds _isEnable during the wait and is then flipped, so its two
                // states mark the start and end of the unlock.
                unlockToggle.value = _isEnable;
            }
            AudioManager.PlaySFX2D(unlockSFX_Path);

            yield return new WaitForSeconds(unlockTime);

            if (null != unlockToggle)
            {
                unlockToggle.value = !_isEnable;
            }

            if (_isEnable)
            {
                // The FX prefab is loaded and placed under unlockFxRoot only once, then cached. An
                // empty path, a missing prefab or a missing FX component leaves unlockFx null, so
                // this animation skips the effect and the next enabled one tries again.
                if (null == unlockFx)
                {
                    if (!string.IsNullOrEmpty(unlockFxPath))
                    {
                        var prefab = ResourceManager.Load<GameObject>(unlockFxPath);
                        if (null != prefab)
                        {
                            var clone = ResourceManager.Instantiate(prefab, unlockFxRoot);
                            if (null != clone)
                            {
                                clone.transform.localPosition = Vector3.zero;
                                clone.transform.localScale = Vector3.one;

                                unlockFx = clone.GetComponent<FX>();
                            }
                        }
                    }
                }

                if (null != unlockFx)
                {
                    // After one frame, Stop before Play restarts the effect from its start even if
                    // it is still playing from an earlier unlock.
                    yield return null;

                    unlockFx.Stop();
                    unlockFx.Play();
                }
            }

            // Whether _isEnable is true or false, the slot ends in the add look.
            Update_AddUI(_slotIndex);

            RuneGrow.isUnlockEffect--;
        }
    }

    ///////////////////////////////////////////////
    // for Runescript

    public void Update_SetInfoUI(int _VALUE, int _FACTION, int _GRADE)
    {
        // Draws a rune from raw value, faction and grade numbers. It does not change _curState or
        // the background, so clicks keep the behaviour of the earlier state.
        NGUITools.SetActiveSelf(lockGroup, false);
        NGUITools.SetActiveSelf(plusGroup.gameObject, false);

        runeImg.spriteName = GetDevelopSpriteName(_VALUE);
        runeImg.enabled = true;

        factionImg.spriteName = StringTable.GetFactionSprite2(_FACTION);
        factionImg.enabled = true;

        gradeGroup.SetActive(true);
        for (int i = 0, len = gradeOn.Length; i < len; ++i)
        {
            gradeOn[i].SetActive(i + 1 <= _GRADE);
        }
    }

    public void OnClick()
    {
        // Picks the id to report from the current state; Add and Empty fall through to default and
        // raise nothing.
        switch (_curState)
        {
            case State.DungeonUI:
                if (onClickEvent != null)
                {
                    onClickEvent.Invoke(CommonItem_ID);
                }
                break;

            case State.Normal:
                if (onClickEvent != null)
                {
                    // Reports the ISN of the rune stored by UpdateNormal.
                    onClickEvent.Invoke(item.ISN);
                }
                break;

            case State.Material:
                if (onClickEvent != null)
                {
                    onClickEvent.Invoke(CommonItem_ID);
                }
                break;

            case State.Lock:
                if (onClickEvent != null)
                {
                    // A locked slot reports -1 in place of an id.
                    onClickEvent.Invoke(-1);
                }
                break;

            default:
                break;
        }
    }

    public void EnableCollider(bool _enable)
    {
        // RuneListItem turns this off on its embedded icon so the row, not the icon, receives
        // touches.
        _collider2D.enabled = _enable;
    }
}
