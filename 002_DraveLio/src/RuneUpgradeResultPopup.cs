/*
 * Shows the outcome of a rune upgrade. On success it shows the old and new rune, and on failure
 * only the original rune. It then turns on the matching toggle, plays the matching sound, and for
 * disableCameraEventTime seconds holds locks on camera events and the back button.
 */
using UnityEngine;
using System.Collections;

public class RuneUpgradeResultPopup : BasePopup
{
    [SerializeField]
    [Space(10)]
    private RuneListItem slot1 = null;
    [SerializeField]
    private RuneListItem slot2 = null;

    [SerializeField]
    private UITable slotTable = null;

    [SerializeField]
    private UIToggle toggle_Success = null;
    [SerializeField]
    private UIToggle toggle_Fail = null;

    [Header("Sound")]
    [SerializeField]
    private AudioClip success_SFX = null;
    [SerializeField]
    private AudioClip fail_SFX = null;

    [SerializeField]
    private float disableCameraEventTime = 1.0f;

    public void UpdateUI_Success(EquipInventory.ItemRune _rune1, EquipInventory.ItemRune _rune2)
    {
        slot1.UpdateRuneUI(_rune1, false);
        slot2.UpdateRuneUI(_rune2, false);

        NGUITools.SetActiveSelf(toggle_Success.gameObject, true);
        toggle_Success.value = true;

        AudioManager.PlaySFX2D(this.success_SFX);

        StartCoroutine(DisableCameraEvent());
    }

    /// <summary>
    /// Only slot1 is filled here, so slot2 keeps its prefab state.
    /// </summary>
    public void UpdateUI_Fail(EquipInventory.ItemRune _rune)
    {
        slot1.UpdateRuneUI(_rune, false);

        NGUITools.SetActiveSelf(toggle_Fail.gameObject, true);
        toggle_Fail.value = true;

        AudioManager.PlaySFX2D(this.fail_SFX);

        StartCoroutine(DisableCameraEvent());
    }

    IEnumerator DisableCameraEvent()
    {
        // Waits one frame so the table repositions after the slots and toggles set in this frame.
        yield return null;

        this.slotTable.Reposition();

        // Both scopes are released when the using blocks end after the wait.
        using (DisableCameraEventScope.Lock())
        using (BackButtonScope.Lock())
        {
            yield return new WaitForSeconds(this.disableCameraEventTime);
        }
    }
}
