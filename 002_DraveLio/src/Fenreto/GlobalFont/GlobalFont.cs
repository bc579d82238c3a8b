/*
 * Applies the font chosen by the GlobalFontManager singleton to a UI label on the same GameObject,
 * on both OnEnable and Start. Each subclass supplies SetFontInLabel for one label type. SetFont
 * remembers the language it last applied successfully, so repeated calls do nothing until the
 * manager's CurrentLanguage changes.
 */
using UnityEngine;
using Fenreto.Utilities;

namespace Fenreto.GlobalFont
{
    public abstract class GlobalFont : MonoBehaviour
    {
        protected abstract bool SetFontInLabel(object font);

        private void OnEnable()
        {
            Initialize();
        }

        private void Start()
        {
            Initialize();
        }

        public bool Initialize()
        {
            // Returns false without touching the label while no manager has registered itself in
            // its Awake.
            if (Fenreto.Utilities.SingletonForGameObject<GlobalFontManager>.Instance == null)
            {
                return false;
            }

            return SetFont();
        }

        public bool SetFont()
        {
            GlobalFontManager mgr = Fenreto.Utilities.SingletonForGameObject<GlobalFontManager>.Instance;

            // The language is already applied, so the label is left alone and false is returned.
            if (language == mgr.CurrentLanguage)
            {
                return false;
            }

            // A font prefab takes priority over a plain Font when both are set, unless the label
            // cannot take a prefab.
            bool result;
            if (mgr.CurrentFontPrefab != null)
            {
                try
                {
                    result = SetFontInLabel(mgr.CurrentFontPrefab);
                }
                catch (System.InvalidCastException)
                {
                    result = SetFontInLabel(mgr.CurrentFont);
                }
            }
            else
            {
                result = SetFontInLabel(mgr.CurrentFont);
            }

            // The language is recorded only on success, so a failed attempt is retried on the next
            // call.
            if (result)
            {
                language = mgr.CurrentLanguage;
            }

            return result;
        }

        private string language = string.Empty;
    }
} // namespace Fenreto.GlobalFont
