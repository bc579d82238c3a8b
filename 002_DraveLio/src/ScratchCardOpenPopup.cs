/*
 * Reveals a card won from a scratch card. The card flies from the scratch slot's world position to
 * its resting place, then its details, grade effect and sound appear and a count gauge fills. Init
 * starts the UpdateUI coroutine, which also adds the cards to the user's collection. Two flags
 * report progress: IsCardInfoOpen once the details show and IsEnd once the gauge finishes.
 * ScratchCardItem waits on both, and the back button closes the popup only after IsEnd.
 */
using System.Collections;
using TordeVia;
using UnityEngine;

public class ScratchCardOpenPopup : BasePopup
{
    [SerializeField] private UISprite factionSprite;
    [SerializeField] private UISprite portraitSprite;
    [SerializeField] private UISprite grayScalePortraitSprite;
    [SerializeField] private GameObject leaderGameObject;
    [SerializeField] private UILabel costLabel;

    [Space]
    [SerializeField] private GameObject cardInfoObject;
    [SerializeField] private UITable cardInfoTable;
    [SerializeField] private UISprite gradeSprite;
    [SerializeField] private UILabel countLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UILabel tipLabel;
    [SerializeField] private GameObject newObject;
    [SerializeField] private UILabel typeLabel;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private GameObject available_LeaderObject;
    [SerializeField] private UILabel boundedLabel;
    [SerializeField] private UILabel gaugeCountLabel;
    [SerializeField] private UISprite gaugeCountSlider;

    [Space]
    [SerializeField] private GameObject cardObject;
    [SerializeField] private TweenPosition tweenPosition;
    [SerializeField] private UITweener cardTweener;
    [SerializeField] private float cardEffectsDelay;
    [SerializeField] private GameObject[] cardEffects;
    [SerializeField] private AudioClip[] cardAudioClipByGrade;
    [SerializeField] private Transform cardEffectPosition;

    private bool isEnd = false;
    public bool IsEnd { get { return isEnd; } }


    private bool isCardInfoOpen = false;
    public bool IsCardInfoOpen { get { return isCardInfoOpen; } }

    public void Init(Vector3 worldPos, int cardId, int cardCount)
    {
        isEnd = false;

        // 카드 확인
        tweenPosition.to = cardObject.transform.localPosition;
        // The resting local position has just been saved as the tween target; after moving to
        // worldPos, the new local position becomes the tween start.
        cardObject.transform.position = worldPos;
        tweenPosition.from = cardObject.transform.localPosition;

        // UpdateUI runs up to its first wait inside this call, so the card is already added to the
        // collection when Init returns.
        StartCoroutine(UpdateUI(cardId, cardCount));

        cardInfoObject.SetActiveSelf(false);
    }

