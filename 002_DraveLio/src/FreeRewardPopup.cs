/*
 * Runs the free reward popup. It lays out one FreeRewardItem per reward row for the user's tier
 * and asks the server for the free pack. On success it plays a roulette that stops on the won
 * reward, then hands off to the reward UI. The server callback updates reward data, schedules the
 * next free pack notification, logs the result and applies resources, while a failed request
 * closes the popup. RewardProc locks camera events and the back button for the whole animation and
 * releases them before closing.
 */
using Fenreto;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreeRewardPopup : BasePopup
{
    [SerializeField]
    private FreeRewardItem itemPrefab = null;
    [SerializeField]
    private UITable table = null;
    [SerializeField]
    GameObject effectPrefab = null;
    [SerializeField]
    private AudioClip rotateSfx;
    [SerializeField]
    private AudioClip fixSfx;

    private int userTier = -1;

    private List<FreeRewardItem> items = new List<FreeRewardItem>();

    public override void Start()
    {
        base.Start();
        // Tier -1 is used when the user has no RewardData.
        userTier = -1;
        if (MainSystem.user.RewardData != null) userTier = MainSystem.user.RewardData.freeReward.tier;

        List<RewardData.BattleFree> rewards = GameBridge.GetRewardBattleFreeList(userTier);
        // Cells are added in list order, and RewardProc treats targetIndex as an index into this
        // items list.
        for (int i = 0; i < rewards.Count; i++)
        {
            var itemInstance = ResourceManager.Instantiate(itemPrefab);
            itemInstance.transform.parent = table.transform;
            itemInstance.transform.localPosition = Vector3.zero;
            itemInstance.transform.localScale = Vector3.one;

            itemInstance.SetData(rewards[i].ITEM_TYPE, rewards[i].ITEM_VALUE, rewards[i].ITEM_COUNT);    //보상종류, 보상번호, 보상수량
            items.Add(itemInstance);
        }
        table.Reposition();

        WWWHelper.RewardFreePack
        (
            (response) =>
            {
                if (WWWError.IsSuccess(response))
                {
                    WWWResponse.Reward _rewardItem = response.reward_item;

                    if (_rewardItem == null) return false;

                    if (MainSystem.user.RewardData != null) MainSystem.user.RewardData.SetData(response.reward_info);

                    StartCoroutine(RewardProc(response.reward_value, _rewardItem));
                    // The delay is possibleTime minus the current server time, the remaining wait
                    // before the next free pack.
                    if (MainSystem.user.RewardData != null) DraveLioDK.SetLocalNotification(LocalNotificationEnum.FREE_PACK, MainSystem.user.RewardData.freeReward.possibleTime - TimerManager.currServerTime);
                    #region Battle Log
                    int nFreeStorageGold = 0;   // 프리 스토리지에서 획득한 골드 수량
                    var freeCards = default(CustomRewardCard[]);    // 프리 스토리지에서 획득한 카드들
                    // With no cards, the logged gold stays 0 and freeCards stays null.
                    if (_rewardItem.card_list != null && _rewardItem.card_list.Length > 0)
                    {
                        nFreeStorageGold = response.reward_value.reward_item_value;
                        freeCards = new CustomRewardCard[_rewardItem.card_list.Length];
                        for (int i = 0; i < _rewardItem.card_list.Length; ++i)
                        {
                            freeCards[i] = new CustomRewardCard(_rewardItem.card_list[i].card_id, _rewardItem.card_list[i].added_cnt, 0);
                        }
                    }
                    // Logged before ApplyResource, so MainSystem.user Cash and Gold are still the
                    // pre-reward values beside the response balances.
                    NMLogSender.FreeStorage(
                        nFreeStorageGold,
                        freeCards,
                        MainSystem.user.Cash,
                        _rewardItem.balance_cash,
                        MainSystem.user.Gold,
                        _rewardItem.balance_gold
                        );
                    #endregion

                    MainSystem.user.ApplyResource(_rewardItem);
                    return true;
                }
                else
                {
                    Close();
                    return false;
                }
            }
        );
    }




    IEnumerator RewardProc(WWWResponse.RewardValue _rewardValue, WWWResponse.Reward _rewardItem)
    {
        using (DisableCameraEventScope camLock = DisableCameraEventScope.Lock())
        {
            BackButtonScope.Use = false;
            int curSelect = 0;
            // -1 means no cell matches the won reward: the roulette and the effect are skipped,
            // and curSelect stays 0.
            int targetIndex = GameBridge.GetRewardBattleFreeIndex(_rewardValue.reward_item_type, _rewardValue.reward_item_value, _rewardValue.reward_item_count);

            if (targetIndex != -1)
            {
                int rotationCount = 4;
                int maxItemCount = items.Count;

                for (int i = 0; i < items.Count; i++)
                {
                    items[i].SetActiveSelect(false);
                }

                items[0].SetActiveSelect(true);
                yield return new WaitForSeconds(0.25f);

                // Trace with rotationCount 4: steps start 0.025s apart. The first two wraps back
                // to cell 0 add 0.02 each (0.045, then 0.065). The third wrap drops the count to
                // 1, and from then on every step adds 0.1s. After the fourth wrap the count is 0,
                // so the highlight stops as soon as it reaches targetIndex.
                float termTime = 0.025f;
                while (true)
                {
                    yield return new WaitForSeconds(termTime);
                    items[curSelect].SetActiveSelect(false);
                    if (++curSelect >= maxItemCount)
                    {
                        curSelect = 0;
                        if (--rotationCount > 1)
                        {
                            termTime += 0.02f;
                        }
                    }
                    items[curSelect].SetActiveSelect(true);
                    if (rotationCount <= 1)
                    {
                        termTime += 0.1f;
                    }

                    // The break comes before the rotate sound, so the final step plays only
                    // fixSfx.
                    if (0 >= rotationCount && targetIndex == curSelect)
                    {
                        break;
                    }
                    AudioManager.PlaySFX2D(rotateSfx, AudioLoopType.NonLoop);
                }

                //ShowEffect
                GameObject instance = GameObject.Instantiate(effectPrefab);
                instance.transform.parent = items[curSelect].transform;
                instance.transform.localScale = Vector3.one;
                instance.transform.position = items[curSelect].transform.position;
                instance.SetActive(true);
                AudioManager.PlaySFX2D(fixSfx, AudioLoopType.NonLoop);
                yield return new WaitForSeconds(1.0f); // 이펙트 연출 시간
            }

            //Get Reward UI Manager
            var rewardUI = MainSystem.ui.Get<Reward_v2>();
            if (rewardUI)
            {
                // Gold and Cash fly from the chosen cell's sprite, Pack goes through Reward_v2,
                // and other types get no effect. UpdateFreeRewardUI runs whenever Reward_v2
                // exists.
                switch ((ProductEnum)_rewardValue.reward_item_type)
                {
                    case ProductEnum.Gold:
                    case ProductEnum.Cash:
                        items[curSelect].ShowRewardEffect((ProductEnum)_rewardValue.reward_item_type);
                        break;
                    case ProductEnum.Pack:
                        rewardUI.ShowRewardEffect(_rewardValue, _rewardItem);
                        break;
                }

                rewardUI.UpdateFreeRewardUI();
            }

            // The back button comes back on before Close; the camera lock is released when the
            // using block ends.
            BackButtonScope.Use = true;
            Close();
        }
    }
}
