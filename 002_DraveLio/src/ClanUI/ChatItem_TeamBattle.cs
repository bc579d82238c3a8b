/*
 * Shows a friendship battle entry in clan chat. UpdateUI looks up the battle by the chat's
 * battleKey, shows the team and date, and picks which of the join, exit and countdown objects are
 * visible from the battle status and the user's matchmaking state. Update runs every frame and
 * refreshes the countdown label while the battle is counting down.
 */
using UnityEngine;

#pragma warning disable 0649

namespace ClanUI
{
    public class ChatItem_TeamBattle : ChatItem_Date
    {
        public ClanChatInfo chatInfo;
        public ClanBattleInfo battleInfo;
        public FriendshipBattle_EntryTeam team;

        public GameObject gameJoinBtn;
        public GameObject gameExitBtn;
        public GameObject gameCountDown;

        /// <summary>
        /// Length of the countdown in seconds, 5 by default; Update clamps the elapsed time to this
        /// value.
        /// </summary>
        public int MaximumCountDownSec = 5;
        public UILabel CountDownLabel;

        //TweenAlphaはボタンが配置されてるフレームでenableされてしまい具合がわるいので、Toggleで制御する間接的にやコードでアンカーつくるのもよくわかんないので
        public UIToggle battleEndToggle;

        public override void UpdateUI(ChatDisplayInfo data)
        {
            chatInfo = data.info;
            // Returns before activating the object, so an entry without info stays in its previous
            // active state.
            if (chatInfo == null)
            {
                return;
            }
            battleInfo = MainSystem.user.GetClanBattleInfo(chatInfo.battleKey);

            // No matching battle for the key also returns early, without showing the entry.
            if (chatInfo == null || battleInfo == null)
            {
                return;
            }

            gameObject.SetActive(true);



            SetPartyTeam(); // チーム構成更新

            UpdateDateUI(chatInfo.date);

            // True for a battle that is still running; the end branch below sets it to false and
            // hides all three controls.
            battleEndToggle.value = true;

            if (battleInfo.status == eBattleStatus.BatttleEnd)
            {
                battleEndToggle.value = false;
                gameJoinBtn.SetActive(false);
                gameExitBtn.SetActive(false);
                gameCountDown.SetActive(false);
                return;
            }

            gameJoinBtn.SetActive(false);
            // The countdown object is visible only during CountDown; Update can also switch it on
            // later.
            gameCountDown.SetActive(battleInfo.status == eBattleStatus.CountDown);
            // While this user is waiting on this battle, the clan flag is set and only the exit
            // control is shown; the join button stays hidden.
            if (MainSystem.user.CheckWaitFriendshipBattle(battleInfo))  //マッチング待ちかつ、ルームキーであるか
            {
                MainSystem.user.clanData.isShowMyFriendshipBattle = true;
                gameExitBtn.SetActive(true);  //マッチング中文字表示
                return;
            }

            // Join is offered only on the 1vs1 prefab, when the user is not already in a
            // friendship battle and the battle is not full.
            if (type == ChatPrefabType.Battle_1vs1 && !MainSystem.user.EnterFriendshipBattle && !battleInfo.IsFull())
            {
                gameJoinBtn.SetActive(true);
            }
            gameExitBtn.SetActive(false); // マッチング中文字表示
        }

        public void SetPartyTeam()
        {
            if (battleInfo != null)
            {
                team.UpdateUI(battleInfo);
            }
        }

        public void Update()
        {
            if (battleInfo != null)
            {
                if (battleInfo.status == eBattleStatus.CountDown)
                {
                    if (!gameCountDown.activeSelf)
                    {
                        gameCountDown.gameObject.SetActive(true);
                    }
                    // Elapsed seconds are clamped to MaximumCountDownSec. With a maximum of 5 and
                    // 2 seconds elapsed, the label reads "00:03"; the fixed "00:0" prefix gives
                    // two digits only while the remaining value is a single digit.
                    long curSec = TimerManager.currServerTime - battleInfo.startCountDownTime;
                    if (MaximumCountDownSec <= curSec) curSec = MaximumCountDownSec;
                    CountDownLabel.text = "00:0" + (MaximumCountDownSec - curSec).ToString();
                }
            }
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }
    }
}
