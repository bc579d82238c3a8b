/*
 * Assigns the given Font to the Unity UI Text on this GameObject and returns false when there is
 * none; a non-Font argument throws InvalidCastException.
 */
using UnityEngine;

namespace Fenreto.GlobalFont
{
    public class GlobalFontForUnityUI : GlobalFont
    {
        protected override bool SetFontInLabel(object font)
        {
            UnityEngine.UI.Text label = GetComponent<UnityEngine.UI.Text>();
            if (label == null)
            {
                return false;
            }

            label.font = (Font)font;

            return true;
        }
    }
} // namespace Fenreto.GlobalFont
