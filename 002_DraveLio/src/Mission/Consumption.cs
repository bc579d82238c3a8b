/*
 * Runs the screen for a consumption event: the event's mission list, a countdown to the event's
 * end, and a 3D model that cycles dialogue lines and idle animations. Awake and Start set up the
 * models, background and camera, build the list, and register UpdateUI so reward messages refresh
 * it. UpdateUI filters the shared mission list by the current event id, fills a grow-only pool of
 * rows, scrolls to the first unclaimed mission, and restarts the countdown and dialogue
 * coroutines. OnClickReceiveReward requests a reward from the server and routes the result by
 * reward type. When the event ends, the countdown sends the player to the Lobby.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mission
{
    public class Consumption : SceneUIRoot
    {
        [SerializeField]
        private GameObject foregroundPrefab;

        [SerializeField]
        private Camera modelCamera;

        /// <summary>
        /// Index 0 speaks and plays dialogue clips, and index 1 only plays wait, so at least two
        /// models must be assigned.
        /// </summary>
        [SerializeField]
        private SimpleActor[] arrModel;

        [SerializeField]
        private PresetContainer modelPresetContainer;

        [HideInInspector]
        public Preset modelPreset;
        [SerializeField]
        private AudioSource modelAudioSource;

        [SerializeField]
        private UILabel modelDialogLabel;

        [SerializeField]
        private SetGlobalRenderENV modelEnv;

        [SerializeField]
        private Texture2D backgroundTexture;

        // 상단 UI
        [SerializeField]
        private UILabel eventTitle;

        [SerializeField]
        private UILabel eventRemainTime;

        // 미션 리스트
        [SerializeField]
        private UIScrollView scrollView;

        [SerializeField]
        private UIGrid grid;

        [SerializeField]
        private ConsumptionMissionItem prefab;
        /// <summary>
        /// A grow-only pool: rows are reused across UpdateUI calls and never removed.
        /// </summary>
        [SerializeField]
        private List<ConsumptionMissionItem> missionItemList = new List<ConsumptionMissionItem>();

        List<MissionWrapper> consumptionMissionList = new List<MissionWrapper>();

        /// <summary>
        /// Each of these handles is stopped before it is replaced, so at most one countdown, one
        /// dialogue loop and one model animation run at a time.
        /// </summary>
        private Coroutine updateTimeCoroutine;

        private Coroutine changeModelDialogCoroutine;
        private Coroutine playModelAnimationCoroutine;

        bool isCompleteMission = false;
        /// <summary>
        /// Which of the two alternating regular dialogue lines comes next, 0 or 1.
        /// </summary>
        private int animationIdx = 0;

        float defaultFov = 40.0f;

        bool isShowMessage = false;
        Coroutine reviceDelayed;
        Queue<ReceiveMSG> ToastMessage = new Queue<ReceiveMSG>();

        protected override void Awake()
        {
            base.Awake();

            for (int i = 0; i < arrModel.Length; i++)
            {
                arrModel[i].Init("wait");
            }

            modelDialogLabel.text = string.Empty;

            MainSystem.SetBackground(backgroundTexture);

            // 메뉴 UI
            MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Lobby);
        }

        protected override IEnumerator Start()
        {
            UpdateUI();

            arrModel[1].PlayAction("wait");

            // UpdateFOV adds preset offsets to the camera's current position, so each extra call
            // would shift the camera further.
            UpdateFOV();
            yield return StartCoroutine(base.Start());
            // Registered after base.Start finishes, so later reward messages rebuild the list
            // through UpdateUI.
            MainSystem.ui.main.Popup.InitReceiveRewardMessage(UpdateUI);
        }


        /// <summary>
        /// Creates a row under the grid only when index equals the pool size. Callers walk upward
        /// from 0; an index more than one past the end is out of range.
        /// </summary>
        public ConsumptionMissionItem GetConsumptionMissionItem(int index)
        {
            if (missionItemList.Count <= index)
            {
                ConsumptionMissionItem item = ResourceManager.Instantiate(prefab);
                item.gameObject.SetActive(true);
                item.transform.parent = grid.transform;
                item.transform.localScale = Vector3.one;
                item.transform.localPosition = Vector3.zero;

                missionItemList.Add(item);
            }

            return missionItemList[index];
        }

        public void UpdateFOV()
        {

            var size = NGUITools.screenSize;

            // Width over height: 1920x1080 gives about 1.78, which is fed into the preset's curves
            // to get camera offsets.
            float screenRatio = size.x / size.y;

            modelPreset = modelPresetContainer.Find(PresetEnum.CONSUMPTION);
            if (modelPreset != null)
            {
                var cameraPos = this.modelCamera.transform.localPosition;

                cameraPos.x += modelPreset.ScreenRatioToCamPosX.Evaluate(screenRatio);
                cameraPos.z += modelPreset.ScreenRatioToCamPosZ.Evaluate(screenRatio);

                this.modelCamera.transform.localPosition = cameraPos;
            }
        }

        public void UpdateUI()
        {
            consumptionMissionList.Clear();
            
            for (int i = 0; i < MainSystem.mission.ConsumptionMissions.Count; ++i)
            {
                MissionWrapper mission = MainSystem.mission.ConsumptionMissions[i];
                // Only missions whose GroupCode matches the active consumption event id are
                // listed.
                if (mission.GroupCode != MainSystem.user.GameEvent.Consume.EventId)
                    continue;
                
                consumptionMissionList.Add(mission);
            }


            eventTitle.text = MainSystem.user.GameEvent.Consume.Title;
            // Ends as the index of the first mission not in the Receive state, or -1 if all have
            // been received.
            int minIndex = -1;
            for (int i = 0; i < consumptionMissionList.Count; ++i)
            {
                GetConsumptionMissionItem(i).UpdateUI(consumptionMissionList[i]);

                if (minIndex == -1)
                {
                    if (consumptionMissionList[i].CurrentMissionState != MissionState.Receive)
                    {
                        minIndex = i;
                    }
                }
            }

            // Repositioned before scrolling so the target row's pivot is already in its final
            // place.
            grid.Reposition();

            // 시간 UI 갱신
            if (updateTimeCoroutine != null)
                StopCoroutine(updateTimeCoroutine);

            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync(MainSystem.user.GameEvent.Consume.EndTime));

            // Clamps the scroll target so the last five rows fill the view. With 12 missions and
            // the first unclaimed at 10, it becomes 7; with -1, or with five or fewer missions, it
            // becomes 0. With no missions, GetConsumptionMissionItem(0) still returns a row,
            // creating one if the pool is empty.
            if (minIndex <= 0)
            {
                minIndex = 0;
            }
            if (minIndex >= consumptionMissionList.Count - 5)
            {
                minIndex = Mathf.Max(0, consumptionMissionList.Count - 5);
            }

            ConsumptionMissionItem consumptionMissionItem = GetConsumptionMissionItem(minIndex);
            MathUtil.ScrollPosition(scrollView, consumptionMissionItem.pivot.transform.position);

            ChangeModelDialog();
        }

        public IEnumerator NextLoadLobby()
        {
            // Camera events stay locked until the Lobby has loaded, and the fade covers the screen
            // before popups are cleared.
            using (DisableCameraEventScope.Lock())
            {
                // 페이드 (화면 가리기)
                yield return Loading.FadeInTransition(0.0f, 0.5f);
                MainSystem.ShowBackground(true, false);

                //팝업들 지우기
                MainSystem.ui.main.Popup.ClearPopup();

                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby));
            }
        }

        /// <summary>
        /// Updates the remaining-time text every frame until the timer completes. It then shows the
        /// end text and an OK popup whose button loads the Lobby.
        /// </summary>
        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            bool _isComplete;

            do
            {
                // UI 갱신
                eventRemainTime.text = _timer.LeftTimeText;

                // 완료 여부 확인
                _isComplete = _timer.IsComplete;

                yield return null;
            } while (!_isComplete);

            eventRemainTime.text = StringTable.Get("COIN_EVENT_END");

            MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "COIN_EVENT_END_POP", false, delegate ()
            {
                MainSystem.RunSystemCoroutine(NextLoadLobby());
                return;
            }
            );
        }

        /// <summary>
        /// The index is a position in consumptionMissionList.
        /// </summary>
        public void SetPrefab(UIListNode item, int index)
        {
            item.Target.SetActive(true);
            ConsumptionMissionItem missionItem = item.Target.GetComponent<ConsumptionMissionItem>();
            if (missionItem != null)
            {
                missionItem.UpdateUI(consumptionMissionList[index]);
            }
        }

        public void ResetEnv()
        {
            modelEnv.InitRenderSetting();
        }

        /// <summary>
        /// Repeats until stopped: shows the message, restarts the animation coroutine with the
        /// clip, waits 8 seconds, then flips animationIdx between 0 and 1 and builds the next line.
        /// After the reward line, the next turn goes to one of the two regular lines.
        /// </summary>
        private IEnumerator ChangeModelDialogAsync(string _message, string _clip)
        {

            while (true)
            {
                modelDialogLabel.text = _message;


                if (playModelAnimationCoroutine != null)
                    StopCoroutine(playModelAnimationCoroutine);

                playModelAnimationCoroutine = StartCoroutine(PlayModelAnimationAsync(_clip));

                yield return new WaitForSeconds(8.0f);

                animationIdx++;
                animationIdx = animationIdx % 2;

                int selectedId = MainSystem.user.GameEvent.Consume.EventId;
                switch (animationIdx)
                {
                    case 0:
                        _message = string.Format(StringTable.Get("CONSUME_EVENT_DIALOGUE_1"), MainSystem.mission.GetConsumptionGoodsName(selectedId));
                        _clip = "idle01";
                        break;
                    case 1:
                        _message = string.Format(StringTable.Get("CONSUME_EVENT_DIALOGUE_2"), MainSystem.mission.GetConsumptionGoodsName(selectedId));
                        _clip = "idle02";
                        break;
                }
            }
        }

        /// <summary>
        /// Enables audio and plays the clip on model 0, checking each frame until it stops, then
        /// goes back to wait.
        /// </summary>
        private IEnumerator PlayModelAnimationAsync(string _clip)
        {
            modelAudioSource.enabled = true;
            arrModel[0].PlayAction(_clip);


            while (Actor.IsPlayingAnimation(arrModel[0], _clip))
            {
                yield return null;
            }

            // 대기모션을 계속 틀어줌
            arrModel[0].PlayAction("wait");
        }

        private void ChangeModelDialog(bool isReceiveReward = false)
        {
            string message = string.Empty;
            string clip = string.Empty;

            if (isReceiveReward == false)
            {
                animationIdx = UnityEngine.Random.Range(0, 2);

                int selectedId = MainSystem.user.GameEvent.Consume.EventId;
                switch (animationIdx)
                {
                    case 0:
                        message = string.Format(StringTable.Get("CONSUME_EVENT_DIALOGUE_1"), MainSystem.mission.GetConsumptionGoodsName(selectedId));
                        clip = "idle01";
                        break;
                    case 1:
                        message = string.Format(StringTable.Get("CONSUME_EVENT_DIALOGUE_2"), MainSystem.mission.GetConsumptionGoodsName(selectedId));
                        clip = "idle02";
                        break;
                }

            }
            else
            {
                message = StringTable.Get("CONSUME_EVENT_DIALOGUE_3");
                clip = "idle03";
            }


            // A new loop starts only while idle03 is not playing, so the reward animation is never
            // cut off. A reward call also skips the restart when its own clip is already playing.
            if (Actor.IsPlayingAnimation(arrModel[0], clip) == false || isReceiveReward == false)
            {
                if(Actor.IsPlayingAnimation(arrModel[0], "idle03") != true)
                {
                    // Audio is turned off here and back on in PlayModelAnimationAsync as the new
                    // clip starts.
                    modelAudioSource.enabled = false;

                    if (changeModelDialogCoroutine != null)
                        StopCoroutine(changeModelDialogCoroutine);
                    changeModelDialogCoroutine = StartCoroutine(ChangeModelDialogAsync(message, clip));
                }

                
            }
        }

        #region Load & Unload
        /// <summary>
        /// Same steps as NextLoadLobby: the screen is faded, popups are cleared and the Lobby
        /// loads, all under the camera-event lock.
        /// </summary>
        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {

            using (DisableCameraEventScope.Lock())
            {
                // 페이드 (화면 가리기)
                yield return Loading.FadeInTransition(0.0f, 0.5f);
                MainSystem.ShowBackground(true, false);

                //팝업들 지우기
                MainSystem.ui.main.Popup.ClearPopup();

                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Lobby));
            }

        }

        public override void Fadein()
        {
            base.Fadein();
            MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
        }

        public override IEnumerator LoadingProcess(string parameter)
        {
            yield return base.LoadingProcess(parameter);
        }

        #endregion

        #region Button Actions
        public void OnClickReceiveReward(ConsumptionMissionItem item)
        {
            if (item == null)
                return;

            int missionType = 0;
            int missionId = 0;

            int rewardType = 0;
            int rewardId = 0;
            int rewardValue = 0;

            missionType = item.mission.CurMissionInfo.MISSION_Type;
            missionId = item.mission.CurMissionInfo.MISSION_List_ID;
            rewardType = item.mission.CurMissionInfo.REWARD_TYPE;
            rewardId = item.mission.CurMissionInfo.REWARD_ID;
            rewardValue = item.mission.CurMissionInfo.REWARD_VALUE;

            // The reward dialogue plays before the inventory check, so it also shows when no
            // request is sent.
            ChangeModelDialog(true);

            // Because && binds tighter than ||, reward type 10 always returns here. Types 30, 31
            // and 33 return only when CheckRuneInventoryFull is true.
            if (rewardType == 10 || (rewardType == 33 || rewardType == 30 || rewardType == 31) && InventorySystem.CheckRuneInventoryFull())
                return;

            // A failed response is ignored. On success, resources and the ticket count are applied
            // from the response before the reward is handled by type.
            MainSystem.mission.RequestMissionReward(missionId, missionType, 0, 0, (int)MainSystem.mission.CurrentWeek, (res) =>
            {
                if (WWWError.IsSuccess(res))
                {
                    MainSystem.user.ApplyResource(res);
                    MainSystem.user.Ticket = res.mission_point;

                    // Only this branch and the plain card branch call UpdateUI directly.
                    if (rewardType == (int)ProductEnum.Pack || rewardType == (int)ProductEnum.RandomPack)
                    {
                        OpenPopup.Show(rewardId, res, (ProductEnum)rewardType);
                        UpdateUI();
                    }
                    else if (rewardType == (int)ProductEnum.Card)
                    {
                        var cardProp = GameBridge.GetCardProperty(rewardId);
                        // For wild cards, the message is shown from WildCardPopup's callback with
                        // the card id and count it passes back, not the mission's reward id and
                        // value.
                        if (cardProp.IsWildCard == true)
                        {
                            MainSystem.user.AddCardList(res.RewardCardList);
                            MainSystem.ui.main.Popup.CreatePopup<WildCardPopup>().UpdateUI(cardProp, false, (cardID, cardCount) =>
                            {
                                MainSystem.ui.main.Popup.ShowReceiveRewardMessage(cardID, rewardType, cardCount);
                            });
                        }
                        else
                        {
                            MainSystem.user.AddCardList(res.RewardCardList);
                            UpdateUI();
                            MainSystem.ui.main.Popup.ShowReceiveRewardMessage(rewardId, rewardType, rewardValue);
                        }
                    }
                    else if (rewardType == (int)ProductEnum.Rune)
                    {
                        InventorySystem.Equip.AddItemList(res.RewardRuneList);
                        MainSystem.ui.main.Popup.ShowReceiveRewardMessage(rewardId, rewardType, rewardValue);
                    }
                    else if (rewardType == (int)ProductEnum.RuneMaterial)
                    {
                        InventorySystem.Common.AddList(res.RewardRuneMaterialList);
                        MainSystem.ui.main.Popup.ShowReceiveRewardMessage(rewardId, rewardType, rewardValue);
                    }
                    else if (rewardType == (int)ProductEnum.CommonItem)
                    {
                        InventorySystem.Common.AddList(res.RewardCommonItemList);
                        MainSystem.ui.main.Popup.ShowReceiveRewardMessage(rewardId, rewardType, rewardValue);
                    }
                    else
                    {
                        // Any other reward type is handled as cards.
                        MainSystem.user.AddCardList(res.RewardCardList);
                        MainSystem.ui.main.Popup.ShowReceiveRewardMessage(rewardId, rewardType, rewardValue);
                    }
                }
            });
        }
        #endregion
    }
}
