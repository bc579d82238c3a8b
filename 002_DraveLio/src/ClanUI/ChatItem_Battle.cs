/*
 * Chat row for a friendly clan battle. UpdateUI fetches the battle by the chat's battle key,
 * refreshes each team panel and the date, then chooses which join, exit, countdown and replay
 * controls to show from the battle status and whether the user is already waiting in it. Update
 * redraws the countdown label every frame while the status is CountDown. The click handlers use
 * the battleInfo stored by the last UpdateUI, so they need UpdateUI to have found a battle first.
 */
using UnityEngine;


namespace ClanUI
{
    public class ChatItem_Battle : ChatItem_Date
    {
        public ClanChatInfo chatInfo;
        public ClanBattleInfo battleInfo;

        public FriendshipBattle_EntryTeam[] teams;

        public GameObject gameJoinBtn;
        public GameObject gameExitBtn;
        public GameObject gameCountDown;
        public GameObject gameReplay;
        public UILabel CountDownLabel;
        public UIToggle battleEndToggle;

        /// <summary>
        /// Keep this at 9 or less, because the label puts a fixed "00:0" in front of the remaining
        /// seconds.
        /// </summary>
        public int MaximumCountDownSec = 5;

        public override void UpdateUI(ChatDisplayInfo data)
        {
            chatInfo = data.info;
            battleInfo = MainSystem.user.GetClanBattleInfo(chatInfo.battleKey);
            // With no battle found the row returns before it is activated, so it keeps whatever
            // visibility and controls it had before.
            if (battleInfo == null)
                return;

            for (int i = 0; i < teams.Length; i++)
            {
                teams[i].UpdateUI(battleInfo);
            }

            gameObject.SetActive(true);
            UpdateDateUI(chatInfo.date);

            // The toggle is on by default and turned off only for ended battles.
            battleEndToggle.value = true;

            if (battleInfo.status == eBattleStatus.BatttleEnd)
            {
                battleEndToggle.value = false;
                gameJoinBtn.SetActive(false);
                gameExitBtn.SetActive(false);
                gameCountDown.SetActive(false);
                // Replay is offered only when the server feature flag replay_yn is set.
                gameReplay.SetActive(MainSystem.server.feature.replay_yn);
            }
            else
            {
                gameReplay.SetActive(false);
                gameJoinBtn.SetActive(false);
                gameCountDown.SetActive(battleInfo.status == eBattleStatus.CountDown);

                // If the user is waiting in this battle, the exit button shows and the clan data
                // is flagged. Otherwise join is offered only on Battle_1vs1 rows, while the user
                // is not in a friendship battle and the battle still has room.
                if (MainSystem.user.CheckWaitFriendshipBattle(battleInfo))
                {
                    MainSystem.user.clanData.isShowMyFriendshipBattle = true;
                    gameExitBtn.SetActive(true);
                }
                else
                {
                    if (type == ChatPrefabType.Battle_1vs1)
                    {
                        if (MainSystem.user.EnterFriendshipBattle == false && battleInfo.IsFull() == false)
                        {
                            gameJoinBtn.SetActive(true);
                        }
                    }
                    gameExitBtn.SetActive(false);
                }
            }
        }

        public void Update()
        {
            if (battleInfo != null)
            {
                if (battleInfo.status == eBattleStatus.CountDown)
                {
                    if (!gameCountDown.activeSelf)
                        gameCountDown.gameObject.SetActive(true);

                    long countDown = 0;
                    // The elapsed time since the countdown started is clamped to the maximum. For
                    // example, with a maximum of 5 and 3 elapsed the label reads "00:02", and from
                    // 5 elapsed onward it stays at "00:00".
                    countDown = TimerManager.currServerTime - battleInfo.startCountDownTime;
                    if (countDown >= MaximumCountDownSec)
                        countDown = MaximumCountDownSec;
                    CountDownLabel.text = "00:0" + (MaximumCountDownSec - countDown);
                }
            }
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// This button has two roles. While the user is in a friendship battle, or a battle list
        /// request is pending, it cancels. Otherwise it downloads the replay, or shows an error
        /// toast when the battle detail is invalid.
        /// </summary>
        public void OnPlayClick()
        {
            if (MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList())
            {
                MainSystem.clanClient.CancelFriendshipBattle(null);
            }
            else
            {
                if (battleInfo.IsDetailInvalid)
                {
                    MainSystem.ui.main.Popup.CreateToast("BATTLELOG_MSG_ERROR_1");
                }
                else
                {
                    MainSystem.DownLoadReplay(battleInfo);
                }
            }
        }

        public void OnDetailClick()
        {
            if (!battleInfo.IsDetailInvalid)
            {
                MainSystem.ui.main.Popup.CreatePopup<BattleLogUI.DetailPopup>().UpdateUI(TeamType.Light.ToInt(), battleInfo.detail);
            }
        }

        /// <summary>
        /// Slots with usn 0 count as empty. The user joins Dark if no one is on Dark, otherwise
        /// Light if no one is on Light, and nothing happens if both teams are taken. For example,
        /// with one Dark player and no Light player, the user joins Light.
        /// </summary>
        public void OnJoinClick()
        {
            var bTeamDarkEmpty = true;
            var bTeamLightEmpty = true;

            for (int i = 0; i < battleInfo.participants.Count; i++)
            {
                ClanBattleInfo.EntryUser user = battleInfo.participants[i];

                if (user.usn == 0) continue;

                if (user.team == (int)TeamType.Dark)
                {
                    bTeamDarkEmpty = false;
                }
                else if (user.team == (int)TeamType.Light)
                {
                    bTeamLightEmpty = false;
                }
            }

            if (bTeamDarkEmpty == true)
            {
                JoinFriendshipBattle(battleInfo, TeamType.Dark.ToInt());
            }
            else if (bTeamLightEmpty == true)
            {
                JoinFriendshipBattle(battleInfo, TeamType.Light.ToInt());
            }
        }
    }
}
