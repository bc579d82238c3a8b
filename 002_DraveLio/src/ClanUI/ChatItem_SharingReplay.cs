/*
 * Fills a clan chat entry for a shared replay from the ClanReplayInfo in the display info, and
 * handles its play and detail buttons. UpdateUI stores that info in data and the resolved faction
 * in factionId, and both buttons read them, so UpdateUI has to run before either button is used.
 * The resolved faction's players, faction sprite, score and result go on the left, and everything
 * else goes on the right. OnPlayClick checks content availability and matchmaking state, then
 * downloads the replay. On success it sets the focus USN and replay settings and switches to the
 * Match scene.
 */
using System.Linq;
using UnityEngine;
using WWWResponse;

namespace ClanUI
{
    /// <summary>
    /// リプレイ共有チャット用Item.
    /// </summary>
    public class ChatItem_SharingReplay : ChatItem_Date
    {
        #region fields
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel messageLabel;
        [SerializeField]
        private Color[] resultColor; //敗北、引き分け、勝利
        [SerializeField]
        private UISprite leftAreaFactionSprite;
        [SerializeField]
        private UILabel leftAreaScoreLabel;
        [SerializeField]
        private UILabel leftAreaResultLabel;
        /// <summary>
        /// Slots are filled in the order players appear in battle_detail; see the clamp in UpdateUI
        /// for what happens when there are more players than slots.
        /// </summary>
        [SerializeField]
        private PlayerItem[] leftAreaPlayer;
        [SerializeField]
        private UISprite rightAreaFactionSprite;
        [SerializeField]
        private UILabel rightAreaScoreLabel;
        [SerializeField]
        private UILabel rightAreaResultLabel;
        [SerializeField]
        private PlayerItem[] rightAreaPlayer;

        /// <summary>
        /// One player slot, filled by UpdateUI with portrait, tier icons, nickname and optional
        /// ranking.
        /// </summary>
        [System.Serializable]
        public class PlayerItem
        {
            [SerializeField]
            private UISprite[] tierSprite;
            [SerializeField]
            private FoilCardItem foilCard;
            [SerializeField]
            private UILabel nameLabel;
            [SerializeField]
            private TopRankingUI topRanking;
            [SerializeField]
            private UITable nameTable;

            /// <summary>
            /// ユーザー情報によるUI更新.
            /// </summary>
            /// <param name="_cardId"></param>
            /// <param name="_data"></param>
            public void UpdateUI(int _cardId, WWWResponse.BattleLog.Player _data)
            {
                foilCard.SetPortraitC(_cardId, _data.foil_id);
                foilCard.SetFrameEffectVisible(false);

                // tierCode packs tier and grade into one number: for 1203, the tier is 1203 / 100
                // = 12 and the grade is 1203 % 100 = 3.
                tierSprite[0].spriteName = StringTable.GetTierSprite(_data.tierCode / 100);
                tierSprite[1].spriteName = StringTable.GetTierGradeSprite(_data.tierCode / 100, _data.tierCode % 100);
                nameLabel.text = _data.NickName;
                // The ranking widget is optional and is skipped when it is not assigned.
                if (topRanking != null) topRanking.UpdateUI(_data.ranking);

                // Repositions after the name text changes, so the table lays out for the new label
                // size.
                nameTable.Reposition();
            }
        }
        #endregion

        /// <summary>
        /// Set by UpdateUI through an as cast of the display info; OnPlayClick and OnDetailClick
        /// read it later.
        /// </summary>
        private ClanReplayInfo data;
        /// <summary>
        /// -1 means not yet resolved; the faction stored here is the one drawn on the left side.
        /// </summary>
        private int factionId = -1;

