/*
 * Lists the current and upcoming probability chart periods for a shop pack, one row per period
 * with that chart's cards. CardPackProbSchedulePopup.UpdateUI(LocalProductData) fetches the
 * correction data and places the charts end to end from start_time using each chart's
 * update_frequency. It skips periods that are already over, creates a CardPackProbScheduleItem for
 * each remaining period and orders the rows by chart number. Each item shows a countdown or a
 * progress marker and keeps one timer coroutine at a time. When a running period ends, the item
 * calls the popup's parameterless UpdateUI, which rebuilds the list from the cached product.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;


namespace ShopUI
{
    public class CardPackProbScheduleItem : MonoBehaviour, System.IComparable<CardPackProbScheduleItem>
    {
        [SerializeField] private UILabel labelOrder;
        [SerializeField] private UILabel labelTime;
        [SerializeField] private CardItem listItem;
        [SerializeField] private UIGrid listGrid;
        [SerializeField] private UISprite sprProgress;

        private WWWResponse.Shop.SpecificCorrection.UpdateChartList data;
        private CardPackProbSchedulePopup parentPopup;

        /// <summary>
        /// Period bounds in server-time seconds, computed by the popup from start_time and the
        /// earlier charts' frequencies.
        /// </summary>
        private long beginTime;
        private long endTime;

        private SWCoroutine coroutine;

        /// <summary>
        /// Chooses one of three states by comparing the server time with the bounds. Before
        /// beginTime it shows a countdown and starts the countdown coroutine. After endTime it
        /// shows only the label. In between it shows the progress sprite and waits for the period
        /// to end.
        /// </summary>
        public void UpdateUI(CardPackProbSchedulePopup popup, int packId, WWWResponse.Shop.SpecificCorrection.UpdateChartList chartData, long beginTime, long endTime)
        {
            this.data = chartData;
            this.parentPopup = popup;

            this.beginTime = beginTime;
            this.endTime = endTime;

            if(labelOrder != null)
            {
                labelOrder.text = string.Format(StringTable.Get("CARD_INFO_SCHEDULE_POPUP_CHART"), chartData.update_chart);
            }

            if(sprProgress != null)
            {
                sprProgress.gameObject.SetActive(false);
            }

            // 진행 예정
            if(TimerManager.currServerTime < beginTime)
            {
                if(labelTime != null)
                {
                    labelTime.text = string.Format(StringTable.Get("CARD_INFO_SCHEDULE_POPUP_PREARRANGED"), TimeUtil.GetTimeText(beginTime - TimerManager.currServerTime));
                }
                StartUpdateTimeCoroutine();
            }
            // 기간 종료
            else if(TimerManager.currServerTime > endTime)
            {
                if(labelTime != null)
                {
                    labelTime.text = StringTable.Get("CARD_INFO_SCHEDULE_POPUP_PROGRESS");
                }
            }
            // 진행 중
            else
            {
                if(labelTime != null)
                {
                    labelTime.text = StringTable.Get("CARD_INFO_SCHEDULE_POPUP_PROGRESS");
                }

                StartCheckEndCoroutine();

                if (sprProgress != null)
                {
                    sprProgress.gameObject.SetActive(true);
                }
            }

            if (listItem != null && listGrid != null)
            {
                listGrid.RemoveAllChild();

                for (int i = 0, cachedCount = chartData.cards.Length; i < cachedCount; ++i)
                {
                    CardItem cardItem = ResourceManager.Instantiate<CardItem>(listItem);
                    Util.SetDefaultAttach(listGrid.gameObject, cardItem.gameObject);

                    // A card is locked when its unlock tier is above the pack's tier. Lock state
                    // and the click handler are applied only when the pack property is found.
                    cardItem.UpdateUI(chartData.cards[i], 0, CardInfoEnum.LOCK_TIER);
                    PackProperty packProp = GameBridge.GetPack(packId);
                    if (packProp != null)
                    {
                        bool isLock = cardItem.UnlockTier > packProp.PACK_TIER;
                        cardItem.UpdateLockUI(isLock);
                        cardItem.UpdateGrayUI(false, true);
                        cardItem.UpdateGrayLeaderUI(false);
                        cardItem.OnClickEvent += OnClickCardItem;
                    }
                }

                listGrid.Reposition();
            }
        }

        /// <summary>
        /// Orders rows by chart number for the popup's itemList.Sort.
        /// </summary>
        public int CompareTo(CardPackProbScheduleItem _other)
        {
            return this.data.update_chart.CompareTo(_other.data.update_chart);
        }

        private IEnumerator CheckEndImpl()
        {
            // Waits out the remaining seconds, e.g. an end 100 s away waits 100 s. An end already
            // passed continues at once.
            long endSec = endTime - TimerManager.currServerTime;

            if(endSec > 0f)
            {
                yield return MainSystem.WaitSceneCoroutine(endSec);
            }

            if(parentPopup != null)
            {
                // The rebuild drops this period because its end time has now passed.
                parentPopup.UpdateUI();
            }

            ClearCoroutine();
        }

        // GetClockTime 함수 참고(TimerManager)
        private IEnumerator UpdateTimeImpl()
        {
            // Waits until the next unit boundary before each label refresh. With more than a day
            // left, it waits to the next hour; with hours left, to the next minute; otherwise one
            // second. Example: 90061 s gives sec 1, min 1, hour 1, day 1, so it waits 61 s.
            // targetSec is divided in place, so it is read from the server time again after each
            // wait.
            long targetSec = beginTime - TimerManager.currServerTime;

            while(targetSec > 0f)
            {
                long sec = targetSec % 60;
                long min = (targetSec /= 60) % 60;
                long hour = (targetSec /= 60) % 24;
                long day = targetSec / 24;

                if(day > 0)
                {
                    yield return MainSystem.WaitSceneCoroutine(sec + min * 60);
                }
                else if(hour > 0)
                {
                    yield return MainSystem.WaitSceneCoroutine(sec);
                }
                else
                {
                    yield return MainSystem.WaitSceneCoroutine(1f);
                }

                targetSec = beginTime - TimerManager.currServerTime;


                labelTime.text = string.Format(StringTable.Get("CARD_INFO_SCHEDULE_POPUP_PREARRANGED"), TimeUtil.GetTimeText(targetSec));
            }

            // After the countdown reaches zero, the label switches to the progress text.
            labelTime.text = StringTable.Get("CARD_INFO_SCHEDULE_POPUP_PROGRESS");
            ClearCoroutine();

            yield return null;
        }

        private void StartCheckEndCoroutine()
        {
            // Each start stops the previous coroutine first, so an item never runs both timers.
            ClearCoroutine();

            this.coroutine = SWCoroutineManager.StartSWCoroutine(this, CheckEndImpl(), null);
        }

        private void StartUpdateTimeCoroutine()
        {
            ClearCoroutine();

            this.coroutine = SWCoroutineManager.StartSWCoroutine(this, UpdateTimeImpl(), null);
        }

        private void ClearCoroutine()
        {
            if(coroutine != null)
            {
                SWCoroutineManager.StopSWCoroutine(this, coroutine);
            }
        }

        void OnDestroy()
        {
            ClearCoroutine();
        }

        void OnClickCardItem(CardItem cardItem)
        {
            CardInfoPopup.Show(cardItem.CardId, CardInfoEnum.SHOP_CARDINFO);
        }
    }

    public class CardPackProbSchedulePopup : BasePopup
    {
        [SerializeField] private UIPanel listPanel;

        [SerializeField] private CardPackProbScheduleItem listItem;
        [SerializeField] private UIGrid listGrid;
        List<CardPackProbScheduleItem> itemList = new List<CardPackProbScheduleItem>();

        LocalProductData cachedProbProduct;

        public void UpdateUI(LocalProductData productData)
        {
            // Returns without changing the list when the product or any serialized reference is
            // missing, or when the shop has no correction data for the product.
            if(productData == null || 
                listPanel == null || listItem == null || listGrid == null)
            {
                return;
            }

            WWWResponse.Shop.SpecificCorrection probInfo = MainSystem.shop.GetSpecificCorrection(productData.ProductValue);
            if (probInfo == null)
            {
                return;
            }

            cachedProbProduct = productData;
            // One depth above the parent popup so the list draws over it.
            listPanel.depth = parent.Depth + 1;

            listGrid.RemoveAllChild();
            itemList.Clear();

            int checkTime = 0;

            for (int i = 0, cachedCount = probInfo.update_chart_list.Length; i < cachedCount; ++i)
            {
                WWWResponse.Shop.SpecificCorrection.UpdateChartList chartItem = probInfo.update_chart_list[i];
                if (chartItem == null)
                {
                    continue;
                }

                // Periods follow one another. Example: start_time 1000 and frequencies 600 and 600
                // give 1000–1600 and 1600–2200, and at server time 1700 the first is skipped. A
                // null entry is skipped and adds no time.
                long beginTime = probInfo.start_time + checkTime;
                long endTime = beginTime + chartItem.update_frequency;
                checkTime = checkTime + chartItem.update_frequency;

                // 이미 기간이 종료된 것은 보여주지 않음
                if(endTime <= TimerManager.currServerTime)
                {
                    continue;
                }

                CardPackProbScheduleItem item = ResourceManager.Instantiate<CardPackProbScheduleItem>(listItem);
                item.transform.parent = listGrid.transform;
                item.transform.localScale = Vector3.one;
                item.UpdateUI(this, productData.ProductValue, chartItem, beginTime, endTime);

                itemList.Add(item);
            }

            // Sibling indexes are set after sorting so the grid's child order matches chart order
            // when it repositions.
            itemList.Sort();

            for(int i = 0; i < itemList.Count; ++i)
            {
                itemList[i].transform.SetSiblingIndex(i);
            }

            listGrid.Reposition();
        }

        /// <summary>
        /// Called by items when a running period ends, to rebuild from the last product passed in.
        /// </summary>
        public void UpdateUI()
        {
            UpdateUI(cachedProbProduct);
        }
    }
}
