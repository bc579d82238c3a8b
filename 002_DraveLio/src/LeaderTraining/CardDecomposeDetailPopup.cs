/*
 * Shows one card's decomposition choice: how many copies to break down, how many are allowed, and
 * how much reward item that yields. The allowance is today's remaining uses for the card's grade,
 * capped by the copies owned. UpdateUI sets the fields that the slider, labels and buttons read,
 * so it runs before any handler. Confirming sends the count to the server, writes back the
 * returned quantities, raises OnDecompose and closes the popup. When the allowance is used up, one
 * coroutine counts down to the refresh time, then a second polls until uses reopen and reruns
 * UpdateUI.
 */
using System;
using System.Collections;
using TordeVia;
using UnityEngine;

namespace LeaderTraining
{
    class CardDecomposeDetailPopup : BasePopup
    {
        [SerializeField]
        UILabel labelName;

        [SerializeField]
        UISprite sprItemIcon;

        [SerializeField]
        UILabel labelItemCount;

        CardItem cardItem;

        [SerializeField]
        Transform cardParent;
        [SerializeField]
        CardItem cardPrefab;

        [SerializeField]
        UISlider sliderCount;

        [SerializeField]
        UIButton btnIncCount;

        [SerializeField]
        UIButton btnDecCount;

        [SerializeField]
        UIButton btnDecompose;

        [SerializeField]
        UILabel labelSelectCount;

        [SerializeField]
        UILabel labelRemainCount;

        [SerializeField]
        UILabel labelRemainTime;

        [SerializeField]
        GameObject disableDecompose;

        CardDecomposeProperty decomposeProperty;
        UserData.CardDecomposeData decomposeData;
        /// <summary>
        /// Raised after a successful decomposition with the card id and the number of copies
        /// decomposed.
        /// </summary>
        public event Action<int, int> OnDecompose;

        SWCoroutine coroutine;

        /// <summary>
        /// Upper bound for the selection, the smaller of copies owned and uses left today.
        /// </summary>
        private int canDecomposeCardCount;
        /// <summary>
        /// Selection derived from the slider in OnValueChange; this is the count OnClickDecompose
        /// sends.
        /// </summary>
        private int selectDecomposeCardCount;

        /// <summary>
        /// Stops a pending countdown or poll so it does not outlive the popup.
        /// </summary>
        private void OnDestroy()
        {
            ClearCoroutine();
        }

        public void UpdateUI(CardItem cardItem, UserData.CardDecomposeData decomposeData)
        {
            this.decomposeProperty = GameBridge.GetCardDecomposeProperty(cardItem.Grade);
            this.decomposeData = decomposeData;
            // With no stored data nothing counts as used, so a DAY_LIMIT of 10 with 7 used leaves
            // 3.
            int remainCount = decomposeProperty.DAY_LIMIT - (decomposeData != null ? decomposeData.Count : 0);

            //분해 가능 회수가 1이하일 때 or 보유카드가 1이하일 때
            if (remainCount <= 1 || cardItem.Count <= 1)
            {
                sliderCount.enabled = false;
                btnIncCount.enabled = false;
                btnIncCount.SetState(UIButtonColor.State.Disabled, true);
                btnDecCount.enabled = false;
                btnDecCount.SetState(UIButtonColor.State.Disabled, true);
                //분해 가능 회수가 0일 때라면
                if(remainCount <= 0)
                {
                    btnDecompose.enabled = false;
                    btnDecompose.SetState(UIButtonColor.State.Disabled, true);
                    disableDecompose.SetActive(true);

                    // Nothing can be decomposed now, so wait for the refresh time before
                    // rechecking.
                    StartWaitRefreshTimeCoroutine();
                }
                else
                {
                    btnDecompose.enabled = true;
                    btnDecompose.SetState(UIButtonColor.State.Normal, true);
                    disableDecompose.SetActive(false);
                }
            }
            else
            {
                sliderCount.enabled = true;
                btnIncCount.enabled = true;
                btnIncCount.SetState(UIButtonColor.State.Normal, true);
                btnDecCount.enabled = true;
                btnDecCount.SetState(UIButtonColor.State.Normal, true);

                btnDecompose.enabled = true;
                btnDecompose.SetState(UIButtonColor.State.Normal, true);
                disableDecompose.SetActive(false); 
            }

            CommonItemProperty property = GameBridge.GetCommonItemProperty(decomposeProperty.GET_ITEM_ID);
            sprItemIcon.spriteName = property.RESOURCE;

            CardData card = MainSystem.user.GetCard(cardItem.CardId);
            CardProperty cardProperty = GameBridge.GetCardProperty(cardItem.CardId);
            labelName.text = StringTable.GetCardName(cardItem.CardId);
            int step = MainSystem.user.GetTrainingStep(card.GetCardId());

            // The popup builds its own card view from the passed item's id and stores it in
            // cardItem, so later reads use this new view.
            this.cardItem = ResourceManager.Instantiate(cardPrefab);
            this.cardItem.transform.parent = cardParent;
            this.cardItem.transform.localPosition = Vector3.zero;
            this.cardItem.transform.localScale = Vector3.one;
            this.cardItem.UpdateUI(cardItem.CardId, 0, CardInfoEnum.LEADERTRAINING_DECOMPOSE);
            this.cardItem.UpdateLevelUI(card);
            this.cardItem.UpdateTrainingUI(step);
            this.cardItem.UpdateCountUI(card);
            this.cardItem.SetActive(true);

            // Example: 5 copies owned and 3 uses left gives 3; the value is 0 when no uses are
            // left.
            canDecomposeCardCount = (int)MathExtension.Min(cardItem.Count, remainCount);
            selectDecomposeCardCount = 0;
            UpdateUI_Slider();
        }