        /// <summary>
        /// UI更新.
        /// </summary>
        /// <param name="_display"></param>
        public override void UpdateUI(ChatDisplayInfo _display)
        {
            this.data = _display.info as ClanReplayInfo;

            gameObject.SetActive(true);

            if (data.type == Replay.PlayType.Normal)
            {
                this.nameLabel.text = string.Format(StringTable.Get(STRING_CATEGORY.BATTLELOG_REPLAY_SHARE_2), _display.info.nickName);
            }
            else if (data.type == Replay.PlayType.TvArena)
            {
                // TVアリーナリプレイ共有時のチャット表記
                this.nameLabel.text = string.Format(StringTable.Get(STRING_CATEGORY.BATTLELOG_REPLAY_SHARE_3), _display.info.nickName);
            }

            //共有コメント
            this.messageLabel.text = string.Empty;
            // The shared comment passes through the chat filter before it is shown.
            this.messageLabel.text = FilteringManager.CheckChat(this.data.message);

            UpdateDateUI(this.data.date);

            // Next free slot index on each side, advanced as players are placed.
            int before_left_area_count = 0;//プレイヤー配置用フラグ
            int before_right_area_count = 0;

            // Reset so that a reused item does not keep the faction from its previous entry.
            this.factionId = -1;

            //アリーナの場合はbattle_detail[*].factionは他陣営　= -1になるのでこの場合にデータの日付から取得
            if (data.type == Replay.PlayType.Normal)
            {
                // For Normal replays, the faction comes from the sharing user's usn. Per the
                // comment above, arena logs yield -1 here or skip this step.
                this.factionId = this.data.log.GetFactionIdOfUsn(this.data.usn);
            }

            // Fallback for any type, and for a usn lookup that returned -1: the faction is derived
            // from the log's date.
            if (this.factionId == -1)
            {
                this.factionId = this.data.log.GetFactionIdOfDate();
            }

            for (int battle_detail_index = 0; battle_detail_index < this.data.log.battle_detail.Length; battle_detail_index++)
            {
                BattleLog.Player playerData = this.data.log.battle_detail[battle_detail_index];

                // The player's first card acts as the leader shown in the portrait.
                int cardId = playerData.GetCardId(0);
                var cardProperty = GameBridge.GetCardProperty(cardId);
                // リーダー非表示設定の場合は仮定アイコン表示
                if (((BattleEnum)data.log.mode).IsNoLeader() && cardProperty != null)
                {
                    cardId = cardProperty.FACTION == 1 ? 8002 : 8003;
                }

                // Only players whose faction equals factionId go left; all others, including a
                // faction of -1, go right.
                if (playerData.faction == this.factionId)  //左領域
                {
                    // The counter is clamped to the last slot, so with 3 slots and 4 left-side
                    // players it goes 0, 1, 2, 2, and the fourth player overwrites slot 2.
                    this.leftAreaPlayer[before_left_area_count].UpdateUI(cardId, playerData);
                    // 陣営スプライト更新
                    if (cardProperty != null)
                    {
                        // Each placed player with a known card overwrites the sprite, so the last
                        // such player decides the side's faction icon.
                        leftAreaFactionSprite.spriteName = StringTable.GetFactionSprite(cardProperty.FACTION);
                    }

                    //レイアウトの配置枠用データ配列をオーバーしていたらこの配置に該当したユーザーデータで更新していく
                    before_left_area_count = Mathf.Min(before_left_area_count + 1, this.leftAreaPlayer.Length - 1);
                }
                else //右領域
                {
                    this.rightAreaPlayer[before_right_area_count].UpdateUI(cardId, playerData);
                    // 陣営スプライト更新
                    if (cardProperty != null)
                    {
                        rightAreaFactionSprite.spriteName = StringTable.GetFactionSprite(cardProperty.FACTION);
                    }

                    // Same clamp as the left side: surplus players keep overwriting the last right
                    // slot.
                    before_right_area_count = Mathf.Min(before_right_area_count + 1, this.rightAreaPlayer.Length - 1);
                }

            }

            #region 陣営勝敗表示
            // The left score belongs to factionId's team. When factionId is Dark, the dark score
            // goes left; for any other value, including Light or -1, the light score goes left.
            int darkTeamScore = this.data.log.DarkScore;
            int lightTeamScore = this.data.log.LightScore;

            // 触った側の陣営が左側に表示されるので、触った陣営に応じて左右逆になるように処理する必要がある
            // 触った陣営が闇陣営の場合
            if (this.factionId == TeamType.Dark.ToInt())
            {
                // 陣営の決着部分
                this.leftAreaScoreLabel.text = StringTable.GetNumber("G", darkTeamScore);
                this.rightAreaScoreLabel.text = StringTable.GetNumber("G", lightTeamScore);
            }
            else
            {
                this.leftAreaScoreLabel.text = StringTable.GetNumber("G", lightTeamScore);
                this.rightAreaScoreLabel.text = StringTable.GetNumber("G", darkTeamScore);
            }

            // The defaults are placeholders; each of the three branches below overwrites all four
            // values.
            string leftRedultText = string.Empty;
            Color leftResultTextColor = Color.white;
            string rightRedultText = string.Empty;
            Color rightResultTextColor = Color.white;

            // 引き分けの場合
            if (data.log.win_faction == TeamType.Neutral.ToInt())
            {
                // A draw gives both sides the same text and resultColor[1].
                leftRedultText = StringTable.Get(STRING_CATEGORY.RESULT_DRAW);
                leftResultTextColor = this.resultColor[1];
                rightRedultText = StringTable.Get(STRING_CATEGORY.RESULT_DRAW);
                rightResultTextColor = this.resultColor[1];
            }
            // 勝敗がついた場合
            else if (data.log.win_faction == factionId) //勝利陣営の陣営番号が触った陣営と同じ場合
            {
                // The left side won: it gets victory text with resultColor[2], and the right side
                // gets defeat text with resultColor[0].
                leftRedultText = StringTable.Get(STRING_CATEGORY.RESULT_VICTORY);
                leftResultTextColor = this.resultColor[2];
                rightRedultText = StringTable.Get(STRING_CATEGORY.RESULT_DEFEAT);
                rightResultTextColor = this.resultColor[0];
            }
            // 敗北陣営の場合
            else
            {
                // Reached for any win_faction that is neither Neutral nor factionId, so the left
                // side is shown as the loser.
                leftRedultText = StringTable.Get(STRING_CATEGORY.RESULT_DEFEAT);
                leftResultTextColor = this.resultColor[0];
                rightRedultText = StringTable.Get(STRING_CATEGORY.RESULT_VICTORY);
                rightResultTextColor = this.resultColor[2];
            }

            // Applied in one place, so each branch only has to choose the values.
            this.leftAreaResultLabel.text = leftRedultText;
            this.leftAreaResultLabel.color = leftResultTextColor;
            this.rightAreaResultLabel.text = rightRedultText;
            this.rightAreaResultLabel.color = rightResultTextColor;
            #endregion
        }

