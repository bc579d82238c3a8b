/*
 * Popup that shows queued rewards one at a time: callers enqueue RewardData entries, and each
 * ShowNextItem dequeues one, sets the image and message for gold, cash or a card, and grants that
 * reward to MainSystem.user. Close shows the next queued reward instead of closing while any
 * remain, so base.Close runs only once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CouponRewardPopup : BasePopup
{
    [SerializeField]
    UISprite rewardImage;

    [SerializeField]
    UILabel rewardLabel;

    class RewardData
    {
        public ProductEnum product;
        public int itemId;
        public long count;

        public RewardData(ProductEnum _product, long _count)
        {
            product = _product;
            count = _count;
        }

        public RewardData(ProductEnum _product, int _itemId, long _count)
        {
            product = _product;
            itemId = _itemId;
            count = _count;
        }
    }

    Queue<RewardData> rewardDatas = new Queue<RewardData>();

	// Use this for initialization
	void Awake()
    {
	}

    /// <summary>
    /// 아이템 리스트에 보상데이터 추가. 보상데이터 1개가 1개의 팝업이 된다.
    /// 최종보상(이외 구매/뽑기/합성 or reward 수신함 수령 보상)에서는 NGUI DB설정값만 사용하여 이쪽 함수 사용 안함
    /// </summary>
    public void addItemData(ProductEnum product, long count)
    {
        rewardDatas.Enqueue(new RewardData(product, count));
    }

    public void addItemData(ProductEnum product, int itemId, long count)
    {
        rewardDatas.Enqueue(new RewardData(product, itemId, count));
    }

    public bool ShowNextItem()
    {
        // Called on an empty queue, it closes through OnCloseClick and returns false so the caller
        // knows nothing was shown.
        if (rewardDatas.Count <= 0)
        {
            OnCloseClick();
            return false;
        }

        // Products other than Gold, Cash and Card are dequeued with no display or grant, yet the
        // call still returns true.
        var data = rewardDatas.Dequeue();
        if (data.product == ProductEnum.Gold)
        {
            Util.SetSpriteName(rewardImage, StringTable.GetGoldSprite(data.count));
            rewardLabel.text = string.Format(StringTable.Get("OPTION_MSG_COUPON_REWARD"), StringTable.Get("ITEM_1"), data.count);
            // The balance grows when the reward is shown, not when it is queued.
            MainSystem.user.Gold += data.count;
        }
        else if (data.product == ProductEnum.Cash)
        {
            Util.SetSpriteName(rewardImage, StringTable.GetCashSprite(data.count));
            rewardLabel.text = string.Format(StringTable.Get("OPTION_MSG_COUPON_REWARD"), StringTable.Get("ITEM_2"), data.count);
            MainSystem.user.Cash += data.count;
        }
        else if (data.product == ProductEnum.Card)
        {
            StringTable.GetPortraitA(rewardImage, data.itemId, -1);
            rewardLabel.text = string.Format(StringTable.Get("OPTION_MSG_COUPON_REWARD"), StringTable.Get(""), data.count);

            // count is cast to int for the card, so a count beyond int range does not carry over
            // unchanged.
            IRewardCard card = new CustomRewardCard(data.itemId, (int)(data.count), 0);
            MainSystem.user.AddCard(card);
        }

        return true;
    }

    public override bool Close()
    {
        if (rewardDatas.Count > 0)
        {
            ShowNextItem();
        }
        else
        {
            base.Close();
        }
        return true;
    }
}
