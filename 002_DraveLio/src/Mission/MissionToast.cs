/*
 * Shows one mission reward as a toast. ShowMessage activates the message root and, if asked, the
 * effect, then picks the reward visual from the product type. OnFinished or ClearMessage hides the
 * toast again and rewinds the alpha tween. Goods and cards toggle the matching goods, card,
 * wild-card, grade and pack objects, while runes and rune materials fill a RuneItem created on
 * first use. The receive callback passed to ShowMessage is stored and run by OnFinished before the
 * toast hides, and OnFinishedAction runs after it. ClearMessage drops both callbacks without
 * running them.
 */
#region
using GraphicsUtil;
using UnityEngine;
#endregion

namespace Mission
{
  public class MissionToast : MonoBehaviour
  {
    [SerializeField]
    GameObject effect;

    public GameObject rewardRoot;
    public GameObject messageRoot;

    public GameObject rewardGoods;
    public GameObject rewardCard;
    public GameObject rewardPack;
    public GameObject rewardGrade;
    public GameObject rewardWildCard;
    public UISprite rewardIcon_Goods;
    public UISprite rewardIcon_Card;
    public UISprite rewardIcon_Pack;
    public UISprite rewardIcon_Grade;
    public UISprite rewardIcon_WildCard;
    public UILabel rewardAmount;

    public TweenAlpha alpha;

    public System.Action OnReceiveEffectAction;
    public System.Action OnFinishedAction;

    /// <summary>
    /// True from ShowMessage until ClearMessage or OnFinished deactivates messageRoot.
    /// </summary>
    public bool Enable
    {
      get
      {
        return messageRoot.activeSelf;
      }
    }

    #region Rune
    [SerializeField, Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크")]
    RuneItem slotPrefab;
    [SerializeField, Header("동적 생성된 Prefab의 Parent Transform")]
    Transform prefabParent;
    [SerializeField]
    UIToggle runeIconToggle;

    RuneItem _runeIcon = null;

    /// <summary>
    /// Creates the RuneItem under prefabParent on the first read, and only when prefabParent is
    /// assigned. Every read of this property, not only the first, adds 1000 to the depth of each
    /// UIWidget under the item.
    /// </summary>
    RuneItem RuneIcon
    {
      get
      {
        if (null != prefabParent && null == _runeIcon)
        {
          _runeIcon = GameObject.Instantiate(slotPrefab, prefabParent);
        }

        UIWidget[] widgets = _runeIcon.GetComponentsInChildren<UIWidget>();
        for (int i = 0, cnt = widgets.Length; i < cnt; ++i)
        {
          widgets[i].depth += 1000;
        }

        return _runeIcon;
      }
    }
    #endregion

    /// <summary>
    /// Hides the toast without running either callback, and rewinds the alpha tween so the next
    /// toast starts from its first frame.
    /// </summary>
    public void ClearMessage()
    {
      OnReceiveEffectAction = null;
      OnFinishedAction = null;
      alpha.enabled = true;
      alpha.ResetToBeginning();
      messageRoot.SetActive(false);

      effect.SetActive(false);
    }

    /// <summary>
    /// type is cast to ProductEnum to choose the visual, and id and amount go to the mission system
    /// for the grade icon, reward text and icon name. Types not listed in the switch still activate
    /// the root and effect but change no reward visual.
    /// </summary>
    public void ShowMessage(int type, int amount, int id, bool isEffect = false, System.Action receiveCallback = null)
    {
      effect.SetActive(isEffect);
      messageRoot.SetActive(true);

      // 등급 재화표시 표시
      MainSystem.mission.GetRewardGrade(rewardIcon_Grade, type, id, amount);

      string rewardText = MainSystem.mission.GetRewardText(type, id, amount);
      string rewardIcon = MainSystem.mission.GetRewardIcon(type, id);

      // Only the receive callback is replaced here; OnFinishedAction keeps whatever the caller
      // assigned.
      OnReceiveEffectAction = receiveCallback;

      switch ((ProductEnum)type)
      {
        // 재화 단일물품
        case ProductEnum.Gold:
        case ProductEnum.Cash:
        case ProductEnum.Exp:
        case ProductEnum.DailyTicket:
        case ProductEnum.Mileage:
        case ProductEnum.EventToken:
        case ProductEnum.EventFuel:
        case ProductEnum.ETC_Material:
        case ProductEnum.RunePack:
          rewardGoods.SetActive(true);
          rewardGrade.SetActive(false);
          rewardCard.SetActive(false);
          rewardWildCard.SetActive(false);
          rewardPack.SetActive(false);
          Util.SetSpriteName(rewardIcon_Goods, rewardIcon);
          rewardAmount.text = string.Format(StringTable.Get("MISSION_REWARD_RECEIVE"), rewardText);
          break;
        // 카드 단일물품
        case ProductEnum.Card:
        case ProductEnum.CardSelect:
          rewardGoods.SetActive(false);
          rewardPack.SetActive(false);
          // A wild card shows its portrait in the wild-card slot with the grade object hidden; any
          // other card uses the card slot and shows the grade.
          var card = GameBridge.GetCardProperty(id);
          var isWildCard = card.IsWildCard;
          rewardGrade.SetActive(!isWildCard);
          rewardCard.SetActive(!isWildCard);
          rewardWildCard.SetActive(isWildCard);
          if (isWildCard)
          {
            StringTable.GetPortraitA(rewardIcon_WildCard, id, card.TYPE);
          }
          else
          {
            StringTable.GetPortraitB(rewardIcon_Card, id, card.TYPE);
          }
          rewardAmount.text = string.Format(StringTable.Get("MISSION_REWARD_RECEIVE"), rewardText);
          break;
        // 룬 단일물품
        case ProductEnum.Rune:
          var runeEquipment = GameBridge.GetEquipment(Equipment.SubType.Rune, id);
          if (null != runeEquipment)
          {
            // The rune visual and label change only when the equipment table has an entry for id;
            // otherwise the label keeps its previous text.
            RuneIcon.UpdateUI(type, Equipment.SubType.Rune, id);
            rewardAmount.text = string.Format(StringTable.Get("MISSION_REWARD_RECEIVE"), rewardText);
          }
          break;
        // 룬 재료
        case ProductEnum.RuneMaterial:
          var materialItem = GameBridge.GetCommonItemProperty(id);
          if (null != materialItem)
          {
            // The second argument is the last decimal digit of id, e.g. id 2053 gives 3.
            RuneIcon.UpdateMaterial(materialItem.ICON_RESOURCE, id % 10, -1);
            rewardAmount.text = string.Format(StringTable.Get("MISSION_REWARD_RECEIVE"), rewardText);
          }
          rewardAmount.text = string.Format(StringTable.Get("MISSION_REWARD_RECEIVE"), rewardText);
          break;
      }

      if (null != runeIconToggle)
      {
        // Type values 30 and 31 turn the toggle on; every other type turns it off.
        runeIconToggle.value = ((type == 30) || (type == 31)) ? true : false;
      }
    }

    /// <summary>
    /// Runs the receive callback first, then hides the toast and effect, then runs
    /// OnFinishedAction, so the finish handler sees the toast already closed. Neither callback is
    /// cleared here, so a second call runs both again.
    /// </summary>
    public void OnFinished()
    {
      if (null != OnReceiveEffectAction)
      {
        OnReceiveEffectAction();
      }

      alpha.enabled = true;
      alpha.ResetToBeginning();
      messageRoot.SetActive(false);

      effect.SetActive(false);

      if (null != OnFinishedAction)
      {
        OnFinishedAction();
      }
    }
  }
}
