using UnityEngine;

namespace Fenreto.GlobalFont
{
    public class GlobalFontForNGUI_UIFont : GlobalFont
    {
        /// <summary>
        /// Expects a GameObject carrying a UIFont, or a plain Font. Returns false when the UILabel is missing.
        /// </summary>
        protected override bool SetFontInLabel(object font)
        {
            UILabel label = GetComponent<UILabel>();
            if (label == null)
            {
                return false;
            }

            GameObject fontObject = font as GameObject;
            if (fontObject != null)
            {
                label.bitmapFont = fontObject.GetComponent<UIFont>();
            }
            else
            {
                label.trueTypeFont = font as Font;
            }

            return true;
        }
    }
} // namespace Fenreto.GlobalFont
