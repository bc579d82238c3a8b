/*
 * Shows a tabbed popup for one card, wiring a card info panel, a leader training panel and a
 * lazily created master panel together. UpdateUI fills both panels from a CardItem and subscribes
 * handlers to their events: a level up in the info panel refreshes training, and a training or
 * decompose in the training panel refreshes the info panel. Tab switching goes through
 * SetActiveToggle, which sets each toggle and builds the master panel on first use. Close lets the
 * active info or master tab consume the back action first. A static instance set in Awake and
 * cleared in OnDestroy lets the static helpers reach the live popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static CardMasterUI;

//<Leader Popup>
//카드 정보 , 리더한트 팝업...담당할 Popup
internal class CardCommandPopup : BasePopup
{
    [SerializeField]
    public CardInfoPopup cardInfo;
    [SerializeField]
    public LeaderTraining.LeaderTrainingPopup leaderTraining;

    [SerializeField] 
    private Transform cardMasterParent;
    [SerializeField] 
    private CardMasterPopup cardMasterPrefab;

    private CardMasterUI.CardMasterPopup cardMasterItem;
    
    [SerializeField]
    private List<TAB> tabList = new List<TAB>();

    [SerializeField]
    private GameObject popupTop;

    [System.Serializable]
    private struct TAB
    {
        public TAB_TYPE type;
        public GameObject tab;
        public UIToggle toggle;
    }

    public enum TAB_TYPE
    {
        CARD_INFO,
        LEADER_TRAINING,
        MASTER
    }

    private CardItem cardItem;
    /// <summary>
    /// Only the most recently awakened popup is reachable; the static helpers below return early or
    /// return null while it is null.
    /// </summary>
    private static CardCommandPopup instance;
    private void Awake()
    {
        instance = this;
    }
    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Must run before any tab toggle, since SetActiveToggle reads cardItem when the master tab is
    /// shown.
    /// </summary>
    public void UpdateUI(CardItem card, CardInfoEnum cardInfoEnum)
    {
        cardItem = card;
       
        // CARD_BOOK is a bit flag, so other flags may be set alongside it; the owned card is
        // looked up only in card book mode.
        var isCardBook = (cardInfoEnum & CardInfoEnum.CARD_BOOK) == CardInfoEnum.CARD_BOOK;
        var cardData = isCardBook ? MainSystem.user.GetCard(cardItem.CardId) : null;
        
        cardInfo.SetParent(parent);
        // Example: in card book mode for a card the user does not own, cardData is null, so the
        // foil comes from cardItem and the training info update below is skipped.
        cardInfo.UpdateUI(cardItem.CardId, cardData?.GetFoilId() ?? cardItem.FoilId, cardInfoEnum);
        if (!isCardBook || cardData != null)
        {
            cardInfo.UpdateTrainingInfo(true);
        }

        cardInfo.UpdateLevelUI(cardItem.Level, cardItem.Count);
        cardInfo.UpdateSkillUI();
        cardInfo.UpdateStatUI();

        // Leveling in the info panel pushes the new level and count back to the card item and
        // redraws the training panel at that level.
        cardInfo.OnLevelUpEvent += (level, count) =>
        {
            cardItem.UpdateLevelUI(level);
            cardItem.UpdateCountUI(count);
            leaderTraining.UpdateUI(cardItem.CardId, level, isCardBook);
        };

        if (isCardBook)
        {
            cardInfo.UpdateLevelChangerUI();
        }

        leaderTraining.SetParent(parent);
        leaderTraining.UpdateUI(cardItem.CardId, cardItem.Level, isCardBook);
        leaderTraining.OnLeaderTraining += (trainingIndex, foilTrainingID) =>
        {
            cardInfo.UpdateUI(cardItem.CardId, cardItem.FoilId, cardInfoEnum);
            cardInfo.UpdateTrainingInfo(true);
            cardInfo.UpdateLevelUI(cardItem.Level, cardItem.Count);
            cardInfo.UpdateSkillUI();
            cardInfo.UpdateStatUI();
        };
        // Decompose refreshes only when it concerns the shown card and the user still holds it;
        // the count then comes from the user's card list rather than from cardItem.
        leaderTraining.OnDecompose += (cardID) => {
            if (cardID == cardItem.CardId)
            {
                var decomposeCard = MainSystem.user.CardList.Get(cardItem.CardId);
                if (decomposeCard != null)
                {
                    cardInfo.UpdateUI(cardItem.CardId, cardItem.FoilId, cardInfoEnum);
                    cardInfo.UpdateTrainingInfo(true);
                    cardInfo.UpdateLevelUI(cardItem.Level, decomposeCard.GetCount());
                    cardInfo.UpdateSkillUI();
                    cardInfo.UpdateStatUI();
                }
            }
        };
        // Cards of Type 1 keep the training and master tabs; any other type hides both tab
        // buttons, and for training also hides the panel itself. The card info tab is never hidden
        // here.
        for (int i = 0, cnt = tabList.Count; i < cnt; i++)
        {
            switch (tabList[i].type)
            {
                case TAB_TYPE.LEADER_TRAINING:
                    if (cardItem.Type == 1)
                    {
                        continue;
                    }

                    tabList[i].tab.SetActive(false);
                    leaderTraining.gameObject.SetActive(false);
                    continue;
                case TAB_TYPE.MASTER:
                    if (cardItem.Type == 1)
                    {
                        continue;
                    }

                    tabList[i].tab.SetActive(false);
                    continue;
            }
        }
    }

    /// <summary>
    /// OnClose fires on every call, even when a tab consumes the close below and base.Close is
    /// never reached.
    /// </summary>
    public override bool Close()
    {
        OnClose?.Invoke();

        for (int i = 0; i < tabList.Count; ++i)
        {
            TAB tab = tabList[i];
            if (tab.toggle.value)
            {
                if (tab.type == TAB_TYPE.CARD_INFO)
                {
                    if (cardInfo.ExitModelView())
                    {
                        return true;
                    }
                }
                else if (tab.type == TAB_TYPE.MASTER)
                {
                    // cardMasterItem exists only after the master tab has been shown once through
                    // SetActiveToggle.
                    if (cardMasterItem.Exit())
                    {
                        return true;
                    }
                }
            }
        }

        // While the main menu plays its reward effect, the close is also consumed without calling
        // base.Close.
        if (MainSystem.ui.main.Menu.isShowRewardEffect)
        {
            return true;
        }
        
        return base.Close();
    }
    
    public void OnToggle_TabType(TAB_TYPE _type)
    {
        for (int i = 0, cnt = tabList.Count; i < cnt; ++i)
        {
            TAB tab = tabList[i];
            bool isActive = (_type == tab.type);
            SetActiveToggle(isActive, tab);
        }
    }

    public void OnToggle(UIToggle toggle)
    {
        for (int i = 0, cnt = tabList.Count; i < cnt; ++i)
        {
            TAB tab = tabList[i];
            bool isActive = (toggle == tab.toggle);

            SetActiveToggle(isActive, tab);
        }
    }
    /// <summary>
    /// Beyond setting the toggle value, only the master tab has extra work: its panel is
    /// instantiated once under cardMasterParent with zero local position and unit scale, then
    /// refreshed for the current card every time it is shown.
    /// </summary>
    private void SetActiveToggle(bool _isActive, TAB _tab)
    {
        _tab.toggle.value = _isActive;
        if (_isActive)
        {
            if (_tab.type == TAB_TYPE.MASTER)
            {
                if (cardMasterItem == null)
                {
                    cardMasterItem = ResourceManager.Instantiate(cardMasterPrefab);
                    cardMasterItem.transform.parent = cardMasterParent;
                    cardMasterItem.transform.localPosition = Vector3.zero;
                    cardMasterItem.transform.localScale = Vector3.one;
                }

                cardMasterItem.UpdateUI(cardItem.CardId);
            }
        }
    }
    
    public static void OnHideTop()
    {
        if (instance == null || instance.popupTop == null)
        {
            return;
        }
        instance.popupTop.SetActive(false);
    }

    public static void OnShowTop()
    {
        if (instance == null || instance.popupTop == null)
        {
            return;
        }
        instance.popupTop.SetActive(true);
    }

    public event System.Action OnClose;
    
    /// <summary>
    /// Returns the tab button object of the first entry with that type, or null if no popup is
    /// alive or no entry matches.
    /// </summary>
    public static GameObject GetTabButton(TAB_TYPE tabType)
    {
        if (instance == null)
        {
            return null;
        }

        for (int i = 0; i < instance.tabList.Count; ++i)
        {
            var tab = instance.tabList[i];
            if (tab.type == tabType)
            {
                return tab.tab;
            }
        }

        return null;
    }

    /// <summary>
    /// Fills the popup only when the current screen is a DeckEdit, using its leader card; the
    /// parameter must be an exact TAB_TYPE name such as MASTER, since Enum.Parse throws on anything
    /// else.
    /// </summary>
    public override IEnumerator OpenPopupAsync(string parameter)
    {
        var deckEdit = MainSystem.ui.current as DeckEdit;
        if (deckEdit != null)
        {
            UpdateUI(deckEdit.leader, CardInfoEnum.DECKEDIT_CARDINFO_KNOWN);
            
            if (!string.IsNullOrEmpty(parameter))
            {
                TAB_TYPE _type = (TAB_TYPE)System.Enum.Parse(typeof(TAB_TYPE), parameter);
                OnToggle_TabType(_type);
            }
        }
        
        yield return base.OpenPopupAsync(parameter);
        yield return null;
    }
}
