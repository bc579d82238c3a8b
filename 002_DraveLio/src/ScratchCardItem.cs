/*
 * One slot of the scratch-card shop. An unopened slot opens a buy popup on click. A successful
 * purchase resolves which product landed on this slot's index and shows it, and for card rewards
 * it hands off to ScratchCardOpenPopup. UpdateSelectState fills the face as a card, gold or
 * mileage and marks the slot open, so later clicks and bonus backs are ignored. The other methods
 * drive per-slot effects: a randomized pulse light, a highlight for a matching reward, and two
 * roulette effects of which only one plays at a time. onUpdatePopup lets the owner refresh the
 * screen after a purchase.
 */
using System;
using System.Collections;
using UnityEngine;

public class ScratchCardItem : MonoBehaviour
{
    public UIPlayTween playTween;

    [Header("CardInfo")]
    [SerializeField] private GameObject cardInfo;
    [SerializeField] private UISprite factionSprite;
    [SerializeField] private UISprite portraitSprite;
    [SerializeField] private UISprite grayScalePortraitSprite;
    [SerializeField] private GameObject leaderGameObject;
    [SerializeField] private UISprite gradeSprite;

    [SerializeField] [Header("OtherInfo")] private GameObject otherInfo;
    [SerializeField] private UISprite otherSprite;
    [SerializeField] private UILabel countLabel;

    [SerializeField] private GameObject pongLightObject = null;
    [SerializeField] private UITweener pongTweener = null;

    [SerializeField] private GameObject effectObject;

    [Header("Bonus Object")]
    [SerializeField] private GameObject bonusCardBackSpriteObject;
    [SerializeField] private GameObject bonusCardLabelObject;

    int index = -1;

    public ScratchResourceItemData resourceData;
    private IProductData data;

    private bool bOpen = false;

    [Header("일반 이펙트")]
    [SerializeField] private GameObject effectSprite;
    [SerializeField] private UITweener effectSpriteTweener;

    [Header("룰렛 라스트 이펙트")]
    [SerializeField] private GameObject effectRouletteLast;

    [Header("룰렛 중간 이펙트")]
    [SerializeField] private GameObject blindSprite;
    [SerializeField] private GameObject effectRoulette;
    [SerializeField] private GameObject effectRoulette_long;
    [SerializeField] private Transform effectRouletteRoot;

    private GameObject _instance_effectRoulette;
    private GameObject _instance_effectRoulette_long;

    public Action<WWWResponse.BuySpecialPackageItem, ScratchResourceItemData> onUpdatePopup = null;

    public void Awake()
    {
        // Both roulette effects are built once and stopped here, so PlayLastBonusEffect only
        // starts and stops them instead of creating new ones.
        _instance_effectRoulette = Instantiate(effectRoulette, effectRouletteRoot);
        _instance_effectRoulette_long = Instantiate(effectRoulette_long, effectRouletteRoot);

        GraphicsUtil.EffectUtil.StopRecursive(_instance_effectRoulette);
        GraphicsUtil.EffectUtil.StopRecursive(_instance_effectRoulette_long);
    }

    /// <summary>
    /// index is matched against the special_package_list entries after a purchase; data is what the
    /// buy popup displays.
    /// </summary>
    public void Init(IProductData _data, int _index)
    {
        this.data = _data;
        this.index = _index;
    }

