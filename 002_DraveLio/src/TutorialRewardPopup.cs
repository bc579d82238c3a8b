/*
 * Plays a tutorial card-pack reward as a state machine driven by clicks. SetInfo stores the reward
 * items, the end event name and a slot index; enabling the object turns the items into
 * BaseAddedData entries in the inherited itemList and restarts the inherited start coroutine. Each
 * accepted OnNextClick moves directionEffect forward: the pack fades in, then it moves and is cut
 * open, then cards alternate between being revealed (Step3) and tweened into a deck slot (Step4).
 * The public OnStep*Finish methods either re-arm the click flag one frame later or call
 * OnNextClick themselves. When the last card is done, the PlayMaker event named by endEventName is
 * broadcast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TordeVia;
using TORRALOR;

/// <summary>
/// 튜토리얼 보상 팝업.
/// </summary>
public class TutorialRewardPopup : OpenPopup
{
    [Header("- TutorialReward")]
    [SerializeField]
    protected CardUnit cardUnit;
    [SerializeField]
    protected NextCard nextCard;
    [SerializeField]
    protected Transform[] equipEndPos;

    [SerializeField]
    protected GameObject cardEtcRoot;
    [SerializeField]
    protected TweenAlpha cardPackTweenAlpha;
    [SerializeField]
    protected TweenPosition cardPackTweenPos;
    [SerializeField]
    protected GameObject addScaler;

    [SerializeField]
    protected TweenPosition tweenPos;

    [SerializeField]
    protected GameObject cardPackRewardTitle;
    [SerializeField]
    protected ParticleSystem cuttingEffect;
    /// <summary>
    /// Length in seconds of the scale and position tweens that EquipMyCardDeck starts.
    /// </summary>
    [SerializeField]
    protected float duration = 0.5f;
    [SerializeField]
    protected GameObject handOrder; // 손가락 화면 표시

    [SerializeField]
    private AudioClip moveSound; // 팩 이동시 사운드

    /// <summary>
    /// When this is empty, UpdateTutorialRewardUI falls back to "CARDPACK_01".
    /// </summary>
    [SerializeField]
    protected string cardPackName = string.Empty;

    /// <summary>
    /// Slot-mode cards built ahead of time by PreCreateForSlotChange, kept hidden, and switched on
    /// at Step2.
    /// </summary>
    protected List<AddedCardItem> preCreateSlotCardList = new List<AddedCardItem>();

    public enum DirectionEffect
    {
        Step1 = 0,
        Step2,
        Step3,
        Step4,
        Max,
    }

    public enum Type
    {
        None = 0,
        Normal,
        Slot,
    }

    /// <summary>
    /// SetInfo only ever switches this to Slot; a negative index leaves the serialized value as it
    /// is.
    /// </summary>
    public Type rewardType = Type.Normal;
    // 슬롯 뽑기 전용
    private const int maxSlot = 3;
    /// <summary>
    /// -1 means no slot was chosen.
    /// </summary>
    private int slotIndex = -1;

    // (이벤트)튜토리얼 스토리 진행 중지
    private string endEventName;
    public string EndEventName
    {
        get { return endEventName; }
        set { endEventName = value; }
    }

    /// <summary>
    /// Card currently on display. CardRotateAsync sets it and EquipMyCardDeck moves it; Appear uses
    /// a local of the same name.
    /// </summary>
    private BaseAddedData item;
    private TutorialGame.RewardItem[] rewarditems;

    /// <summary>
    /// Starts at Step1, the enum's zero value.
    /// </summary>
    private DirectionEffect directionEffect;

    /// <summary>
    /// Hides the title, grade labels, tip and card extras so that each one appears only when its
    /// step is reached.
    /// </summary>
    private void Awake()
    {
        cardPackRewardTitle.SetActive(false);
        ShowGrade(false);
        infoAreaTipLabel.gameObject.SetActive(false);
        cardEtcRoot.SetActive(false);
    }

    /// <summary>
    /// Builds the reward UI on every enable. If SetInfo has not run yet, rewarditems is null and
    /// nothing is built, so UpdateRewardUI has to be called again afterwards.
    /// </summary>
    private void OnEnable()
    {
        UpdateRewardUI();
    }

    /// <summary>
    /// 보상 카드 설정
    /// </summary>
    /// <param name="items">보상 목록</param>
    /// <param name="endName">(이벤트)튜토리얼 스토리 진행 중지</param>
    public void SetInfo(TutorialGame.RewardItem[] items, string endName, int Index)
    {
        slotIndex = Index;
        endEventName = endName;
        if (slotIndex >= 0)
        {
            rewardType = Type.Slot;
        }
        rewarditems = items;
    }

    /// <summary>
    /// 보상받기 팝업UI 업데이트
    /// </summary>
    public void UpdateRewardUI()
    {
        if (rewarditems == null)
        {
            return;
        }
        switch (rewardType)
        {
            // None is handled exactly like Normal.
            case Type.None:
            case Type.Normal:
                UpdateRewardNormal();
                break;
            case Type.Slot:
                UpdateRewardSlot();
                break;
        }
    }

    /// <summary>
    /// 보상 카드 셋팅
    /// </summary>
    private void UpdateRewardNormal()
    {
        List<IRewardCard> addedCards = new List<IRewardCard>();

        if (rewarditems.Length == 0)
        {
            return;
        }

        // Each non-null reward becomes one card, so three rewards with one null entry give two
        // cards.
        for (int i = 0; i < rewarditems.Length; i++)
        {
            if (rewarditems[i] == null)
            {
                continue;
            }
            addedCards.Add(new CustomRewardCard(rewarditems[i].ItemID, rewarditems[i].count, 0));
        }

        UpdateTutorialRewardUI(cardPackName, addedCards);
    }

    /// <summary>
    /// 보상 카드 셋팅(슬롯)
    /// </summary>
    private void UpdateRewardSlot()
    {
        List<IRewardCard> addedCards = new List<IRewardCard>();

        if (rewarditems.Length == 0)
        {
            return;
        }

        // Only the reward at slotIndex becomes a revealed card. With four rewards and slotIndex 1,
        // only reward 1 is added; the others go through PreCreateForSlotChange.
        for (int i = 0; i < maxSlot; i++)
        {
            if (rewarditems[i] != null && i == slotIndex)
            {
                addedCards.Add(new CustomRewardCard(rewarditems[i].ItemID, rewarditems[i].count, 0));
            }
        }
        // 슬롯덱 미리 생성
        PreCreateForSlotChange();
        UpdateTutorialRewardUI(cardPackName, addedCards);
    }

    public override void OnNextClick()
    {
        // The flag is cleared first, so further clicks are ignored until WaitAsync sets it again
        // after the step's animation or coroutine.
        if (isNextClickReady)
        {
            isNextClickReady = false;
            switch (directionEffect)
            {
                case DirectionEffect.Step1:
                    {
                        cardPackRewardTitle.SetActive(true);
                        ShowGrade(false);
                        infoAreaTipLabel.gameObject.SetActive(false);
                        AppearCardPack();
                        directionEffect = DirectionEffect.Step2;
                        break;
                    }
                // Step2 hides the pointer and title, shows the extras and any pre-created slot
                // cards, then moves the pack and plays the cutting animation and particles.
                case DirectionEffect.Step2:
                    {
                        handOrder.SetActive(false);
                        cardPackRewardTitle.SetActive(false);
                        ShowGrade(false);
                        infoAreaTipLabel.gameObject.SetActive(false);
                        cardEtcRoot.SetActive(true);
                        ShowPreCreateSlotCard(true);
                        MoveCardPack();
                        cuttingAni.Play();
                        cuttingEffect.gameObject.SetActive(true);
                        cuttingEffect.Play();
                        directionEffect = DirectionEffect.Step3;
                        break;
                    }
                // Reveals the next card. OpenCardPack ends the popup if no card is left.
                case DirectionEffect.Step3:
                    {
                        OpenCardPack();
                        directionEffect = DirectionEffect.Step4;
                        break;
                    }
                case DirectionEffect.Step4:
                    {
                        ShowGrade(false);
                        infoAreaTipLabel.gameObject.SetActive(false);
                        EquipMyCardDeck();
                        // Goes back to Step3, so reveal and equip alternate once per card until
                        // the end event.
                        directionEffect = DirectionEffect.Step3;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// 카드팩 등장
    /// </summary>
    private void AppearCardPack()
    {
        cardPackTweenAlpha.enabled = true;
        cardPackTweenAlpha.PlayForward();
    }

    /// <summary>
    /// 카드팩 이동
    /// </summary>
    private void MoveCardPack()
    {
        cardPackTweenPos.enabled = true;
        cardPackTweenPos.PlayForward();

        // 카드팩 이동할 때 사운드
        if (this.moveSound != null)
        {
            AudioManager.PlaySFX2D(this.moveSound, AudioLoopType.NonLoop);
        }
    }

    /// <summary>
    /// Shows the hand pointer and accepts the next click one frame later.
    /// </summary>
    public void OnStep1Finish()
    {
        handOrder.SetActive(true);
        OnFinish();
    }
    /// <summary>
    /// 단계2 완료 후
    /// </summary>
    public void OnStep2Finish()
    {
        // Step2Finish advances by itself; the hand pointer is shown only in Normal mode, not in
        // None or Slot.
        StartCoroutine(Step2Finish());
        switch (rewardType)
        {
            case Type.Normal:
                handOrder.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Shows addScaler, waits one frame until the click flag is set, then calls OnNextClick, so the
    /// first card is revealed without a user click.
    /// </summary>
    private IEnumerator Step2Finish()
    {
        addScaler.SetActive(true);
        yield return StartCoroutine(WaitAsync());
        OnNextClick();
    }

    /// <summary>
    ///  단계4 완료 후 핸드 오더 
    /// </summary>
    public void OnStep4Finish()
    {
        // Raised by the position tween started in EquipMyCardDeck once a card reaches its deck
        // slot, or called by EquipMyCardDeck itself for a card past the deck slots.
        StartCoroutine(Step4Finish());
    }

    /// <summary>
    /// After one frame, Normal mode hides the pointer once the last card is equipped. With 3 cards
    /// and itemIndex 2, 2 + 1 &gt;= 3, so after 0.5 s the end event is broadcast; otherwise
    /// OnNextClick reveals the next card.
    /// </summary>
    private IEnumerator Step4Finish()
    {
        yield return StartCoroutine(WaitAsync());
        switch (rewardType)
        {
            case Type.Normal:
                {
                    if (itemIndex == itemList.Count - 1)
                    {
                        handOrder.SetActive(false);
                    }
                    break;
                }
        }

        if (itemIndex + 1 >= itemList.Count)
        {
            yield return new WaitForSeconds(0.5f);
            PlayMakerFSM.BroadcastEvent(endEventName);
        }
        else
        {
            OnNextClick();
        }
    }

    public void OnFinish()
    {
        // The next click is allowed one frame from now, through WaitAsync.
        StartCoroutine(WaitAsync());
    }

    protected override IEnumerator WaitAsync()
    {
        yield return null;
        // Set one frame later rather than straight away.
        isNextClickReady = true;
    }

    /// <summary>
    /// 카드팩 등장!
    /// </summary>
    private void OpenCardPack()
    {
        isNextClickReady = false;
        if (startEnumerator != null)
        {
            StopCoroutine(startEnumerator);
        }
        if (appearCoroutine != null)
        {
            StopCoroutine(appearCoroutine);
        }

        itemIndex++;
        if (itemIndex >= itemList.Count)
        {
            this.gameObject.SetActive(false);
            PlayMakerFSM.BroadcastEvent(endEventName);
            return;
        }

        if (itemIndex < itemList.Count)
        {
            Appear();
        }
    }

    /// <summary>
    /// Places the current card under cardAreaTweener and restarts that tween. The card's flip and
    /// its appear coroutine run in parallel.
    /// </summary>
    override protected bool Appear()
    {
        BaseAddedData item = itemList[itemIndex];

        if (infoAreaProgressLabel)
        {
            // For example, itemIndex 1 of 5 cards shows "2 / 5".
            infoAreaProgressLabel.text = string.Format("{0} / {1}", (itemIndex + 1), itemList.Count);
        }
        item.Slot.transform.parent = cardAreaTweener.transform;
        item.Slot.transform.localPosition = Vector3.zero;
        item.Slot.transform.localScale = Vector3.one;
        item.Slot.gameObject.SetActive(true);

        // The following card is activated at x-scale 0.1 and grows linearly to full size over the
        // same duration as cardAreaTweener.
        if (itemIndex + 1 < itemList.Count)
        {
            Component c = itemList[itemIndex + 1].Slot;
            c.gameObject.SetActive(true);
            Transform cTrans = c.transform;
            cTrans.localScale = new Vector3(0.1f, 1, 1);
            cTrans.DOScale(Vector3.one, cardAreaTweener.duration).SetEase(DG.Tweening.Ease.Linear);
        }

        cardAreaTweener.Play(true);
        cardAreaTweener.ResetToBeginning();

        rotateAsyncRoutine = StartCoroutine(CardRotateAsync(item));
        StartCoroutine(AppearAsync(item, false, 0));
        return true;
    }

    /// <summary>
    /// Flips the card and waits for the tween duration plus cardEffectsDelay, with only one extra
    /// frame if the flip has not ended. It then shows the info, the grade and the tip, stores the
    /// card for EquipMyCardDeck, and re-arms clicking.
    /// </summary>
    protected IEnumerator CardRotateAsync(BaseAddedData _item)
    {
        AddedCardItem cardItem = _item.Slot;

        cardItem.RotateCard();
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(cardAreaTweener.duration + cardEffectsDelay));

        if (!cardItem.IsRotateEnd())
        {
            yield return null;
        }

        // The tip is switched on here only for card rewards, but it is shown again a few steps
        // later for every item.
        if (_item.Type == ProductEnum.Card)
        {
            NGUITools.SetActiveSelf(infoAreaTipLabel.gameObject, true);
        }

        infoAreaToogle.value = true;
        item = _item;
        StartCoroutine(StartRewardInfoAsync(_item));
        ShowGrade(true);
        infoAreaTipLabel.gameObject.SetActive(true);
        OnFinish();
        yield return null;
        // Cleared one frame after the click is re-armed.
        rotateAsyncRoutine = null;
    }

    // 카드팩 제자리로 이동
    private void EquipMyCardDeck()
    {
        // Only the first maxSlot cards are moved into the deck; any later card gets no tween, so
        // it is hidden and OnStep4Finish is called directly.
        if (itemIndex < maxSlot)
        {
            Vector3 pos = Vector3.zero;
            Vector3 scale = Vector3.one;

            // Comparing with 0 is the same as Type.None. In Normal/None mode, card n (in sorted
            // reveal order) goes to slot n; in Slot mode, every card goes to slotIndex.
            if (rewardType == Type.Normal || rewardType == 0)
            {
                item.Slot.transform.parent = equipEndPos[itemIndex].parent;
                pos = equipEndPos[itemIndex].localPosition;
                scale = equipEndPos[itemIndex].localScale;
            }
            else
            {
                item.Slot.transform.parent = equipEndPos[slotIndex].parent;
                pos = equipEndPos[slotIndex].localPosition;
                scale = equipEndPos[slotIndex].localScale;
            }

            TweenScale.Begin(item.Slot.gameObject, duration, scale);
            TweenPosition tp = TweenPosition.Begin(item.Slot.gameObject, duration, pos);
            tp.from = item.Slot.transform.localPosition;
            tp.to = pos;
            // NGUI sends OnStep4Finish to this object when the position tween finishes.
            tp.eventReceiver = this.gameObject;
            tp.callWhenFinished = "OnStep4Finish";
        }
        else
        {
            item.Slot.gameObject.SetActive(false);
            OnStep4Finish();
        }
    }

    /// <summary>
    /// Same flip-and-wait as CardRotateAsync, but it does not store the item, show the grade or
    /// re-arm clicking.
    /// </summary>
    protected IEnumerator RotateAsyncSlot(BaseAddedData _item)
    {
        AddedCardItem cardItem = _item.Slot;

        cardItem.RotateCard();
        yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(cardAreaTweener.duration + cardEffectsDelay));

        if (!cardItem.IsRotateEnd())
        {
            yield return null;
        }

        if (_item.Type == ProductEnum.Card)
        {
            NGUITools.SetActiveSelf(infoAreaTipLabel.gameObject, true);
        }

        infoAreaToogle.value = true;
        StartCoroutine(StartRewardInfoAsync(_item));
        yield return null;
        rotateAsyncRoutine = null;
    }

    // 슬롯 교체를 위한 카드 미리 생성
    private void PreCreateForSlotChange()
    {
        preCreateSlotCardList.Clear();

        for (int i = 0; i < rewarditems.Length; i++)
        {
            if (rewarditems[i] == null)
            {
                continue;
            }

            if (i == maxSlot)           // 4번째 아이템이면 
            {
                nextCard.SetCardUnit(rewarditems[i].ItemID * 100, 0, true);
                continue;
            }

            if (slotIndex == i)      // 위치 이동할 카드
            {
                continue;
            }

            // Each card is created from cardAreaPrefab at the slot's local position and scale,
            // flipped, and kept inactive until Step2.
            AddedCardItem obj = ResourceManager.Instantiate<AddedCardItem>(cardAreaPrefab);
            obj.transform.parent = equipEndPos[i].parent;
            obj.transform.localScale = equipEndPos[i].localScale;
            obj.transform.localPosition = equipEndPos[i].localPosition;
            obj.UpdateCardUI(rewarditems[i].ItemID, rewarditems[i].count, 0, true);
            obj.gameObject.SetActive(false);
            obj.RotateCard();
            preCreateSlotCardList.Add(obj);
        }
    }

    // 등급 표시
    private void ShowGrade(bool isShow)
    {
        // Toggles the inherited name and type labels together.
        infoAreaNameLabel.gameObject.SetActive(isShow);
        infoAreaTypeLabel.gameObject.SetActive(isShow);
    }

    // 슬롯 생성된 카드 보이기
    private void ShowPreCreateSlotCard(bool isShow)
    {
        // In Slot mode this activates every pre-created card; other modes do nothing.
        switch (rewardType)
        {
            case Type.Slot:
                {
                    for (int i = 0; i < preCreateSlotCardList.Count; i++)
                    {
                        preCreateSlotCardList[i].gameObject.SetActive(true);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// 튜토리얼 보상팩을 세팅
    /// </summary>
    /// <param name="_resource">팩리소스명</param>
    /// <param name="addedCards">보상 목록</param>
    public void UpdateTutorialRewardUI(string _resource, IList<IRewardCard> addedCards)
    {
        if (string.IsNullOrEmpty(_resource))
        {
            _resource = "CARDPACK_01";
        }

        SetCardPackMaterial(_resource);
        if (addedCards != null)
        {
            for (int i = 0; i < addedCards.Count; i++)
            {
                var reward = addedCards[i];
                var item = new BaseAddedData(101, ProductEnum.Card);
                CardData card = MainSystem.user.GetCard(reward.RewardCardId);
                item.CardId = reward.RewardCardId;
                item.CountAfter = reward.RewardCount;
                // A card the user does not own starts at level 1 and keeps the default
                // CountBefore.
                item.IsNew = card == null;
                if (item.IsNew)
                {
                    item.Level = 1;
                }
                else
                {
                    item.Level = card.GetLevel();
                    item.CountBefore = card.GetCount();
                }

                CardProperty prop_card = GameBridge.GetCardProperty(item.CardId);
                CardUpgradeProperty prop_upgrade = GameBridge.GetCardUpgrade((int)prop_card.GRADE, item.Level);

                item.IsUnique = prop_card.IsUnique;
                item.Bound = prop_card.BOUND;
                // CountMax is the upgrade cost while the card is below max level and an upgrade
                // row exists. For example, level 3 with MaxLevel 10 and COST_CARD 20 gives 20; at
                // max level it is 0.
                item.CountMax = item.Level < prop_card.MaxLevel && prop_upgrade != null ? (int)prop_upgrade.COST_CARD : 0;
                item.Slot = GetCard();
                item.Slot.UpdateCardUI(item.CardId, reward.RewardCount, reward.RewardFoilId, true);
                itemList.Add(item);

                // Such cards get priority 301 and are recorded as the wild card, and wildCardCount
                // takes the total number of rewards.
                if (prop_card.TYPE.Value == 100)
                {
                    item.Priority = 301;
                    isGetWildCard = true;
                    wildCardProp = prop_card;
                    wildCardCount = addedCards.Count;
                }
            }
        }

        // Sorting uses BaseAddedData's own ordering, so the reveal order, and the deck slot in
        // Normal mode, can differ from the reward order.
        itemList.Sort();

        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].Slot.gameObject.SetActive(false);
        }

        cardAreaGrid.Reposition();
        // -1 so that the first OpenCardPack increment lands on card 0.
        itemIndex = -1;

        // Stops an earlier start coroutine before a new one begins, so two never run at once.
        if (startEnumerator != null)
        {
            StopCoroutine(startEnumerator);
        }

        startEnumerator = StartCoroutine(StartAsync());
    }
}
