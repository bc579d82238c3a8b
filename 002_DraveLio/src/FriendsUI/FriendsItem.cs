/*
 * Shows one player on a friends page. UpdateUI stores the player data, then fills the portrait,
 * name, level, clan, tier sprites and ranking points. It then sets the online state and which
 * action buttons appear for the page type. Add, accept and delete clicks send a request for the
 * stored player's usn, and each has a callback that returns whether the response succeeded.
 */
namespace FriendsUI
{
    using UnityEngine;

    public class FriendsItem : MonoBehaviour
    {
        [SerializeField] private FoilCardItem leaderSprite;
        [SerializeField] private UILabel userNameLabel;
        [SerializeField] private UILabel levelLabel;
        [SerializeField] private UILabel clanNameLabel;
        [SerializeField] private UISprite[] tierSprite;
        [SerializeField] private UILabel rankingPointLabel;

        [SerializeField] private GameObject onlineToggle;
        [SerializeField] private GameObject offlineToggle;
        [SerializeField] private UILabel offlineTimeLabel;

        [SerializeField] private GameObject addToggle;
        [SerializeField] private GameObject acceptToggle;
        [SerializeField] private GameObject battleToggle;
        [SerializeField] private GameObject watchToggle;
        [SerializeField] private GameObject deleteToggle;
        [SerializeField] private UITable featureTable;

        private WWWResponse.BuddyPlayer data;

        /// <summary>
        /// 친구 목록을 갱신합니다.
        /// </summary>
        public void UpdateUI(PageEnum _pageType, WWWResponse.BuddyPlayer _data)
        {
            data = _data;

            leaderSprite.SetPortraitB(data.leader.card_id, data.leader.foil_id);
            userNameLabel.text = data.GetUserName();
            levelLabel.text = StringTable.GetLevel(data.lv);
            clanNameLabel.text = data.GetClanName();

            // tier_code packs tier and grade as tier*100+grade, so 305 gives tier 3 and grade 5.
            Util.SetSpriteName(tierSprite[0], StringTable.GetTierSprite(data.tier_code / 100));
            Util.SetSpriteName(tierSprite[1], StringTable.GetTierGradeSprite(data.tier_code / 100, data.tier_code % 100));

            rankingPointLabel.text = data.ranking_point.ToString();

            // 접속 상태 갱신
            UpdateOnlineUI(data.online == 1, data.last_login_time);

            // 기능 버튼 갱신
            UpdateFeatureUI(_pageType, false);

            // Repositioned after the feature toggles have changed their visibility.
            featureTable.Reposition();
        }

        /// <summary>
        /// Exactly one of the online and offline toggles is active. The last-login text is set
        /// either way, even when the player is online.
        /// </summary>
        public void UpdateOnlineUI(bool _isOnline, long _lastLoginTime)
        {
            onlineToggle.SetActive(_isOnline);
            offlineToggle.SetActive(!_isOnline);
            offlineTimeLabel.text = TimeUtil.GetTimeText(_lastLoginTime);
        }

        /// <summary>
        /// On the friends list, _isBattle chooses between the battle and watch buttons, and delete
        /// always shows. UpdateUI passes false, so battle is the one shown. Add and accept show
        /// only on their own pages.
        /// </summary>
        public void UpdateFeatureUI(PageEnum _pageType, bool _isBattle)
        {
            addToggle.SetActive(_pageType == PageEnum.AddFriends);    // 친구 추가만 활성화
            acceptToggle.SetActive(_pageType == PageEnum.RequestList);   // 친구 수락만 활성화
            battleToggle.SetActive(_pageType == PageEnum.FriendsList && !_isBattle);        // 친구 플레이만 활성화
            watchToggle.SetActive(_pageType == PageEnum.FriendsList && _isBattle);          // 친구 관전만 활성화
            deleteToggle.SetActive(_pageType == PageEnum.FriendsList);   // 친구 삭제
        }

        public void OnAddClick()
        {
            WWWHelper.RequestBuddy(data.usn, (WWWResponse.RequestBuddy _response) =>
            {
                // The callback only reports success, and the row itself is not changed.
                if (!WWWError.IsSuccess(_response))
                    return false;

                return true;
            });
        }

        public void OnAcceptClick()
        {
            WWWHelper.AcceptBuddy(data.usn, (WWWResponse.AcceptBuddy _response) =>
            {
                if (!WWWError.IsSuccess(_response))
                    return false;

                return true;
            });
        }

        public void OnBattleClick()
        {

        }

        public void OnWatchClick()
        {

        }

        public void OnDeleteClick()
        {
            // Same pattern as add and accept: the result reports success only, and the row stays
            // as it is.
            WWWHelper.RemoveBuddy(data.usn, (WWWResponse.RemoveBuddy _response) =>
            {
                if (!WWWError.IsSuccess(_response))
                    return false;

                return true;
            });
        }
    }
}
