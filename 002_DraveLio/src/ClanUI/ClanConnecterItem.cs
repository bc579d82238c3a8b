/*
 * One row of the connected-member list: it shows a member's nickname, chat online or offline state
 * and in-game marker, and keeps their usn for the observe action.
 */
using UnityEngine;

namespace ClanUI
{
    //길드정보의 채팅 맴버 불러오기

    public class ClanConnecterItem : UICustomScrollItem
    {
        public UILabel nickName;
        public GameObject online;
        public GameObject offline;
        public GameObject ingame;

        public long usn;

        public void UpdateUI(ClanMemberInfo data)
        {
            nickName.text = data.nickName;
            usn =  data.userCode;
            online.SetActive(data.IsChatConnected);
            offline.SetActive(!data.IsChatConnected);
            ingame.SetActive(data.isGame);
        }

        public void OnClickMember()
        {

        }

        /// <summary>
        /// A user already entering a clan game is offered a battle cancel instead. Otherwise unit
        /// data and the level are cleared before both observer targets are set to this member and
        /// the watch request is sent.
        /// </summary>
        public void OnClickObserver()
        {
            if(MainSystem.user.IsCheckingEnterClanGame())
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "CLAN_MSG_CHAT_BATTLE_WAITGUIDE", true, () =>
                {
                    MainSystem.clanClient.SendCancelBattle();
                });
                return;
            }

            UnitManager.PlayerDatas.Clear();
            UnitManager.entityMaskList.Clear();
            UnitManager.isInitializedCardInventory.Clear();
            MainSystem.level.Unload();
            MainSystem.observerInfo.joinRoomTargetUsn = usn;
            MainSystem.observerInfo.gameTargetUsn = usn;
            MainSystem.clanClient.SendWatchBattle();
        }
    }
}
