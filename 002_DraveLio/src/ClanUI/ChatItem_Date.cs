/*
 * Base row for chat items that show a timestamp. It also holds the friendly-battle join flow
 * shared by the battle rows. For non-arcade modes, JoinFriendshipBattle opens the battle create
 * popup straight away. For arcade modes it first checks the user's highest tier and the arcade
 * mode state. It may go through the arcade start popup, which then opens the create popup through
 * a callback.
 */
using UnityEngine;
using System;


namespace ClanUI
{
    public class ChatItem_Date : UIChatScrollItem
    {
        [SerializeField] UILabel date;

        protected void UpdateDateUI(long _time)
        {
            // The epoch value has DateTimeKind.Unspecified, which ToLocalTime treats as UTC, so
            // _time is read as Unix seconds in UTC. For example, 0 shows as midnight on 1 January
            // 1970 UTC, converted to the local zone.
            var TIME = new DateTime(1970, 1, 1);
            TIME = TIME.AddSeconds(_time);
            var LOCAL_TIME = TIME.ToLocalTime();

            date.text = LOCAL_TIME.ToString();
        }

        /// <summary>
        /// The left team maps to Dark and the right team to Light, the same mapping OnJoinClick
        /// uses.
        /// </summary>
        public void OnJoinToLeftTeamClick(ClanBattleInfo battleInfo)
        {
            JoinFriendshipBattle(battleInfo, TeamType.Dark.ToInt());
        }

        public void OnJoinToRightTeamClick(ClanBattleInfo battleInfo)
        {
            JoinFriendshipBattle(battleInfo, TeamType.Light.ToInt());
        }

        public void JoinFriendshipBattle(ClanBattleInfo battleInfo, int battleTeam)
        {
            if (GameLevel.IsArcadeMode(battleInfo.mode) == false)
            {
                MainSystem.ui.main.Popup.CreatePopup<FriendshipBattle_CreatePopup>().UpdateUI(battleInfo, battleTeam);
                return;
            }

            // Arcade battles require HighestTier to be at least ARCADE_OPEN_TIER. Below that, a
            // toast shows the required tier in the lock message.
            if (MainSystem.user.HighestTier < (int)(TORRALOR.NmValue<int, long>)GameBridge.Setting.ARCADE_OPEN_TIER)
            {
                var strFormat = StringTable.Get("LOCK_MSG_ARCADE");
                var strMessage = string.Format(strFormat, GameBridge.Setting.ARCADE_OPEN_TIER);
                MainSystem.ui.main.Popup.CreateToast(strMessage);
                return;
            }

            var stateData = MainSystem.user.arcade.GetStateData((Arcade.ModeType)battleInfo.mode);

            // modeData가 null이라면 업데이트 해줘야함.
            if (stateData == null)
            {
                // With no state data for the mode, the arcade start popup opens first with the
                // mode's uniqueId and this callback, and the callback opens the create popup
                // afterwards. If the mode data is also missing, only an error alert is shown.
                Action GotoFriendshipBattle = () =>
                {
                    MainSystem.ui.main.Popup.CreatePopup<FriendshipBattle_CreatePopup>().UpdateUI(battleInfo, battleTeam);
                };

                var modeData = MainSystem.user.arcade.GetModeData((Arcade.ModeType)battleInfo.mode, true);
                if (modeData == null)
                {
                    MainSystem.ui.main.Popup.CreatePopup(
                         AlertEnum.OK,
                         StringTable.Get("ARCADE_MSG_MODE_ERROR"));
                    return;
                }
                else
                {
                    MainSystem.ui.main.Popup.CreatePopup<ArcadeMode_Start_Popup>().UpdateUI((int)(TORRALOR.NmValue<int, long>)modeData.uniqueId, GotoFriendshipBattle);
                    return;
                }
            }

            // An arcade mode whose rules or time are over shows the mode error alert instead of
            // the create popup.
            if (ArcadeModeLobby.IsModeRuleOver(stateData) == true || ArcadeModeLobby.IsModeTimeOver(stateData) == true)
            {
                MainSystem.ui.main.Popup.CreatePopup(
                    AlertEnum.OK,
                    StringTable.Get("ARCADE_MSG_MODE_ERROR"));
                return;
            }

            MainSystem.ui.main.Popup.CreatePopup<FriendshipBattle_CreatePopup>().UpdateUI(battleInfo, battleTeam);
        }

        public void OnClickCancelFriendshipGame()
        {
            MainSystem.clanClient.SendCancelBattle();
        }
    }
}
