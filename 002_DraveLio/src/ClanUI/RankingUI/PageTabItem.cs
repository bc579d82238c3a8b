/*
 * A page tab for the ranking screen. It writes a localized title for its page type onto each of
 * its labels and shows either the on or the off visual. A click raises OnTabClickEvent with that
 * page type. The title's string-table key is built from the enum's integer value.
 */
using System;
using UnityEngine;

namespace ClanUI.RankingUI
{
    public class PageTabItem : MonoBehaviour
    {
        [SerializeField] private PageEnum pageType = PageEnum.RANKING_POINT;
        [SerializeField] private UILabel[] titleLabel;
        [SerializeField] private GameObject onToggle;
        [SerializeField] private GameObject offToggle;

        public event Action<PageEnum> OnTabClickEvent;

        public void UpdateUI()
        {
            for (int i = 0; i < titleLabel.Length; i++)
            {
                titleLabel[i].text = Format(pageType);
            }
        }
        public PageEnum GetPageType() { return pageType; }
        /// <summary>
        /// Shows exactly one of the two toggle objects: onToggle when active, offToggle otherwise.
        /// </summary>
        public void SetActive(bool _isActive)
        {
            onToggle.SetActive(_isActive);
            offToggle.SetActive(!_isActive);
        }

        /// <summary>
        /// Nothing here calls this method. NGUI's event system sends OnClick by name to the clicked
        /// object's components.
        /// </summary>
        private void OnClick()
        {
            if (OnTabClickEvent != null) OnTabClickEvent(pageType);
        }
        private static string Format(PageEnum _pageType)
        {
            // The key is the enum's numeric value appended to the prefix; a page type whose value
            // is 2 looks up "GUILD_RANK_2".
            return StringTable.Get(string.Format("GUILD_RANK_{0}", (int)_pageType));
        }
    }
}
