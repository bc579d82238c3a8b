/*
 * Scene root for the training PvE chapter screen. Start waits for the base scene, reloads the
 * lobby menu if it is gone, and calls UpdateInfo. UpdateInfo requests PvE data from the server and
 * passes it to Init. Init stores the server records, picks the chapter to show, builds or
 * refreshes one chapter widget per chapter, and opens the in-progress stage's description.
 * curChapID is the shared cursor. Arrow buttons, swipes and reward completion move it one chapter
 * at a time, and each move refreshes the arrows, touch blocking and page gauges.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace TrainingPvE
{
    public class TrainingPvEChapterList : SceneUIRoot
    {
        // NGUI
        [SerializeField]
        private UIGrid chapGrid;
        [SerializeField]
        private UICenterOnChild center;
        [SerializeField]
        private TrainingPvEChapterInfo chapPrefab;
        [SerializeField]
        private GameObject[] arrows;

        // CacheData
        private int curChapID;
        /// <summary>
        /// Stays false until Start has finished, so PrevLoadLevel ignores back navigation while the
        /// screen is loading.
        /// </summary>
        private bool isUpdateUIComplete;
        private TrainingPvEData curInProgressData;
        // Chapter 저장 변수
        private Dictionary<int, TrainingPvEChapterInfo> chapterUIList = new Dictionary<int, TrainingPvEChapterInfo>();
        // ServerIndex 저장 변수
        private Dictionary<int, WWWResponse.GetPveData.Info> serverPveInfoList = new Dictionary<int, WWWResponse.GetPveData.Info>();
        /// <summary>
        /// Screen position where the current press began; Update measures swipe distance from it.
        /// </summary>
        private Vector2 prevDragPix = Vector2.zero;
        private bool isPress = false;
        private enum ArrowType
        {
            Prev,
            Next
        }
        private void ShowMissionChangedAlarm()
        {
            var menu = MainSystem.ui.main.Menu;

            if (menu == null)
            {
                return;
            }

            menu.alertSystem.AsyncMissionAlert();
        }
        /// <summary>
        /// These locks are taken before base.Awake so input stays blocked through setup. The
        /// Release calls at the end of Start undo them.
        /// </summary>
        protected override void Awake()
        {
            DisableCameraEventScope.Lock();
            BackButtonScope.Lock();
            base.Awake();
        }
        protected override IEnumerator Start()
        {
            yield return StartCoroutine(base.Start());
            isUpdateUIComplete = false;

            // These scopes add a lock only for the refresh and are disposed when the block exits.
            // The locks from Awake stay held until the Release calls below.
            using (var dc = DisableCameraEventScope.Lock())
            using (var bs = BackButtonScope.Lock())
            {
                if (MainSystem.ui.main)
                {
                    // The additive load finishes a frame later, so the code yields once before the
                    // mission alert reads the menu.
                    if(MainSystem.ui.main.Menu == null)
                    {
                        //Menu가 삭제되어 있기때문에 다시 로드한다.
                        SceneManager.LoadScene(SceneEnum.LobbyMenu, LoadSceneMode.Additive);
                        yield return null;
                        ShowMissionChangedAlarm();
                    }
                    // UpdateInfo only starts the request; Init runs later in its callback.
                    UpdateInfo();
                    // Forces the back button off every frame while the loading overlay is visible.
                    while (Loading.IsVisibleCachedGameObject)
                    {
                        BackButtonScope.Use = false;
                        yield return null;
                    }
                }
            }
            
            // Swipe tracking is hooked up only after loading, and OnDestroy removes it again.
            UICamera.onPress += OnPress;
            isUpdateUIComplete = true;

            DisableCameraEventScope.Release();
            BackButtonScope.Release();
        }
        public override IEnumerator LoadingProcess(string parameter)
        {
            // A null parameter also differs from string.Empty and reaches the base method.
            if (parameter != string.Empty)
                yield return base.LoadingProcess(parameter);
        }
        public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
        {
            if (isUpdateUIComplete == true)
                yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.UnRankedMatch));
        }
        /// <summary>
        /// Swipe detection: dis is start x minus current x. A press at 500 that reaches 280 gives
        /// 220, which moves to the next chapter. isPress is then cleared, so one press moves at
        /// most one chapter.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            if(isPress)
            {
                Vector2 pos = TouchHelper.GetPosition();
                float dis = prevDragPix.x - pos.x;

                if (dis > 200)
                {
                    OnNextChapter();
                    isPress = false;
                }
                else if(dis < -200)
                {
                    OnPrevChapter();
                    isPress = false;
                }
            }
        }
        /// <summary>
        /// Subscribed to UICamera.onPress, so a press on any object records a swipe start.
        /// </summary>
        public void OnPress(GameObject _object, bool _isPress)
        {
            isPress = _isPress;

            if(isPress == true)
            {
                prevDragPix = TouchHelper.GetPosition();
            }
        }
        protected override void OnDestroy()
        {
            // 이벤트 제거
            UICamera.onPress -= OnPress;
            base.OnDestroy();
        }
        #region ChangeUIInfo
        public void UpdateInfo()
        {
            WWWHelper.GamePveInfo((_res) =>
            {
                if (WWWError.IsSuccess(_res))
                {
                    Init(_res.data);
                    StartCoroutine(FadeOutRoutine());
                    return true;
                }
                else
                {
                    // Loading 창 After를 보이기 위해 클리어
                    DisableCameraEventScope.Clear();
                }

                return false;
            });
        }
        public void RewardCompleteEvent()
        {
            // The next chapter opens automatically only if it exists, is visible and its OPEN_TIER
            // is reached. A CurrentTier of 305 counts as tier 3.
            TrainingPvEData chapterFirstInfo = GameBridge.GetTrainingPveFromChater(curChapID + 1);

            if(chapterFirstInfo != null)
            {
                if (chapterFirstInfo.VISIBLE != 0
            && MainSystem.user.CurrentTier / 100 >= chapterFirstInfo.OPEN_TIER)
                {
                    OnNextChapter();
                }
            }
        }
        /// <summary>
        /// Polls the fade-out once per frame until it is done. It does nothing when no fade is
        /// showing.
        /// </summary>
        private IEnumerator FadeOutRoutine()
        {
            if (Loading.IsVisibleFade == true)
            {
                var coroutine = Loading.FadeOutTransition();

                while (!coroutine.IsDone)
                {
                    yield return null;
                }
            }
        }
        /// <summary>
        /// Server 데이터 저장 및 UI Update
        /// </summary>
        /// <param name="infos"></param>
        private void Init(WWWResponse.GetPveData.Info[] infos)
        {
            // Becomes the highest stage index whose chapter mission is complete but whose group
            // reward is not yet claimed.
            int waitRewardIndex = -1;

            for(int i = 0; i < infos.Length; ++i)
            {
                // Server entries with no local table row are skipped entirely.
                if (GameBridge.GetTrainingPvEData(infos[i].index) == null) continue;

                // Entries are inserted or overwritten, and they persist across refreshes.
                if (serverPveInfoList.ContainsKey(infos[i].index) == false)
                {
                    serverPveInfoList.Add(infos[i].index, infos[i]);
                }
                else
                {
                    serverPveInfoList[infos[i].index] = infos[i]; 
                }

                // Only raises PVE_LastClearIndex, so it ends at the highest index the server
                // reported.
                if (MainSystem.user.PVE_LastClearIndex < infos[i].index)
                    MainSystem.user.PVE_LastClearIndex = infos[i].index;

                TrainingPvEData pveData = GameBridge.GetTrainingInProgress(infos[i].index);
                Mission.MissionWrapper missionWrapper = MainSystem.mission.GetPvEMission(pveData.CHAPTER_ID);

                if (missionWrapper != null)
                {
                    if(missionWrapper.CurrentMissionState == Mission.MissionState.Complete && missionWrapper.gainGroupReward == false)
                    {

                        if (waitRewardIndex == -1 || waitRewardIndex < infos[i].index)
                        {
                            waitRewardIndex = infos[i].index;
                        }
                    }
                }
            }

            // With no unclaimed reward, the screen opens on the last cleared stage.
            if (waitRewardIndex == -1) 
                waitRewardIndex = MainSystem.user.PVE_LastClearIndex;

            curInProgressData = GameBridge.GetTrainingInProgress(waitRewardIndex);
            // curChapID is reset on every Init, so each refresh snaps back to the in-progress
            // chapter.
            curChapID = curInProgressData.CHAPTER_ID;
            
            // Order matters: SetChapterList reads curInProgressData and curChapID,
            // ShowInProgressStageDesc needs the widgets it creates, and the arrow, touch and page
            // updates rely on chapterUIList being filled.
            SetChapterList();
            ShowInProgressStageDesc();
            UpdateArrow();
            UpdateTouchBlock();
            UpdatePage();
        }
        /// <summary>
        /// Grid Update
        /// </summary>
        private void SetChapterList()
        {
            List<TrainingPvEData> chapterList = GameBridge.GetTrainingPveChapterList();

            for(int i = 0; i < chapterList.Count; ++i)
            {
                TrainingPvEData data = chapterList[i];

                if (data == null) continue;

                // Chapter는 변하지 않기 때문에 없으면 생성 있으면 계속 사용함
                if (chapterUIList.ContainsKey(data.CHAPTER_ID) == false)
                {
                    var go = ResourceManager.Instantiate<TrainingPvEChapterInfo>(chapPrefab);
                    go.transform.parent = chapGrid.transform;
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    List<TrainingSignalPvEInfo> pveList = GetSignalInfo(data.CHAPTER_ID);
                    go.Init(data.CHAPTER_ID, pveList);
                    // The callbacks are chained only at creation, so repeated refreshes never add
                    // duplicate handlers.
                    go.UpdateEvent = (go.UpdateEvent + UpdateInfo);
                    go.RewardCompleteEvent = (go.RewardCompleteEvent + RewardCompleteEvent);

                    chapterUIList.Add(data.CHAPTER_ID, go);
                }
               else
                {
                    List<TrainingSignalPvEInfo> pveList = GetSignalInfo(data.CHAPTER_ID);
                    chapterUIList[data.CHAPTER_ID].Init(data.CHAPTER_ID, pveList);
                }
            }

            // The grid is repositioned after adding children, before centering, so the center
            // target has its final position.
            chapGrid.Reposition();

            if (chapterUIList.Count > 0)
                center.CenterOn(chapterUIList[curChapID].transform);
        }
        /// <summary>
        /// Signal의 Data를 받아서 리스트로 만들어 반환
        /// </summary>
        /// <param name="chapterID"></param>
        /// <returns></returns>
        private List<TrainingSignalPvEInfo> GetSignalInfo(int chapterID)
        {
            // Builds one info per stage in the chapter. A stage is in progress if it matches
            // curInProgressData, counts as having a server record if the server listed it, and has
            // grade 0 when it has no server record.
            List<TrainingSignalPvEInfo> infoList = new List<TrainingSignalPvEInfo>();
            List<TrainingPvEData> pveList = GameBridge.GetTrainingPvEStageList(chapterID);

            for (int i = 0; i < pveList.Count; ++i)
            {
                TrainingSignalPvEInfo pveInfo = new TrainingSignalPvEInfo();
                int index = pveList[i].INDEX;
                var getServerData = GetServerData(index);

                if (getServerData != null)
                {
                    pveInfo.Init(pveList[i], curInProgressData.INDEX == index, serverPveInfoList.ContainsKey(index) == true, IsUnlock(pveList[i]), getServerData.grade);
                }
                else
                {
                    pveInfo.Init(pveList[i], curInProgressData.INDEX == index, serverPveInfoList.ContainsKey(index) == true, IsUnlock(pveList[i]), 0);
                }
                
                infoList.Add(pveInfo);
            }

            return infoList;
        }
        private WWWResponse.GetPveData.Info GetServerData(int index)
        {
            if (serverPveInfoList.ContainsKey(index))
            {
                return serverPveInfoList[index];
            }

            return null;
        }
        private bool IsUnlock(TrainingPvEData data)
        {
            // Tier gate first: CurrentTier 205 counts as tier 2, so OPEN_TIER 3 stays locked
            // whatever the records say. Past that, a stage unlocks if it has a server record, if
            // the stage named by OPEN_CONDITION has one, or if OPEN_CONDITION is 0.
            if (MainSystem.user.CurrentTier / 100 < data.OPEN_TIER) return false;

            if (serverPveInfoList.ContainsKey(data.INDEX) == true) return true;

            int condition = data.OPEN_CONDITION;

            if (serverPveInfoList.ContainsKey(condition)) return true;

            if (data.OPEN_CONDITION == 0) return true;

            return false;
        }
        #endregion
        #region ArrowEvent
        public void OnNextChapter()
        {
            // The move happens even into a chapter whose tier is not yet reached;
            // UpdateNecessaryGuideMsg only shows a toast about it.
            if(IsValid(ArrowType.Next))
            {
                ++curChapID;
                UpdateNecessaryGuideMsg();
                UpdateArrow();
                UpdateTouchBlock();
                UpdatePage();
                center.CenterOn(chapterUIList[curChapID].transform);
                var info = GetChapterInfo(curChapID);

                if (info != null)
                {
                    info.ScrollReposition();
                }
            }
        }
        public void OnPrevChapter()
        {
            if(IsValid(ArrowType.Prev))
            {
                --curChapID;
                UpdateNecessaryGuideMsg();
                UpdateArrow();
                UpdateTouchBlock();
                UpdatePage();
                center.CenterOn(chapterUIList[curChapID].transform);
                var info = GetChapterInfo(curChapID);

                if (info != null)
                {
                    info.ScrollReposition();
                }
            }
        }
        /// <summary>
        /// Chapter ID를 받아서 해당되는 Chapter Info 반환
        /// </summary>
        /// <param name="_id"></param>
        /// <returns></returns>
        private TrainingPvEChapterInfo GetChapterInfo(int _id)
        {
            if (chapterUIList.ContainsKey(_id))
                return chapterUIList[_id];

            return null;
        }
        /// <summary>
        /// Sector Level 문구
        /// </summary>
        private void UpdateNecessaryGuideMsg()
        {
            // Shows the toast with OPEN_TIER filled into the localized text when the user's tier,
            // divided by 100, is below it.
            TrainingPvEData data = GameBridge.GetTrainingPveFromChater(curChapID);

            if(MainSystem.user.CurrentTier / 100 < data.OPEN_TIER)
            {
                MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("PVE_INGAME_CHAPTER_OPEN"), data.OPEN_TIER);
            }
        }
        /// <summary>
        /// Arrow 업데이트
        /// </summary>
        private void UpdateArrow()
        {
            // Prev is 0 and Next is 1, matching the order of the serialized arrows array.
            arrows[(int)ArrowType.Prev].SetActive(IsValid(ArrowType.Prev));
            arrows[(int)ArrowType.Next].SetActive(IsValid(ArrowType.Next));
        }
        /// <summary>
        /// 현재 스크롤 중인 것 제외 버튼 잠금
        /// </summary>
        private void UpdateTouchBlock()
        {
            // 현재 스크롤 중인 것 외에는 버튼을 잠근다
            foreach(var kv in chapterUIList)
            {
                // Only the centered chapter takes touches; every other widget is blocked.
                bool isTouchRelease = kv.Key == curChapID;
                // Block는 반대로
                kv.Value.SetTouchBlock(!isTouchRelease);
            }
        }
        /// <summary>
        /// Page 게이지 업데이트
        /// </summary>
        private void UpdatePage()
        {
            // The current and next chapters get true and the previous one gets false; missing
            // neighbours at either end are skipped.
            TrainingPvEChapterInfo curChapInfo = GetChapterInfo(curChapID);
            TrainingPvEChapterInfo nextChapInfo = GetChapterInfo(curChapID + 1);
            TrainingPvEChapterInfo prevChapInfo = GetChapterInfo(curChapID - 1);

            if (curChapInfo != null)
                curChapInfo.UpdatePageView(true);

            if (nextChapInfo != null)
                nextChapInfo.UpdatePageView(true);

            if (prevChapInfo != null)
                prevChapInfo.UpdatePageView(false);
        }
        /// <summary>
        /// 첫 시작 시 진행중인 스테이지 Desc Open
        /// </summary>
        private void ShowInProgressStageDesc()
        {
            // Takes the first stage in the in-progress chapter flagged isInProgress and raises its
            // DescEvent with itself, so the owner opens that description.
            List<TrainingPvEStageInfo> stageList = GetChapterInfo(curInProgressData.CHAPTER_ID).StageUIList;

            TrainingPvEStageInfo desc = null;

            for(int i = 0; i < stageList.Count; ++i)
            {
                if (stageList[i].PveInfo.isInProgress)
                {
                    desc = stageList[i];
                    break;
                }
            }

            desc.DescEvent(desc);
        }
        /// <summary>
        /// Arrow가 눌릴 수 있는지를 반환
        /// </summary>
        /// <param name="_type"></param>
        /// <returns></returns>
        private bool IsValid(ArrowType _type)
        {
            // A neighbour is valid only inside 1..Count and only if it has a widget. With Count 5
            // and curChapID 5, Next gives 6 and returns false.
            int temp = curChapID;

            switch(_type)
            {
                case ArrowType.Prev:
                    --temp;

                    if (temp <= 0 || GetChapterInfo(temp) == null) return false;
                    
                    return true;

                case ArrowType.Next:
                    ++temp;

                    if (temp > chapterUIList.Count || GetChapterInfo(temp) == null) return false;
                    
                    return true;
            }

            return false;
        }
        #endregion
        public IEnumerator NextLoadTrainingModeLobby()
        {
            // Clears trainingInfo first, then holds the camera-event lock and disables the back
            // button during the fade. These are undone only in the callback passed to ChangeLevel.
            MainSystem.trainingInfo.Clear();     
            // 로딩 Fade 될때 숨겨짐

            System.IDisposable scope = null;
            scope = DisableCameraEventScope.Lock();
            BackButtonScope.Use = false;

            yield return Loading.FadeInTransition();
            // After the fade the menu is set to alpha 0, so it stays hidden while the scene
            // changes.
            MainSystem.ui.main.Menu.AlphaMenuGroup(FadeMenuEnum.All, 0);
            yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.TrainingModeLobby, null, () =>
            {
                scope?.Dispose();
                DisableCameraEventScope.Clear();
                BackButtonScope.Use = true;
            }));
        }
    }
}
