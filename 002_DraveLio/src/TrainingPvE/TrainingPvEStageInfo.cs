/*
 * One stage row in a chapter's stage list. Init stores a TrainingSignalPvEInfo and fills the name,
 * description, reward, start buttons and star markers from it and its table row. Clicking the row
 * toggles isOpenDesc and raises DescEvent, so the owning controller decides what opens; ActiveDesc
 * applies an open state to the objects. OnGameStart loads the training scene directly for training
 * mode. Other modes first ask the server to start a PvE game. NextLoadLevel then stores the stage
 * data, picks the battle mode, fades in and changes scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrainingPvE
{
	public class TrainingPvEStageInfo : MonoBehaviour, IScrollContollerItem
	{
        [SerializeField]
        private UILabel nameLabel;
        [SerializeField]
        private UILabel modeLabel;
        [SerializeField]
        private UILabel inActiveNameLabel;
        [SerializeField]
        private UILabel inActiveModeLabel;
        [SerializeField]
        private GameObject onDesc;
        [SerializeField]
        private GameObject offDesc;
        [SerializeField]
        private GameObject descRoot;
        [SerializeField]
        private UILabel clearLabel;
        [SerializeField]
        private GameObject clearObjectRoot;
        [SerializeField]
        private GameObject[] clearObjects;
        [SerializeField]
        private UILabel rewardTitleLabel;
        [SerializeField]
        private UILabel rewardLabel;
        [SerializeField]
        private GameObject onStartButton;
        [SerializeField]
        private GameObject completeStartButton;

        [SerializeField]
        private UILabel missionStarLabel_1;
        [SerializeField]
        private UILabel missionStarLabel_2;
        [SerializeField]
        private UILabel missionStarLabel_3;

        // CacheData
        private TrainingSignalPvEInfo pveInfo;
        private bool isOpenDesc = false;
        /// <summary>
        /// Set after the first Init, so only the first Init copies isInProgress into isOpenDesc.
        /// Later refreshes keep whatever open state the row already has.
        /// </summary>
        private bool isIgnore = false;
        public TrainingSignalPvEInfo PveInfo { get { return pveInfo; } }
        private TrainingPvEData PveData { get { return pveInfo.pveData; } }
        public delegate void Callback_Default(TrainingPvEStageInfo info);
        public Callback_Default DescEvent;
        public bool IsOpenDesc { get { return isOpenDesc; } }
        /// <summary>
        /// Height of this row's widget bounds, used as its size by the scroll controller.
        /// </summary>
        public float GetSize()
        {
            return NGUIMath.CalculateRelativeWidgetBounds(transform).size.y;
        }
        /// <summary>
        /// TrainingPveData를 받아서 페이지 정보 초기화
        /// </summary>
        /// <param name="_pveInfo"></param>
        public void Init(TrainingSignalPvEInfo _pveInfo)
        {
            // PveData를 갱신
            pveInfo = _pveInfo;

            // isOpenDesc가 갱신 될 수 있도록 코드 추가
            if (isIgnore == false)
                isOpenDesc = pveInfo.isInProgress;

            // 각종 Info Desc 체크
            for (int i = 0; i < clearObjects.Length; ++i)
                clearObjects[i].SetActive(false);

            // Desc Active는 isActive로 체크
            ActiveDesc(isOpenDesc);
            UpdateUI();

            isIgnore = true;
        }
        /// <summary>
        /// 정보 갱신
        /// </summary>
        private void UpdateUI()
        {
            SetName();
            SetClearDesc();
            SetReward();
            SetLock();
            ClearCondition(pveInfo.starGradeValue);
        }
        private void SetName()
        {
            // The same text goes to either the active or the inactive labels, chosen by isUnlock.
            nameLabel.gameObject.SetActive(pveInfo.isUnlock);
            inActiveNameLabel.gameObject.SetActive(!pveInfo.isUnlock);

            if (pveInfo.isUnlock)
            {
                nameLabel.text = string.Format(StringTable.Get("PVE_STAGE_NUMBER"), PveData.CHAPTER_ID , PveData.STAGE_ID);
                // Keys are built from GAME_MODE, so mode 2 reads PVE_STAGE_MODE_2.
                modeLabel.text = StringTable.Get(string.Format("PVE_STAGE_MODE_{0}", PveData.GAME_MODE));
            }
            else
            {
                inActiveNameLabel.text = string.Format(StringTable.Get("PVE_STAGE_NUMBER"), PveData.CHAPTER_ID, PveData.STAGE_ID);
                inActiveModeLabel.text = StringTable.Get(string.Format("PVE_STAGE_MODE_{0}", PveData.GAME_MODE));
            }
        }
        private void SetClearDesc()
        {
            clearLabel.text = StringTable.Get(string.Format("PVE_STAGE_DESC_{0}", PveData.GAME_MODE));
        }
        private void SetReward()
        {
            // The first-clear title shows unless the stage is both unlocked and complete.
            if(pveInfo.isUnlock == false || pveInfo.isComplete == false)
            {
                rewardTitleLabel.text = StringTable.Get("PVE_STAGE_DESC_FIRST_CLEAR_REWARD");
            }
            else
            {
                rewardTitleLabel.text = StringTable.Get("PVE_STAGE_DESC_REWARD_COMPLETE");
            }
            
            int count = PveData.ITEM_COUNT;

            // Gold, Cash, Mileage and Card show the count with N0 grouping plus the ITEM_ name.
            // For Pack, Package and CardSelect the count is an ID inside the key. For
            // PremiumBooster it is hours: 24 becomes 86400 seconds for TimeUtil. Other types leave
            // the label's previous text.
            switch ((ProductEnum)PveData.ITEM_TYPE)
            {
                case ProductEnum.Gold:
                    rewardLabel.text = string.Format("{0} {1}", StringTable.GetNumber("N0", count), StringTable.Get(string.Format("ITEM_{0}", PveData.ITEM_TYPE)));
                    break;
                case ProductEnum.Cash:
                    rewardLabel.text = string.Format("{0} {1}", StringTable.GetNumber("N0", count), StringTable.Get(string.Format("ITEM_{0}", PveData.ITEM_TYPE)));
                    break;
                case ProductEnum.Mileage:
                    rewardLabel.text = string.Format("{0} {1}", StringTable.GetNumber("N0", count), StringTable.Get(string.Format("ITEM_{0}", PveData.ITEM_TYPE)));
                    break;
                case ProductEnum.Card:
                    rewardLabel.text = string.Format("{0} {1}", StringTable.GetNumber("N0", count), StringTable.Get(string.Format("ITEM_{0}", PveData.ITEM_TYPE)));
                    break;
                case ProductEnum.Pack:
                    rewardLabel.text = StringTable.GetCardPackName(count);
                    break;
                case ProductEnum.PremiumBooster:
                    rewardLabel.text = string.Format("{0} {1}", StringTable.Get("ITEM_8"), TimeUtil.GetTimeText(count * 3600L));
                    break;
                case ProductEnum.Package:
                    rewardLabel.text = StringTable.Get(string.Format("PACKAGE_{0}", count));
                    break;
                case ProductEnum.CardSelect:
                    rewardLabel.text = StringTable.Get(string.Format("PICK_ID_{0}", count));
                    break;
            }
        }
        private void ClearCondition(int count)
        {
            // Lights markers 0 to count - 1: a grade of 2 turns on the first two, and a grade of 0
            // lights none.
            int conditionCount = count - 1;

            if (conditionCount < 0) return;

            if(clearObjects.Length > conditionCount)
            {
                for(int i = 0; i <= conditionCount; ++i)
                {
                    clearObjects[i].SetActive(true);
                }
            }
        }
        private void SetLock()
        {
            // Both buttons start hidden. An unlocked stage that is in progress and not complete
            // gets the start button. Any other unlocked stage gets the complete button. A locked
            // stage also hides the marker root.
            completeStartButton.SetActive(false);
            onStartButton.SetActive(false);

            if(pveInfo.isUnlock)
            {
                if(pveInfo.isInProgress && PveInfo.isComplete == false)
                {
                    onStartButton.SetActive(true);
                    clearObjectRoot.SetActive(true);
                }
                else
                {
                    completeStartButton.SetActive(true);
                    clearObjectRoot.SetActive(true);
                }
            }
            else
            {
                clearObjectRoot.SetActive(false);
            }
        }
        #region ProgressEvent
        public void OnDescStage()
        {
            // Desc Open Or Close
            if (isOpenDesc)
            {
                isOpenDesc = false;
            }
            else
            {
                isOpenDesc = true;
            }
            // 상위 컨트롤러에서 수정작업
            DescEvent?.Invoke(this);
        }
        #endregion
        public void ActiveDesc(bool isActive)
        {
            // isOpenDesc에 따라 subDesc를 열지 결정
            isOpenDesc = isActive;
            
            descRoot.SetActive(isActive);
            onDesc.SetActive(isActive);
            offDesc.SetActive(!isActive);
        }
        public void SetMissionDesc()
        {
            // Each star line uses the format key PVE_TACTICAL_MISSION_{type}_{star}. Nothing
            // changes when the mission row is missing.
            var data = GameBridge.GetTrainingPvEMission(PveData.PVE_MISSION_ID);

            if (data != null)
            {
                string Mission_STAR_DESC_1 = GetMissionTableValue(1, data.MISSION_TYPE);
                missionStarLabel_1.text = string.Format(Mission_STAR_DESC_1, data.STAR_VALUE_1);

                string Mission_STAR_DESC_2 = GetMissionTableValue(2, data.MISSION_TYPE);
                // With STAR_VALUE_3 = 10 and STAR_VALUE_2 = 5, between is 9 and the label gets (9,
                // 5). With 6 and 5 the step reaches 5, giving 0, so the single-value format is
                // used.
                int between = GetMin(data.STAR_VALUE_3, data.STAR_VALUE_2);
                if (between == 0)
                {
                    missionStarLabel_2.text = string.Format(Mission_STAR_DESC_2, data.STAR_VALUE_2);
                }
                else
                {
                    missionStarLabel_2.text = string.Format(Mission_STAR_DESC_2, between, data.STAR_VALUE_2);
                }

                string Mission_STAR_DESC_3 = GetMissionTableValue(3, data.MISSION_TYPE);
                missionStarLabel_3.text = string.Format(Mission_STAR_DESC_3, data.STAR_VALUE_3);
            }
        }
        private string GetMissionTableValue(int star, int missionType)
        {
            return StringTable.Get(string.Format("PVE_TACTICAL_MISSION_{0}_{1}", missionType, star));
        }
        /// <summary>
        /// null은 0을 반환하도록 한다.
        /// </summary>
        /// <param name="betweenA"></param>
        /// <param name="betweenB"></param>
        /// <returns></returns>
        private int GetMin(int betweenA, int betweenB)
        {
            int result = 0;

            if (betweenA < betweenB)
            {
                result = betweenA = betweenA + 1;

                if (result == betweenB)
                    return 0;
                
                return result;
            }
            else if (betweenA > betweenB)
            {
                result = betweenA = betweenA - 1;

                if (result == betweenB)
                    return 0;
                
                return result;
            }
            else
            {
                return result;
            }
        }
        #region GameStart
        public void OnGameStart()
        {
            // Training mode skips the server. Other modes request a start with PveMode_Tactial and
            // load PVEMode only on success.
            if (PveData.GAME_MODE == (int)BattleMode.PveMode_Training)
            {
                MainSystem.RunSystemCoroutine(NextLoadLevel(SceneEnum.Training));
            }
            else
            {
                WWWHelper.GamestartForPve(PveData.INDEX, (int)BattleMode.PveMode_Tactial, 0, res =>
                {
                    if (WWWError.IsSuccess(res))
                    {
                        NMLogSender.PVEGameStart(PveData);
                        MainSystem.RunSystemCoroutine(NextLoadLevel(SceneEnum.PVEMode));
                        Debug.LogWarning("GameStart");
                        return true;
                    }
                    return false;
                });
            }
        }
        private IEnumerator NextLoadLevel(SceneEnum scene)
        {
            // Stored before the scene change so the next scene can read the chosen stage.
            MainSystem.current_PveData = PveData;
            BattleEnum mode = BattleEnum.Off_PVE_Mode;

            // The mode becomes Off_Training only when the element exists and has run OnPreLoad;
            // otherwise it stays Off_PVE_Mode.
            if (PVEManyLeaderAiElement.IsMode())
            {
                PVEManyLeaderAiElement ele = MainSystem.gameElement.Get<PVEManyLeaderAiElement>();

                if (ele != null)
                {
                    ele.OnPreLoad();
                    mode = BattleEnum.Off_Training;
                }
            }

            // The back button is turned off here and not turned back on in this method.
            BackButtonScope.Use = false;
            using (var dc = DisableCameraEventScope.Lock())
            {
                MainSystem.level.SetMode(mode);
                MainSystem.ClearMatchUser();
                yield return Loading.FadeInTransition(0f, 0.5f, true);
                // 데몬 컨텐츠 출력 없이 로딩 상태로 유지해줌
                yield return MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(scene,
                    () =>
                    {
                        // The menu and model are removed inside the ChangeLevel callback rather
                        // than before the fade.
                        MainSystem.ui.main.Model.Hide();
                        MainSystem.ui.main.UnloadMenu();
                    }));
                MainSystem.StartCharacterLoading();
                // The element's preprocess load runs after the scene change and is awaited before
                // the background is hidden and the lock is released.
                if (PVEManyLeaderAiElement.IsMode())
                {
                    PVEManyLeaderAiElement ele = MainSystem.gameElement.Get<PVEManyLeaderAiElement>();

                    if (ele != null)
                    {
                        yield return MainSystem.RunSystemCoroutine(ele.OnPreProcessLoad());
                    }
                }
                MainSystem.ShowBackground(false, false);   // FromMenu
            }
        }
        #endregion
    }
}
