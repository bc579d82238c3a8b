using UnityEngine;

namespace Fenreto.GlobalFont
{
    public class GlobalFontForNGUI_UIFont : GlobalFont
    {
        /// <summary>
        /// Expects a GameObject carrying a UIFont. Returns false when the UILabel is missing.
        /// </summary>
        protected override bool SetFontInLabel(object font)
        {
            UILabel label = GetComponent<UILabel>();
            if (label == null)
            {
                return false;
            }

            label.bitmapFont = ((GameObject)font).GetComponent<UIFont>();

            return true;
        }
    }
} // namespace Fenreto.GlobalFont
