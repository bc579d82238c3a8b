/*
 * Deactivates its own object on enable unless the safe area is turned on.
 */
using UnityEngine;

public class SafeAreaEnable : MonoBehaviour
{
    private void OnEnable()
    {
        this.gameObject.SetActive(Util.SafeArea.EnableSafeArea);
    }
}
