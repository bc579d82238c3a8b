/*
 * Shows the result of a card level-up: a copy of the card pops in with a scale tween, the name,
 * level and gained experience are filled in, and each stat that increased gets a clickable row.
 * Clicking a minion-level row places a shared tooltip next to that row and toggles it through a
 * TooltipUtil that Awake wires up. UpdateUI records when it ran, and Close refuses to close for
 * half a second after that, so a tap that lands just after the popup appears does not dismiss it.
 */
using DG.Tweening;
using UnityEngine;

public class CardLevelUpPopup : BasePopup
{
    [SerializeField]  private CardItem cardAreaPrefab;
    [SerializeField]  private Transform cardAreaRoot;
    [SerializeField]  private UILabel infoAreaNameLabel;
    [SerializeField]  private UILabel infoAreaLevelLabel;
    [SerializeField]  private UILabel infoAreaExpLabel;
    [SerializeField]  private UIScrollView listAreaScroll;
    [SerializeField]  private UIPanel listAreaPanel;
    [SerializeField]  private StatItem listAreaPrefab;
    [SerializeField]  private UIGrid listAreaGrid;
    [SerializeField]  private StatTooltip listAreaSub;
    [SerializeField]  private GameObject effAreaLevelup;
    [SerializeField]  private AudioClip effAreaLevelupSe;

    [SerializeField]  private Vector3     effAreaScaleFrom = Vector3.one;
    [SerializeField]  private float       effAreaScaleEaseTime = 0.9f;
    [SerializeField]  private Ease        effAreaScaleEaseType = Ease.OutElastic;
    [SerializeField]  private AudioClip unlockOpenSound;
    [SerializeField]  private AudioClip unlockEffectSound;

    float time;

    private TooltipUtil  statTooltip = new TooltipUtil();

    void Awake()
    {
        // Routes the helper's open and close events to the tooltip widget, then closes it so the
        // popup starts with the tooltip hidden.
        statTooltip.OnOpenEvent  += listAreaSub.Open;
        statTooltip.OnCloseEvent += listAreaSub.Close;
        statTooltip.Close();
    }

    public void UpdateUI(int _cardId, CardData _cdata, int _exp, CardStatListData _dataList)
    {
        // Puts the list's panel one depth above the nearest parent panel so its rows draw over the
        // popup.
        listAreaPanel.depth = NGUITools.FindInParents<UIPanel>(this.transform).depth + 1;

        // 카드 정보 영역
        CardItem item = ResourceManager.Instantiate<CardItem>(cardAreaPrefab);
        item.transform.parent = cardAreaRoot;
        item.transform.localPosition = Vector3.zero;
        item.transform.localScale = Vector3.one;
        item.UpdateUI(_cardId, _cdata, CardInfoEnum.DECKEDIT_UPGRADECOMPLETE);
        item.UpdateLevelUI(_cdata);
        item.UpdateCountUI(_cdata);

        infoAreaNameLabel.text  = StringTable.GetCardName(_cardId);
        infoAreaLevelLabel.text = StringTable.GetLevel(_cdata.GetLevel());
        infoAreaExpLabel.text   = string.Format("+{0}", _exp);




        // 강화 정보 영역
        for (int i = 0; i < _dataList.Count; ++i)
        {
            CardStatData data = _dataList[i];

            // 증가된 스탯만
            if(data.IsIncreased == false)
                continue;

            StatItem            newItem   = ResourceManager.Instantiate<StatItem>(listAreaPrefab);
                                newItem.gameObject.SetActive(true);
                                newItem.transform.parent = listAreaGrid.transform;
                                newItem.transform.localScale = Vector3.one;
            // Each row reports clicks to OnStatClick, which acts only on minion-level rows.
            newItem.OnClickEvent += OnStatClick;
            newItem.UpdateUI(data);
        }
        // The grid is laid out before the scroll view resets, so the reset works from the final
        // row positions.
        listAreaGrid.Reposition();
        listAreaScroll.ResetPosition();
        // Starts the card at effAreaScaleFrom and eases it to unit scale over
        // effAreaScaleEaseTime; with the default scale of one, the tween causes no visible size
        // change.
        item.transform.localScale = effAreaScaleFrom;
        item.transform.DOScale(Vector3.one, effAreaScaleEaseTime).SetEase(effAreaScaleEaseType);


        AudioManager.PlaySFX2D(effAreaLevelupSe, AudioLoopType.NonLoop);
        GraphicsUtil.EffectUtil.Spawn(effAreaLevelup, effAreaLevelup.transform.localPosition, true, true);

        time = Time.unscaledTime;
    }

    public override bool Close()
    {
        // Uses unscaled time so a paused or slowed time scale does not stretch the guard. For
        // example, if UpdateUI ran at 10.0 s, Close returns false and leaves the popup open until
        // 10.5 s has passed.
        if (Time.unscaledTime > time + 0.5f)
        {
            LeaderTraining.LeaderTrainingPopup.ShowUnLockToast(unlockOpenSound, unlockEffectSound);
            return base.Close();            
        }

        return false;
    }

    void OnDestroy()
    {
        statTooltip.Close();
    }

    void OnStatClick(StatItem _item)
    {
        CardMinionLevelStatData data = _item.Data as CardMinionLevelStatData;
        if(data == null)
            return ;

        Vector3 position  = _item.transform.position;
                // The tooltip first moves onto the clicked row, and its side is then chosen from
                // the row's world-space center: at or below y = 0 it is set to top.
                listAreaSub.transform.position = position;

                // 중앙
                if(NGUIMath.CalculateAbsoluteWidgetBounds(_item.transform).center.y <= 0.0f)
                    listAreaSub.SetTop();
                // 하단
                else
                {
                    // For rows above the origin, the tooltip shifts down 136.3 local units before
                    // it is set to bottom.
                    listAreaSub.transform.localPosition -= new Vector3(0.0f,  136.3f);
                    listAreaSub.SetBottom();
                }


        statTooltip.Toggle(_item);
        listAreaSub.UpdateUI(data);
    }
}
