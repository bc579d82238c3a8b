/*
 * Plays the reveal of a single reward (a currency, a card or a rune), then hands the item to a
 * reward effect in the main menu or to the in-game result screen. Show creates the popup and calls
 * UpdateUI. UpdateUI instantiates the card visual, records the card's level and owned count before
 * adding the reward to the user, and starts two coroutines in parallel. AppearAsync plays the
 * grade's sound and effect. StartAsync leads into RotateAsync, which shakes the card if it is
 * foil, flips it, slides it down, opens the info panel and counts up the amount. ClosePopupAsync
 * then moves the item away and pops the popup. The fields that UpdateUI fills are shared state
 * that every later coroutine reads.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class CardOpenPopup : BasePopup
{
    // inspector
    // ---------------------------------------------------------
    [SerializeField]  protected UITable     infoAreaContentTable;
    [SerializeField]  protected GameObject  cardAreaToggle;
    [SerializeField]  protected Transform   cardAreaTransform;
    [SerializeField]  protected AddedCardItem cardAreaPrefab;
    [SerializeField]  protected UIToggle    infoAreaUniqueToggle;
    [SerializeField]  protected UILabel     infoAreaTypeLabel;
    [SerializeField]  protected UILabel     infoAreaTipLabel;
    [SerializeField]  protected UIToggle    infoAreaToogle;
    [SerializeField]  protected UILabel     infoAreaNameLabel;
    [SerializeField]  protected UILabel     infoAreaLevelLabel;
    [SerializeField]  protected UILabel     infoAreaBoundedLabel;
    [SerializeField]  protected UISprite    infoAreaCountSlider;
    [SerializeField]  protected UILabel     infoAreaCountLabel;
    [SerializeField]  protected UITable     infoAreaCountTable;
    [SerializeField]  protected UITweener   infoAreaTweener;
    [SerializeField]  protected float       autoStartTime = 1f;
[SerializeField]  protected GameObject  resourceEffect;
    [SerializeField] protected GameObject[] cardEffects;
    [SerializeField]  protected float       cardEffectsDelay = 0.1f;
    [SerializeField]  protected AudioClip[] infoAreaAppearSe;
    [SerializeField]  protected float       cardMoveTime = 1f;
    [SerializeField]  protected float       bottomCardMoveTime = 0.1f;
    [SerializeField]  protected AudioClip   openSfx;

    /// <summary>
    /// The card visual created by UpdateUI; every later coroutine reads it, so UpdateUI must run
    /// first.
    /// </summary>
    protected AddedCardItem     cardItem;
    // card
    private int itemType;
    private int itemValue;
    private int itemCount;

    /// <summary>
    /// Stays -1 unless a card property was found; AppearAsync sends any value of 0 or less to the
    /// resource effect.
    /// </summary>
    private int grade = -1;
    private bool isUnique;

    // 현재 카드 레벨
    private int level;
    /// <summary>
    /// A card id whose name is shown as the bounded card of a unique card.
    /// </summary>
    private int bound;

    // 기존 보유 카드 수
    private int itemCountBefore;

    /// <summary>
    /// The number of cards needed for the next level, or 0 at max level or when no upgrade row
    /// exists; a value of 0 makes the count slider show full.
    /// </summary>
    private int needCount;

    private void Awake()
    {
        // Rewinds the info panel tween so the panel stays in its start state until
        // StartRewardInfoAsync plays it.
        infoAreaTweener.ResetToBeginning();
        cardAreaToggle.SetActive(true);
    }

    /// <summary>
    /// This empty override means the base Start body does not run for this popup.
    /// </summary>
    public override void Start()
    {
    }

    public void UpdateUI(int _itemType, int _itemValue, int _itemCount)
    {
        // 정보 셋팅
        itemType    = _itemType;
        itemValue   = _itemValue;
        itemCount   = _itemCount;
        
        // 전 증가 유아이 셋팅
        cardItem = GetCard();
        switch(itemType)
        {
        case (int)ProductEnum.Gold:
            {
                cardItem.UpdateGoldUI(itemCount);
            }
            break;

        case (int)ProductEnum.Cash:
            {
                cardItem.UpdateCashUI(itemCount);
            }
            break;

        case (int)ProductEnum.Card:
        case (int)ProductEnum.OneGradeCard:
            {
                // Level and owned count are read before AddCard below, so itemCountBefore holds
                // the count from before this reward. With no existing card, the level defaults to
                // 1 and the count stays 0.
                CardData data = MainSystem.user.GetCard(itemValue);
                if (data != null)
                {
                    level           = data.GetLevel();
                    itemCountBefore = data.GetCount();
                }
                else
                {
                    level           = 1;
                }

                CardProperty        property = GameBridge.GetCardProperty(itemValue);
                // The upgrade lookup runs only when the property exists; otherwise upgrade stays
                // null.
                CardUpgradeProperty upgrade = property != null ? GameBridge.GetCardUpgrade(property.GRADE, level) : null;
                if (property != null)
                {
                    isUnique = property.IsUnique;
                    grade    = property.GRADE;
                    bound    = property.BOUND;
                    // For example, level 3 with MaxLevel 10 and an upgrade row takes that row's
                    // COST_CARD, while at level 10 needCount is 0.
                    needCount =  level < property.MaxLevel && upgrade != null ? upgrade.COST_CARD : 0;
                }

                cardItem.UpdateCardUI(itemValue, itemCount, 0);
                CustomRewardCard newData = new CustomRewardCard(_itemValue, _itemCount, 0);
				MainSystem.user.AddCard(newData);
            }
            break;
        case (int)ProductEnum.Rune:
			{
                cardItem.UpdateRuneUI(itemValue, itemCount);
            }
			break;
				
        }

        // 출현 이펙트
        StartCoroutine(StartAsync());
        StartCoroutine(AppearAsync());
    }

    protected AddedCardItem GetCard()
    {
        AddedCardItem item = ResourceManager.Instantiate<AddedCardItem>(cardAreaPrefab);
        item.transform.parent = cardAreaTransform;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale    = Vector3.one;

        return item;
    }

    public override bool Close()
    {
        // Returns true without calling the base Close; this popup removes itself through PopPopup
        // in ClosePopupAsync.
        return true;
    }

    public void CardShow(bool isShow)
    {
        cardAreaToggle.gameObject.SetActive(isShow);
    }
    // 뒤집기 시작
    protected IEnumerator StartAsync()
    {
        yield return new WaitForSeconds(autoStartTime);

        StartCoroutine(RotateAsync());
    }

    protected IEnumerator RotateAsync()
    {
        yield return new WaitForSeconds(cardEffectsDelay);

        // 홀로그램 제거
        if(cardItem.foilId != 0)
        {
            cardItem.ShakeCard();
            yield return new WaitForSeconds(cardItem.GetShakeCardDuration());  // animation length
        }

        // 카드 뒤집기
        cardItem.RotateCard();
        // Polls every frame until the card reports that the flip has finished.
        while(!cardItem.IsRotateEnd())
            yield return null;

        // 카드 다운 사이즈 대기
        yield return new WaitForSeconds(0.5f);

        // 카드 내려감
        TweenPosition tweenPosition = cardAreaTransform.GetComponent<TweenPosition>();
        tweenPosition.enabled = true;
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();
        yield return new WaitForSeconds(tweenPosition.duration);

        // 정보창 펼치기
        infoAreaToogle.value = true;
        // The info fill runs on its own coroutine, so ClosePopupAsync starts one second later
        // whether or not the count-up has finished.
        StartCoroutine(StartRewardInfoAsync());

        yield return new WaitForSeconds(1f);

        StartCoroutine(ClosePopupAsync());
    }

    protected IEnumerator StartRewardInfoAsync()
    {
        switch(itemType)
        {
        case (int) ProductEnum.Gold:
            // Currency rewards hide the level, clear the unique flag and show a full slider.
            infoAreaLevelLabel.gameObject.SetActive(false);
            infoAreaUniqueToggle.value = false;
            infoAreaTypeLabel.text  = StringTable.Get("CARD_GRADE_2_0");
            infoAreaNameLabel.text  = StringTable.Get("ITEM_1");
            infoAreaCountSlider.fillAmount = 1f;
            break;
        case (int) ProductEnum.Cash:
            infoAreaLevelLabel.gameObject.SetActive(false);
            infoAreaUniqueToggle.value = false;
            infoAreaTypeLabel.text  = StringTable.Get("CARD_GRADE_2_0");
            infoAreaNameLabel.text  = StringTable.Get("ITEM_2");
            infoAreaCountSlider.fillAmount = 1f;
            break;

        case (int) ProductEnum.EventToken:
            infoAreaLevelLabel.gameObject.SetActive(false);
            infoAreaUniqueToggle.value = false;
            infoAreaTypeLabel.text  = StringTable.Get("CARD_GRADE_2_0");
            infoAreaNameLabel.text  = StringTable.Get("COIN_EVENT_RESOURCE");
            infoAreaCountSlider.fillAmount = 1f;
            break;

        case (int)ProductEnum.Card:
        case (int)ProductEnum.OneGradeCard:
            // Card rewards null-check each widget. The tip, grade and name text come from string
            // keys built from the card id and grade, with a separate grade key family for foil
            // cards.
            if (infoAreaLevelLabel != null)
                infoAreaLevelLabel.gameObject.SetActive(true);
            if (infoAreaUniqueToggle != null)
                infoAreaUniqueToggle.value    = isUnique;
            if (infoAreaTipLabel != null)
                    infoAreaTipLabel.text         = StringTable.Get(string.Format("CARD_TIP_{0}", itemValue));
            if (infoAreaTypeLabel != null)
            {
                if (cardItem.foilId != 0)
                    infoAreaTypeLabel.text = StringTable.Get(string.Format("CARD_GRADE_F_{0}", (int) cardItem.Grade));
                else
                    infoAreaTypeLabel.text        = StringTable.Get(string.Format("CARD_GRADE_2_{0}", (int) cardItem.Grade));
            }
            if (infoAreaNameLabel != null)
                infoAreaNameLabel.text        = StringTable.GetCardName(itemValue);
            if (infoAreaLevelLabel != null)
                infoAreaLevelLabel.text       = StringTable.GetLevel(level);
            // The bounded-card label is set only when the unique toggle was just switched on for a
            // unique card.
            if (infoAreaUniqueToggle.value == true)
                infoAreaBoundedLabel.text     = StringTable.GetCardName(bound);
            break;

        case (int) ProductEnum.Rune:
        case (int) ProductEnum.RuneMaterial:
            {
                Equipment.Property           property = GameBridge.GetEquipment(Equipment.SubType.Rune, itemValue);
                if (property != null)
                {
                    infoAreaTypeLabel.text = property.NAME ;
                    infoAreaNameLabel.text        = string.Format("{0} {1}", property.SkillProp.GetDescString, property.SkillProp.Abil1ParamString);
                }
            }
			// Rune rewards hide the count table, though the count-up below still writes to its
			// label.
			NGUITools.SetActiveSelf(infoAreaCountTable.gameObject, false);

            break;

        }

        // The tables are laid out again after the label texts change, so the layout fits the new
        // content.
        if (infoAreaCountTable != null)
            infoAreaCountTable.Reposition();

        if (infoAreaContentTable != null)
            infoAreaContentTable.Reposition();

        infoAreaTweener.Play(true);

        // Card
        int                _from             = itemCountBefore;
        int                _to               = _from + itemCount;
        // Starting at minus the tween duration delays the count-up, because Mathf.Lerp clamps t to
        // 0 while _position is negative. For example, a 0.3 s tween with a 0.1 s duration holds
        // the label at _from for 0.3 s and reaches _to 0.1 s later.
        float              _position         = 0f - infoAreaTweener.duration;
        float              _duration         = 0.1f;

        if(itemType == (int) ProductEnum.Card || itemType == (int) ProductEnum.OneGradeCard)
        {
            // The card branch runs GetCardAsync alongside and keeps this coroutine alive for about
            // 1.68 s of frames per cycle, over a single cycle.
            int cycle = 1;
            StartCoroutine(GetCardAsync(_from, _to, _position, _duration));
            for (int i = 0; i < cycle; i ++)
            {
                float delay = 0;
                do
                {
                    yield return null;
                    delay += Time.deltaTime;
                }
                while (delay < 1.68f);
            }
        }   
        else    // 재화 상승
        {
            while (true)
            {
                // itemCountBefore is set only for cards, so a currency count rises from 0 to the
                // reward amount, for example 0 to 500 gold with N0 digit grouping.
                float value     = Mathf.Lerp(_from, _to, _position / _duration);
                infoAreaCountLabel.text = StringTable.GetNumber("N0", Math.Round(value));

                // The check comes after the label write, so the last frame always shows the exact
                // target value.
                if(_position >= _duration)
                    break;

                yield return null;
                _position += TimerManager.deltaTime;
            }
        }
    }

    protected IEnumerator GetCardAsync(float _from, float _to, float _position, float _duration)
    {
        while (true)  // 096핫픽스 기존 카드 갯수의 신규 습득 카드 갯수 표시 버그 조치
        {
            // Shows owned over needed cards and fills the slider by their ratio. For example, 3
            // owned plus 2 gained with needCount 10 ends at 5 with the slider half full, while
            // needCount 0 gives a full slider.
            float value = Mathf.Lerp(_from, _to, _position / _duration);        
            if(infoAreaCountLabel != null)
                infoAreaCountLabel.text = string.Format("{0} / {1}", Mathf.RoundToInt(value), StringTable.GetCardNeedCount(needCount));
            if(infoAreaCountSlider != null)
            {
                infoAreaCountSlider.fillAmount      = needCount != 0 ? value / needCount : 1.0f;
                // The slider sprite depends only on needCount, so it stays the same for the whole
                // count-up.
                infoAreaCountSlider.spriteName      = StringTable.GetCardNeedSliderSpriteName(needCount);
            }

            if (_position >= _duration)
                break;

            yield return null;
            _position += TimerManager.deltaTime;
        }
    }

    protected IEnumerator AppearAsync()
    {
		//카드 뽑혀나오는 ui 애니 시점에 맞게 재배치.
		yield return null;
        
        AudioManager.PlaySFX2D(openSfx, AudioLoopType.NonLoop);
        yield return new WaitForSeconds(cardEffectsDelay);

        AudioClip seAppear = null;
        // Grades not listed in this switch use index 0, and LEADER reads index 3, so the array
        // needs four entries for that case.
        switch((CardGradeEnum)grade)
        {
        case CardGradeEnum.UNIQUE:
            seAppear = infoAreaAppearSe[2];
            break;
        case CardGradeEnum.EPIC:
                seAppear = infoAreaAppearSe[1];
            break;
        case CardGradeEnum.LEADER:
                seAppear = infoAreaAppearSe[3];
            break;
        default:
                seAppear = infoAreaAppearSe[0];
            break;
        }

        if(seAppear != null)
            AudioManager.PlaySFX2D(seAppear, AudioLoopType.NonLoop);

		GameObject effect = null;
        // A grade of 0 or less uses the resource effect. Grade g uses cardEffects[g - 1] when the
        // array has at least g entries, so grade 2 picks index 1, and a shorter array plays no
        // effect.
        if(grade <= 0)
        {
			effect = resourceEffect;
        }
        else if(cardEffects != null && cardEffects.Length >= grade)
        {
            int list = grade - 1;
			effect = cardEffects[list];
        }
		if(effect != null)
		{
			// now prefab is not position 0 0 0
			Vector3 position 	= effect.transform.localPosition;
			Vector3 scale 	= effect.transform.localScale;
			GameObject item = ResourceManager.Instantiate(effect, cardAreaTransform);
			item.transform.localPosition = position;
			item.transform.localScale 	 = scale;
			GraphicsUtil.EffectUtil.PlayRecursive(item);
		}
    }

    private IEnumerator DisappearAsync(GameObject _obj)
    {
        if(_obj != null)
        {
            // Moves the object one level up the hierarchy before it animates away.
            _obj.transform.parent = _obj.transform.parent.parent;

            string          animName = "Card_Info_ExpFloating";
            Animation       animation = _obj.GetComponent<Animation>();
            if(animation != null && animation.GetClip(animName) != null)
            {
                // A speed of 1 / cardMoveTime stretches the clip: with cardMoveTime 2 it plays at
                // half speed and takes twice the clip length.
                animation[animName].speed = 1f / cardMoveTime;
                animation.Play(animName);
            }

            // 보상아이템 이펙트 실행
            if(itemType == (int) ProductEnum.Card)
            {
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Card, _obj);
            }
            else if(itemType == (int) ProductEnum.Cash)
            {
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Cash, _obj);
            }
            else if(itemType == (int) ProductEnum.Gold)
            {
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Gold, _obj);
            }
            else if(itemType == (int) ProductEnum.EventToken)
            {
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.EventToken, _obj);
            }
            else if(itemType == (int) ProductEnum.ETC_Material)
            {
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.ETC_Material, _obj);
            }            
            else if(itemType == (int) ProductEnum.Rune)
			{
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.Rune, _obj);
            }            
            else if(itemType == (int) ProductEnum.RuneMaterial)
			{
                MainSystem.ui.main.Menu.ShowRewardEffect(ProductEnum.RuneMaterial, _obj);
            }
        }
        // All the work happens in the first frame, and the coroutine then ends at once.
        yield break;
    }

    private IEnumerator DisappearInGameAsync(GameObject _obj, int _grade)
    {

        if (_obj != null)
        {
            _obj.transform.parent = _obj.transform.parent.parent;

            string animName = "Card_Info_ExpFloating";
            Animation animation = _obj.GetComponent<Animation>();
            if (animation != null && animation.GetClip(animName) != null)
            {
                animation[animName].speed = 1f / cardMoveTime;
                animation.Play(animName);
            }


            // In game, the object goes to the PvP result table only when the game screen, its
            // result view and the toggle all exist.
            Game game = MainSystem.ui.current as Game;
            if(game != null && game.ingameResult != null && game.ingameResult.PvPToggle != null)
                game.ingameResult.PvPToggle.MoveToSingleRewardTable(_obj, _grade);

        }
        yield break;
    }    

    protected virtual IEnumerator WaitAsync()
    {
        yield return new WaitForSeconds(0.5f);
    }

    protected IEnumerator ClosePopupAsync()
    {
        // Hides the card area before handing the card visual to the matching disappear routine.
        NGUITools.SetActiveSelf(cardAreaToggle, false);

        // Takes the in-game route when the current screen is a Game, and otherwise uses the
        // main-menu reward effect.
        if(MainSystem.ui.current is Game)
        {
            StartCoroutine(DisappearInGameAsync(cardItem.gameObject, (int)cardItem.Grade));
            yield return new WaitForSeconds(bottomCardMoveTime);
        }
        else
        {
            StartCoroutine(DisappearAsync(cardItem.gameObject));
            yield return new WaitForSeconds(bottomCardMoveTime);
        }
          

        // The total delay before the popup is popped is bottomCardMoveTime plus cardMoveTime,
        // which is 1.1 s with the defaults.
        yield return new WaitForSeconds(cardMoveTime );
        MainSystem.ui.main.Popup.PopPopup(parent);
    }

    public static bool IsRewardExists(IRewardCardPack _reward)
    {
        // gold
        if (_reward.RewardGold > 0)
            return true;
        
        // cash
        if (_reward.RewardCash > 0)
            return true;

        // mileage
        if (_reward.RewardMileage > 0)
            return true;

        // card
        if (_reward.RewardCardList != null && _reward.RewardCardList.Length > 0)
            return true;

        // eventcoin
        if(_reward.RewardEventCoin > 0)
            return true;

        //Rune
        if(_reward.RewardRuneList != null && _reward.RewardRuneList.Length > 0)
            return true;

        //RuneMaterial
        if(_reward.RewardRuneMaterialList != null && _reward.RewardRuneMaterialList.Length > 0)
            return true;
		
        return false;
    }

    #region 리팩토링
    public static CardOpenPopup Show(int _itemType, int _itemValue, int _itemCount)
    {
        // Creates the popup through the popup manager and starts the whole reveal through
        // UpdateUI.
        CardOpenPopup             popup = MainSystem.ui.main.Popup.CreatePopup<CardOpenPopup>();
                                popup.UpdateUI(_itemType, _itemValue, _itemCount);
        return popup;
    }
    #endregion
}
