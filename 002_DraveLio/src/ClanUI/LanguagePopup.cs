/*
 * Popup that lets the user pick a language. UpdateUI creates one LanguageItem for each Language
 * value except None and Arabic, parents it under the grid, wires its click event and marks the
 * current choice. Picking an item or confirming closes the popup and then raises OnSelectedEvent
 * with the chosen language.
 */
using DraveLio;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
    public class LanguagePopup : BasePopup
    {
        public event Action<Language> OnSelectedEvent;
        public event Action OnCancelClickEvent;

        [SerializeField]
        private LanguageItem prefab;
        [SerializeField]
        private UIGrid grid;
        [SerializeField]
        private List<LanguageItem> list;
        private Language language;

        public void UpdateUI(Language _language)
        {
            this.language = _language;

            // Items are created in enum declaration order, which sets their order in the grid.
            var iter = Enum.GetValues(typeof(Language));
            for (int i = 0; i < iter.Length; ++i)
            {
                Language iLanguage = (Language)iter.GetValue(i);
                if (iLanguage == Language.None ||
                    iLanguage == Language.Arabic)
                {
                    continue;
                }

                LanguageItem clone = ResourceManager.Instantiate<LanguageItem>(this.prefab);
                // Changing the parent keeps world scale, so the local scale is reset to one
                // afterwards.
                clone.transform.parent = this.grid.transform;
                clone.transform.localScale = Vector3.one;
                clone.Language = iLanguage;
                this.list.Add(clone);
            }

            // This loop covers every entry in the list, including any it held before this call.
            for (int i = 0; i < this.list.Count; ++i)
            {
                var item = this.list[i];
                item.OnClickEvent += OnLanguageSelected;
                item.UpdateUI();
                item.UpdateSelectedUI(item.Language == this.language);
            }

            this.grid.Reposition();
        }

        public BoxCollider2D[] GetColliders()
        {
            return this.transform.GetComponentsInChildren<BoxCollider2D>();
        }

        private void OnLanguageSelected(Language _language)
        {
            this.language = _language;
            for(int i = 0; i < this.list.Count; ++i)
            {
                var item = this.list[i];
                item.UpdateSelectedUI(item.Language == this.language);
            }

            // Close runs first, so OnCancelClickEvent fires before OnSelectedEvent on every
            // selection.
            this.Close();

            if (this.OnSelectedEvent != null)
            {
                this.OnSelectedEvent(this.language);
            }
        }

        public void OnConfirmClick()
        {
            this.Close();

            if (this.OnSelectedEvent != null)
            {
                this.OnSelectedEvent(this.language);
            }
        }

        public override bool Close()
        {
            if (this.OnCancelClickEvent != null)
            {
                this.OnCancelClickEvent();
            }

            MainSystem.ui.main.Popup.PopPopup(this.parent);
            return true;
        }
    }
}
