/*
 * Shows the rune produced by a swap. For disableCameraEventTime seconds it blocks camera events
 * and the back button through scoped locks, which are released when the coroutine ends.
 */
using UnityEngine;
using System.Collections;

public class RuneSwapResultPopup : BasePopup {
    [SerializeField] RuneListItem listItem;
    [SerializeField] UIToggle toggle;
    [SerializeField] float disableCameraEventTime = 1.0f;
    
    public void UpdateUI(EquipInventory.ItemRune _data) {
        listItem.UpdateRuneUI(_data, false);
        toggle.value = true;

        StartCoroutine(DisableCameraEvent());
    }

    private IEnumerator DisableCameraEvent() {
        using (DisableCameraEventScope.Lock()) {
            using (BackButtonScope.Lock()) {
                yield return new WaitForSeconds(disableCameraEventTime);
            }
        }
    }
}
