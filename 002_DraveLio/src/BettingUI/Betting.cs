/*
 * Runs the betting scene, which has a list page and an info page that share one BettingData, plus
 * a lobby model that speaks dialog lines chosen from that data. Awake sets up the background, the
 * child pages and the model, and starts fading out the loading screen. Start shows the list page,
 * then waits for that fade before playing any pending daily-supply reward effect. ChangeView
 * switches pages by reversing every fade tween, playing the chosen page's tweens forward and then
 * refreshing the page through UpdateUI. On the list page a coroutine requests the pick-winner
 * list, syncs it into the data, waits for the next refresh time and starts over; coroutine handles
 * are kept so each loop can be stopped before a new one starts.
 */
using System.Collections;
using UnityEngine;

namespace BettingUI
{
    public class Betting : SceneUIRoot
    {
        [SerializeField]
        private Camera modelCamera;
        [SerializeField]
        private SimpleActor model;
        [SerializeField]
        private AudioSource modelAudioSource;
        [SerializeField]
        private UILabel modelDialogLabel;

        [SerializeField]
        private SetGlobalRenderENV modelEnv;

        [SerializeField]
        private UITweener[] bettingListFade;
        [SerializeField]
        private BettingListPage bettingList;

        [SerializeField]
        private UITweener[] bettingInfoFade;
        [SerializeField]
        private BettingInfoPage bettingInfo;

        // Reward
        [SerializeField]
        private GameObject rewardRootToggle;
        [SerializeField]
        private CardItem rewardCard;
        [SerializeField]
        private GameObject rewardCreditToggle;

        [SerializeField]
        private Texture2D backgroundTexture;

        /// <summary>
        /// 0 is the list page and 1 is the info page; ChangeView, UpdateUI, PrevLoadLevel and
        /// ChangeModelDialogAsync all branch on it, and any other value plays neither page's
        /// tweens.
        /// </summary>
        private int currentPage;

        /// <summary>
        /// Shared event state: RequestPickWinnerListAsync fills it, and the dialog choice,
        /// GetEventData and the list refresh timing read it.
        /// </summary>
        private BettingData data = new BettingData();

        /// <summary>
        /// Handles for running coroutines; each one is kept so the method that starts it can stop
        /// the previous run first, and no loop runs twice.
        /// </summary>
        private Coroutine fadeoutLoadingCoroutine;
        private Coroutine changeModelDialogCoroutine;
        private Coroutine playModelAnimationCoroutine;
        private Coroutine updateListUICoroutine;

        private bool IsCooltime { get { return true; } }

        protected override void Awake()
        {
            base.Awake();

            // Background
            MainSystem.ShowBackground(true, false);

            // Reward
            rewardRootToggle.SetActive(false);

            // List
            bettingList.SetParent(this);

            // Info
            bettingInfo.SetParent(this);

            // Model
            model.Init("wait");
            model.PlayAction("wait01");
            modelDialogLabel.text = string.Empty;

            MainSystem.SetBackground(backgroundTexture);

            // Started here so that Start can later yield on this handle and show the reward only
            // after the loading fade has ended.
            fadeoutLoadingCoroutine = StartCoroutine(FadeoutLoadingAsync());
        }

        protected override IEnumerator Start()
        {
            // Base setup must finish before the first page is shown.
            yield return StartCoroutine(base.Start());

            ChangeView(0);

            // DailySupply Reward
            yield return fadeoutLoadingCoroutine;
            // Runs only after the loading fade coroutine started in Awake has ended.
            ShowRewardEffect();
        }

