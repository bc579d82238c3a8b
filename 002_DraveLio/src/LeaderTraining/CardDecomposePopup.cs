/*
 * Builds and maintains the card decomposition list. Each owned card with a positive count gets an
 * item, and items are parked under the popup. Only items whose grade passes a bit-mask filter are
 * attached to a custom-sorted grid. Clicking an item opens a detail popup, and its decompose
 * callback updates counts, removes emptied cards, plays a reward toast, effect and sounds, raises
 * OnDecompose and refreshes the per-grade daily-limit labels. When any grade has reached its daily
 * limit, one shared coroutine field first counts down to that grade's refresh time, then polls
 * each second until the limit clears. UpdateUI must run first, because the filter, click and limit
 * paths all work on the hasCardList it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

namespace LeaderTraining
{
    internal class CardDecomposePopup : BasePopup
    {
        /// <summary>
        /// Each of these panels gets its depth set one above the parent popup's depth on every
        /// UpdateUI.
        /// </summary>
        [SerializeField]
        UIPanel[] listPanel;

        [SerializeField]
        UIGrid listGrid;

        [SerializeField]
        UISprite sprLtCoreIcon;
        [SerializeField]
        UILabel labelLtCore;

        [SerializeField]
        CardDecomposeCardItem listItem;

        [SerializeField]
        GameObject filterMenu;
        [SerializeField]
        GameObject filterCheckAll;
        [SerializeField]
        GameObject filterCheckCommon;
        [SerializeField]
        GameObject filterCheckRare;
        [SerializeField]
        GameObject filterCheckEpic;
        [SerializeField]
        GameObject filterCheckUnique;
        [SerializeField]
        GameObject filterCheckLegendary;

        /// <summary>
        /// Holds one label per grade, indexed in the COMMON, RARE, EPIC, UNIQUE, LEADER order used
        /// by UpdateUI_Limit, so it needs at least five entries.
        /// </summary>
        [SerializeField]
        UILabel[] labelHasCard;

        [SerializeField]
        UILabel labelRemainTime;
        [SerializeField]
        GameObject remainTime;

        [SerializeField]
        AudioClip decomposeOpenSound;
        [SerializeField]
        AudioClip decomposeEffectSound;

        /// <summary>
        /// Raised with the card id after each decompose reported by the detail popup, once that
        /// card's list entry has been updated.
        /// </summary>
        public event Action<int> OnDecompose;

        /// <summary>
        /// Holds every built item for an owned card, whether or not the current filter shows it.
        /// UpdateUI_Filter re-attaches items from this list, and an item leaves it only when its
        /// card count drops to zero.
        /// </summary>
        List<CardDecomposeCardItem> hasCardList = new List<CardDecomposeCardItem>();

        /// <summary>
        /// Bit mask of FILTER flags; it starts at ALL so every mapped grade is shown.
        /// </summary>
        FILTER currentFilter = FILTER.ALL;

        /// <summary>
        /// The single countdown or polling coroutine; each Start method stops whatever is stored
        /// here before replacing it.
        /// </summary>
        TordeVia.SWCoroutine coroutine;

        public void UpdateUI()
        {
            // Shows the held count of item 10101 and uses that item's resource as the icon; the
            // decompose callback refreshes the same label.
            labelLtCore.text = StringTable.GetNumber("N0", InventorySystem.Common.GetItemCount(10101));
            sprLtCoreIcon.spriteName = GameBridge.GetCommonItemProperty(10101).RESOURCE;

            for (int i = 0; i < listPanel.Length; i++)
            {
                listPanel[i].depth = parent.Depth + 1;
            }

            // Clears the grid and installs the custom comparer before any items are attached, so
            // Reposition in UpdateUI_Filter orders them through UpdateUI_Sort.
            listGrid.RemoveAllChild();
            listGrid.sorting = UIGrid.Sorting.Custom;
            listGrid.onCustomSort = UpdateUI_Sort;

            hasCardList.Clear();
            for (int i = 0, count = MainSystem.user.CardList.Count; i < count; i++)
            {
                CardData cardData = MainSystem.user.CardList.GetAt(i);
                if (cardData == null)
                    continue;

                // Cards with a zero count get no item, so only cards that can be decomposed are
                // listed.
                if (cardData.GetCount() <= 0)
                    continue;

                // Each new item starts inactive under the popup itself rather than under the grid;
                // UpdateUI_Filter later decides whether it is attached and shown.
                CardDecomposeCardItem cardDecomposeCardItem = ResourceManager.Instantiate<CardDecomposeCardItem>(listItem);
                cardDecomposeCardItem.transform.parent = transform;
                cardDecomposeCardItem.gameObject.SetActive(false);

                int trainingStep = MainSystem.user.GetTrainingStep(cardData.GetCardId());

                CardItem cardItem = cardDecomposeCardItem.GetCardItem();
                cardItem.UpdateUI(cardData.GetCardId(), 0, CardInfoEnum.LEADERTRAINING_DECOMPOSE);
                cardItem.UpdateTrainingUI(trainingStep);
                cardItem.UpdateLevelUI(cardData);
                cardItem.UpdateCountUI(cardData);
                cardItem.SetActive(true);
                cardDecomposeCardItem.UpdateUI();
                // Every item routes its click to OnClickCard, which receives the inner CardItem.
                cardItem.OnClickEvent += OnClickCard;

                hasCardList.Add(cardDecomposeCardItem);
            }

            // Filtering must follow the loop, because it is the step that moves matching items
            // into the grid and activates them.
            UpdateUI_Filter();
            UpdateUI_Limit();
        }

        private void UpdateUI_Limit()
        {
            // False means some grade has used up its daily limit, so a countdown to that grade's
            // refresh time is shown and kept running by the coroutine.
            if (!CheckDecomposeLimit())
            {
                remainTime.SetActive(true);
                // Sets the initial label text; WaitRefreshTimeImpl rewrites it on each tick.
                labelRemainTime.text = TimeUtil.GetTimeText(DecomposeLimitRefreshTime() - TimerManager.currServerTime);

                StartWaitRefreshTimeCoroutine();
            }
            else
            {
                remainTime.SetActive(false);
            }

            // The grade order here fixes which labelHasCard entry each grade writes to;
            // CheckDecomposeLimit and DecomposeLimitRefreshTime scan the same order.
            var array = new CardGradeEnum[]
            {
                CardGradeEnum.COMMON,
                CardGradeEnum.RARE,
                CardGradeEnum.EPIC,
                CardGradeEnum.UNIQUE,
                CardGradeEnum.LEADER
            };

            for (int i = 0, count = array.Length; i < count; ++i)
            {
                CardDecomposeProperty cardDecomposeProperty = GameBridge.GetCardDecomposeProperty((int)array[i]);
                UserData.CardDecomposeData decomposeData = MainSystem.user.GetDecomposeData((int)array[i]);

                // Shows the amount used over the amount allowed per day, for example "3 / 5"; a
                // grade with no decompose data shows 0 used.
                labelHasCard[i].text = string.Format("{0} / {1}", decomposeData == null ? 0 : decomposeData.Count, cardDecomposeProperty.DAY_LIMIT);
            }
        }

        /// <summary>
        /// Each grade is one bit, so filters combine with | and toggle with ^; ALL is 31, all five
        /// bits together.
        /// </summary>
        enum FILTER
        {
            NONE = 0,
            COMMON = 1 << 0,
            RARE = 1 << 1,
            EPIC = 1 << 2,
            UNIQUE = 1 << 3,
            LEGENDARY = 1 << 4,
            ALL = COMMON | RARE | EPIC | UNIQUE | LEGENDARY,
        }

        private void UpdateUI_Filter()
        {
            // Detaches every current grid child first, so the grid holds only what this pass
            // attaches.
            while (listGrid.GetChildList().Count > 0)
            {
                listGrid.GetChild(0).parent = null;
            }

            for (int i = 0, count = hasCardList.Count; i < count; ++i)
            {
                hasCardList[i].transform.parent = transform;
                hasCardList[i].gameObject.SetActive(false);

                // Grades 1, 2, 3, 8 and 9 map to a filter bit. Any other grade keeps NONE, and
                // because (mask & NONE) == NONE always holds, such cards are shown under every
                // filter, even when the mask is empty.
                FILTER check = FILTER.NONE;
                switch (hasCardList[i].GetCardItem().Grade)
                {
                    case 1: check = FILTER.COMMON; break;
                    case 2: check = FILTER.RARE; break;
                    case 3: check = FILTER.EPIC; break;
                    case 8: check = FILTER.UNIQUE; break;
                    case 9: check = FILTER.LEGENDARY; break;
                }
                // A card passes when its grade bit is set in the mask. For example, mask
                // COMMON|EPIC (5) with check RARE (2) gives 0, which is not 2, so the card stays
                // hidden.
                if ((currentFilter & check) == check)
                {
                    Util.SetDefaultAttach(listGrid.gameObject, hasCardList[i].gameObject);
                    hasCardList[i].gameObject.SetActive(true);
                }
            }

            // Re-lays out the grid with the custom sort and scrolls the list back to its start.
            listGrid.Reposition();
            listGrid.GetComponentInParent<UIScrollView>().ResetPosition();
        }

        /// <summary>
        /// Grid comparer: both transforms are expected to carry a CardDecomposeCardItem, and the
        /// ordering is delegated to CardDecomposeCardItem.CompareTo.
        /// </summary>
        public static int UpdateUI_Sort(Transform left, Transform right)
        {
            var leftItems = left.GetComponent<CardDecomposeCardItem>();
            var rightItems = right.GetComponent<CardDecomposeCardItem>();

            return CardDecomposeCardItem.CompareTo(leftItems, rightItems);
        }

        private void UpdateUI_FilterCheck(FILTER filter, GameObject check)
        {
            // A check mark shows when all bits of its filter are set, so the ALL mark appears only
            // when all five grade bits are on.
            var newIsActive = (currentFilter & filter) == filter;
            // SetActive is called only when the state actually changes.
            if (check.activeSelf != newIsActive)
            {
                check.SetActive(newIsActive);
            }
        }

        public override bool Close()
        {
            // While the menu's reward effect is playing, this reports true but leaves the popup
            // open; base.Close runs only after the effect is done.
            if (MainSystem.ui.main.Menu.isShowRewardEffect)
                return true;

            return base.Close();
        }

        public void OnClickCard(CardItem cardItem)
        {
            // Decompose data is read once at click time and handed to the detail popup together
            // with the card.
            UserData.CardDecomposeData decomposeData = MainSystem.user.GetDecomposeData(cardItem.Grade);

            CardDecomposeDetailPopup instance = MainSystem.ui.main.Popup.CreatePopup<CardDecomposeDetailPopup>();
            // The handler is attached before the detail popup's UpdateUI runs; it receives the
            // decomposed card id and how many copies were decomposed.
            instance.OnDecompose += (int cardID, int decomposeCount) =>
            {
                {
                    var cardDecomposeProperties = GameBridge.GetCardDecomposeProperty(cardItem.Grade);
                    // The toast amount is copies times the grade's GET_ITEM_COUNT; for example, 3
                    // copies at 5 each reports 15 of item 10101.
                    ToastItemEx toast = MainSystem.ui.main.Popup.CreateToastEx(string.Format(StringTable.Get("LEADER_TRAINING_MSG_2"), StringTable.Get(string.Format("ITEM_NAME_{0}", 10101)), decomposeCount * cardDecomposeProperties.GET_ITEM_COUNT.Value));
                    GameObject sprite = toast.Update_Goods(GameBridge.GetCommonItemProperty(10101).RESOURCE);
                    // The open sound plays at once on the toast. The effect sound is delayed 2
                    // seconds on the menu, matching the 2-second reward effect that flies a copy
                    // of the toast's goods sprite to the core icon's collider.
                    SWCoroutineManager.StartSWCoroutine(toast, PlaySound(decomposeOpenSound), null);

                    MainSystem.ui.main.Menu.ShowRewardEffect(Util.ToFloating(Util.ToCopy(sprite)), sprLtCoreIcon.GetComponent<BoxCollider2D>(), 2f);
                    SWCoroutineManager.StartSWCoroutine(MainSystem.ui.main.Menu, PlaySound(decomposeEffectSound, 2), null);
                }

                for (int i = 0, count = hasCardList.Count; i < count; ++i)
                {
                    if (hasCardList[i].GetCardItem().CardId == cardID)
                    {
                        CardData cardData = MainSystem.user.CardList.Get(cardID);

                        // Updates the shown count from the user's card list, which is expected to
                        // already reflect the decompose.
                        hasCardList[i].GetCardItem().UpdateCountUI(cardData.GetCount());

                        // A card with copies left stays in the list; only when its count reaches
                        // zero is its item detached and dropped.
                        if (cardData.GetCount() > 0)
                            break;

                        hasCardList[i].transform.parent = null;
                        hasCardList[i].gameObject.SetActive(false);
                        // The loop breaks right after RemoveAt, so the count cached at loop start
                        // is never used against the shortened list.
                        hasCardList.RemoveAt(i);
                        listGrid.Reposition();
                        // UpdatePosition keeps the current scroll offset here, whereas the filter
                        // path uses ResetPosition.
                        listGrid.GetComponentInParent<UIScrollView>().UpdatePosition();
                        break;
                    }
                }

                if (OnDecompose != null)
                    OnDecompose(cardID);

                labelLtCore.text = StringTable.GetNumber("N0", InventorySystem.Common.GetItemCount(10101));

                // Re-evaluates the daily limits, which can start the refresh countdown if this
                // decompose used up a grade's allowance.
                UpdateUI_Limit();
            };
            instance.UpdateUI(cardItem, decomposeData);
        }

        public void OnClickFilter()
        {
            // Only toggles the filter menu's visibility; filters are applied through the OnClick
            // handlers below.
            filterMenu.SetActive(!filterMenu.activeSelf);
        }

        public void OnClickAll()
        {
            // ALL works as a toggle: from any partial mask it selects every grade, and from ALL it
            // clears the mask to NONE. Every check mark is then refreshed.
            currentFilter = currentFilter != FILTER.ALL ? FILTER.ALL : 0;

            UpdateUI_FilterCheck(FILTER.ALL, filterCheckAll);
            UpdateUI_FilterCheck(FILTER.COMMON, filterCheckCommon);
            UpdateUI_FilterCheck(FILTER.RARE, filterCheckRare);
            UpdateUI_FilterCheck(FILTER.EPIC, filterCheckEpic);
            UpdateUI_FilterCheck(FILTER.UNIQUE, filterCheckUnique);
            UpdateUI_FilterCheck(FILTER.LEGENDARY, filterCheckLegendary);

            UpdateUI_Filter();
        }

        public void OnClickCommon()
        {
            // XOR flips only this grade's bit; the ALL mark is refreshed too because it depends on
            // all five bits.
            currentFilter ^= FILTER.COMMON;

            UpdateUI_FilterCheck(FILTER.ALL, filterCheckAll);
            UpdateUI_FilterCheck(FILTER.COMMON, filterCheckCommon);

            UpdateUI_Filter();
        }

        public void OnClickRare()
        {
            currentFilter ^= FILTER.RARE;

            UpdateUI_FilterCheck(FILTER.ALL, filterCheckAll);
            UpdateUI_FilterCheck(FILTER.RARE, filterCheckRare);

            UpdateUI_Filter();
        }

        public void OnClickEpic()
        {
            currentFilter ^= FILTER.EPIC;

            UpdateUI_FilterCheck(FILTER.ALL, filterCheckAll);
            UpdateUI_FilterCheck(FILTER.EPIC, filterCheckEpic);

            UpdateUI_Filter();
        }

        public void OnClickUnique()
        {
            currentFilter ^= FILTER.UNIQUE;

            UpdateUI_FilterCheck(FILTER.ALL, filterCheckAll);
            UpdateUI_FilterCheck(FILTER.UNIQUE, filterCheckUnique);

            UpdateUI_Filter();
        }

        public void OnClickLegendary()
        {
            currentFilter ^= FILTER.LEGENDARY;

            UpdateUI_FilterCheck(FILTER.ALL, filterCheckAll);
            UpdateUI_FilterCheck(FILTER.LEGENDARY, filterCheckLegendary);

            UpdateUI_Filter();
        }

        /// <summary>
        /// Returns false as soon as any grade's used count reaches its DAY_LIMIT; for example,
        /// limit 5 and count 5 gives 0, which blocks. Grades with no decompose data are skipped,
        /// and true means every grade has room left.
        /// </summary>
        private bool CheckDecomposeLimit()
        {
            var array = new CardGradeEnum[]
            {
                CardGradeEnum.COMMON,
                CardGradeEnum.RARE,
                CardGradeEnum.EPIC,
                CardGradeEnum.UNIQUE,
                CardGradeEnum.LEADER
            };

            for (int i = 0, count = array.Length; i < count; ++i)
            {
                CardDecomposeProperty cardDecomposeProperty = GameBridge.GetCardDecomposeProperty((int)array[i]);
                UserData.CardDecomposeData decomposeData = MainSystem.user.GetDecomposeData((int)array[i]);

                if (decomposeData == null)
                    continue;

                if ((int)cardDecomposeProperty.DAY_LIMIT - decomposeData.Count <= 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the refresh time of the first grade found at its limit, scanning the same order
        /// as CheckDecomposeLimit. When no grade is at its limit, the current server time is
        /// returned so the remaining time is zero.
        /// </summary>
        private long DecomposeLimitRefreshTime()
        {
            var array = new CardGradeEnum[]
            {
                CardGradeEnum.COMMON,
                CardGradeEnum.RARE,
                CardGradeEnum.EPIC,
                CardGradeEnum.UNIQUE,
                CardGradeEnum.LEADER
            };

            for (int i = 0, count = array.Length; i < count; ++i)
            {
                CardDecomposeProperty cardDecomposeProperty = GameBridge.GetCardDecomposeProperty((int)array[i]);
                UserData.CardDecomposeData decomposeData = MainSystem.user.GetDecomposeData((int)array[i]);

                if (decomposeData == null)
                    continue;

                if ((int)cardDecomposeProperty.DAY_LIMIT - decomposeData.Count <= 0)
                    return decomposeData.RefreshTime;
            }

            return TimerManager.currServerTime;
        }

        /// <summary>
        /// Both Start methods share the coroutine field, so at most one of polling and countdown is
        /// tracked at a time.
        /// </summary>
        private void StartCheckUpdateCoroutine()
        {
            ClearCoroutine();
            coroutine = SWCoroutineManager.StartSWCoroutine(this, CheckUpdateImpl(), null);
        }

        private void StartWaitRefreshTimeCoroutine()
        {
            ClearCoroutine();
            coroutine = SWCoroutineManager.StartSWCoroutine(this, WaitRefreshTimeImpl(), null);
        }

        private void ClearCoroutine()
        {
            if (coroutine != null)
                SWCoroutineManager.StopSWCoroutine(this, coroutine);
        }

        private IEnumerator CheckUpdateImpl()
        {
            // Polls once a second until every grade is under its limit again, then updates the
            // limit UI, which now hides the remaining-time display.
            while (!CheckDecomposeLimit())
            {
                yield return MainSystem.WaitSceneCoroutine(1f);
            }

            UpdateUI_Limit();
            ClearCoroutine();
        }

        private IEnumerator WaitRefreshTimeImpl()
        {
            // This local remainTime shadows the remainTime GameObject field; it holds the seconds
            // left until the refresh.
            long refreshTime = DecomposeLimitRefreshTime();
            long remainTime = (refreshTime) - TimerManager.currServerTime;
            while (remainTime > 0f)
            {
                // The label shows the full remaining time before the divisions below reduce the
                // local to whole hours.
                labelRemainTime.text = TimeUtil.GetTimeText(remainTime);

                // Splits the seconds into second, minute and hour-of-day parts. remainTime itself
                // is divided down to whole hours here and recomputed from server time at the end
                // of the loop.
                long second = remainTime % 60;
                long minute = (remainTime /= 60) % 60;
                long hour = (remainTime /= 60) % 24;

                // With a day or more left, the wait runs to the next whole hour; with under a day
                // but an hour or more, to the next whole minute; otherwise it ticks each second.
                // For example, 90061 s gives second 1, minute 1, hour 1 and 25 whole hours, so 25
                // / 24 = 1 and the wait is 1 + 60 = 61 s, leaving 90000 s.
                if ((remainTime / 24) > 0)
                {
                    float delay = second + (minute * 60);
                    yield return MainSystem.WaitSceneCoroutine(delay);
                }
                else if (hour > 0)
                {
                    yield return MainSystem.WaitSceneCoroutine(second);
                }
                else
                {
                    yield return MainSystem.WaitSceneCoroutine(1f);
                }

                remainTime = (refreshTime) - TimerManager.currServerTime;
            }

            // Once the refresh time passes, asks the menu to refresh and switches to polling until
            // the user data shows the limits cleared.
            MainSystem.ui.main.Menu.RefreshInfo();
            StartCheckUpdateCoroutine();

            yield return null;
        }

        private IEnumerator PlaySound(AudioClip audio, float delay = 0f)
        {
            // Waits the given delay, zero by default, then plays the clip once as a 2D sound.
            yield return SWCoroutineManager.WaitForSeconds(delay);
            AudioManager.PlaySFX2D(audio, AudioLoopType.NonLoop);
        }
    }
}
