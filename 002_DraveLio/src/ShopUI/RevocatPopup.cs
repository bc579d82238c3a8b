/*
 * Shows the shop's legal notice. Show opens a web view when the server gives a policy URL for the
 * current language, and otherwise creates this popup, whose Start joins localized notice strings
 * into one label.
 */
using System.Text;
using UnityEngine;

namespace ShopUI
{
    public class RevocatPopup : BasePopup
    {
        public UILabel recovat;

        public override void Start()
        {
            // The label's collider starts disabled and is enabled only when the Japanese block is
            // appended, so the label takes touches only in that language.
            var bc = recovat.GetComponent<BoxCollider2D>();
            bc.enabled = false;

            StringBuilder sb = new StringBuilder();
            sb.Append(StringTable.Get("SHOP_MSG_RIGHT_2"));
            sb.Append(StringTable.Get("SHOP_MSG_RIGHT_3"));
            // Line breaks split the notice into paragraphs; the other strings are joined with no
            // separator.
            sb.Append("\n");
            sb.Append(StringTable.Get("SHOP_MSG_RIGHT_4"));
            sb.Append("\n");
            sb.Append(StringTable.Get("SHOP_MSG_RIGHT_5"));
            sb.Append(StringTable.Get("SHOP_MSG_RIGHT_6"));

            if (DraveLio.Language.Japanese == DraveLioDK.Language)
            {
                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_7"));
                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_8"));
                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_9"));

                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_10"));
                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_11"));
                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_12"));
                sb.Append(StringTable.Get("SHOP_MSG_RIGHT_13"));
                bc.enabled = true;
            }

            recovat.text = sb.ToString();
            sb.Clear();
        }

        public static void Show()
        {
            string url = MainSystem.server.GetLegalPolicyUrl(DraveLioDK.Language);
            if (string.IsNullOrEmpty(url))
            {
                MainSystem.ui.main.Popup.CreatePopup<RevocatPopup>();
            }
            else
            {
                // The callback ignores its result.
                DraveLio.CommonWebView.ShowDimed(url, result => { return; });
            }
        }
    }
}
