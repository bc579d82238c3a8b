/*
 * A card tile that shows a card's faction, portrait, grade, cost and level, and forwards click,
 * press and release to subscribers. UpdateUI by card id loads the card property that the Id, Era,
 * Grade, Cost and Leader properties read, so it must run before any of them. The ProductData
 * overload also sets the level from the user's owned card, or 1 if the card is not owned.
 * SetCardBack swaps the face for the card back and hides the cost, and StartPrivateCard uses it
 * for private cards.
 */
using System;
using UnityEngine;

public partial class SimpleCardItem : MonoBehaviour
{
    #region Assets
    // Common
    [SerializeField] private UISprite infoAreaBackgroundSprite;
    [SerializeField] private UISprite infoAreaFactionSprite;
    [SerializeField] private UISprite infoAreaPortraitSprite;
    [SerializeField] private GameObject infoAreaLeaderToggle;
    [SerializeField] private UISprite infoAreaGradeSprite;

    [SerializeField] private GameObject costAreaToggle;
    [SerializeField] private UILabel costAreaLabel;

    [SerializeField] private GameObject levelAreaToggle;
    [SerializeField] private UILabel levelAreaLabel;

    [SerializeField] private GameObject cardBackObject;

    #endregion

    #region Variables

    private CardProperty cardProp;
    private int level;
    private bool isUsePrivateCard = false;

    #endregion

    #region Properties

    public int CardId { get { return (int)cardProp.CARD_ID; } }
    public int EraId { get { return (int)cardProp.ERA; } }
    public int Level { get { return level; } private set { level = value; } }
    public int Grade { get { return (int)cardProp.GRADE; } }
    public int Cost { get { return (int)cardProp.UNIT_COST; } }
    public bool IsLeader { get { return cardProp.IsLeader; } }

    public bool IsUsePrivateCard
    {
        get 
        {
            return isUsePrivateCard;
        }
        set 
        {
            isUsePrivateCard = value;
        }
    }

    #endregion

    #region Event

    public event Action<SimpleCardItem> OnClickEvent;
    public event Action<SimpleCardItem> OnReleaseEvent;
    public event Action<SimpleCardItem> OnPressEvent;

    #endregion

    #region Functions

    public void UpdateUI(ProductData _data)
    {
        CardData cardData = MainSystem.user.GetCard(_data.ProductValue);

        // The card id overload runs first because UpdateLevelUI reads cardProp.GRADE.
        UpdateUI(_data.ProductValue);

        if (cardData!=null)
        {
            UpdateLevelUI(cardData.GetLevel());
        }
        else
        {
            UpdateLevelUI();
        }
    }

    public void UpdateUI(int _cardId)
    {

        cardProp = GameBridge.GetCardProperty(_cardId);
        // The grade colour is fetched up front; its gradient colours are applied to the background
        // at the end.
        Configuration.GradeColorList gradeColor = MainSystem.config.GetGradeColor(Grade);
        
        // Common
        costAreaToggle.SetActive(Cost != 0);
        // The cost area is shown only for a non-zero cost, but the text is written either way,
        // e.g. cost 0 writes "0" behind a hidden toggle.
        costAreaLabel.text = Cost.ToString();
        levelAreaToggle.SetActive(true);

        // The leader toggle follows the IsFrame flag, not IsLeader.
        infoAreaLeaderToggle.SetActive(cardProp.IsFrame);
        infoAreaFactionSprite.spriteName = StringTable.GetEraSprite2(EraId);
        StringTable.GetPortraitA(infoAreaPortraitSprite, CardId, -1);
        StringTable.GetGradeSprite(infoAreaGradeSprite, Grade);

        infoAreaBackgroundSprite.gradientBottom = gradeColor.GradientBottom;
        infoAreaBackgroundSprite.gradientTop = gradeColor.GradientTop;
    }

    public void UpdateLevelUI(int _level = 1)
    {
        // Called with no argument when the user doesn't own the card, so the level shows 1.
        Level = _level;
        CardUpgradeProperty upgradeData = GameBridge.GetCardUpgrade((int)cardProp.GRADE, Level);
        levelAreaLabel.text = Level.ToString();
    }

    #endregion

    #region Mono Functions

    #region Events
    
    public void OnClick()
    {
        if (OnClickEvent != null)
            OnClickEvent(this);
    }

    /// <summary>
    /// true raises OnPressEvent and false raises OnReleaseEvent, so each press pairs with a later
    /// release.
    /// </summary>
    public void OnPress(bool _isPressed)
    {
        if (_isPressed)
        {
            if (OnPressEvent != null)
            {
                OnPressEvent(this);
            }
    }
        else
        {
            if (OnReleaseEvent != null)
			    OnReleaseEvent(this);
    }
    }

    #endregion

    #endregion

    #region Public Functions

    public void SetCardBack(bool isActive)
    {
        // Items with no back object assigned ignore the call, leaving the cost visible.
        if (cardBackObject == null)
            return;

        cardBackObject.SetActive(isActive);
        // Cost is hidden while the back shows and shown again when the back is hidden, even for a
        // zero-cost card.
        costAreaToggle.SetActive(!isActive);
    }

    /// <summary>
    /// 개인강화카드일 시 카드 대신 카드 back을 띄운다.
    /// </summary>
    public void StartPrivateCard()
    {
        // The flag is set even when no back object exists.
        isUsePrivateCard = true;
        SetCardBack(isUsePrivateCard);
    }

    public void SetActive(bool _isActive)
    {
        gameObject.SetActive(_isActive);
    }

    #endregion
}
