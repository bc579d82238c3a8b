/*
 * On OnClick, finds the URL at UICamera's last world position in this object's UILabel and opens
 * it when non-empty.
 */
using UnityEngine;

public class OpenURLOnClick : MonoBehaviour
{
    void OnClick()
    {
        var label = GetComponent<UILabel>();

        if (label != null)
        {
            string url = label.GetUrlAtPosition(UICamera.lastWorldPosition);

            if (!string.IsNullOrEmpty(url))
            {
                Application.OpenURL(url);
            }
        }
    }
}