        public void UpdateUI_Slider()
        {
            // Gives one slider step per selectable count; setting the value to 0 and calling
            // OnValueChange selects a single copy and refreshes the labels.
            sliderCount.numberOfSteps = canDecomposeCardCount;
            sliderCount.value = 0;
            OnValueChange();
        }

        public override bool Close()
        {
            return base.Close();
        }

        public void OnClickDecompose()
        {
            // The quantities taken before the request are kept only for the log sent after
            // success.
            int beforeCardQty = 0;
            var cardData = MainSystem.user.CardList.Get(cardItem.CardId);
            if (cardData != null)
            {
                beforeCardQty = cardData.GetCount();
            }

            int beforeLtCoreQty = InventorySystem.Common.GetItemCount(10101);

            WWWHelper.GetLtCore(cardItem.CardId, selectDecomposeCardCount, (WWWResponse.GetLtCore response) =>
            {
                // Returning false on an unsuccessful response leaves all local state unchanged.
                if (WWWError.IsSuccess(response) == false)
                {
                    return false;
                }

                if (cardData != null)
                {
                    // The server's quantities overwrite the local ones rather than being
                    // recomputed.
                    cardData.SetCount(response.after_card_qty);
                }

                InventorySystem.Common.SetItem
                (
                    response.item_id,
                    response.after_lt_core_qty
                );

                for (int i = 0, max = response.card_decompose_info.Length; i < max; i++)
                {
                    // Each returned grade record replaces the stored decompose data, so the
                    // per-grade counts built below already reflect this decomposition.
                    MainSystem.user.SetDecomposeData(response.card_decompose_info[i]);
                }
                OnDecompose?.Invoke(cardItem.CardId, selectDecomposeCardCount);

                // The popup closes before logging; the rest of the callback still reads this
                // popup's fields.
                Close();

                // Collects the uses left for each of the five grades, as DAY_LIMIT minus used, for
                // the log.
                ListMap<int, int> decomposeCounts = new ListMap<int, int>();
                CardGradeEnum[] grades = new CardGradeEnum[]
                {
                    CardGradeEnum.COMMON,
                    CardGradeEnum.RARE,
                    CardGradeEnum.EPIC,
                    CardGradeEnum.UNIQUE,
                    CardGradeEnum.LEADER,
                };
                for (int i = 0, max = grades.Length; i < max; i++)
                {
                    CardDecomposeProperty property = GameBridge.GetCardDecomposeProperty((int)grades[i]);
                    UserData.CardDecomposeData decomposeData = MainSystem.user.GetDecomposeData((int)grades[i]);

                    decomposeCounts.Add((int)grades[i], property.DAY_LIMIT - (decomposeData != null ? decomposeData.Count : 0));
                }

                NMLogSender.CardDecompose(cardItem.CardId, beforeCardQty, selectDecomposeCardCount, response.after_card_qty, decomposeCounts, response.item_id, beforeLtCoreQty, response.added_lt_core, response.after_lt_core_qty);

                return true;
            });
        }

        public void OnClickInfo()
        {
            var popup = CardInfoPopup.Show(cardItem.CardId, CardInfoEnum.LEADERTRAINING_DECOMPOSE);
            popup.UpdateTrainingInfo(true);
        }

