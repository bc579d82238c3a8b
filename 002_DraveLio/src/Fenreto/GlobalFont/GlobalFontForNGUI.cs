/*
 * Puts the given Font into the sibling UILabel's trueTypeFont; a non-Font argument throws
 * InvalidCastException, which GlobalFont.SetFont catches.
 */
using UnityEngine;

namespace Fenreto.GlobalFont
{
    public class GlobalFontForNGUI : GlobalFont
    {
        protected override bool SetFontInLabel(object font)
        {
            UILabel label = GetComponent<UILabel>();
            if (label == null)
            {
                return false;
            }

            label.trueTypeFont = (Font)font;

            return true;
        }
    }
} // namespace Fenreto.GlobalFont