    public void UpdateSelectState(int _productId, bool isOpen = false)
    {
        // Marks the slot opened; OnClick and UpdateUI_BonusState check this flag.
        bOpen = true;

        // The lookup by product id happens only when resourceData is unset, so data resolved by a
        // purchase is kept.
        if (resourceData == null)
            resourceData = MainSystem.shop.GetScratchResourceItemData(_productId);

        // Item types other than the three below leave the face unchanged.
        switch ((ProductEnum)resourceData.ITEM_TYPE)
        {
            case ProductEnum.Card:
                // 카드
                int _cardId = resourceData.ITEM_VALUE;
                CardProperty _cardprop = GameBridge.GetCardProperty(_cardId);
                factionSprite.spriteName = StringTable.GetEraSprite2(_cardprop.ERA);
                // 캐릭터 이미지
                StringTable.GetPortraitA(portraitSprite, _cardId, _cardprop.TYPE);
                StringTable.GetPortraitA(grayScalePortraitSprite, _cardId, _cardprop.TYPE);
                // 지휘관 카드
                leaderGameObject.SetActive(_cardprop.IsFrame);
                // 등급별 이미지
                StringTable.GetGradeSprite(gradeSprite, _cardprop.GRADE);

                countLabel.text = string.Format("x{0}", resourceData.ITEM_COUNT);

                cardInfo.SetActiveSelf(true);
                break;

            case ProductEnum.Gold:
                Util.SetSpriteName(otherSprite, StringTable.GetPriceSprite(ProductPriceEnum.Gold));
                otherSprite.MakePixelPerfect();
                countLabel.text = string.Format("{0}", resourceData.ITEM_COUNT);
                otherInfo.SetActiveSelf(true);
                break;

            case ProductEnum.Mileage:
                Util.SetSpriteName(otherSprite, StringTable.GetPriceSprite(ProductPriceEnum.Mileage));
                otherSprite.MakePixelPerfect();
                countLabel.text = string.Format("{0}", resourceData.ITEM_COUNT);
                otherInfo.SetActiveSelf(true);
                break;

        }
        bonusCardLabelObject.SetActiveSelf(resourceData.BONUS_CHECK != 0);
        // Jumps the tween straight to its end state instead of animating it.
        playTween.Sample(1f, true);
    }

    public void UpdateUI_back()
    {
        pongLightObject.SetActiveSelf(true);
        // A random delay of 0 to 1.5 s and duration of 1 to 2.5 s give each slot its own pulse
        // timing.
        pongTweener.delay = UnityEngine.Random.Range(0f, 1.5f);
        pongTweener.duration = UnityEngine.Random.Range(1f, 2.5f);
        pongTweener.PlayForward();
    }

    public void UpdateUI_BonusState(bool _enable)
    {
        // An opened slot never shows the bonus back, even when asked to.
        if (_enable)
            _enable = bOpen == false;

        bonusCardBackSpriteObject.SetActiveSelf(_enable);

        effectSprite.SetActiveSelf(false);
    }

    public void PlayEffect(int _rewardId)
    {
        if (resourceData == null)
            return;

        // Only a slot whose item value equals the reward id lights up; a slot with no resource
        // data yet is skipped.
        if (_rewardId == resourceData.ITEM_VALUE)
        {
            PlayEffect(true);
            effectSpriteTweener.PlayForward();
        }
    }

    public void PlayEffect(bool _enable)
    {
        if (!effectObject.activeSelf)
            effectObject.SetActiveSelf(true);

        // Stopping before playing restarts the effect from its beginning even if it is still
        // running.
        GraphicsUtil.EffectUtil.StopRecursive(effectObject);
        GraphicsUtil.EffectUtil.PlayRecursive(effectObject);

        effectSprite.SetActiveSelf(_enable);
    }

    public void PlayLastBonusEffect(bool tf, bool isLong = false)
    {
        GameObject target = null;

        // The effect not chosen is always stopped, so at most one roulette effect plays; the blind
        // sprite shows whenever the chosen one is stopped.
        if (isLong)
        {
            target = _instance_effectRoulette_long;
            GraphicsUtil.EffectUtil.StopRecursive(_instance_effectRoulette);
        }
        else
        {
            target = _instance_effectRoulette;
            GraphicsUtil.EffectUtil.StopRecursive(_instance_effectRoulette_long);
        }

        if (tf) 
        {
            GraphicsUtil.EffectUtil.StopRecursive(target);
            GraphicsUtil.EffectUtil.PlayRecursive(target);
        } 
        else 
        {
            GraphicsUtil.EffectUtil.StopRecursive(target);
        }

        NGUITools.SetActive(blindSprite, !tf);
    }

