/*
 * Tier browser popup. Show creates it, sets the 1v1 or 2v2 mode and calls UpdateUI, which reads
 * the pending tier move, clamps the opening tier, starts the ranking direction and centers the
 * scroll on the opening icon. Each time an icon becomes centered, or the direction ends,
 * UpdateCurrentSelectTierInfo moves the shared grade info panel under that icon. It then refreshes
 * the faction marks, tier name, point range, ranked level caps and, outside 2v2, the unlock rows.
 * coroutine_UpdateCurrentSelectTierInfo keeps at most one refresh running, and _updatedTier
 * records the tier last shown.
 */
using DG.Tweening;
using Fenreto.GlobalFont;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LadderRankingUI
{    
    public class TierPopup : BasePopup
    {
        /// <summary>
        /// Must be set before UpdateUI, which reads it. In 2v2 the unlock table is hidden and the
        /// pending tier move is neither used nor consumed.
        /// </summary>
        private bool isRanked2v2;

        //컴포넌트.
        [SerializeField] public RankingDirection directionObj;
        [SerializeField] UIPanel gradeInfoPanel;
        [SerializeField] UITweener gradeInfoTweener;
        [SerializeField] UIWidget closeWidget;
        [SerializeField] UIDragScrollView uiBakgroundDragScrollView;

        [Header("배경")]
        [SerializeField] private UISprite background;
        [SerializeField] private UISprite background_fade;

        [Header("티어 아이콘")]
        [SerializeField] private TierIconItem[] tierIcons;
        [SerializeField] private UIGrid tierIconGrid;
        [SerializeField] private UICenterOnChild _uiCenterOnChild;
        [SerializeField] private UIScrollView tierScroll;
        [SerializeField] private GameObject tireEffectRoot;

        [Header("선택된 티어 정보")]
        [SerializeField] private UISprite[] lightSideTierMarks;
        [SerializeField] private UILabel lightSidePointLabel;
        [SerializeField] private UISprite[] darkSideTierMarks;
        [SerializeField] private UILabel darkSidePointLabel;
        [SerializeField] private UILabel currentTierNameLabel;
        [SerializeField] private UILabel currentGradeRangeLabel;

        [Header("티어 별 언락 정보")]
        [SerializeField] private UITable unlockInfoTable;
        [SerializeField] private UILabel[] unlockLabel;
        [SerializeField] private UITable unlockTable;
        [SerializeField] private UILabel rankedCapsTitle;
        [SerializeField] private UILabel rankedCapsTemplate;
        /// <summary>
        /// Six value labels, in the same order as the six categories built in
        /// CreateRankedCapsPanel.
        /// </summary>
        private readonly UILabel[] rankedCapsValues = new UILabel[6];

        [Header("사운드")]
        [SerializeField] AudioClip scrollSound;

        [Header("도우미")]
        [SerializeField] GameObject closeButtonIndicator;

        //외부 요청 데이터.
        private int openingTier;
        /// <summary>
        /// Built once by CreateRankedCapsPanel; while it is null, UpdateUI knows the panel does not
        /// exist yet.
        /// </summary>
        private GameObject rankedCapsGrid;
        private UILabel rankedCapsStatus;
        private UILabel rankedCapsNote;

        //내부 계산 데이터.
        private int _updatedTier = -1;
        /// <summary>
        /// 1 selects the dark faction object and 2 the light one, as UpdateMyTierSelect shows.
        /// </summary>
        private int selectFaction = -1;
        private DelayedData.TIER_MOVE _moveType;
        /// <summary>
        /// Unlocks that belong to the user's current tier, collected without duplicates while
        /// browsing and handed to the lobby on Close.
        /// </summary>
        private List<Menu.UnlockEnum> unlockList = new List<Menu.UnlockEnum>();

        private Coroutine coroutine_UpdateCurrentSelectTierInfo;

        [SerializeField] GameObject darkFactionObject;
        [SerializeField] GameObject lightFactionObject;
        
        void Awake()
        {
            var playTweenEnable = GetComponentInChildren<UIPlayTweenEnable>();
            if(null != playTweenEnable)
            {
                playTweenEnable.IsResetPlay = true;
            }
            closeWidget.SetAnchor(MainSystem.ui.main.gameObject);

            directionObj.onEndDirection = OnEndDirection;

            var deviceRatio = (float)Screen.width / Screen.height;
            var cellWidth = 191.25f;
            // Cell width scales with the aspect ratio: 16:9 (about 1.778) gives 340, and 4:3 gives
            // 255.
            tierIconGrid.cellWidth = (int)(deviceRatio * cellWidth);
            tierIconGrid.repositionNow = true;

            tierScroll.onDragStarted = OnDragStarted;
            for(int i = 0; i < tierIcons.Length; ++i)
            {
                tierIcons[i].onClick = OnTierIconClick;
            }
        }
                
        void OnApplicationPause(bool _isPaused)
        {
            if(_isPaused)
            {
                tierScroll.Press(false);
            }
        }

        public void OnDragStarted()
        {
            // Restarts the grade info tween from its beginning on every drag.
            gradeInfoTweener.ResetToBeginning();
            gradeInfoTweener.PlayForward();
            AudioManager.PlaySFX2D(scrollSound);
        }

        public override IEnumerator OpenPopupAsync(string parameter)
        {            
            UpdateUI(MainSystem.user.CurrentTier);
            yield return base.OpenPopupAsync(parameter);
            yield return null;
        }

        public void UpdateUI(int _tier)
        {
            // In 2v2 the move is forced to NONE, so Close plays no lobby direction.
            _moveType = isRanked2v2 ? DelayedData.TIER_MOVE.NONE : MainSystem.user.Delayed.TierMove;
            selectFaction = MainSystem.user.CurrentFactionId;
            // The tier code's hundreds are clamped to a valid icon number. For example, 512 gives
            // 5, 0 gives 1, and anything past the icon count gives the last icon.
            openingTier = Mathf.Clamp(_tier / 100, 1, tierIcons.Length);
            InitializeUI();

            unlockTable.gameObject.SetActive(!isRanked2v2);
            if (rankedCapsGrid == null)
            {
                CreateRankedCapsPanel();
            }

            directionObj.StartDireation(_tier, !isRanked2v2);

            int selectTier = openingTier - 1;
            if(tierIcons.Valid(selectTier))
            {
                // One-shot handler: the first center event, wherever it lands, swaps itself for
                // OnCenter, snaps the scroll to the opening icon and moves the panel under it.
                _uiCenterOnChild.onCenter = (_object) =>
                {
                    _uiCenterOnChild.onCenter = OnCenter;
                    _uiCenterOnChild.CenterOn(tierIcons[selectTier].transform);
                    gradeInfoPanel.cachedTransform.parent = tierIcons[selectTier].transform;
                    gradeInfoPanel.cachedTransform.SetLocalPositionX(0f);
                };

                if (coroutine_UpdateCurrentSelectTierInfo != null)
                {
                    StopCoroutine(coroutine_UpdateCurrentSelectTierInfo);
                }

                coroutine_UpdateCurrentSelectTierInfo = StartCoroutine(UpdateCurrentSelectTierInfo(selectTier + 1, tierIcons[selectTier].transform));
            }

            // The panel stays hidden until a refresh coroutine shows it again.
            gradeInfoPanel.cachedGameObject.SetActive(false);

            if(isRanked2v2 == false)
            {
                // Consumes the pending move so it is reported only once; _moveType keeps the copy
                // that Close uses.
                MainSystem.user.Delayed.TierMove = DelayedData.TIER_MOVE.NONE;
            }
        }

        public void OnEndDirection()
        {
            if (coroutine_UpdateCurrentSelectTierInfo != null)
            {
                StopCoroutine(coroutine_UpdateCurrentSelectTierInfo);
            }

            // The index is valid because openingTier is clamped to 1..tierIcons.Length. Passing
            // true skips the one-frame wait and the same-tier shortcut, so the refresh happens at
            // once.
            coroutine_UpdateCurrentSelectTierInfo = StartCoroutine(UpdateCurrentSelectTierInfo(openingTier, tierIcons[openingTier - 1].transform, true));
        }

        void OnCenter(GameObject centerObj)
        {
            TierIconItem tierItem = centerObj.GetComponentInChildren<TierIconItem>();
            // Center events are ignored while the direction plays; OnEndDirection refreshes once
            // it finishes.
            if (null != tierItem && !directionObj.IsDirection)
            {
                if (coroutine_UpdateCurrentSelectTierInfo != null)
                {
                    StopCoroutine(coroutine_UpdateCurrentSelectTierInfo);
                }

                coroutine_UpdateCurrentSelectTierInfo = StartCoroutine(UpdateCurrentSelectTierInfo(tierItem._tier, centerObj.transform));
            }
        }

        private void InitializeUI()
        {   
            // Child panel depths are lifted above the parent panel. For example, parent 10 and
            // child 2 give 13.
            int baseDepth = this.GetComponentInParent<UIPanel>().depth;
            var panels = GetComponentsInChildren<UIPanel>(true);
            for(int i = 0; i < panels.Length; ++i)
            {
                int depth = panels[i].depth;
                panels[i].depth = baseDepth + depth + 1;
            }

            closeButtonIndicator.SetActive(false);
        }

        public IEnumerator UpdateCurrentSelectTierInfo(int _tier, Transform centerTrans, bool isAfterDirection = false)
        {
            //OnCenter에서 곧바로 불리지 않도록 하기 위해 Awaiter 상황 만들기
            if(!isAfterDirection)
            {
                yield return null;
            }

            // Same tier still under the same icon: the panel is made fully visible and the icons
            // are re-enabled without rebuilding any data.
            if(!isAfterDirection && _updatedTier == _tier && gradeInfoPanel.cachedTransform.parent == centerTrans)
            {
                gradeInfoTweener.enabled = false;
                gradeInfoPanel.alpha = 1;
                
                ReleaseDragAndClick();
                
                yield break;
            }

            NGUITools.SetActive(gradeInfoPanel.cachedGameObject, false);
            gradeInfoTweener.enabled = false;
            gradeInfoPanel.cachedTransform.parent = centerTrans;
            gradeInfoPanel.cachedTransform.SetLocalPositionX(0f);
            // One frame passes after reparenting before the tween is sampled at its start and the
            // panel is shown.
            yield return null;
            gradeInfoTweener.Sample(0f, false);
            NGUITools.SetActive(gradeInfoPanel.cachedGameObject, true);

            // Same tier under a different parent: the panel moves and shows, but its contents are
            // not rebuilt.
            if (_updatedTier == _tier)
            {
                ReleaseDragAndClick();
                yield break;
            }
            _updatedTier = _tier;

            UpdateMyTierSelect();
            UpdateSelectTierInfo();
            UpdateRankedCaps();
            if (!isRanked2v2)
            {
                UpdateUnlockInfo();

            }

            // The table is repositioned after its rows have been shown or hidden.
            unlockInfoTable.repositionNow = true;

            yield return TordeVia.SWCoroutineManager.WaitForSeconds(0.25f);

            // After a 0.25-second wait, the indicator appears only for tier 1 after a tier-up
            // move.
            closeButtonIndicator.SetActive(_tier == 1 && _moveType == DelayedData.TIER_MOVE.TIER_UP);
            ReleaseDragAndClick();
        }

        private void UpdateUnlockInfo()
        {
            UpdateUnlockDeckSlotInfo();

            // Only the first matching setting fills the middle row, even if several settings name
            // the same tier.
            if (_updatedTier == (int)GameBridge.Setting.CLAN_OPEN_TIER)
            {
                UpdateUnlockMiddleOpenInfo(Menu.UnlockEnum.Clan, StringTable.Get("GNB_CLAN"));
            }
            else if (_updatedTier == (int)GameBridge.Setting.ARCADE_OPEN_TIER)
            {
                UpdateUnlockMiddleOpenInfo(Menu.UnlockEnum.ArcadeMode, StringTable.Get("MODE_TITLE_ARCADE"));
            }
            else if (_updatedTier == GameBridge.PickWinnerConfig.OPEN_TIER)
            {
                UpdateUnlockMiddleOpenInfo(Menu.UnlockEnum.PickWinner, StringTable.Get("PICK_WINNER_2"));
            }
            else
            {
                // Tiers that open no middle-row mode hide that row.
                NGUITools.SetActive(unlockLabel[1].transform.parent.gameObject, false);
            }

            UpdateUnlockDailyMissionCountInfo();

            UpdateDungeonOpenInfo(Menu.UnlockEnum.Dungeon_DataCard, StringTable.Get("DUNGEON_TITLE"));

            unlockTable.repositionNow = true;
        }

        /// <summary>
        /// While the panel refreshes, every icon except the shown one stops taking drags and
        /// clicks; ReleaseDragAndClick turns them back on.
        /// </summary>
        private void OnTierIconClick()
        {
            for(int i = 0; i < tierIcons.Length; ++i)
            {
                if(i != _updatedTier - 1)
                {
                    tierIcons[i].ToggleComponent(false);
                }
            }
        }

        private void ReleaseDragAndClick()
        {
            // Does nothing while _updatedTier is -1 or beyond the icon array.
            if(tierIcons.Valid(_updatedTier - 1) == false) return;

            // The centered icon stays disabled and all others are enabled.
            tierIcons[_updatedTier - 1].ToggleComponent(false);
            for(int i = 0; i < tierIcons.Length; ++i)
            {
                if(i != _updatedTier - 1)
                {
                    tierIcons[i].ToggleComponent(true);
                }
            }
        }

        private void UpdateMyTierSelect()
        {
            NGUITools.SetActiveSelf(darkFactionObject, selectFaction == 1);
            NGUITools.SetActiveSelf(lightFactionObject, selectFaction == 2);
        }

        private void UpdateSelectTierInfo()
        {
            string teamPlayText = isRanked2v2 ? TeamPlay.Text("TEAMPLAY_BOARD_2V2", "2 VS 2") : TeamPlay.Text("TEAMPLAY_BOARD_1V1", "1 VS 1");
            currentTierNameLabel.text = StringTable.GetTierName(_updatedTier) + "  ·  " + teamPlayText;            

            TierProperty nextTier = GameBridge.FindTier(_updatedTier, 1);
            // Shows the point of grade 1 of the shown tier as a lower bound; for example, 1500
            // displays "1500+".
            currentGradeRangeLabel.text = string.Format("{0}+", nextTier.TIER_POINT);
        }

        private void CreateRankedCapsPanel()
        {
            rankedCapsTitle.text = CapText("RANKED_CAPS_TITLE", "Ranked Level Caps", "Plafonds en classé");

            GameObject parent = rankedCapsTemplate.transform.parent.gameObject;
            // The template width is split into quarters, and three columns sit at -w, 0 and w. For
            // example, width 600 gives a column of 150 and x values of -150, 0 and 150.
            int columnWidth = rankedCapsTemplate.width / 4;
            rankedCapsGrid = NGUITools.AddChild(parent);
            rankedCapsGrid.name = "Ranked Level Caps Grid";

            // This order matches the values order in UpdateRankedCaps: common, rare, epic, unique,
            // legendary, towers.
            string[] categories = new string[]
            {
                StringTable.GetGrade(1), StringTable.GetGrade(2), StringTable.GetGrade(3),
                StringTable.GetGrade(8), StringTable.GetGrade(9), CapText("RANKED_CAPS_TOWERS", "Towers", "Tours")
            };

            for (int i = 0; i < rankedCapsValues.Length; i++)
            {
                int x = (i % 3 - 1) * columnWidth;
                // Indices 0 to 2 form the top row at y = 91 and indices 3 to 5 the next row at y =
                // 8; each value label sits 36 below its category.
                int y = 91 - (i / 3) * 83;

                UILabel category = AddCapsLabel(rankedCapsGrid, "Category " + i, x, y, columnWidth, 38, 28);
                category.text = categories[i];
                rankedCapsValues[i] = AddCapsLabel(rankedCapsGrid, "Level " + i, x, y - 36, columnWidth, 46, 36);
            }

            // The status and rule labels span all three columns.
            rankedCapsStatus = AddCapsLabel(parent, "Ranked Level Caps Status", 0, 8, 3 * columnWidth, 56, 32);
            rankedCapsNote = AddCapsLabel(parent, "Ranked Level Caps Rule", 0, -91, 3 * columnWidth, 50, 23);
            rankedCapsNote.maxLineCount = 2;
            rankedCapsNote.color = new Color32(209, 217, 228, 255);
            rankedCapsNote.text = CapText("RANKED_CAPS_RULE",
                "The lowest human player's tier sets the level caps for the whole match.",
                "Les plafonds du tier le plus bas parmi les joueurs humains s’appliquent à toute la partie.");
        }

        private UILabel AddCapsLabel(GameObject parent, string labelName, int x, int y, int width, int height, int fontSize)
        {
            // Every label copies the template's depth and bitmap font.
            UILabel label = NGUITools.AddWidget<UILabel>(parent, rankedCapsTemplate.depth);
            label.name = labelName;
            label.bitmapFont = rankedCapsTemplate.bitmapFont;
            label.gameObject.AddComponent<GlobalFontForNGUI_UIFont>();
            label.pivot = UIWidget.Pivot.Center;
            label.alignment = NGUIText.Alignment.Center;
            label.overflowMethod = UILabel.Overflow.ShrinkContent;
            label.supportEncoding = true;
            label.maxLineCount = 1;
            label.fontSize = fontSize;
            label.width = width;
            label.height = height;
            label.transform.localPosition = new Vector3(x, y, 0);
            return label;
        }

        private void UpdateRankedCaps()
        {
            var policy = Menu.RankedCaps;
            // The caps row for the shown tier. It is null when the policy is missing, disabled,
            // has no tiers or has no row for this tier.
            WWWResponse.RefreshInfo.RankedTierCaps caps = policy == null || !policy.enabled || policy.tiers == null
                ? null
                : System.Array.Find(policy.tiers, row => row != null && row.tier == _updatedTier);
            // A uncapped_from_tier of 0 or less turns the uncapped range off.
            bool uncappedTier = policy != null && policy.enabled && policy.uncapped_from_tier > 0 && _updatedTier >= policy.uncapped_from_tier;

            // Grid and status are mutually exclusive. The rule note shows with caps and also for
            // uncapped tiers.
            rankedCapsGrid.SetActive(caps != null);
            rankedCapsStatus.gameObject.SetActive(caps == null);
            rankedCapsNote.gameObject.SetActive(caps != null || uncappedTier);

            if (caps != null)
            {
                int[] values = new int[] { caps.common, caps.rare, caps.epic, caps.unique, caps.legendary, caps.towers };
                string pattern = StringTable.Get("LEVEL_2", "Lv. {0}");
                for (int i = 0; i < values.Length; i++)
                {
                    rankedCapsValues[i].text = string.Format(pattern, values[i]);
                }
            }
            else if (uncappedTier)
            {
                rankedCapsStatus.text = CapText("RANKED_CAPS_UNCAPPED", "No level cap for this tier", "Aucun plafond propre à ce tier");
            }
            else if (policy != null && !policy.enabled)
            {
                rankedCapsStatus.text = CapText("RANKED_CAPS_DISABLED", "Ranked level caps are disabled", "Les plafonds en classé sont désactivés");
            }
            else
            {
                rankedCapsStatus.text = CapText("RANKED_CAPS_UNAVAILABLE", "Ranked level caps unavailable", "Plafonds en classé indisponibles");
            }
        }

        private static string CapText(string key, string english, string french)
        {
            // The French text goes to StringTable.Get when the language is "FR"; otherwise the
            // English text does.
            return StringTable.Get(key, StringTable.language == "FR" ? french : english);
        }

        private void AddUnlockItem(Menu.UnlockEnum item)
        {
            if (!unlockList.Contains(item))
            {
                unlockList.Add(item);
            }
        }

        private void UpdateUnlockDeckSlotInfo()
        {
            int pre, cur;
            // pre and cur are the slot counts around this tier, and any difference means this tier
            // expands the deck slots.
            GameBridge.GetUnlockSlotMaxCnt(_updatedTier, out pre, out cur);
            bool hasExpandInfo= pre != cur;

            NGUITools.SetActive(unlockLabel[0].transform.parent.gameObject, hasExpandInfo);

            if (hasExpandInfo)
            {
                unlockLabel[0].text = string.Format(StringTable.Get("TIER_DECKSLOT_EXPAND"), pre, cur);

                // Applies only when the browsed tier is the user's current main tier. The team
                // type is the deck id's hundreds, so deck 203 gives team type 2.
                if (_updatedTier == MainSystem.user.CurrentTier / 100)
                {
                    AddUnlockItem(Menu.UnlockEnum.DeckSlot);
                    MainSystem.user.ExpandSlot((TeamType)(MainSystem.user.CurrentDeckId / 100), cur);
                }
            }
        }

        private void UpdateUnlockMiddleOpenInfo(Menu.UnlockEnum item, string menu)
        {
            NGUITools.SetActive(unlockLabel[1].transform.parent.gameObject, true);


            unlockLabel[1].text = string.Format(StringTable.Get("TIER_MODE_OPEN_1"), menu);

            if (_updatedTier == MainSystem.user.CurrentTier / 100)
            {
                AddUnlockItem(item);
            }
        }

        private void UpdateUnlockDailyMissionCountInfo()
        {
            int pre, cur;
            GameBridge.GetDailyMissionCnt(_updatedTier, out pre, out cur);
            bool hasExpandInfo = pre != cur;

            NGUITools.SetActive(unlockLabel[2].transform.parent.gameObject, hasExpandInfo);

            if (hasExpandInfo)
            {
                unlockLabel[2].text = string.Format(StringTable.Get("TIER_DAILY_MISSION_EXPAND"), pre, cur);

                if (_updatedTier == MainSystem.user.CurrentTier / 100)
                {
                    AddUnlockItem(Menu.UnlockEnum.DailyMission);
                }
            }
        }

        private void UpdateDungeonOpenInfo(Menu.UnlockEnum item, string menu)
        {
            // The dungeon row is shown only for the exact configured open tier.
            bool isOpen = _updatedTier == (int)GameBridge.Setting.DUNGEON_CONTENTS_OPEN_TIER;
            NGUITools.SetActive(unlockLabel[3].transform.parent.gameObject, isOpen);

            if (isOpen)
            {
                unlockLabel[3].text = string.Format(StringTable.Get("TIER_MODE_OPEN_1"), menu);

                if (_updatedTier == MainSystem.user.CurrentTier / 100)
                {
                    AddUnlockItem(item);
                }
            }
        }


        public void OnClickFactionDark()
        {
            if (selectFaction != 1)
            {
                selectFaction = 1;
                UpdateMyTierSelect();
            }
        }

        public void OnClickFactionLight()
        {
            if (selectFaction != 2)
            {
                selectFaction = 2;
                UpdateMyTierSelect();
            }
        }

        public override bool Close()
        {
            // Returning true without calling base.Close keeps the popup open while the direction
            // plays.
            if (directionObj != null && directionObj.IsDirection)
            {
                return true;
            }

            // The lobby direction runs only after a tier move, and receives the unlocks collected
            // while browsing.
            if (_moveType != DelayedData.TIER_MOVE.NONE)
            {
                var lobby = MainSystem.ui.Get<Lobby>();
                if (lobby)
                {
                    lobby.OnTierPopupCloseDirection(unlockList, _moveType);
                }
            }

            return base.Close();
        }

        public void OnOpenTierPopup2()
		{
            // Opens TierPopup2 for the tier currently shown.
            TierPopup2.Show(_updatedTier);
		}

        public static TierPopup Show(int _tier, bool _isRanked2v2 = false)
        {
            TierPopup popup = MainSystem.ui.main.Popup.CreatePopup<TierPopup>();
            // The mode is assigned before UpdateUI, because UpdateUI reads it.
            popup.isRanked2v2 = _isRanked2v2;
            popup.UpdateUI(_tier);
            return popup;            
        }
    }
}
