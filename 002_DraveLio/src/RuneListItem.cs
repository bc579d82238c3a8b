/*
 * Fills one scroll-list row with either an equipped rune or a material, showing a name, option
 * text and value, and an embedded RuneItem icon that is created on first use. The row keeps the
 * rune object for rune rows. For material rows it clears the rune object and keeps two ids
 * instead. Clicks report either the rune's ID and ISN or the two material ids. Press, release,
 * drag and long press report either the rune ISN or the stored material value. A long press fires
 * after the camera's tooltip delay, or at once on a force touch, and a release or drag cancels it.
 */
using UnityEngine;

public class RuneListItem : MonoBehaviour, IScrollContollerItem
{
    [SerializeField]
    private float size = 100;

    [SerializeField]
    [Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    private RuneItem slotPrefab;

    [SerializeField]
    [Header("동적 생성된 Prefab 의 Parent Transform")]
    private Transform prefabParent;

    [Space(10)]
    private RuneItem slot;
    /// <summary>
    /// Creates the RuneItem under prefabParent on first access and turns off its collider; later
    /// calls reuse the same instance.
    /// </summary>
    private RuneItem Slot
    {
        get
        {
            if (null == slot)
            {
                slot = Instantiate(slotPrefab, prefabParent);
                slot.EnableCollider(false);
            }
            return slot;
        }
    }

    [SerializeField] private UILabel titleLabel;
    [SerializeField] private UILabel optionLabel;
    [SerializeField] private UILabel optionValueLabel;
    [SerializeField] private GameObject emptyObject;
    [SerializeField] private GameObject selectedObject;

    private EquipInventory.ItemRune data;
    /// <summary>
    /// Holds the value the material row was filled with, which release, drag and long press report;
    /// it starts at -1.
    /// </summary>
    private int materialId = -1;
    /// <summary>
    /// Holds the inventory item id that a click on a material row reports first; it starts at -1.
    /// </summary>
    private int materialItemId = -1;
    public System.Action<int, long> OnClickEvent;
    public event System.Action<RuneListItem, long> OnReleaseEvent;
    public event System.Action<RuneListItem> OnPressEvent;
    public event System.Action<RuneListItem, long, Vector2> OnLongPressEvent;
    public event System.Action<Vector2, long> OnDragEvent;

    [SerializeField] private UIToggle titleToggle;

    public float GetSize()
    {
        return size;
    }

    public void UpdateEmptyUI()
    {
        ShowContentUI(false);
    }

    /// <summary>
    /// Shows the three labels and hides emptyObject, or does the reverse when _show is false. Any
    /// missing reference is skipped.
    /// </summary>
    private void ShowContentUI(bool _show = true)
    {
        if (null != titleLabel)
        {
            NGUITools.SetActiveSelf(titleLabel.gameObject, _show);
        }

        if (null != optionLabel)
        {
            NGUITools.SetActiveSelf(optionLabel.gameObject, _show);
        }

        if (null != optionValueLabel)
        {
            NGUITools.SetActiveSelf(optionValueLabel.gameObject, _show);
        }

        if (null != emptyObject)
        {
            NGUITools.SetActiveSelf(emptyObject.gameObject, !_show);
        }
    }

    public void UpdateRuneUI(EquipInventory.ItemRune _data, bool newIcon = false)
    {
        // Stored so the touch handlers report this rune's ID and ISN; _data must not be null,
        // because its fields are read directly below.
        data = _data;
        ShowContentUI();

        if (null != titleLabel)
        {
            titleLabel.text = data.NAME;
        }

        if (null != optionLabel)
        {
            optionLabel.text = data.OPTION_NAME;
        }

        if (null != optionValueLabel)
        {
            optionValueLabel.text = data.OPTION_VALUE;
        }

        Slot.UpdateNormal(data, newIcon);

        if (null != titleToggle)
        {
            titleToggle.value = true;
        }

        gameObject.SetActive(true);
    }

    public void UpdateMaterialUI(int MATERIAL_ID)
    {
        // Both ids get MATERIAL_ID, so a click on this row reports the same number twice.
        materialId = MATERIAL_ID;
        materialItemId = MATERIAL_ID;
        // Clearing the rune data makes every handler take its material branch.
        this.data = null;
        ShowContentUI();

        // The inventory entry supplies both the property for name and icon and the count shown in
        // optionValueLabel.
        var inventory = InventorySystem.Common.GetItem(MATERIAL_ID);
        var data = inventory.Property;

        if (null != titleLabel)
        {
            titleLabel.text = StringTable.Get(data.TEXT_KEY);
        }

        if (null != optionLabel)
        {
            // The last digit of MATERIAL_ID picks the description: 12345 gives key
            // RUNE_PROMOTION_DESC_5. The same digit becomes the icon's grade below.
            string propertyStringKey = string.Format("RUNE_PROMOTION_DESC_{0}", MATERIAL_ID % 10);
            optionLabel.text = StringTable.Get(propertyStringKey);
        }

        if (null != optionValueLabel)
        {
            // The string-table entry for "x{0}" is used as the format for the item count.
            optionValueLabel.text = string.Format(StringTable.Get("x{0}"), inventory.Count);
        }

        Slot.UpdateMaterial(data.ICON_RESOURCE, MATERIAL_ID % 10);

        if (null != titleToggle)
        {
            // Unlike the material and rune paths, the index variant does not set the toggle.
            titleToggle.value = false;
        }

        gameObject.SetActive(true);
    }

    public void UpdateMaterialUI_WithIndex(int MATERIAL_ID_INDEX, bool newIcon)
    {
        // materialId keeps the full index, while materialItemId gets the index divided by 1000.
        // For example, 123456 gives item id 123, description key RUNE_PROMOTION_DESC_3 and grade
        // 3, and a click reports (123, 123456).
        materialId = MATERIAL_ID_INDEX;
        this.data = null;
        ShowContentUI();
        int _id = MATERIAL_ID_INDEX / 1000;
        materialItemId = _id;

        var data = InventorySystem.Common.GetItem(_id).Property;

        if (null != titleLabel)
        {
            titleLabel.text = StringTable.Get(data.TEXT_KEY);
        }

        if (null != optionLabel)
        {
            string propertyStringKey = string.Format("RUNE_PROMOTION_DESC_{0}", _id % 10);
            optionLabel.text = StringTable.Get(propertyStringKey);
        }

        if (null != optionValueLabel)
        {
            // Rows filled by index show no count.
            optionValueLabel.text = string.Empty;
        }

        // The icon's own id stays -1, and newIcon controls its new-marker.
        Slot.UpdateMaterial(data.ICON_RESOURCE, _id % 10, -1, newIcon);
        gameObject.SetActive(true);
    }

    public void UpdateUI_Selected(bool tf)
    {
        if (null != selectedObject)
        {
            NGUITools.SetActiveSelf(selectedObject, tf);
        }
    }

    private void OnClick()
    {
        if (OnClickEvent != null)
        {
            // Material rows have no rune data, so they report the material id and the value the
            // row was filled with instead.
            if (data == null)
            {
                // 기사단장 재료데이터가 넘어와 변경이 필요함으로 위의 함수가 호출되지 않는 것을 이용한다.
                OnClickEvent(materialItemId, materialId);
            }
            else
            {
                // Rune rows report the rune's ID and ISN.
                OnClickEvent(data.ID, data.ISN);
            }
        }
    }

    /// <summary>
    /// isPressed is true while the row is held and lets Update fire a force-touch long press; the
    /// coroutine and the stored position serve the timed long press.
    /// </summary>
    private bool isPressed;
    private Coroutine longPressCoroutine;
    private Vector2 longPressPos = Vector2.zero;

    public void OnPress(bool _isPressed)
    {
        isPressed = _isPressed;

        // Every press change cancels any pending long press, so a release before the delay stops
        // it.
        if (longPressCoroutine != null)
        {
            StopCoroutine(longPressCoroutine);
        }

        if (_isPressed)
        {
            if (OnPressEvent != null)
            {
                OnPressEvent(this);
            }
            // The touch position at press time is the position later sent with the long-press
            // event.
            longPressPos = UICamera.currentTouch.pos;
            longPressCoroutine = StartCoroutine(LongPressAsync());
        }
        else
        {
            if (OnReleaseEvent != null)
            {
                // A release reports the rune ISN, or materialId for material rows.
                OnReleaseEvent(this, data != null ? data.ISN : materialId);
            }
        }
    }

    public void OnDrag(Vector2 _delta)
    {
        // Dragging cancels a pending long press before the drag is reported.
        if (longPressCoroutine != null)
        {
            StopCoroutine(longPressCoroutine);
        }

        if (OnDragEvent != null)
        {
            OnDragEvent(_delta, data != null ? data.ISN : materialId);
        }
    }

    private System.Collections.IEnumerator LongPressAsync()
    {
        // Waits UICamera.current.tooltipDelay seconds before raising the long press.
        yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(UICamera.current.tooltipDelay));
        if (OnLongPressEvent != null)
        {
            OnLongPressEvent(this, data != null ? data.ISN : materialId, longPressPos);
        }
    }

    void Update()
    {
        if (isPressed == true)
        {
            // A force touch while held fires the long press at once. Clearing isPressed stops it
            // firing again on later frames of the same hold.
            if (TooltipUtil.CheckForceTouch() == true)
            {
                isPressed = false;
                if (OnLongPressEvent != null)
                {
                    OnLongPressEvent(this, data != null ? data.ISN : materialId, longPressPos);
                }
            }
        }
    }
}
