/*
 * One selectable entry in a language list: it shows the language's name and flag sprite, reflects
 * selection through its toggle, and reports clicks to whoever subscribed to OnClickEvent.
 */
using DraveLio;
using System;
using UnityEngine;

namespace ClanUI
{
    public class LanguageItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;
        [SerializeField]
        private UISprite sprite;
        [SerializeField]
        private UIToggle toggle;

        [SerializeField]
        private Language language;
        public Language Language
        {
            get
            {
                return this.language;
            }
            set
            {
                this.language = value;
            }
        }

        public event Action<Language> OnClickEvent;

        public void UpdateUI()
        {
            // None stands for all languages and is shown with a fixed label key and the "NONE"
            // sprite.
            if (this.Language == Language.None)
            {
                this.label.text = StringTable.Get("CLAN_LANGUAGE_ALL");
                this.sprite.spriteName = "NONE";
            }
            else
            {
                // The language code serves both as the label lookup key and as the sprite name.
                string langeCode = StringTable.GetLanguageCode(this.Language);
                this.label.text = StringTable.GetClanLanguage(langeCode);
                this.sprite.spriteName = langeCode;
            }
        }

        public void UpdateSelectedUI(bool _isSelected)
        {
            // An item without a toggle ignores selection changes.
            if (this.toggle != null)
                this.toggle.value = _isSelected;
        }

        private void OnClick()
        {
            // With no subscriber a click does nothing.
            if (this.OnClickEvent != null)
            {
                this.OnClickEvent(this.Language);
            }
        }
    }
}