        /// <summary>
        /// リプレイ再生ボタン押下時処理.
        /// </summary>
        public void OnPlayClick()
        {
            //BAN中の処理
            if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.BATTLE_LOG))
            {
                //BAN中のポップアップ
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, STRING_CATEGORY.CONTENT_CLOSE_MSG_1);
                // Stops here, so nothing is downloaded while the battle log content is closed.
                return;
            }

            //マッチング中
            if (MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList())
            {
                // While a friendship battle is entered or the battle list is being requested, this
                // click only cancels matchmaking and returns; no replay is downloaded until the
                // next click.
                MainSystem.clanClient.CancelFriendshipBattle(null);
                return;
            }

            //リプレイデータダウンロード
            WWWHelper.DownloadReplay(this.data.log.ReplayUrl, this.data.log.ReplayKey, this.data.log.ReplayIV, (WWWHelper.DownloadReplayResultEnum _code) =>
            {
                //結果毎
                switch (_code)
                {
                    //成功
                    case WWWHelper.DownloadReplayResultEnum.Success:

                        // ランカー対戦の場合はチーム側、ギルド対戦の場合はリプレイを再生するUSNをセットする
                        int tier = 0;
                        // Normal focuses on the sharing user's usn with tier 0. TvArena focuses on
                        // the first usn of the team from the date-derived faction and uses the
                        // stored tier. Any other type leaves FocusUsn unchanged and tier at 0.
                        if (this.data.type == Replay.PlayType.Normal)
                        {
                            // ギルド対戦はギルドリプレイIDをセット
                            NMLogSender.GuildReplayPlay(this.data.replay_id, this.data.log.mode);
                            MainSystem.FocusUsn = this.data.usn;
                            tier = 0;
                        }
                        else if (this.data.type == Replay.PlayType.TvArena)
                        {
                            // ランカー対戦はランカーリプレイIDをセット
                            NMLogSender.GuildBestgamePlay(this.data.replay_id, this.data.log.mode, this.data.tier);

                            // 触った部隊の総役職プレイヤーIDを再生USNにセットする
                            MainSystem.FocusUsn = this.data.log.GetFirstUsnOfTeam(this.data.log.GetFactionIdOfDate());
                            // ランクをセットいただく
                            tier = this.data.tier;
                        }

                        //リプレイ単体再生状態とする
                        Replay.PrepareReplay(this.data.replay_id, this.data.type, tier, this.data.log.play_utc_time, this.data.log.mode, false);
                        // Set after PrepareReplay has configured the single replay playback.
                        Replay.IsEnableMatchUI = true;

                        // ＵＩのアンロード
                        MainSystem.ui.main.UnloadMenu();

                        // メインメニューを非表示
                        MainSystem.ui.main.Model.Hide();
                        //ダウンロード時にOpen中のポップアップを閉じる
                        MainSystem.ui.main.Popup.ClearPopup();

                        //マッチング画面へ
                        MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match));
                        // Unloads the menu, hides the model, clears popups and then changes to the
                        // Match scene, in that order.
                        break;
                    //通信時に設定したUriもしくはData不正
                    case WWWHelper.DownloadReplayResultEnum.Invalid_Uri:
                    // Both invalid-URI and invalid-data results share the same error toast.
                    case WWWHelper.DownloadReplayResultEnum.Invalid_Data:
                        MainSystem.ui.main.Popup.CreateToast(STRING_CATEGORY.BATTLELOG_MSG_ERROR_4);
                        break;
                    //通信失敗等
                    default:
                        // Every other result code falls through to the general download error
                        // toast.
                        MainSystem.ui.main.Popup.CreateToast(STRING_CATEGORY.BATTLELOG_MSG_ERROR_1);
                        break;
                }
            });
        }

        public void OnDetailClick()
        {
            // The popup receives factionId, so the detail view uses the same side orientation that
            // UpdateUI resolved.
            BattleLogUI.DetailPopup popup = MainSystem.ui.main.Popup.CreatePopup<BattleLogUI.DetailPopup>();
            popup.UpdateUI(this.factionId, data.log);
        }
    }
}
