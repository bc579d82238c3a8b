/*
 * Runs the arcade draft screen in two phases, first a faction choice and then a card-by-card
 * draft, sharing state with the ArcadeModeLobby scene through its saveData and selectedDeck.
 * Confirming a faction asks the server for the draft pick list, stores every offered pair in
 * saveData, flies the faction emblem to its slot and then opens the draft phase. Each draft step
 * shows two cards; pressing one records it, moves it into the next deck slot and throws the other
 * away, and the end of that move shows the next pair. When selectedDeck reaches
 * MainSystem.CARD_IN_DECK_MAX_COUNT entries, the deck is sent to the server, saved progress is
 * cleared and the lobby moves on to the progress panel. Input is blocked with the inherited
 * disableCameraEventScope lock during each animation and released in its finish callbacks, so
 * every lock path needs a matching release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saved pick data lets InitUI resume a draft already in progress, skipping the faction screen and
/// rebuilding the cards picked so far.
/// </summary>
public class ArcadeModeLobby_MakeDeck : ArcadeModeLobby_Base
{
    [SerializeField]
    private GameObject      groupFaction;
    [SerializeField]
    private GameObject      groupDeck;
    [SerializeField]
    private GameObject      groupMoveFaction;
    //그룹 팩션
    [SerializeField]
    private GameObject      groupFaction_Text;
    [SerializeField]
    private GameObject      groupFaction_Light;
    [SerializeField]
    private GameObject      groupFaction_Dark;
    [SerializeField]
    private UIButton        selectMark_Button;
    [SerializeField]
    private GameObject      selectMark_Light;
    [SerializeField]
    private GameObject      selectMark_Dark;
    //그룹 덱
    [SerializeField]
    private GameObject      groupDeck_Text;
    [SerializeField]
    private GameObject      groupDeck_Draft;
    [SerializeField]
    private GameObject      groupDeck_List;
    [SerializeField]
    private GameObject      selectedFactionTemp;
    [SerializeField]
    private GameObject      selectedFaction;
    [SerializeField]
    private GameObject[]    deck_Card_Root;       //선택한 카드가 있던 곳들
    [SerializeField]
    private GameObject[]    deck_Card_Effect;     //선택시 이펙트
    [SerializeField]
    private GameObject[]    deck_Unselect_Root;   //선택되지 않은 카드들이 모이는 곳(0 : left, 1 : right)
    [SerializeField]
    private GameObject[]    deck_SelectedCard;    //선택된 카드들이 나타나는 곳
    [SerializeField]
    private UILabel         deckBPAverage;
    [SerializeField]
    private GameObject      EraSkillToggle;       //교전 팝업 버튼(강조)
    [SerializeField]
    private GameObject      NoneEraSkillToggle;   //교전 팝업 버튼
    [SerializeField]
    private UILabel         EraSkillText;
    [SerializeField]
    private UILabel         cardNameLabel_Left;
    [SerializeField]
    private UILabel         cardNameLabel_Right;
    [SerializeField]
    private CardItem        cardPrefab;
    /// <summary>
    /// Holds only the card objects that ended up in deck slots, so InitUI can destroy them; the
    /// losing draft cards destroy themselves.
    /// </summary>
    private List<CardItem>  cardList = new List<CardItem>();
    /// <summary>
    /// The pair currently on offer: index 0 sits under the left root and is handled by
    /// onCardPress_1, index 1 sits under the right root and is handled by onCardPress_2.
    /// </summary>
    private CardItem[]      draftCard = new CardItem[2];
    /// <summary>
    /// Unknown means no faction is picked, and onClick_SelectFaction refuses to send a request in
    /// that state.
    /// </summary>
    private TeamType        selectTeam = TeamType.Unknown;
    /// <summary>
    /// Running coroutines are kept so a new press can stop the old one first and OnDestroy can stop
    /// any that are still pending.
    /// </summary>
    private Coroutine       draftCardSelectProc;
    private Coroutine       draftCardUnselectProc;
    private Coroutine       tempProc;

    protected void Start()
    {
        // Both engagement toggles start hidden here and are hidden again in InitUI.
        EraSkillToggle.SetActive(false);
        NoneEraSkillToggle.SetActive(false);
        base.Start();
    }

    /// <summary>
    /// Stops pending coroutines and releases the input lock so a panel destroyed mid-animation
    /// cannot leave camera input blocked.
    /// </summary>
    protected void OnDestroy()
    {
        if (draftCardSelectProc != null)
        {
            StopCoroutine(draftCardSelectProc);
            draftCardSelectProc = null;
        }

        if (draftCardUnselectProc != null)
        {
            StopCoroutine(draftCardUnselectProc);
            draftCardUnselectProc = null;
        }

        if (tempProc != null)
        {
            StopCoroutine(tempProc);
            tempProc = null;
        }

        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }
    }

    private void OnApplicationPause(bool _isPaused)
    {
    }    

    /// <summary>
    /// Resets the panel and picks the phase: the lock taken here stays until a finish callback such
    /// as onFinish_TextAnim or onFinish_TextAnim_Deck releases it.
    /// </summary>
    public override void InitUI()
    {
        if (disableCameraEventScope == null)
        {
            //	입력 차단.
            disableCameraEventScope = DisableCameraEventScope.Lock();
        }

        selectTeam = TeamType.Unknown;
        selectMark_Light.SetActive(false);
        selectMark_Dark.SetActive(false);
        // cardList holds only the picked cards, which were added in the press handlers or restored
        // in InitUI_SelectCard_CardList.
        for (int i = 0; i < cardList.Count; ++i)
        {
            // Detaching first takes the card out of the slot hierarchy right away, because Unity's
            // Destroy only removes the object at the end of the frame.
            cardList[i].transform.parent = null;
            GameObject.Destroy(cardList[i].gameObject);
        }
        cardList.Clear();
        EraSkillToggle.SetActive(false);
        NoneEraSkillToggle.SetActive(false);
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        // Saved pick data exists only between a successful pick-list request and a successful
        // deck-complete request, so its presence means a draft was interrupted.
        if (scene.saveData.hasRecvPickCardData() == true)
        {
            //덱 뽑기 진행중
            selectTeam = (TeamType)(scene.saveData.GetPickCardData(1, 1, 1) / 1000);
            selectedFactionTemp.SetActive(true);
            selectedFactionTemp.GetComponent<UISprite>().spriteName = ArcadeModeLobby.GetFactionSpriteName(selectTeam);
            selectedFaction.GetComponent<UISprite>().spriteName = ArcadeModeLobby.GetFactionSpriteName(selectTeam);

            InitUI_SelectCard();
        }
        else
        {
            //팩션 선택
            InitUI_SelectFaction();
        }

        cardNameLabel_Left.gameObject.SetActive(false);
        cardNameLabel_Right.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows both faction emblems at normal scale and keeps the confirm button disabled until
    /// onClick_SelectLight or onClick_SelectDark enables it.
    /// </summary>
    private void InitUI_SelectFaction()
    {
        //그룹 팩션
        groupFaction.SetActive(true);
        groupDeck.SetActive(false);
        groupMoveFaction.SetActive(false);
        groupFaction_Text.SetActive(false);
        groupFaction_Light.SetActive(true);
        groupFaction_Light.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        groupFaction_Dark.SetActive(true);
        groupFaction_Dark.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        selectMark_Button.SetState(UIButtonColor.State.Disabled, true);
        selectMark_Button.GetComponent<SwButtonScale>().enabled = false;

        // The group fades in from 0 to 1, and only when the fade ends does the prompt text appear
        // and play its sound.
        TweenAlpha tween_Alpha = groupFaction.GetComponent<TweenAlpha>();
        tween_Alpha.from = 0.0f;
        tween_Alpha.to = 1.0f;
        tween_Alpha.ResetToBeginning();
        tween_Alpha.SetOnFinished(() => {
            groupFaction_Text.SetActive(true);
            UIPlaySound uiPlay = groupFaction_Text.GetComponent<UIPlaySound>();
            uiPlay.enabled = true;
            uiPlay.Play();
        });
        tween_Alpha.PlayForward();
    }

    /// <summary>
    /// Switches to the draft layout, restores cards picked earlier and starts the fade-ins; the
    /// first pair is not shown here but by UpdateDraftCard.
    /// </summary>
    private void InitUI_SelectCard()
    {
        groupFaction.SetActive(false);
        groupDeck.SetActive(true);
        groupMoveFaction.SetActive(false);
        groupDeck_Draft.SetActive(true);
        groupDeck_List.SetActive(true);

        for (int i = 0; i < deck_Card_Effect.Length; ++i)
        {
            deck_Card_Effect[i].SetActive(false);
        }

        selectedFactionTemp.SetActive(true);
        selectedFactionTemp.GetComponent<UISprite>().spriteName = ArcadeModeLobby.GetFactionSpriteName(selectTeam);
        selectedFaction.GetComponent<UISprite>().spriteName = ArcadeModeLobby.GetFactionSpriteName(selectTeam);

        InitUI_SelectCard_CardList();
        // Unlike the faction fade, from and to are not set here, so this fade uses whatever values
        // the component already has.
        TweenAlpha tween_Alpha = groupDeck.GetComponent<TweenAlpha>();
        tween_Alpha.ResetToBeginning();
        tween_Alpha.SetOnFinished(() => {
            groupDeck_Text.SetActive(true);
            UIPlaySound uiPlay = groupDeck_Text.GetComponent<UIPlaySound>();
            uiPlay.enabled = true;
            uiPlay.Play();
        });
        tween_Alpha.PlayForward();

        //덱 리스트 이동
        TweenPosition tween_Position = groupDeck_List.GetComponent<TweenPosition>();
        tween_Position.ResetToBeginning();
        TweenScale tween_Scale = groupDeck_List.GetComponent<TweenScale>();
        tween_Scale.ResetToBeginning();
        TweenAlpha tween_Alpha2 = groupDeck_List.GetComponent<TweenAlpha>();
        tween_Alpha2.enabled = true;
        tween_Alpha2.ResetToBeginning();
        tween_Alpha2.PlayForward();

        TweenAlpha tween_Alpha3 = selectedFactionTemp.GetComponent<TweenAlpha>();
        tween_Alpha3.ResetToBeginning();
        tween_Alpha3.PlayForward();

        cardNameLabel_Left.gameObject.SetActive(false);
        cardNameLabel_Right.gameObject.SetActive(false);
    }

    /// <summary>
    /// 기존에 선택된 카드 갱신
    /// </summary>
    private void InitUI_SelectCard_CardList()
    {
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        for (int i = 0; i < MainSystem.CARD_IN_DECK_MAX_COUNT; ++i)
        {
            // Picks are stored in order from slot 0, so the first empty slot (zero or less) marks
            // the end of the saved picks.
            if (scene.saveData.selectCard[i] <= 0) {
                break;
            }

            int cardId = scene.saveData.selectCard[i];
            scene.selectedDeck.Add(i, cardId);
            CardItem card = ResourceManager.Instantiate(cardPrefab);
            card.SetActive(true);
            card.transform.parent = deck_SelectedCard[i].transform;
            card.transform.localPosition = Vector3.zero;
            // Restored cards are shown at 0.6 scale, and UpdateUI gets 0 in place of the user's
            // card data.
            card.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
            card.UpdateUI(cardId, 0, CardInfoEnum.COST);
            cardList.Add(card);
        }
    }

    /// <summary>
    /// The step is the number of cards picked so far, so it is 0 before the first pick and also the
    /// index of the next slot to fill.
    /// </summary>
    private int CalcSelectCardStep() {
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        return scene.selectedDeck.Count;
    }

    /// <summary>
    /// Looks up the pair offered at a zero-based step in the saved pick data, addressed as (turn,
    /// option, slot); it returns false with both ids at 0 when the step is past the deck size or no
    /// pair matches.
    /// </summary>
    private bool GetDraftCardId(int step, out int cardId_1, out int cardId_2) {
        cardId_1 = 0;
        cardId_2 = 0;
        if (step >= MainSystem.CARD_IN_DECK_MAX_COUNT) {
            return false;
        }

        int turn = step + 1;
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        //turn2는 팩션에 따른 2가지 선택지가 있으니 
        //신청시 선택한 카드에 해당하는 카드 정보를 가져온다.
        if (turn == 2) {
            int selectedCardId = scene.saveData.selectCard[0];
            if (selectedCardId <= 0) {
                return false;
            }

            for (int i = 1; i <= 2; ++i) {
                if (scene.saveData.GetPickCardData(1, 1, i) == selectedCardId) {
                    cardId_1 = scene.saveData.GetPickCardData(2, i, 1);
                    cardId_2 = scene.saveData.GetPickCardData(2, i, 2);
                    return true;
                }
            }
            return false;
        }

        // Every other turn has one option, so step 4 reads (5,1,1) and (5,1,2).
        cardId_1 = scene.saveData.GetPickCardData(turn, 1, 1);
        cardId_2 = scene.saveData.GetPickCardData(turn, 1, 2);
        return true;
    }

    /// <summary>
    /// Moves the draft forward one step: refreshes the BP average label, then either finishes the
    /// deck or builds and animates the next pair.
    /// </summary>
    private void UpdateDraftCard() {
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        deckBPAverage.text = StringTable.GetNumber("N1", scene.CalcDeckBPAverage());

        int step = CalcSelectCardStep();
        // Once the count reaches the deck size, the deck is submitted instead of showing another
        // pair.
        if (step >= MainSystem.CARD_IN_DECK_MAX_COUNT) {
            CompleteSelectDraftDeck();
            return;
        }

        int cardId_1 = 0;
        int cardId_2 = 0;
        if (GetDraftCardId(step, out cardId_1, out cardId_2)) 
        {
            draftCard[0] = MakeCardItem(0, cardId_1);
            draftCard[1] = MakeCardItem(1, cardId_2);
            PlayDraftCardPresentation(0, cardId_1);
            PlayDraftCardPresentation(1, cardId_2);
        }

        // The draft sound plays even when no pair was found for this step.
        UIPlaySound uiPlay = groupDeck_Draft.GetComponent<UIPlaySound>();
        uiPlay.Play();
    }

    /// <summary>
    /// Creates one draft card under the left (0) or right (any other index) root and connects the
    /// press handler that matches that side.
    /// </summary>
    private CardItem MakeCardItem(int slotIndex, int cardId) {
        CardItem card = ResourceManager.Instantiate(cardPrefab) as CardItem;
        card.SetActive(true);
        if (slotIndex == 0) { //0 = left
            card.OnPressEvent += onCardPress_1;
        }
        else {
            card.OnPressEvent += onCardPress_2;
        }
        card.transform.parent = deck_Card_Root[slotIndex].transform;
        card.transform.localPosition = Vector3.zero;
        card.transform.localScale = Vector3.one;

        // The user's own card data is passed so the card shows what the user owns of it, if
        // anything.
        CardData cardData = MainSystem.user.GetCard(cardId);
        card.UpdateUI(cardId, cardData, CardInfoEnum.COST);

        return card;
    }

    /// <summary>
    /// Scales and fades the slot's root in, and the scale tween's finish callback shows that side's
    /// name label, taken from the string table key CARD_ followed by the id, for example CARD_1203.
    /// </summary>
    private void PlayDraftCardPresentation(int slotIndex, int cardId) {
        TweenScale tween_Scale = deck_Card_Root[slotIndex].GetComponent<TweenScale>();
        tween_Scale.enabled = true;
        tween_Scale.ResetToBeginning();
        tween_Scale.PlayForward();
        tween_Scale.SetOnFinished(() => {
            if (slotIndex == 0) {
                cardNameLabel_Left.text = StringTable.Get(string.Format("CARD_{0}", cardId));
                cardNameLabel_Left.gameObject.SetActive(true);
            }
            else {
                cardNameLabel_Right.text = StringTable.Get(string.Format("CARD_{0}", cardId));
                cardNameLabel_Right.gameObject.SetActive(true);
            }
        });

        TweenAlpha tween_Alpha = deck_Card_Root[slotIndex].GetComponent<TweenAlpha>();
        tween_Alpha.enabled = true;
        tween_Alpha.ResetToBeginning();
        tween_Alpha.PlayForward();
    }

    /// <summary>
    /// 조명진영
    /// </summary>
    public void onClick_SelectLight()
    {
        // Runs only when the choice actually changes; it enables the confirm button, marks Light,
        // starts Light's scale tween and stops and rewinds Dark's.
        if (selectTeam != TeamType.Light)
        {
            selectMark_Button.SetState(UIButtonColor.State.Normal, false);
            selectMark_Button.GetComponent<SwButtonScale>().enabled = true;
            selectMark_Light.SetActive(true);
            selectMark_Dark.SetActive(false);

            TweenScale tweenScale_Light = groupFaction_Light.GetComponent<TweenScale>();
            tweenScale_Light.enabled = true;
            tweenScale_Light.ResetToBeginning();
            tweenScale_Light.PlayForward();

            TweenScale tweenScale_Dark = groupFaction_Dark.GetComponent<TweenScale>();
            tweenScale_Dark.enabled = false;
            tweenScale_Dark.ResetToBeginning();

            selectTeam = TeamType.Light;
        }
    }

    /// <summary>
    /// 침묵계약
    /// </summary>
    public void onClick_SelectDark()
    {
        // Mirror of onClick_SelectLight for the Dark side.
        if (selectTeam != TeamType.Dark)
        {
            selectMark_Button.SetState(UIButtonColor.State.Normal, false);
            selectMark_Button.GetComponent<SwButtonScale>().enabled = true;
            selectMark_Light.SetActive(false);
            selectMark_Dark.SetActive(true);

            TweenScale tweenScale_Light = groupFaction_Light.GetComponent<TweenScale>();
            tweenScale_Light.enabled = false;
            tweenScale_Light.ResetToBeginning();

            TweenScale tweenScale_Dark = groupFaction_Dark.GetComponent<TweenScale>();
            tweenScale_Dark.enabled = true;
            tweenScale_Dark.ResetToBeginning();
            tweenScale_Dark.PlayForward();

            selectTeam = TeamType.Dark;
        }
    }

    /// <summary>
    /// 팩션 선택
    /// </summary>
    public void onClick_SelectFaction()
    {
        // Nothing happens until a faction has been chosen.
        if (selectTeam == TeamType.Unknown) {
            return;
        }
        if (disableCameraEventScope == null)
        {
            //	입력 차단.
            disableCameraEventScope = DisableCameraEventScope.Lock();
        }

        // The callback's return value goes back to WWWHelper: true on success, false otherwise.
        WWWHelper.RequestGetDraftPickList((int)selectTeam, (WWWResponse.GetDraftPickList _response) => { 
            if (WWWError.IsSuccess(_response))
            {
                ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
                // Earlier pick and selection data are cleared before the new set is written, so a
                // new draft always starts from step 0.
                scene.saveData.ClearPickCardData();
                scene.saveData.ClearSelectCardData();
                // Eighteen values are stored: one pair each for turns 1 and 3 to 8, and two pairs
                // for turn 2, which GetDraftCardId picks between by the turn-1 choice.
                scene.saveData.SetPickCardData(1, 1, 1, _response.turn1.card1);
                scene.saveData.SetPickCardData(1, 1, 2, _response.turn1.card2);
                scene.saveData.SetPickCardData(2, 1, 1, _response.turn2_1.card1);
                scene.saveData.SetPickCardData(2, 1, 2, _response.turn2_1.card2);
                scene.saveData.SetPickCardData(2, 2, 1, _response.turn2_2.card1);
                scene.saveData.SetPickCardData(2, 2, 2, _response.turn2_2.card2);
                scene.saveData.SetPickCardData(3, 1, 1, _response.turn3.card1);
                scene.saveData.SetPickCardData(3, 1, 2, _response.turn3.card2);
                scene.saveData.SetPickCardData(4, 1, 1, _response.turn4.card1);
                scene.saveData.SetPickCardData(4, 1, 2, _response.turn4.card2);
                scene.saveData.SetPickCardData(5, 1, 1, _response.turn5.card1);
                scene.saveData.SetPickCardData(5, 1, 2, _response.turn5.card2);
                scene.saveData.SetPickCardData(6, 1, 1, _response.turn6.card1);
                scene.saveData.SetPickCardData(6, 1, 2, _response.turn6.card2);
                scene.saveData.SetPickCardData(7, 1, 1, _response.turn7.card1);
                scene.saveData.SetPickCardData(7, 1, 2, _response.turn7.card2);
                scene.saveData.SetPickCardData(8, 1, 1, _response.turn8.card1);
                scene.saveData.SetPickCardData(8, 1, 2, _response.turn8.card2);
                scene.saveData.SavePickCardData();


                UISprite moveFactionSprite = groupMoveFaction.GetComponent<UISprite>();
                TweenPosition tweenPos = groupMoveFaction.GetComponent<TweenPosition>();
                TweenScale tweenScale = groupMoveFaction.GetComponent<TweenScale>();

                // Both tweens stay disabled until the faction group has faded out, and the
                // position tween works in world space so it can travel between different parents.
                tweenPos.enabled = false;
                tweenPos.worldSpace = true;
                tweenScale.enabled = false;

                switch (selectTeam)
                {
                case TeamType.Dark:
                    groupMoveFaction.transform.localPosition = groupFaction_Dark.transform.localPosition;
                    moveFactionSprite.spriteName = ArcadeModeLobby.GetFactionSpriteName(TeamType.Dark);
                    tweenPos.from = groupFaction_Dark.transform.position;
                    break;
                case TeamType.Light:
                    groupMoveFaction.transform.localPosition = groupFaction_Light.transform.localPosition;
                    moveFactionSprite.spriteName = ArcadeModeLobby.GetFactionSpriteName(TeamType.Light);
                    tweenPos.from = groupFaction_Light.transform.position;
                    break;
                }
                // The flying emblem starts 80 units above the chosen emblem's local position.
                groupMoveFaction.transform.localPosition = new Vector3(
                    groupMoveFaction.transform.localPosition.x,
                    groupMoveFaction.transform.localPosition.y + 80.0f,
                    groupMoveFaction.transform.localPosition.z
                );
                tweenPos.to = selectedFactionTemp.transform.position;

                UISprite tweenTargetSprite = selectedFactionTemp.GetComponent<UISprite>();
                tweenScale.from = new Vector3(1.25f, 1.25f, 1.25f);
                // The end scale makes the flying sprite match the target slot's size: a 200 by 200
                // sprite heading for a 100 by 100 slot ends at 0.5 by 0.5.
                tweenScale.to = new Vector3((float)tweenTargetSprite.width / (float)moveFactionSprite.width, (float)tweenTargetSprite.height / (float)moveFactionSprite.height, 1.0f);

                groupMoveFaction.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);

                groupMoveFaction.SetActive(true);
                TweenAlpha tween_Alpha = groupFaction.GetComponent<TweenAlpha>();
                tween_Alpha.from = 1.0f;
                tween_Alpha.to = 0.0f;
                // The order is: fade the faction group out, then fly and shrink the emblem, then
                // open the draft phase and release the input lock.
                tween_Alpha.SetOnFinished(() => {
                    tweenPos.enabled = true;
                    tweenScale.enabled = true;
                    tweenPos.SetOnFinished(() => {
                        InitUI_SelectCard();
                        if (disableCameraEventScope != null)
                        {
                            disableCameraEventScope.Dispose();
                            disableCameraEventScope = null;
                        }
                    });
                    tweenPos.ResetToBeginning();
                    tweenPos.PlayForward();
                    tweenScale.ResetToBeginning();
                    tweenScale.PlayForward();
                });
                tween_Alpha.ResetToBeginning();
                tween_Alpha.PlayForward();
                return true; //팝업 close
            }
            else
            {
                // On failure only the lock is released, and the faction screen stays as it is so
                // the user can try again.
                if (disableCameraEventScope != null)
                {
                    disableCameraEventScope.Dispose();
                    disableCameraEventScope = null;
                }
            }
            return false; //팝업 close
        });
    }

    /// <summary>
    /// Releases the input lock and does nothing else.
    /// </summary>
    public void onFinish_TextAnim()
    {
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }
        
    }

    /// <summary>
    /// Releases the input lock and shows the first pair; besides onFinish_DraftCardSelect, this is
    /// the only shown caller of UpdateDraftCard.
    /// </summary>
    public void onFinish_TextAnim_Deck()
    {
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }
        UpdateDraftCard();
    }

    /// <summary>
    /// Handles a press on the left card: it locks input, records the pick, flies this card into the
    /// next deck slot and sends the right card to the right discard root.
    /// </summary>
    private void onCardPress_1(CardItem _card)
    {
        if (disableCameraEventScope == null)
        {
            //	입력 차단.
            disableCameraEventScope = DisableCameraEventScope.Lock();
        }
        // The scale tweens' old finish callbacks are replaced with empty ones, so a tween ending
        // late cannot show the name labels that this handler hides.
        ClearCardRootFinishEvent();
        // Unsubscribing stops a second press on the same card from recording it twice.
        _card.OnPressEvent -= onCardPress_1;
        // Turning the effect off and then on restarts it even if it is still active from an
        // earlier pick.
        deck_Card_Effect[0].SetActive(false);
        deck_Card_Effect[0].SetActive(true);

        // The pick must be recorded before the coroutine starts, because DraftCardSelectProc finds
        // the target slot from the new count minus one.
        AddSelectCard(_card.CardId);

        if (draftCardSelectProc != null) {
            StopCoroutine(draftCardSelectProc);
            draftCardSelectProc = null;
        }
        draftCardSelectProc = StartCoroutine(DraftCardSelectProc(draftCard[0].gameObject));
        // The picked card is kept so InitUI can destroy it later.
        cardList.Add(draftCard[0]);

        if (draftCardUnselectProc != null) {
            StopCoroutine(draftCardUnselectProc);
            draftCardUnselectProc = null;
        }
        draftCardUnselectProc = StartCoroutine(DraftCardUnselectProc(deck_Unselect_Root[1].gameObject, draftCard[1].gameObject));

        cardNameLabel_Left.gameObject.SetActive(false);
        cardNameLabel_Right.gameObject.SetActive(false);
    }

    /// <summary>
    /// Mirror of onCardPress_1 for the right card: the right card is kept and the left card goes to
    /// the left discard root.
    /// </summary>
    private void onCardPress_2(CardItem _card)
    {
        if (disableCameraEventScope == null)
        {
            //	입력 차단.
            disableCameraEventScope = DisableCameraEventScope.Lock();
        }
        ClearCardRootFinishEvent();
        _card.OnPressEvent -= onCardPress_2;
        deck_Card_Effect[1].SetActive(false);
        deck_Card_Effect[1].SetActive(true);

        AddSelectCard(_card.CardId);

        if (draftCardSelectProc != null) {
            StopCoroutine(draftCardSelectProc);
            draftCardSelectProc = null;
        }
        draftCardSelectProc = StartCoroutine(DraftCardSelectProc(draftCard[1].gameObject));
        cardList.Add(draftCard[1]);

        if (draftCardUnselectProc != null) {
            StopCoroutine(draftCardUnselectProc);
            draftCardUnselectProc = null;
        }
        draftCardUnselectProc = StartCoroutine(DraftCardUnselectProc(deck_Unselect_Root[0].gameObject, draftCard[0].gameObject));

        cardNameLabel_Left.gameObject.SetActive(false);
        cardNameLabel_Right.gameObject.SetActive(false);
    }

    private void ClearCardRootFinishEvent() {
        deck_Card_Root[0].GetComponent<TweenScale>().SetOnFinished(() => { });
        deck_Card_Root[1].GetComponent<TweenScale>().SetOnFinished(() => { });
    }

    /// <summary>
    /// Records a pick at the current step both in selectedDeck and in the saved selectCard array,
    /// and saves it right away so an interrupted draft can be resumed by InitUI.
    /// </summary>
    private void AddSelectCard(int cardId) {
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        int step = CalcSelectCardStep();
        scene.selectedDeck.Add(step, cardId);
        scene.saveData.selectCard[step] = cardId;
        scene.saveData.SaveSelectCardData();
    }

    /// <summary>
    /// 카드 선택 했을 때 리스트에 추가
    /// </summary>
    private IEnumerator DraftCardSelectProc(GameObject targetObj)
    {
        yield return new WaitForSeconds(1.0f);
        int selectStep = CalcSelectCardStep() - 1;
        GameObject deckRoot = deck_SelectedCard[selectStep];
        Transform selectCardRoot = deckRoot.transform;
        

        Transform card = targetObj.transform;
        // The slot root's resting position is kept first, because the root is about to be moved.
        Vector3 targetPos = selectCardRoot.localPosition;

        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();

        // Setting Transform.parent keeps the card's world position, so its local position is now
        // an offset from the slot root.
        card.parent = selectCardRoot;
        NGUITools.MarkParentAsChanged(targetObj);
        // The root is moved by that offset and the card is zeroed inside it, so the tween below
        // carries the root from there back to its saved resting position with the card on it.
        selectCardRoot.localPosition = card.localPosition;
        card.localPosition = Vector3.zero;
        card.localScale = Vector3.one;

        TweenPosition tween_Position = deckRoot.GetComponent<TweenPosition>();
        tween_Position.from = selectCardRoot.localPosition;
        tween_Position.to = targetPos;
        tween_Position.ResetToBeginning();
        tween_Position.PlayForward();
        // The finish callback releases the lock and calls UpdateDraftCard, which makes this
        // tween's end the step to the next pair.
        tween_Position.SetOnFinished(onFinish_DraftCardSelect);

        TweenScale tween_Scale = deckRoot.GetComponent<TweenScale>();
        tween_Scale.ResetToBeginning();
        tween_Scale.PlayForward();
    }

    /// <summary>
    /// target으로 이동해서 destroy되는 카드
    /// </summary>
    private IEnumerator DraftCardUnselectProc(GameObject targetObj, GameObject destroyObj)
    {
        yield return new WaitForSeconds(0.2f);
        Transform card = destroyObj.transform;
        card.parent = targetObj.transform;
        NGUITools.MarkParentAsChanged(destroyObj);
        card.localPosition = Vector3.zero;
        card.localScale = Vector3.one;

        TweenScale tweenScale = targetObj.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.PlayForward();

        TweenAlpha tweenAlpha = targetObj.GetComponent<TweenAlpha>();
        tweenAlpha.SetOnFinished(() => {
            GameObject.Destroy(destroyObj, 0.1f);
        });
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
    }

    public void onFinish_DraftCardSelect()
    {
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }
        UpdateDraftCard();
    }

    /// <summary>
    /// 덱선택이 끝났을 때 처리 부분.
    /// </summary>
    private void CompleteSelectDraftDeck() {
        //	입력 차단.
        if (disableCameraEventScope == null)
        {
            disableCameraEventScope = DisableCameraEventScope.Lock();
        }

        TweenAlpha tween_Alpha = groupDeck_Text.GetComponent<TweenAlpha>();
        tween_Alpha.enabled = true;
        tween_Alpha.ResetToBeginning();
        tween_Alpha.PlayForward();

        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        WWWHelper.RequestDraftDeckPickComplete(scene.selectedDeck, (WWWResponse.DraftDeckPickComplete _response) => {
            if (WWWError.IsSuccess(_response))
            {
                scene.saveData.ClearPickCardData();
                scene.saveData.ClearSelectCardData();
                //예약확인 리스트 이동.
                TweenPosition tween_Position = groupDeck_List.GetComponent<TweenPosition>();
                tween_Position.enabled = true;
                tween_Position.SetOnFinished(() => {
                });
                tween_Position.ResetToBeginning();
                tween_Position.PlayForward();

                TweenScale tween_Scale = groupDeck_List.GetComponent<TweenScale>();
                tween_Scale.enabled = true;
                tween_Scale.ResetToBeginning();
                tween_Scale.PlayForward();

                // The coroutine is kept in tempProc so OnDestroy can stop it before it changes
                // panel.
                tempProc = StartCoroutine(ChangeNextPanelProc());
                return true;
            }
            else
            {
                if (disableCameraEventScope != null)
                {
                    disableCameraEventScope.Dispose();
                    disableCameraEventScope = null;
                }
            }
            return false;
        });
    }

    /// <summary>
    /// After 3.5 seconds it releases the lock, changes the lobby to the progress info panel and
    /// plays this object's sound.
    /// </summary>
    private IEnumerator ChangeNextPanelProc()
    {
        yield return new WaitForSeconds(3.5f);
        if (disableCameraEventScope != null)
        {
            disableCameraEventScope.Dispose();
            disableCameraEventScope = null;
        }
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        scene.ChangePanel(ArcadeModeLobby.StepPanel.Step4_ProgressInfo, 0f);
        GetComponent<UIPlaySound>().Play();
    }

    /// <summary>
    /// 교전 스킬 팝업
    /// </summary>
    public void OnClickEraSkillPopup()
    {
        ArcadeModeLobby scene = MainSystem.ui.Get<ArcadeModeLobby>();
        EraSkillListPopup popup = MainSystem.ui.main.Popup.CreatePopup<EraSkillListPopup>();
        // The popup is built from the current selectedDeck, so it shows the cards picked so far.
        popup.UpdateUI(scene.selectedDeck);
    }

    public void OnClickCardInfo_Left()
    {
        ShowCardInfo(true);
    }

    public void OnClickCardInfo_Right()
    {
        ShowCardInfo(false);
    }

    /// <summary>
    /// Opens the info popup for the left or right card of the current pair, and does nothing once
    /// the deck is full or the pair can't be found.
    /// </summary>
    private void ShowCardInfo(bool left) {
        int step = CalcSelectCardStep();
        if (step >= MainSystem.CARD_IN_DECK_MAX_COUNT) {
            return;
        }

        int cardId = 0;
        int cardId_1 = 0;
        int cardId_2 = 0;
        int cardLevel = 1;
        if (GetDraftCardId(step, out cardId_1, out cardId_2)) {
            if (left == true) {
                cardId = cardId_1;
            }
            else {
                cardId = cardId_2;
            }
        }
        else {
            return;
        }
        CardData cardData = MainSystem.user.GetCard(cardId);
        // The foil id comes from the user's own copy of the card, and is 0 when the user has no
        // such card.
        int foilId = cardData != null ? cardData.GetFoilId() : 0;
        CardProperty cardProperty = GameBridge.GetCardProperty(cardId);
        if (cardProperty != null) {
            // The display level depends on grade: 1 gives 8, 2 gives 6, 3 gives 4, and 8, 9 or any
            // other grade keeps the default of 1.
            switch ((int)cardProperty.GRADE) {
            case 1: cardLevel = 8; break;
            case 2: cardLevel = 6; break;
            case 3: cardLevel = 4; break;
            case 8: cardLevel = 1; break;
            case 9: cardLevel = 1; break;
            default: break;
            }
        }
        CardInfoPopup.Show(cardId, foilId, cardLevel, 1, CardInfoEnum.LEVEL, null);
    }
}
