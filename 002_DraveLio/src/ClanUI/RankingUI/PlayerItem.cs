/*
 * One row in the clan ranking scroll list. GetSize gives the scroll controller the row's height,
 * measured from its widgets. UpdateUI copies a server ranking entry into the rank badge or text,
 * the rank-change indicator, the clan details and the score. It also keeps that entry so a click
 * can open the clan's info popup.
 */
using UnityEngine;

namespace ClanUI.RankingUI
{
    public class PlayerItem : MonoBehaviour, IScrollContollerItem
    {
        [SerializeField] private UILabel clanNameLabel;
        [SerializeField] private UILabel clanMasterLabel;
        [SerializeField] private UILabel clanCountLabel;
        [SerializeField] private UISprite clanCountrySprite;
        [SerializeField] private GameObject[] rankImageToggle;
        [SerializeField] private GameObject rankTextToggle;
        [SerializeField] private UILabel rankTextLabel;
        [SerializeField] private GameObject changeToggle;
        [SerializeField] private GameObject[] changeDeltaToggle;
        [SerializeField] private UILabel[] changeDeltaLabel;
        [SerializeField] private GameObject changeNewToggle;
        [SerializeField] private UILabel pointLabel;

        /// <summary>
        /// Set by UpdateUI and read by OnClick to find which clan to show.
        /// </summary>
        private WWWResponse.ClanRankingList.Player data;

        /// <summary>
        /// Height comes from the combined bounds of every widget under this transform, in this
        /// object's local space.
        /// </summary>
        public float GetSize()
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
            return bounds.size.y;
        }
        public void UpdateUI(WWWResponse.ClanRankingList.Player _data, bool _isChangeVisible)
        {
            data = _data;
            bool hasRank = data.rank > 0;
            bool hasOldRank = data.old_rank > 0;

            // Rank Img
            for (int i = 0; i < rankImageToggle.Length; ++i)
            {
                // The image for rank r sits in slot r-1, so with three images ranks 1 to 3 get an
                // image. A rank of 0 or less matches no slot.
                rankImageToggle[i].SetActive(i == data.rank - 1);
            }
            // Text shows when there is no rank or the rank passes the image slots. With three
            // images, rank 4 shows "4" and rank 0 shows "-".
            rankTextToggle.SetActive(!hasRank || data.rank > rankImageToggle.Length);
            rankTextLabel.text = hasRank ? data.rank.ToString() : "-";

            // Rank Change
            int delta = data.old_rank - data.rank;
            // Picks the indicator slot: 0 when delta is positive (moved up), 1 when unchanged, 2
            // when negative. Old rank 5 and new rank 2 give delta 3, so CompareTo returns -1 and
            // idx is 0. The label write below always runs, so changeDeltaLabel needs all three
            // entries.
            int idx = 0.CompareTo(delta) + 1;
            delta = Mathf.Abs(delta);

            changeToggle.SetActive(_isChangeVisible);
            for (int i = 0; i < changeDeltaToggle.Length; ++i)
            {
                // The delta indicator needs both a current and a previous rank; otherwise every
                // slot is hidden.
                changeDeltaToggle[i].SetActive(hasRank && hasOldRank && i == idx);
            }
            // Large moves are capped: a delta of 1200 shows "999+". The label is written even when
            // its toggle is hidden.
            changeDeltaLabel[idx].text = delta <= 999 ? delta.ToString() : "999+";
            // The "new" marker is for entries ranked now but not in the previous ranking.
            changeNewToggle.SetActive(hasRank && !hasOldRank);

            // Clan Info
            clanNameLabel.text = data.ClanName;
            clanMasterLabel.text = data.ClanMasterName;
            clanCountLabel.text = string.Format("{0} / {1}", data.member_count, data.max_user);
            Util.SetSpriteName(clanCountrySprite, data.country_code);

            // Point
            pointLabel.text = data.score.ToString();
        }
        /// <summary>
        /// A ClanId of 0 opens nothing.
        /// </summary>
        private void OnClick()
        {
            if (data.ClanId != 0)
            {
                ClanInfoPopup.Show(data.ClanId, false);
            }
        }
    }
}