        public override IEnumerator LoadingProcess(string parameter)
        {
            return null;
        }

        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {
            // On the info page, back returns to the list through the info page's own handler
            // instead of leaving the scene.
            if(currentPage == 1)
            {
                bettingInfo.OnBackClick();
            }
            else
            {
                yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.More));
            }
            yield break;
        }

        public override void Fadein()
        {
            base.Fadein();

            MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        }

        public override void Fadeout()
        {
            // Both pages' tweens are reversed before the base fadeout runs.
            StopAllFadeTween();

            base.Fadeout();
        }

        public void Clear()
        {
            data.Clear();
        }

        public void ChangeView(int _page)
        {
            // Every tween of both pages is first played in reverse, so the page being left fades
            // out while the chosen one fades in.
            StopAllFadeTween();

            currentPage = _page;

            if (currentPage == 0)
            {
                for (int i = 0; i < bettingListFade.Length; ++i)
                {
                    // The duration is reset from config before each play, so both pages use the
                    // current tween time.
                    bettingListFade[i].duration = MainSystem.config.TweenTime;
                    bettingListFade[i].Play(true);
                }

                NGUITools.SetLayer(model.gameObject, LayerMask.NameToLayer("LobbyCharacter_Leader"));
                modelCamera.enabled = true;
            }
            else if (currentPage == 1)
            {
                for (int i = 0; i < bettingInfoFade.Length; ++i)
                {
                    bettingInfoFade[i].duration = MainSystem.config.TweenTime;
                    bettingInfoFade[i].Play(true);
                }

                NGUITools.SetLayer(model.gameObject, LayerMask.NameToLayer("LobbyCharacter_Leader"));
                // The model camera is on only for the list page.
                modelCamera.enabled = false;
            }

            UpdateUI();
        }

        public void UpdateUI()
        {
            // Stopping the previous list loop keeps at most one refresh loop alive; the info page
            // branch starts no loop, so switching to it leaves none running.
            if (updateListUICoroutine != null)
            {
                StopCoroutine(updateListUICoroutine);
            }

            if (currentPage == 0)
            {
                updateListUICoroutine = StartCoroutine(UpdateListUIAsync());
            }
            else if (currentPage == 1)
            {
                // The info page shows the event of the list's current item, so the list must have
                // a current item.
                BettingTitle currentItem = bettingList.GetCurrentItem();
                bettingInfo.UpdateUI(GetEventData(currentItem.GetEventType()), currentItem.GetTimeRange(), currentItem.GetTitleText(), currentItem.GetTitleColor());
            }
        }

        public void StopAllFadeTween()
        {
            for (int i = 0; i < bettingListFade.Length; ++i)
            {
                bettingListFade[i].duration = MainSystem.config.TweenTime;
                bettingListFade[i].Play(false);
            }

            for (int i = 0; i < bettingInfoFade.Length; ++i)
            {
                bettingInfoFade[i].duration = MainSystem.config.TweenTime;
                bettingInfoFade[i].Play(false);
            }
        }

        private void ChangeModelDialog()
        {
            string key = string.Empty;
            string clip = string.Empty;

            // Order matters: an available reward wins over a pending result, which wins over the
            // plain waiting line. Each state pairs a string-table key prefix with an idle clip.
            if (data.IsRewardAvailable())
            {
                key = "PICK_WINNER_DIALOG_END";
                clip = "idle03";
            }
            else if(data.IsWaitingResult())
            {
                key = "PICK_WINNER_DIALOG_DONE";
                clip = "idle02";
            }
            else
            {
                key = "PICK_WINNER_DIALOG_WAIT";
                clip = "idle01";
            }

            // If that clip is already playing nothing restarts, so repeated UpdateUI calls do not
            // reset the dialog cycle. Audio is turned off here and turned back on by
            // PlayModelAnimationAsync when the clip starts.
            if (!Actor.IsPlayingAnimation(model, clip))
            {
                modelAudioSource.enabled = false;
                if (changeModelDialogCoroutine != null)
                {
                    StopCoroutine(changeModelDialogCoroutine);
                }
                changeModelDialogCoroutine = StartCoroutine(ChangeModelDialogAsync(key, clip));
            }
        }

        public void ShowRewardEffect()
        {
            BettingRewardWrapper reward = MainSystem.user.LastBettingReward;

            // A null Response means no reward is pending; clearing Response and Log at the end
            // makes the effect show once per reward.
            if (reward.Response != null)
            {
                var success = reward.IsSuccess;

                rewardRootToggle.SetActive(true);
                // Placed at the world position of the More menu button.
                rewardRootToggle.transform.position = MainSystem.ui.main.Menu.GetMenuWorldPosition(GlobalMenuEnum.More);
                // Success shows the first reward card and hides the credit object, and failure
                // does the reverse. On success RewardCardList must have at least one entry.
                rewardCard.gameObject.SetActive(success);
                rewardCreditToggle.SetActive(!success);

                if (success)
                {
                    rewardCard.UpdateUI(reward.Response.RewardCardList[0].RewardCardId, 0, CardInfoEnum.NONE);
                }

                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.DailySupply, Util.ToFloating(Util.ToCopy(rewardRootToggle)));
                // The template is hidden again right after the menu effect is started with it.
                rewardRootToggle.SetActive(false);

                reward.Response = null;
                reward.Log = null;
            }
        }

        public void ResetEnv()
        {
            modelEnv.InitRenderSetting();
        }

        public BettingWrapper GetEventData(int _type)
        {
            return data.GetEvent(_type);
        }

        private IEnumerator FadeoutLoadingAsync()
        {
            // Nothing to do when the loading screen is not showing.
            if (!Loading.IsVisibleCachedGameObject)
            {
                yield break;
            }

            // Camera events stay locked until the menu exists, no web request is pending and the
            // fade wait has passed; the scope is disposed at the end of the using block.
            using (DisableCameraEventScope lockObj = DisableCameraEventScope.Lock())
            {
                while (MainSystem.ui.main.Menu == null)
                {
                    yield return null;
                }

                while (WWWHelper.IsRequesting)
                {
                    yield return null;
                }

                Loading.FadeOutTransition(0f, 0.5f, false);
                yield return new WaitForSeconds(0.75f);
            }
        }

        private IEnumerator UpdateListUIAsync()
        {
            // Allows at most one list request per pass. Example with empty data: pass 1 finds no
            // refresh time, so tryCount goes from 1 to 0 and a request runs; pass 2 updates the
            // list again and breaks on tryCount 0, whether or not a time was found.
            int tryCount = 1;

            long nextRefreshTime = long.MaxValue;

            while (true)
            {
                // UpdateUI
                bettingList.UpdateUI();

                if (data.GetNextRefreshTime(out nextRefreshTime) || tryCount <= 0)
                {
                    break;
                }

                tryCount--;

                yield return StartCoroutine(RequestPickWinnerListAsync());
            }

            // The dialog is chosen only after the list data has been refreshed.
            ChangeModelDialog();

            LeftTimer timer = (LeftTimer)nextRefreshTime;
            // Polls once per frame until the next refresh time has passed.
            while (!timer.IsComplete)
            {
                yield return null;
            }

            using (DisableCameraEventScope _lockObj = DisableCameraEventScope.Lock())
            {
                // A one-second realtime pause with camera events locked before the list is
                // requested again.
                yield return new WaitForSecondsRealtime(1.0f);
            }

            yield return StartCoroutine(RequestPickWinnerListAsync());
            // UpdateUI stops this loop's handle and starts a fresh loop, so the refresh repeats at
            // each refresh time while the list page is shown.
            UpdateUI();
        }

        private IEnumerator ChangeModelDialogAsync(string _key, string _clip)
        {
            // index starts at 0 to 2; ++index makes the key suffix 1 to 3 and %= 3 wraps it.
            // Example: a start of 2 gives suffix 3, index then becomes 0, and the next lines use
            // 1, 2, 3, 1, changing every ten seconds.
            int index = UnityEngine.Random.Range(0, 3);

            while (true)
            {
                modelDialogLabel.text = StringTable.Get(string.Format("{0}_{1}", _key, ++index));

                if (playModelAnimationCoroutine != null)
                {
                    StopCoroutine(playModelAnimationCoroutine);
                }

                // The animation plays only on the list page, where the model camera is on; the
                // dialog text changes on either page.
                if (currentPage == 0)
                {
                    playModelAnimationCoroutine = StartCoroutine(PlayModelAnimationAsync(_clip));
                }

                index %= 3;

                yield return new WaitForSeconds(10.0f);
            }
        }

        private IEnumerator PlayModelAnimationAsync(string _clip)
        {
            modelAudioSource.enabled = true;

            model.PlayAction(_clip);

            // Polls each frame until the clip ends, then returns the model to its wait action.
            while (Actor.IsPlayingAnimation(model, _clip))
            {
                yield return null;
            }

            model.PlayAction("wait01");
        }

        public IEnumerator RequestPickWinnerListAsync()
        {
            WWWRequest request = WWWHelper.PickWinnerList((WWWResponse.PickWinnerList _response) =>
            {
                // Only a successful response is synced into data; on failure the callback returns
                // false and data stays unchanged.
                if (WWWError.IsSuccess(_response))
                {
                    data.Syncronize(_response);
                    return true;
                }
                return false;
            });

            // Callers yield on this coroutine, so it ends only once the request is done, whether
            // it succeeded or not.
            while (!request.IsDone)
            {
                yield return null;
            }
        }
    }
}