        public void OnClickIncCount()
        {
            // With 3 steps the increment is 0.5. These buttons are enabled only when both the
            // copies owned and the uses left are at least 2, so the step count is above 1 here.
            sliderCount.value += (float)(1.0 / (sliderCount.numberOfSteps - 1));
        }

        public void OnClickDecCount()
        {
            sliderCount.value -= (float)(1.0 / (sliderCount.numberOfSteps - 1));
        }

        public void OnValueChange()
        {
            // Maps the slider's 0 to 1 onto 1 to canDecomposeCardCount. With 3 allowed, 0.5 gives
            // round(1)+1 = 2 and 1.0 gives 3; the Min caps the result, so with 0 allowed it is 0.
            selectDecomposeCardCount = (int)MathExtension.Min(canDecomposeCardCount, Mathf.RoundToInt(sliderCount.value * (canDecomposeCardCount - 1)) + 1);
            // Checks the daily allowance rather than canDecomposeCardCount, so the limit message
            // appears only when uses are gone, not when copies run out.
            if(decomposeProperty.DAY_LIMIT - (decomposeData != null ? decomposeData.Count : 0) <= 0)
            {
                labelSelectCount.text = StringTable.Get("CARD_DECOMPOSE_LIMIT");
                labelRemainCount.gameObject.SetActive(false);
            }
            else
            {
                labelSelectCount.text = string.Format(StringTable.Get("CARD_DECOMPOSE_SELECT"), selectDecomposeCardCount);
                labelRemainCount.gameObject.SetActive(true);
                labelRemainCount.text = string.Format(StringTable.Get("CARD_DECOMPOSE_CAN_COUNT"), canDecomposeCardCount);
            }
            // The reward preview is the selected copies times the per-copy item count from the
            // grade's decompose property.
            labelItemCount.text = StringTable.GetNumber("N0", selectDecomposeCardCount * decomposeProperty.GET_ITEM_COUNT);
        }

        private void StartCheckUpdateCoroutine()
        {
            // Each start first stops the previous coroutine, so the countdown and the poll never
            // run together.
            ClearCoroutine();
            coroutine = SWCoroutineManager.StartSWCoroutine(this, CheckUpdateImpl());
        }

        private void StartWaitRefreshTimeCoroutine()
        {
            ClearCoroutine();
            coroutine = SWCoroutineManager.StartSWCoroutine(this, WaitRefreshTimeImpl());
        }

        private void ClearCoroutine()
        {
            // Stops the stored coroutine if one was ever started; the field keeps its value
            // afterwards.
            if(coroutine != null)
            {
                SWCoroutineManager.StopSWCoroutine(this, coroutine);
            }
        }

        IEnumerator CheckUpdateImpl()
        {
            // The assignment inside the condition rereads decomposeData from the user's data on
            // every pass, so the loop ends, checking once per second, as soon as the grade has
            // uses left.
            while (decomposeProperty.DAY_LIMIT - ((decomposeData = MainSystem.user.GetDecomposeData(cardItem.Grade)) != null ? decomposeData.Count : 0) <= 0)
            {
                yield return MainSystem.WaitSceneCoroutine(1);
            }
            // Rebuilds the whole popup state with the fresh data.
            UpdateUI(cardItem, decomposeData);
            ClearCoroutine();
        }

        IEnumerator WaitRefreshTimeImpl()
        {
            // With no stored data the refresh time is now, so the wait loop is skipped.
            long refreshTime = decomposeData == null ? TimerManager.currServerTime : decomposeData.RefreshTime;

            long totalTime = refreshTime - TimerManager.currServerTime;
            while (totalTime > 0)
            {
                // The divisions also shrink totalTime, which is recomputed from the server time at
                // the end of each pass.
                long sec = totalTime % 60;
                long min = (totalTime /= 60) % 60;
                long hour = (totalTime /= 60) % 24;
                long day = totalTime / 24;
                // Waits in coarser steps while far away. Over a day it waits to the next hour
                // boundary, over an hour to the next minute, otherwise one second. Example: 3725 s
                // is 1 h 2 min 5 s, so it waits 5 s.
                if (day > 0)
                    yield return MainSystem.WaitSceneCoroutine(sec + (min * 60));
                else if (hour > 0)
                    yield return MainSystem.WaitSceneCoroutine(sec);
                else
                    yield return MainSystem.WaitSceneCoroutine(1);
                totalTime = refreshTime - TimerManager.currServerTime;
            }
            // Once the refresh time passes, the menu's info is refreshed and polling starts until
            // the new allowance shows up in the user data.
            MainSystem.ui.main.Menu.RefreshInfo();
            StartCheckUpdateCoroutine();
            yield return null;
        }
    }
}
