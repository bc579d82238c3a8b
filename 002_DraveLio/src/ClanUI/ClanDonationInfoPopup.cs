/*
 * Popup showing each tier's donation rules as a centred carousel of items, one per tier. UpdateUI
 * builds or reuses an item per tier and centres on the user's highest tier. The prev and next
 * buttons move the selected index, and OnCenter syncs that index and the button toggles to
 * whichever item the centring settles on.
 */
using DG.Tweening;
using TORRALOR;
using System.Collections.Generic;
using UnityEngine;
using static Util;
namespace ClanUI
{
    public class ClanDonationInfoPopup : BasePopup
    {
        [Header("길드 기부 정보")]
        [SerializeField] private ClanDonationInfoPopupItem prefab;
        [SerializeField] private UIGrid grid;
        [SerializeField] private UICenterOnChild center;
        [SerializeField] private UIPanel scrollPanel;
        [SerializeField] private UIPanel overPanel;
        [SerializeField] private UIScrollView scroll;
        [SerializeField] private UIToggle nextBtnToggle;
        [SerializeField] private UIToggle prevBtnToggle;

        private List<ClanDonationInfoPopupItem> donationDataList = new List<ClanDonationInfoPopupItem>();

        private int select = 0;

        public void UpdateUI()
        {
            // Draws both panels above the owning popup, with the overlay panel on top.
            scrollPanel.depth = parent.Depth+1;
            overPanel.depth = parent.Depth+2;

            int startTierId = GameBridge.GetMinTierId();
            int endTierId = GameBridge.GetMaxTierId();
            for (int i = startTierId; i <= endTierId; i++)
            {
                // Items are created only when missing, so repeated calls reuse them; list index i
                // - 1 holds tier id i, which assumes tier ids run from 1 without gaps.
                if (donationDataList.Count < i)
                {
                    ClanDonationInfoPopupItem donationInfo = ResourceManager.Instantiate(prefab, grid.transform);
                    donationInfo.transform.localScale = Vector3.one;
                    donationInfo.transform.localPosition = Vector3.zero;
                    donationDataList.Add(donationInfo);
                }

                TierProperty tierProperty = GameBridge.FindTier(i, 1);

                donationDataList[i - 1].UpdateUI(tierProperty);

                // Starts on the user's highest tier; if none matches, index 0 is used.
                if (MainSystem.user.HighestTier == i)
                    select = i - 1;
            }

            grid.Reposition();

            center.onCenter += OnCenter;
            center.CenterOn(donationDataList[select].transform);
        }

        public void OpenNextTierInfo()
        {
            // Stops at the last item; the toggles are updated when OnCenter fires.
            if (select < donationDataList.Count - 1)
            {
                select++;
                center.CenterOn(donationDataList[select].transform);
            }
        }

        public void OpenPrevTierInfo()
        {
            if (select > 0)
            {
                select--;
                center.CenterOn(donationDataList[select].transform);
            }
        }

        private void OnCenter(GameObject _arg0)
        {
            ClanDonationInfoPopupItem item = _arg0.GetComponent<ClanDonationInfoPopupItem>();
            int index = donationDataList.IndexOf(item);
            // Objects not in the list give -1 and are ignored.
            if (index >= 0)
            {
                select = index;
                nextBtnToggle.Set(select < donationDataList.Count - 1, true);
                prevBtnToggle.Set(select > 0, true);
            }
        }
    }
}