    public void PlayLastBonusEffectEnd(bool enableEffect = true)
    {
        if (enableEffect)
        {
            // A fresh copy of the last roulette effect is created under this slot on every call
            // with enableEffect set.
            var temp = Instantiate(effectRouletteLast, this.transform);
            GraphicsUtil.EffectUtil.PlayRecursive(temp);
        }
        
        effectSprite.SetActiveSelf(true);
        
        NGUITools.SetActive(blindSprite, false);
    }

    public void OnClick()
    {
        if (bOpen == false)
        {
            var popup = MainSystem.ui.main.Popup.CreatePopup<ShopUI.ScratchItemBuyPopup>();
            popup.Init(index, OnBuyItemResponse);
            popup.UpdateUI(data);
        }
    }

    private bool OnBuyItemResponse(WWWResponse.BuySpecialPackageItem _response, ShopUI.BaseProductPopup _popup)
    {
        // Balances are read before ApplyResource so the log receives the pre-purchase values.
        // StartCoroutine runs OnBuyItem up to its first yield at once, so the buy popup is already
        // closed, and for non-card items onUpdatePopup has already fired, before ApplyResource and
        // the log call run.
        if (WWWError.IsSuccess(_response))
        {
            pongLightObject.SetActiveSelf(false);

            //  LogSender 에서 필요한 값을 사전에 가지고 있어야한다.
            long _gold = MainSystem.user.Gold;
            long _cash = MainSystem.user.Cash;
            long _mileage = MainSystem.user.Mileage;

            TimerManager.lastServerTime = _response.now;
            MainSystem.shop.ResetFromResponse(_response);
            StartCoroutine(OnBuyItem(_response, _popup));
            MainSystem.user.ApplyResource(_response, 0, 0, 0);

            NMLogSender.BuyScratchPackageItem(_cash, _gold, _mileage, _response, data, resourceData);

            return true;
        }

        // Error code 20 opens the cash charge popup and still counts as handled.
        if (WWWError.IsError(_response, 20))
        {
            ShopUI.ChargePopup.Show(ProductPriceEnum.Cash, null);
            return true;
        }

        // Any other failure returns false with BackButtonScope.Use set.
        BackButtonScope.Use = true;
        return false;
    }


    private IEnumerator OnBuyItem(WWWResponse.BuySpecialPackageItem _response, ShopUI.BaseProductPopup _buyPopup)
    {
        _buyPopup.OnCloseClick();

        int _productId = -1;

        // Finds the purchased entry for this slot's index; the last match wins, and with no match
        // the id stays -1.
        for (int i = 0; i < _response.special_package_list.item_list.Length; ++i)
        {
            if (_response.special_package_list.item_list[i].index == index)
                _productId = _response.special_package_list.item_list[i].product_id;
        }

        this.resourceData = MainSystem.shop.GetScratchResourceItemData(_productId);

        ScratchCardOpenPopup popup = null;

        // For a card, the owner is notified only once the open popup shows its card info, and the
        // back button is released only after the popup ends.
        if (resourceData.ITEM_TYPE == (int)ProductEnum.Card)
        {
            popup = MainSystem.ui.main.Popup.CreatePopup<ScratchCardOpenPopup>();
            popup.Init(this.transform.position, resourceData.ITEM_VALUE, resourceData.ITEM_COUNT);

            while (!popup.IsCardInfoOpen)
                yield return null;
        }
        else
        {
            // 카드 일때는 카드 이펙트를 따로 팝업에서 출력한다.
            PlayEffect(false);
        }

        // 팝업없이 화면만 변경
        if (onUpdatePopup != null)
            onUpdatePopup(_response, resourceData);
        
        if (null != popup)
        {
            while (!popup.IsEnd)
                yield return null;
        }

        BackButtonScope.Release();
    }
}
