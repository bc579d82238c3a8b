/*
 * Keeps a bitmask of six eras that decides which runes are shown. Each era button toggles its bit
 * with XOR, and the All button switches between every bit and none. Each change redraws the check
 * images and labels, then raises UpdateEvent so listeners can refilter. IsViewbyFilter maps era
 * ids 1 to 6 onto the bits.
 */
using UnityEngine;

public class RuneEraSortFilter : MonoBehaviour
{
    /// <summary>
    /// Each era has its own bit, so ALL equals 0x3F and masks combine freely.
    /// </summary>
    public enum FilterEnum
    {
        NONE                 = 0x0,
        Galactic_Empire      = 0x01,
        Rebel_Alliance       = 0x02,
        Separatists          = 0x04,
        Galactic_Republic    = 0x08,
        First_Order          = 0x10,
        Resistance           = 0x20,
        ALL = Galactic_Empire | Rebel_Alliance | Separatists | Galactic_Republic | First_Order | Resistance,
    }

    #region Inspector

    [SerializeField] GameObject checkImgAll = null;
    [SerializeField] GameObject checkImgEra1 = null;
    [SerializeField] GameObject checkImgEra2 = null;
    [SerializeField] GameObject checkImgEra3 = null;
    [SerializeField] GameObject checkImgEra4 = null;
    [SerializeField] GameObject checkImgEra5 = null;
    [SerializeField] GameObject checkImgEra6 = null;

    [SerializeField] UILabel era1MenuLabel = null;
    [SerializeField] UILabel era2MenuLabel = null;
    [SerializeField] UILabel era3MenuLabel = null;
    [SerializeField] UILabel era4MenuLabel = null;
    [SerializeField] UILabel era5MenuLabel = null;
    [SerializeField] UILabel era6MenuLabel = null;

    #endregion

    /// <summary>
    /// Starting at ALL means every era is shown until the player unchecks one.
    /// </summary>
    private FilterEnum runeEraFilter = FilterEnum.ALL;

    public bool IsActive { get { return gameObject.activeSelf; } }
    public event System.Action UpdateEvent;

    /// <summary>
    /// Each call adds another subscription, so passing the same handler twice makes it fire twice
    /// per change.
    /// </summary>
    public void Initialize(System.Action _updateEvent = null)
    {
        if (_updateEvent != null)
        {
            UpdateEvent += _updateEvent;
        }
    }

    public void SetActive(bool isShow)
    {
        gameObject.SetActive(isShow);
    }

    bool IsFilterChecked(FilterEnum _filter)
    {
        // Returns true only when every bit of _filter is set; for ALL, that means all six eras.
        return (runeEraFilter & _filter) == _filter;
    }

    public void UpdateSortUI()
    {
        // The All check shows only for the full mask. For example, ALL ^ First_Order = 0x2F leaves
        // All unchecked while the other five stay checked.
        checkImgAll.SetActive(runeEraFilter == FilterEnum.ALL);
        checkImgEra1.SetActive(IsFilterChecked(FilterEnum.Galactic_Empire));
        checkImgEra2.SetActive(IsFilterChecked(FilterEnum.Rebel_Alliance));
        checkImgEra3.SetActive(IsFilterChecked(FilterEnum.Separatists));
        checkImgEra4.SetActive(IsFilterChecked(FilterEnum.Galactic_Republic));
        checkImgEra5.SetActive(IsFilterChecked(FilterEnum.First_Order));
        checkImgEra6.SetActive(IsFilterChecked(FilterEnum.Resistance));

        // Labels are read from the string keys ERA_1 through ERA_6 on every redraw.
        era1MenuLabel.text = StringTable.Get("ERA_" + 1);
        era2MenuLabel.text = StringTable.Get("ERA_" + 2);
        era3MenuLabel.text = StringTable.Get("ERA_" + 3);
        era4MenuLabel.text = StringTable.Get("ERA_" + 4);
        era5MenuLabel.text = StringTable.Get("ERA_" + 5);
        era6MenuLabel.text = StringTable.Get("ERA_" + 6);
    }

    /// <summary>
    /// 보여줄 룬인지를 필터에 따라 체크
    /// </summary>
    public bool IsViewbyFilter(int _eraId)
    {
        // Each flag is true when its era is unchecked, meaning runes of that era should be hidden.
        bool bEra1 = !IsFilterChecked(FilterEnum.Galactic_Empire);
        bool bEra2 = !IsFilterChecked(FilterEnum.Rebel_Alliance);
        bool bEra3 = !IsFilterChecked(FilterEnum.Separatists);
        bool bEra4 = !IsFilterChecked(FilterEnum.Galactic_Republic);
        bool bEra5 = !IsFilterChecked(FilterEnum.First_Order);
        bool bEra6 = !IsFilterChecked(FilterEnum.Resistance);

        bool isView = true;

        // An id outside 1 to 6 matches no branch and stays visible. With NONE, every era from 1 to
        // 6 is hidden.
        if (bEra1 && _eraId == 1)
        {
            isView = false;
        }
        else if (bEra2 && _eraId == 2)
        {
            isView = false;
        }
        else if (bEra3 && _eraId == 3)
        {
            isView = false;
        }
        else if (bEra4 && _eraId == 4)
        {
            isView = false;
        }
        else if (bEra5 && _eraId == 5)
        {
            isView = false;
        }
        else if (bEra6 && _eraId == 6)
        {
            isView = false;
        }
        return isView;
    }


    private void SetFilter(FilterEnum _filter)
    {
        runeEraFilter = _filter;

        // The UI is redrawn before the event fires, so listeners already see the new mask.
        UpdateSortUI();

        if (UpdateEvent != null)
        {
            UpdateEvent();
        }
    }

    private void ToggleFilter(FilterEnum _filter)
    {
        // Example: 0x3F ^ 0x04 = 0x3B removes Separatists, and the same click again restores 0x3F.
        SetFilter(runeEraFilter ^ _filter);
    }


    #region OnClick

    public void OnClick_All()
    {
        // Any partial selection jumps to ALL, and only a full selection clears to NONE.
        SetFilter(runeEraFilter == FilterEnum.ALL ? FilterEnum.NONE : FilterEnum.ALL);
    }

    public void OnClick_Era1()
    {
        ToggleFilter(FilterEnum.Galactic_Empire);
    }

    public void OnClick_Era2()
    {
        ToggleFilter(FilterEnum.Rebel_Alliance);
    }

    public void OnClick_Era3()
    {
        ToggleFilter(FilterEnum.Separatists);
    }

    public void OnClick_Era4()
    {
        ToggleFilter(FilterEnum.Galactic_Republic);
    }

    public void OnClick_Era5()
    {
        ToggleFilter(FilterEnum.First_Order);
    }

    public void OnClick_Era6()
    {
        ToggleFilter(FilterEnum.Resistance);
    }

    #endregion
}