    private IEnumerator UpdateUI(int cardId, int cardCount)
    {
        CardProperty cardProp = GameBridge.GetCardProperty(cardId);

        factionSprite.spriteName = StringTable.GetEraSprite2(cardProp.ERA);
        StringTable.GetPortraitA(portraitSprite, cardId, cardProp.TYPE);
        StringTable.GetPortraitA(grayScalePortraitSprite, cardId, cardProp.TYPE);
        leaderGameObject.SetActive(cardProp.IsFrame);

        costLabel.gameObject.SetActive(!cardProp.IsLeader);
        if (!cardProp.IsLeader)
            costLabel.text = cardProp.UNIT_COST.ToString();

        StringTable.GetGradeSprite(gradeSprite, cardProp.GRADE);

        countLabel.text = string.Format("x{0}", cardCount);

        tipLabel.text = StringTable.Get(string.Format("CARD_TIP_{0}", cardId));

        // Read before AddCard, so null means the user did not own the card, which then shows as
        // new at level 1.
        CardData _data = MainSystem.user.GetCard(cardId);

        newObject.SetActiveSelf(_data == null);

        int _level = _data == null ? 1 : _data.GetLevel();

        levelLabel.text = StringTable.GetLevel(_level);
        levelLabel.gameObject.SetActive(true);

        if (typeLabel != null)
            typeLabel.text = StringTable.Get(string.Format("CARD_GRADE_2_{0}", cardProp.GRADE.Value));

        if (nameLabel != null)
            nameLabel.text = StringTable.GetCardName(cardId);

        available_LeaderObject.SetActiveSelf(cardProp.IsUnique);

        if (cardProp.IsUnique)
            boundedLabel.text = StringTable.GetCardName(cardProp.BOUND);

        MainSystem.user.AddCard(new CustomRewardCard(cardId, cardCount, 0));

        // Waits out the fly-in tween's duration before the effect and sound.
        yield return SWCoroutineManager.WaitForSeconds(tweenPosition.duration);

        // Effects are indexed by grade minus one, so grade 3 uses cardEffects[2]; a grade above
        // the array length gets no effect.
        if (cardEffects != null && cardEffects.Length >= cardProp.GRADE)
        {
            int _index = cardProp.GRADE - 1;

            if (cardEffects[_index] != null)
            {
                var _lp = cardEffects[_index].transform.localPosition;
                var _ls = cardEffects[_index].transform.localScale;

                // The prefab's own local position and scale are reapplied after parenting to the
                // effect anchor.
                var _go = ResourceManager.Instantiate(cardEffects[_index], cardEffectPosition);

                _go.transform.localPosition = _lp;
                _go.transform.localScale = _ls;

                GraphicsUtil.EffectUtil.PlayRecursive(_go);
            }

        }

        //  카드의 따른 배경음 사용

        switch (cardProp.GRADE.Value)
        {
            // Grades 8, 3 and 9 use clips 2, 1 and 3; every other grade uses clip 0.
            case 8:
                AudioManager.PlaySFX2D(cardAudioClipByGrade[2], AudioLoopType.NonLoop);
                break;
            case 3:
                AudioManager.PlaySFX2D(cardAudioClipByGrade[1], AudioLoopType.NonLoop);
                break;
            case 9:
                AudioManager.PlaySFX2D(cardAudioClipByGrade[3], AudioLoopType.NonLoop);
                break;
            default:
                AudioManager.PlaySFX2D(cardAudioClipByGrade[0], AudioLoopType.NonLoop);
                break;
        }


        cardInfoObject.SetActiveSelf(true);
        isCardInfoOpen = true;

        // The table is repositioned one frame after the info object is activated.
        yield return null;

        cardInfoTable.Reposition();

        //+게이지
        float _position = -0.3f;
        float _duration = 0.1f;

        // _to is the owned card's count when the card existed before the reward, otherwise
        // cardCount, and the gauge starts cardCount below it; a new card won three at a time rolls
        // from 0 to 3.
        int _to = _data != null ? _data.GetCount() : cardCount;
        int _from = _to - cardCount;

        while (true)
        {
            // Mathf.Lerp clamps t, and t starts at -0.3 / 0.1 = -3, so the value holds at _from
            // for about 0.3 s, then rises over 0.1 s. The loop breaks only after drawing a frame
            // with t of at least 1, so the gauge ends at _to.
            float _value = Mathf.Lerp(_from, _to, (_position / _duration));
            var r_card = MainSystem.user.GetCard(cardId);
            CardUpgradeProperty upgradePropertyBefore = GameBridge.GetCardUpgrade(cardProp.GRADE, r_card.GetLevel());
            // The needed count comes from the upgrade table for the card's current level, re-read
            // each frame; at max level it is 0, which shows a full bar.
            int _need = r_card.IsLevelMax== false ? upgradePropertyBefore.COST_CARD : 0;

            if (gaugeCountLabel != null)
                gaugeCountLabel.text = string.Format("{0} / {1}", Mathf.RoundToInt(_value), StringTable.GetCardNeedCount(_need));

            if (gaugeCountSlider != null)
            {
                gaugeCountSlider.fillAmount = _need != 0 ? _value / _need : 1;
                gaugeCountSlider.spriteName = StringTable.GetCardNeedSliderSpriteName(_need);
            }

            if (_position >= _duration)
                break;

            yield return null;

            _position += TimerManager.deltaTime;
        }

        isEnd = true;
    }

    /// <summary>
    /// Ignored until the gauge has finished.
    /// </summary>
    public void OnBackClick()
    {
        if (isEnd)
            OnCloseClick();
    }
}
