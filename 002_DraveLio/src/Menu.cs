using GraphicsUtil;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;
using DG.Tweening;

public class Menu : MonoBehaviour, IOnIdleStartListener
{
    [SerializeField]
    float effAreaEaseTime = 0.5f;
    [SerializeField]
    Ease effAreaMoveEaseType = Ease.OutCubic;
    [SerializeField]
    Vector3 effAreaScaleTo = new Vector3(0.3f, 0.3f, 1f);
    [SerializeField]
    Ease effAreaScaleEaseType = Ease.OutCubic;

    [SerializeField]
    GlobalMenuItem[] menuAreaList;
    [SerializeField]
    TweenPosition menuAreaSelectedSprite;
    [SerializeField]
    UIPanel menuAreaPanel;
    [SerializeField]
    UIGrid menuAreaGrid;
    [SerializeField]
    Color[] menuAreaColor;
    [SerializeField]
    AudioClip menuAreaChangeSe;
    [SerializeField]
    UITweener menuAreaUnlockTooltip;

    [SerializeField]
    UISprite factionSprite;
    [SerializeField]
    UILabel nickLabel;
    [SerializeField]
    UILabel clanNameLabel;
    [SerializeField]
    UILabel levelLabel;
    [SerializeField]
    UILabel goldLabel;
    [SerializeField]
    Collider2D goldCollider;
    [SerializeField]
    UILabel clearTicketLabel;

    [SerializeField]
    private UIWidget leftMenuWidget;

    private Collider2D _external_GoldCollider = null;
    public Collider2D GoldCollider {
        get {
            if (null != _external_GoldCollider) {
                return _external_GoldCollider;
            }
            return this.goldCollider;
        }
        set {
            _external_GoldCollider = value;
        }
    }
    [SerializeField]
    UILabel cashLabel;
    [SerializeField]
    Collider2D cashCollider;

    private Collider2D _external_CashCollider = null;
    public Collider2D CashCollider {
        get {
            if (null != _external_CashCollider) {
                return _external_CashCollider;
            }
            return this.cashCollider;
        }
        set {
            _external_CashCollider = value;
        }
    }
    [SerializeField]
    UILabel mileageLabel;
    [SerializeField]
    Collider2D mileageColllider;
    [SerializeField]
    private UITweener mileageTooltipTween;

    [SerializeField]
    UILabel expLabel;
    [SerializeField]
    UISprite expSlider;
    [SerializeField]
    Collider2D expCollider;
    [SerializeField]
    Collider2D tokenCollider;
    [SerializeField]
    Collider2D dropdownCollider;
    [SerializeField]
    Collider2D cardCollider;
    [SerializeField]
    Collider2D rewardCollider;
    [SerializeField]
    Collider2D shopCollider;
    [SerializeField]
    Collider2D missionCollider;

    [SerializeField]
    UITweener clanTooltipTweener;
    [SerializeField]
    UILabel clanTooltipLabel;

    [SerializeField]
    GameObject effAreaComplete;
    [SerializeField]
    GameObject effAreaTrail;
    [SerializeField]
    GameObject effAreaGuide;
    [SerializeField]
    AudioClip effAreaGoldSe;
    [SerializeField]
    AudioClip effAreaCashSe;
    [SerializeField]
    AudioClip effAreaExpSe;
    [SerializeField]
    AudioClip effAreaTokenSe;
    [SerializeField]
    AudioClip effAreaDailySe;
    [SerializeField]
    AudioClip effAreaCardSe;

    [SerializeField]
    GameObject ltCore;
    [SerializeField]
    UILabel ltCoreLabel;
    [SerializeField]
    Collider2D ltCoreCollider;
    [SerializeField]
    GameObject[] ltCoreAlarmList;

    [SerializeField]
    UITweener[] fadeList = null;
    private List<FadeMenuEnum> fadeData_MenuList = new List<FadeMenuEnum>();
    private bool fadeData_Immediately = false;
    private bool isUpdateFade = false;

    [SerializeField]
    UITweener menuSpecialEventCollection;

    [SerializeField]
    UITweener newProductPromotionCollection;
    [SerializeField]
    TweenScale newProductPromotionIconTween;
    [SerializeField]
    GameObject newProductPromotionIconLight;

    [SerializeField]
    GameObject guideHand;

    [Header("크레딧 획득 연출")]
    [SerializeField]
    UILabel addCreditLabel;
    [SerializeField]
    UITweener[] addCreditTweeners;

    public enum UnlockEnum
    {
        DeckSlot,
        DailyMission,
        ArcadeMode,
        Clan,
        PickWinner,
        Dungeon_DataCard
    }

    [SerializeField]
    TopRankingUI topRanking;
    [SerializeField]
    UITable table;

    [Header("덱")]
    [SerializeField]
    UITweener deckUpgradeTweener;
    private bool enableDeckUpgrade = false;


    private long addTotalCredit = 0;

    internal static WWWResponse.RefreshInfo.RankedCapsPolicy RankedCaps { get; private set; }

    public TopMenuAlert alertSystem;
    private bool isInitialized = false;
    private bool isRefreshing = false;
    private long lastRefreshTime;
    private const long refreshInterval = 5L;
    Coroutine refreshShopCoroutine;
    Coroutine refreshTokenEventCoroutine;
    Coroutine refreshMissionCoroutine;
    Coroutine refreshDailyMissionCoroutine;

    [SerializeField]
    private Transform guideAnchorPoint_UserInfo;

    private GlobalMenuEnum menuCurrent = GlobalMenuEnum.Lobby;

    public bool IsShowLeftMenu { get { return !(leftMenuWidget.alpha == 0f); } }

    public bool IsInitialized { get { return isInitialized; } }
    public bool IsRefreshing { get { return isRefreshing; } }

    public bool isShowRewardEffect { get; private set; } = false;

    public Transform GetMenuArea(GlobalMenuEnum menu) { return menuAreaList[(int)menu].transform; }
    public void Hide(bool tf)
    {
        menuAreaPanel.alpha = (tf) ? 0f : 1f;
    }

    private void Awake()
    {
        GameBridge.SetHomeIndicatorAutoHidden(false); // 메뉴 진입 시, HomeIndicator를 보여줍니다.

        MainSystem.ui.main.Menu = this;
        var initialCamera = GetComponentInChildren<Camera>();

        if (initialCamera != null)
            GameObject.Destroy(initialCamera.gameObject);

        // 최초 로딩시 리플레이싱 O (동기)
        for (int i = 0; i < fadeList.Length; i++)
        {
            UITweener tweener = fadeList[i];
            tweener.enabled = true;
            tweener.duration = MainSystem.config.TweenTime;
            tweener.tweenFactor = 1f;
            tweener.PlayReverse();
        }
    }

    private IEnumerator Start()
    {
        TimerManager.timeScaleWeight = 1f;
        TimerManager.timeScale = 1f;
        StartupPresentation.ApplyMenuSleepTimeout();
        MainSystem.SetQualityLevel(MainSystem.GetQuality(), true);
        UnitManager.ChooseTeam(TeamType.Unknown, TeamType.Unknown);

        SetNickName(MainSystem.user.Nick);
        SetClanName(MainSystem.user.ClanName);
        SetGold(MainSystem.user.Gold);
        SetCash(MainSystem.user.Cash);
        SetMileage(MainSystem.user.Mileage);
        SetFaction(MainSystem.user.CurrentFactionId);
        SetRanking(MainSystem.user.CurrentFactionRanking);
        SetClearTicket(MainSystem.user.ClearTicket);

        RepositionMenuList();
        ShowSpecialEventToolTip();
        ShowNewProductPromotionToolTip();
        ShowClanTooltip();

        menuAreaSelectedSprite.enabled = false;
        menuAreaSelectedSprite.from = menuAreaList[(int)menuCurrent].transform.position;
        menuAreaSelectedSprite.transform.position = menuAreaList[(int)menuCurrent].transform.position;
        yield return null; //1 frame lavel
        
        UpdateMenuUI();

        while (MainSystem.user.IsInvalid)
            yield return null;

        if (string.IsNullOrEmpty(MainSystem.shop.Hash))
            RefreshShop();
        else
        {
            if (refreshShopCoroutine != null)
                StopCoroutine(refreshShopCoroutine);

            refreshShopCoroutine = StartCoroutine(RefreshShopAsync(MainSystem.shop.GetRefreshTime(true)));
        }

        if (MainSystem.GetCurScene().IsOutGameScene())
            RefreshInfo();

        MainSystem.alarm.CheckDeckNews();
        MainSystem.alarm.CheckCollectionNews();
        MainSystem.alarm.CheckClanDonationCooltimeNews();

        MainSystem.contents.AddCallBack(MANAGED_CONTENTS.REWARD, SetContentsOff);

        if (MainSystem.user.GetClanInduction() == 1)
            ShowGuideHand(true, GlobalMenuEnum.Clan);
                
        isInitialized = true;
        isShowRewardEffect = false;
    }

    public Transform GetGuideAnchorPoint(int _type) {
        if(_type >= menuAreaList.Length)
            return null;

        return menuAreaList[_type].transform;
    }

    public Transform GetGuideAnchorPoint_UserInfo() {
        return guideAnchorPoint_UserInfo;
    }

    void OnDestroy()
    {
        if(MainSystem.contents != null)
            MainSystem.contents.RemoveCallBack(MANAGED_CONTENTS.REWARD, SetContentsOff);

        if (enableMenu_Routine != null) {
            DisableCameraEventScope.Release();
            BackButtonScope.Release();
        }
    }
    private void Update()
    {
        Dictionary<int, int> lebelUpSnapshot = MainSystem.user.Delayed.FactionLevelUp;
        if (MainSystem.ui.main.Popup.IsEmpty)
        {
            if (lebelUpSnapshot[TeamType.Dark.ToInt()] > 0)
            {
                PlayerLevelUpPopup.Show(TeamType.Dark.ToInt(), lebelUpSnapshot[TeamType.Dark.ToInt()], MainSystem.user.DarkLevel);
                lebelUpSnapshot[TeamType.Dark.ToInt()] = -1;
            }
        }

        if (MainSystem.ui.main.Popup.IsEmpty)
        {
            if (lebelUpSnapshot[TeamType.Light.ToInt()] > 0)
            {
                PlayerLevelUpPopup.Show(TeamType.Light.ToInt(), lebelUpSnapshot[TeamType.Light.ToInt()], MainSystem.user.LightLevel);
                lebelUpSnapshot[TeamType.Light.ToInt()] = -1;
            }
        }

        if (MainSystem.ui.main.Popup.IsEmpty)
        {
            int snapshotForShown = DraveLioDK.GetInt("Shop.IsLvupPackageShown2");

            if (snapshotForShown != 0)
            {
                ProductData product = MainSystem.shop.GetCurrentLvupPackage(snapshotForShown);

                if (MainSystem.shop.IsLvupPackageRewardAvailable(product))
                    MainSystem.ui.main.Popup.CreatePopup<ShopUI.EventPopup>().UpdateUI(product);

                DraveLioDK.SetInt("Shop.IsLvupPackageShown2", 0);
            }
        }

        if (isUpdateFade == true) {
            enableMenu_Routine = StartCoroutine(EnableMenuGroup_Update());
            isUpdateFade = false;
        }
    }

    public void RefreshInfo()
    {
        if (isRefreshing == false)
        {
            isRefreshing = true;

            Lobby lobbyUI = MainSystem.ui.Get<Lobby>();
            if (lobbyUI != null)
                lobbyUI.AbortShowingLobbyPopup();

            WWWHelper.RefreshInfo(OnRefreshInfoResponse);
        }
    }

    public void SetInitial(GlobalMenuEnum _initial) { menuCurrent = _initial; }

    public void SetNickName(string _value) { nickLabel.text = _value; }

    public void SetClanName(string _value) { clanNameLabel.text = !string.IsNullOrEmpty(_value) ? _value : StringTable.Get("CLAN_NOT"); }

    public void SetLevel(int _value)
    {
        levelLabel.text = _value.ToString();
        UpdateMenuUI();
    }

    public void SetExp(int _level, long _value)
    {
        long currExp = GameBridge.GetCurrentUserExp(_level, _value);
        long maxExp = GameBridge.GetCurrentUserExpMax(_level);

        expSlider.fillAmount = (float)currExp / (float)maxExp;
        expLabel.text = string.Format("{0} / {1}", currExp, maxExp);
    }

    public void SetGold(long _value) { goldLabel.text = StringTable.GetNumber("N0", _value); }

    public void SetCash(long _value) { cashLabel.text = StringTable.GetNumber("N0", _value); }

    public void SetMileage(long _value)
    {
        mileageLabel.text = StringTable.GetNumber("N0", _value);
    }

    public void SetClearTicket(long _value) {
        clearTicketLabel.text = StringTable.GetNumber("N0", _value);
    }

    public void SetLtCore(long _value) { ltCoreLabel.text = StringTable.GetNumber("N0", _value); }

    public void SetFaction(int _factionId)
    {
        int level = MainSystem.user.GetLevel(_factionId);

        factionSprite.spriteName = StringTable.GetFactionSprite3(_factionId);

        SetLevel(level);
        SetExp(level, MainSystem.user.GetExp(_factionId));
        SetRanking(MainSystem.user.CurrentFactionRanking);
    }

    public void SetRanking(int _value)
    {
        topRanking.UpdateUI(_value);
        table.Reposition();
    }

    public void UpdateMenuUI(GlobalMenuEnum selectMenu)
    {
        menuCurrent = selectMenu;
        UpdateMenuUI();
    }

    private void UpdateMenuUI()
    {

        for (int i = 0; i < menuAreaList.Length; i++)
        {
            GlobalMenuItem item = menuAreaList[i];
            if (!string.IsNullOrEmpty(item.GetDisableMessage()))
                item.UpdateUI(menuAreaColor[2]);
            else if (item.MenuType == menuCurrent)
                item.UpdateUI(menuAreaColor[1]);
            else
                item.UpdateUI(menuAreaColor[0]);
        }

        menuAreaSelectedSprite.worldSpace = false;
        menuAreaSelectedSprite.SetStartToCurrentValue();
        menuAreaSelectedSprite.to = menuAreaList[(int)menuCurrent].transform.localPosition;
        menuAreaSelectedSprite.to.x = 0;
        menuAreaSelectedSprite.duration = MainSystem.config.TweenTime;
        menuAreaSelectedSprite.ResetToBeginning();
        menuAreaSelectedSprite.PlayForward();

        ShowDeckUpgradeTooltip();
    }

    public Vector3 GetMenuWorldPosition(GlobalMenuEnum _type)
    {
        return menuAreaList[(int)_type].transform.position;
    }

    #region 덱에서 강화가 가능한 카드인지 여부

    public void CheckDeckUpgradeTooltip(List<DelayedData.BattleRewardData.CardInfo> _cardList)
    {
        enableDeckUpgrade = false;
        for (int i = 0; i < _cardList.Count; i++)
        {
            int id = _cardList[i].Id;

            // 덱에 있는지 확인
            bool inDeck = false;
            foreach (var pair in MainSystem.user.DeckDataList)
            {
                if (pair.Value.Contains(id))
                {
                    inDeck = true;
                    break;
                }
            }

            if (inDeck)
            {
                CardData data = MainSystem.user.GetCard(id);

                CardProperty cp = GameBridge.GetCardProperty(id);
                if (cp != null)
                {
                    var cost = GameBridge.GetCardUpgrade((int)cp.GRADE, data == null ? 1 : data.GetLevel());
                    if (cost != null)
                    {
                        // 가지고 있는 카드이고, 최대 레벨이 아니고 강화 재료가 충분하면 토글 버튼 on~
                        if (data != null && !data.IsLevelMax && data.GetCount() >= (int)cost.COST_CARD)
                        {
                            enableDeckUpgrade = true;
                            break;
                        }
                    }
                }
            }
        }

        deckUpgradeTweener.Play(enableDeckUpgrade);
    }
    public void HideDeckUpgradeTooltip()
    {
        deckUpgradeTweener.Play(false);
    }

    #endregion 덱에서 강화가 가능한 카드인지 여부
    void SetContentsOff(MANAGED_CONTENTS type, bool active)
    {
    }
    void ShowUnlockTooltip()
    {
        if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.REWARD))
        {
            menuAreaUnlockTooltip.Play(false);
            return;
        }
        menuAreaUnlockTooltip.Play(!MainSystem.user.IsInvalid && menuCurrent == GlobalMenuEnum.Lobby);
    }

    void ShowDeckUpgradeTooltip()
    {
        if (menuCurrent == GlobalMenuEnum.DeckEdit)
            enableDeckUpgrade = false;

        if(menuCurrent == GlobalMenuEnum.Lobby)
        {
            deckUpgradeTweener.Play(enableDeckUpgrade);
            return;
        }
        deckUpgradeTweener.Play(false);
    }

    public void ShowSpecialEventToolTip()
    {
        if (!MainSystem.user.IsInvalid && !MainSystem.user.MenuGuide.IsTier0())
        {
            if (MainSystem.shop.IsNewProductPromotion())
            {
                menuSpecialEventCollection.Play(false);
                return;
            }
            menuSpecialEventCollection.Play(menuCurrent != GlobalMenuEnum.Shop && MainSystem.shop.IsSpotExists());
        }
    }

    public void ShowNewProductPromotionToolTip()
    {
        if (!MainSystem.user.IsInvalid && !MainSystem.user.MenuGuide.IsTier0())
        {
            if(menuCurrent != GlobalMenuEnum.Shop && MainSystem.shop.IsNewProductPromotion())
            {
                newProductPromotionCollection.Play(true);
                newProductPromotionIconTween.Play(true);
                newProductPromotionIconLight.SetActive(true);
                
                
            }
            else
            {
                newProductPromotionCollection.Play(false);
                newProductPromotionIconTween.tweenFactor = 1f;
                newProductPromotionIconTween.transform.localScale = newProductPromotionIconTween.to;
                newProductPromotionIconTween.enabled = false;
                newProductPromotionIconLight.SetActive(false);
            }
        }
    }
    public void ShowClanTooltip()
    {
        List<ClanUI.ClanBattleInfo> list = MainSystem.user.clanData.clanBattleList;
        int viewType = 0;
        // view type
        // 0 : 대기중인 클랜전 없음
        // 1 : 일반 클랜전
        // 2 : 클랜의 명예를 걸고

        for (int idx = 0; idx < list.Count; ++idx)
        {
            var battleData = list[idx];

            if (battleData.status == eBattleStatus.JoinWaiting)
            {
                if (battleData.mode == BattleEnum.Clan_Friendly_1vs1 || battleData.mode == BattleEnum.Clan_Friendly_2vs2)
                    viewType = Mathf.Max(2, viewType);
                else if (battleData.mode == BattleEnum.Clan_Other_2vs2 || battleData.mode == BattleEnum.Arcade_2vs2)
                    viewType = Mathf.Max(1, viewType);
            }
        }

        clanTooltipTweener.Play(viewType != 0 && !MainSystem.user.EnterFriendshipBattle);

        switch (viewType)
        {
            case 1:
                clanTooltipLabel.text = StringTable.Get("BADGE_CLAN_BATTLE_NORMAL");
                break;
            case 2:
                clanTooltipLabel.text = StringTable.Get("BADGE_CLAN_BATTLE_CLAN");
                break;
        }
    }

    void RepositionMenuList()
    {
        //클랜
        menuAreaList[(int)GlobalMenuEnum.Clan].gameObject.SetActive(MainSystem.server.feature.alliance_yn);

        //메뉴 갯수 계산
        int cnt = 0;
        for (int i = 0; i < menuAreaList.Length; ++i)
        {
            if (menuAreaList[i].gameObject.activeSelf)
                cnt++;
        }

        //메뉴 높이 조절
        float objHeight = menuAreaPanel.GetWindowSize().y;
        if (Util.SafeArea.EnableSafeArea)
            objHeight -= (objHeight * Util.SafeArea.offset_B_Ratio);

        float objOneHeight = objHeight / (float)cnt;
        UISprite selectedSprite = menuAreaSelectedSprite.GetComponent<UISprite>();

        selectedSprite.height = Mathf.RoundToInt(objOneHeight);
        menuAreaGrid.cellHeight = objOneHeight;
        menuAreaGrid.Reposition();

        for (int j = 0; j < menuAreaList.Length; ++j)
            menuAreaList[j].ResizeCollider(selectedSprite.height);
    }

    void OnApplicationPause(bool _isPaused)
    {
        if (_isPaused)
            lastRefreshTime = TimerManager.currServerTime;
        else if (MainSystem.user.IsInvalid == false)
        {
            if (TimerManager.currServerTime - lastRefreshTime < (long)refreshInterval)
                (this as IOnIdleStartListener).OnIdleStart();
            else
                RefreshInfo();
        }
    }

    #region 버튼
    public void OnUserInfoClick()
    {
        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            AccountUI.PlayerInfoPopup.Show(MainSystem.user.Usn);
        });
    }

    public void OnChargeGoldClick()
    {
        if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.SHOP))
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            ShopUI.GoodsProductPopup.ShowGold();
        });
    }

    public void OnChargeCashClick()
    {
        if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.SHOP))
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            ShopUI.GoodsProductPopup.ShowCash();
        });
    }

    public void OnMileageClick()
    {
        mileageTooltipTween.tweenFactor = 0;
        mileageTooltipTween.Play(true);
    }

    public void OnEventListClick()
    {
        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            MainSystem.ui.main.Popup.CreatePopup<EventListUI.EventListPopup>().UpdateUI();
        });
    }

    public void OnOptionClick()
    {
        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            MainSystem.ui.main.Popup.CreatePopup<OptionPopup>().UpdateUI();
        });
    }

    public void OnNoticeClick()
    {
        if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.NOTICE))
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            NoticeUI.NoticePopup.Show(false);
        });
    }

    public void OnBattleLogClick()
    {
        if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.BATTLE_LOG))
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        PopupManager.OpenPopupWithCheckBattleStatus(() =>
        {
            MainSystem.ui.main.Popup.CreatePopup<BattleLogUI.BattleLogPopup>().UpdateUI(null, -1);
        });
    }
    #endregion

    public TordeVia.SWCoroutine MoveTo(GlobalMenuEnum _type)
    {
        return MainSystem.RunSystemCoroutine(MoveToAsync(_type));
    }

    private IEnumerator MoveToAsync(GlobalMenuEnum _type)
    {
        if (menuCurrent == _type)
            yield break;

        menuCurrent = _type;
        ShowSpecialEventToolTip();
        ShowNewProductPromotionToolTip();
        UpdateMenuUI();

        using (DisableCameraEventScope.Lock())
        using (BackButtonScope.Lock())
        {
            SceneEnum sceneType = null;
            if (menuCurrent == GlobalMenuEnum.Lobby)
                sceneType = SceneEnum.Lobby;
            else if (menuCurrent == GlobalMenuEnum.DeckEdit)
                sceneType = SceneEnum.Deck;
            else if (menuCurrent == GlobalMenuEnum.Shop )
                sceneType = SceneEnum.Shop;
            else if (menuCurrent == GlobalMenuEnum.Mission)
                sceneType = SceneEnum.Mission;
            else if (menuCurrent == GlobalMenuEnum.Reward)
                sceneType = SceneEnum.Reward;
            else if (menuCurrent == GlobalMenuEnum.Clan)
                sceneType = SceneEnum.Clan;
            else if (menuCurrent == GlobalMenuEnum.More)
                sceneType = SceneEnum.More;

            if (sceneType != null)
            {
                AudioManager.PlaySFX2D(menuAreaChangeSe, AudioLoopType.NonLoop);
                yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(sceneType));
            }
        }
    }
    public void MoveToClanDonation() {
        MainSystem.user.ClanPage = ClanUI.ClanUIPage.ClanDonation;
        StartCoroutine(MoveToClanDonationAsync());
    }

    public IEnumerator MoveToClanDonationAsync() {
        MainSystem.ui.main.Popup.ClearPopup();

        var _coroutine = MoveTo(GlobalMenuEnum.Clan);
        while (_coroutine != null && _coroutine.IsDone == false)
            yield return null;


        ClanUI.Clan _clanUI = MainSystem.ui.current as ClanUI.Clan;
        if (_clanUI != null)
            _clanUI.GetClanDonationProc(true);
    }

    //보상 이펙트 패널추가
    public float ShowRewardEffect(ProductEnum _type, GameObject _effect, long addCnt, float _delay, float _ratio = 1f)
    {
        if (_effect == null)
            return 0;

        Collider2D _collider = null;
        FadeMenuEnum _fade = FadeMenuEnum.None;
        AudioClip _se = null;
        switch (_type)
        {
        case ProductEnum.Gold:
            _collider = GoldCollider;
            _fade = FadeMenuEnum.Cash_N_Gold_Resource;
            _se = effAreaGoldSe;

            if(0 < addCnt)
                SWCoroutineManager.StartSWCoroutine(this, AddCreditEffect(effAreaEaseTime * 1.1f, addCnt));
            break;
        case ProductEnum.Cash:
            _collider = CashCollider;
            _fade = FadeMenuEnum.Cash_N_Gold_Resource;
            _se = effAreaCashSe;
            break;
        case ProductEnum.EventToken:
            _collider = tokenCollider;
            _fade = FadeMenuEnum.LeftMenu;
            _se = effAreaTokenSe;
            break;
        case ProductEnum.Exp:
            _collider = expCollider;
            _fade = FadeMenuEnum.UserStat;
            _se = effAreaExpSe;
            break;
        case ProductEnum.Card:
        case ProductEnum.CardSelect:
        case ProductEnum.ExtendCard:
        case ProductEnum.ETC_Material:
        case ProductEnum.Rune:
        case ProductEnum.RuneMaterial:
            _collider = cardCollider;
            _fade = FadeMenuEnum.LeftMenu;
            _se = effAreaCardSe;
            break;
        case ProductEnum.Pack:
        case ProductEnum.PremiumBooster:
            _collider = rewardCollider;
            _fade = FadeMenuEnum.LeftMenu;
            _se = effAreaCardSe;
            break;
        case ProductEnum.Mileage:
            if (menuCurrent == GlobalMenuEnum.Shop)
            {
                _collider = mileageColllider;
                _fade = FadeMenuEnum.Mileage_Resource;
            }
            else
            {
                _collider = shopCollider;
                _fade = FadeMenuEnum.LeftMenu;
            }
            break;
        case ProductEnum.DailySupply:
        case ProductEnum.RunePack:
            _collider = dropdownCollider;
            _fade = FadeMenuEnum.MessageBtn;
            _se = effAreaDailySe;
            break;
        }

        if (_collider == null)
            return 0f;

        if (_se != null)
            AudioManager.PlaySFX2D(_se);

        CardCommandPopup.OnHideTop();

        SWCoroutineManager.StartSWCoroutine(this, MoveRewardEffectRoutine(_type, _fade, _effect, _collider, Vector3.zero, _delay, _ratio));
        isShowRewardEffect = true;

        return effAreaEaseTime;
    }

    //보상 이펙트 패널추가
    public float ShowRewardEffect(ProductEnum _type, GameObject _src)
    {
        return ShowRewardEffect(_type, _src, 0, 0f, 1f);
    }

    public void ShowRewardEffect(GameObject _effect, Collider2D _collider, float _delay)
    {
        SWCoroutineManager.StartSWCoroutine(this, MoveRewardEffectRoutine(ProductEnum.None, FadeMenuEnum.None, _effect, _collider, Vector3.zero, _delay, 1f));
        isShowRewardEffect = true;
    }

    public void ShowRewardEffect(GameObject _effect, Vector3 _dest, float _delay = 0f)
    {
        SWCoroutineManager.StartSWCoroutine(this, MoveRewardEffectRoutine(ProductEnum.None, FadeMenuEnum.None, _effect, null, _dest, _delay, 1f));
        isShowRewardEffect = true;
    }

    //보상창 패널 움직임 + 이펙트생성 메서드
    private IEnumerator MoveRewardEffectRoutine(ProductEnum _type, FadeMenuEnum _fade, GameObject _effect, Collider2D _collider, Vector3 _dest, float _delay, float _ratio)
    {
        Transform _transform = _effect.transform;
        _transform.parent = MainSystem.ui.main.transform;

        var uiPanel = _effect.AddComponent<UIPanel>();
        uiPanel.sortingOrder = 9999;
        uiPanel.depth = 999999;

        NGUITools.SetActiveSelf(uiPanel.gameObject, false);
        NGUITools.SetActiveSelf(uiPanel.gameObject, true);
        
        FadeMenuGroupIfInvisible(_fade, true);

        if (null != _collider)
        {
            _dest = _collider.bounds.center;
            MainSystem.ui.main.Popup.UpdateMaskTexture(_type, _collider.bounds);
        }

        yield return SWCoroutineManager.WaitForSeconds(_delay);


        ResourceManager.Instantiate(effAreaTrail, _effect.transform).transform.localPosition = new Vector3(0, 0, -1f);

        float duration = effAreaEaseTime * _ratio;
        _transform.DOMove(_dest, duration).SetEase(effAreaMoveEaseType);

        if (_type != ProductEnum.Exp && _type != ProductEnum.Pack)
            _transform.DOScale(effAreaScaleTo, duration).SetEase(effAreaScaleEaseType);

        EffectUtil.Spawn(effAreaComplete, _dest, false, false, 1f, duration * .8f, true);

        GameObject.Destroy(_effect, duration * 1.1f);

        yield return SWCoroutineManager.WaitForSeconds(duration * 1.1f + 1.1f);

        FadeMenuGroupIfInvisible(_fade, false);

        CardCommandPopup.OnShowTop();

        isShowRewardEffect = false;
    }

    GameObject DynamicEffect(GameObject obj, Transform parentT)
    {
        GameObject t_MoveEffect = ResourceManager.Instantiate(obj);
        var _transform = t_MoveEffect.transform;

        _transform.parent = parentT;
        _transform.localPosition = Vector3.zero;
        _transform.localScale = Vector3.one;
        t_MoveEffect.AddComponent<UIPanel>().depth = 9999;
        t_MoveEffect.SetActive(true);

        return t_MoveEffect;
    }

    public void RefreshShop(PriorityEnum _enum = PriorityEnum.HIGH)
    {
        if (refreshShopCoroutine != null)
            StopCoroutine(refreshShopCoroutine);

        WWWHelper.RefreshShop(_enum, OnRefreshShopResponse);
    }

    private IEnumerator RefreshTokenEventAsync(LeftTimer _timer)
    {
        do
            yield return null;
        while (!_timer.IsComplete);

        RefreshInfo();
    }

    private IEnumerator RefreshShopAsync(LeftTimer _timer)
    {
        do
            yield return null;
        while (!_timer.IsComplete);

        yield return new WaitForSecondsRealtime(1);

        RefreshShop();
    }

    private bool OnRefreshShopResponse(WWWResponse.Shop.RefreshShop _response)
    {
        if (this == null)
            return true;

        if (WWWError.IsSuccess(_response))
        {
            TimeUtil.GetCurrentTimestampMilliseconds();
            TimerManager.lastServerTime = _response.now;
            MainSystem.shop.ResetFromResponse(_response);
            MainSystem.alarm.CheckShopNews();
            MainSystem.alarm.CheckShopGoldNews(false);
            MainSystem.alarm.CheckShopCashNews(false);

            ShopUI.Shop shop = MainSystem.ui.Get<ShopUI.Shop>();
            if (shop != null)
                shop.UpdateListUI(true, true);

            if (MainSystem.IAP.IsEnable && !MainSystem.IAP.CheckRemainList)
                MainSystem.IAP.GetNotApplyTransactions();

            // 했을때 타임과 안했을 때 강제 등이 상황들이 있을때 현재 시간보다 작은 동작시키기.
            long time = MainSystem.shop.GetRefreshTime(true);
            if (_response.next_call_time != 0 && _response.next_call_time < time)
                time = _response.next_call_time;

            if (refreshShopCoroutine != null)
                StopCoroutine(refreshShopCoroutine);
            refreshShopCoroutine = StartCoroutine(RefreshShopAsync(time));

            TimeUtil.GetCurrentTimestampMilliseconds();

            return true;
        }
        return false;
    }

    private bool OnRefreshInfoResponse(WWWResponse.RefreshInfo _response)
    {
        if (this == null)
        {
            isRefreshing = false;
            return true;
        }

        if (WWWError.IsSuccess(_response))
        {
            TimerManager.lastServerTime = _response.now;

            RankedCaps = _response.ranked_level_caps;
            TeamPlay.SetFeatures(_response.teamplay);
            TeamPlay.SetLadder(_response.ladder_2v2);
            TeamPlay.SetFriendRequestCount(_response.friend_request_count);

            if (_response.bundle_version != 0 && _response.bundle_version > BundleManager.Version)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "MSG_RESTART", false, MainSystem.ReturnToLogo);
                return true;
            }

            isRefreshing = false;
            MainSystem.contents.SetContentsState(_response.contents_status);
            MainSystem.user.Gold = _response.gold;
            MainSystem.user.Cash = _response.cash;
            MainSystem.user.DarkTier = _response.ladder_ranking.dark_tier_code;
            MainSystem.user.LightTier = _response.ladder_ranking.light_tier_code;
            MainSystem.user.DarkRankingPoint = _response.ladder_ranking.dark_ranking_point;
            MainSystem.user.LightRankingPoint = _response.ladder_ranking.light_ranking_point;
            MainSystem.user.DarkMentalPoint = _response.ladder_ranking.dark_mental_point;
            MainSystem.user.LightMentalPoint = _response.ladder_ranking.light_mental_point;
            MainSystem.user.DarkRanking = _response.ladder_ranking.dark_ranking;
            MainSystem.user.LightRanking = _response.ladder_ranking.light_ranking;
            MainSystem.user.Ranking = _response.ladder_ranking.ranking;
            MainSystem.user.DarkPlayCount = _response.play_count_faction.dark_play_count;
            MainSystem.user.LightPlayCount = _response.play_count_faction.light_play_count;

            if (_response.card_decompose_info != null)
            {
                for (int i = 0, cnt = _response.card_decompose_info.Length; i < cnt; ++i)
                    MainSystem.user.SetDecomposeData(_response.card_decompose_info[i]);
            }

            MainSystem.user.InitLadder(_response.season_info);
            MainSystem.user.InitNoticeList(_response.notice);
            MainSystem.user.InitTermList(_response.term_service);
            MainSystem.user.ClanId = _response.clan_no;
            MainSystem.user.ClanGrade = _response.clan_member_grade;
            MainSystem.user.ClanServerIP = _response.server_info.clan.server_domain;
            MainSystem.user.ClanServerPort = _response.server_info.clan.server_port;
            MainSystem.user.ClanChatHash = _response.server_info.clan.chatting_hash;
            MainSystem.user.ClanTimestamp = _response.server_info.clan.timestamp;
            MainSystem.user.ClanName = _response.clan_name;
            MainSystem.user.ClanMissionReward = _response.clan_mission_reward;

            MainSystem.alarm.CheckClanApplicantNews();
            MainSystem.banner.Checksum = _response.rolling_banner_checksum;
            MainSystem.user.GameEvent.ReadFromResponse(_response.event_info);
            MainSystem.alarm.CheckInboxNews(_response.message_count.new_message_count, _response.message_count.old_message_count);
            MainSystem.alarm.CheckBettingNews(_response.pick_winner_reward_count);
            MainSystem.user.RewardData.SetData(_response.reward_info);

            // AB Test. [조건] 문장 아이콘 할인
            if (_response.personal_spotted)
                MainSystem.shop.Invalidate();

            MainSystem.shop.SetHash(_response.data_hash);

            if (MainSystem.user.ClanId == 0)
            {
                // 클랜에 없다면 미션 갱신
                MainSystem.mission.CurrentGuildMission.ClearLastWeek();
            }
            else
            {
                // 클랜에 있으면 미션 갱신
                MainSystem.clanClient.HasClan = true;
                MainSystem.mission.SynchronizeGuildMission(true);
            }
            #region 아케이드 대전 정보 받기
            MainSystem.user.arcade.ClearData();
            for( int idx = 0; idx < _response.arcade_mode.Length; idx++ )
            {
                ArcadeData.ModeData modeData = new ArcadeData.ModeData();
                modeData.Set(_response.arcade_mode[idx]);
                MainSystem.user.arcade.modeDatas.Add(modeData);
            }
            // uniqueId로 정렬
            MainSystem.user.arcade.modeDatas.Sort((a, b) => {
                return (int)a.uniqueId - (int)b.uniqueId;
            });

            for (int idx = 0; idx < _response.arcade_state.Length; idx++)
            {
                ArcadeData.StateData stateData = new ArcadeData.StateData();
                stateData.Set(_response.arcade_state[idx]);

                // 실제 데이터에 stateData의 UniqueId가 있는지 체크
                if (MainSystem.user.arcade.GetModeData((int)stateData.uniqueId) != null)
                    MainSystem.user.arcade.stateDatas.Add(stateData);
            }
            #endregion

            Lobby _lobby = MainSystem.ui.Get<Lobby>();
            if (_lobby != null)
            {
                _lobby.ShowLobbyPopup(_response, this);
                _lobby.UpdateAfterOnRefreshInfoResponse();
            }

            BoardGameEvent _boardEvent = MainSystem.ui.Get<BoardGameEvent>();
            if (_boardEvent != null)
                _boardEvent.UpdateMissionList();

            CheckLimitMissionPcoc();
            CheckDailyMissionPcoc();
            CheckTokenEventProc();

            MainSystem.user.HighestTier = _response.highest_tier_id;

            UpdateMenuUI();
#if !(DEVELOPMENT_BUILD || UNITY_EDITOR)
            if (Loading.IsVisibleCachedGameObject)
                Loading.FadeOutTransition();
#endif
            return true;
        }
        return false;
    }

    public void CheckTokenEventProc()
    {
        if (refreshTokenEventCoroutine != null)
            StopCoroutine(refreshTokenEventCoroutine);

        if (MainSystem.ui.current is ShopUI.EventTokenShop)
        {
            ShopUI.EventTokenShop st = MainSystem.ui.Get<ShopUI.EventTokenShop>();
            if (st != null)
            {
                st.UpdateEventData();
                st.UpdateListUI();
            }
        }
        else if (MainSystem.ui.current is ShopUI.Shop)
        {
            ShopUI.Shop shop = MainSystem.ui.Get<ShopUI.Shop>();
            if (shop != null)
                shop.UpdateListUI(false, false);
        }
        else if (MainSystem.ui.current is Reward_v2)
        {
            Reward_v2 reward = MainSystem.ui.Get<Reward_v2>();
            if (reward != null)
                reward.UpdateUI();
        }

        long timeTick = 0;
        if (MainSystem.user.GameEvent.Token.IsOngoing())
            timeTick = MainSystem.user.GameEvent.Token.CurrentEvent.EndTime;
        else
        {
            if (MainSystem.user.GameEvent.Token.CurrentEvent.CoinId == 0)
                return;

            timeTick = MainSystem.user.GameEvent.Token.CurrentEvent.StartTime;
        }
        refreshTokenEventCoroutine = StartCoroutine(RefreshTokenEventAsync(timeTick + refreshInterval));
    }

    public void CheckLimitMissionPcoc()
    {
        if (refreshMissionCoroutine != null)
            StopCoroutine(refreshMissionCoroutine);

        MainSystem.mission.CheckLimitMission();

        if (MainSystem.mission.TimelimitMissions != null && MainSystem.mission.TimelimitMissions.Count > 0)
        {
            long timeTick = MainSystem.mission.FirstCheckTime;
            refreshMissionCoroutine = StartCoroutine(RefreshLimitMissionAsync(timeTick + refreshInterval));
        }
    }

    public void CheckDailyMissionPcoc()
    {
        if (refreshDailyMissionCoroutine != null)
            StopCoroutine(refreshDailyMissionCoroutine);

        MainSystem.mission.UpdateDailyMissionWeek();

        long timeTick = MainSystem.mission.CurrentDailyMission.DisplayTime_End;
        refreshDailyMissionCoroutine = StartCoroutine(RefreshDailyMissionAsync(timeTick));
    }

    private IEnumerator RefreshLimitMissionAsync(LeftTimer _timer)
    {
        while (!_timer.IsComplete)
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.1f));

        if (_timer.IsComplete)
        {
            CheckLimitMissionPcoc();
        }
    }

    private IEnumerator RefreshDailyMissionAsync(LeftTimer _timer)
    {
        while (!_timer.IsComplete)
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.1f));

        if (_timer.IsComplete)
        {
            RefreshInfo();
        }
    }

    public IEnumerator AddCreditEffect(float delayTime, long addCredit)
    {
        yield return SWCoroutineManager.WaitForSeconds(delayTime);
        
        addTotalCredit += addCredit;
        addCreditLabel.text = string.Format("+{0}", StringTable.GetNumber("N0", addTotalCredit));

        NGUITools.SetActiveSelf(addCreditLabel.gameObject, true);
        for (int i = 0; i < addCreditTweeners.Length; i++)
        {
            addCreditTweeners[i].ResetToBeginning();
            addCreditTweeners[i].PlayForward();
        }
    }
    public void EndAddCreditEffect()
    {
        NGUITools.SetActiveSelf(addCreditLabel.gameObject, false);

        addTotalCredit = 0;
    }

    #region UI 표시 빌드업
    public void EnableMenuGroup(params FadeMenuEnum[] _enableGroup)
    {
        fadeData_MenuList.Clear();

        if (_enableGroup != null) {
            fadeData_MenuList.AddRange(_enableGroup);
            fadeData_Immediately = false;
        }

        isUpdateFade = true;
    }

    Coroutine enableMenu_Routine = null;
    IEnumerator EnableMenuGroup_Update()
    {
        using (DisableCameraEventScope.Lock())
        using (BackButtonScope.Lock())
        {
            float tweenTime = fadeData_Immediately == false ? MainSystem.config.TweenTime : 0f;
            for (int i = 0, cnt = fadeList.Length; i < cnt; ++i)
            {
                bool open = false;
                for (int j = 0, cnt2 = fadeData_MenuList.Count; j < cnt2; ++j)
                {
                    if (i == (int)fadeData_MenuList[j])
                    {
                        open = true;
                        break;
                    }
                }

                FadeMenu(i, open, tweenTime);
            }

            if (0f < tweenTime)
                yield return new WaitForSeconds(tweenTime);
        }

        enableMenu_Routine = null;
    }

    bool arcadeSidebarHidden = false;
    bool arcadeProfileHidden = false;
    internal void HideArcadeReturnMenu()
    {
        FadeMenuEnum fadeMenuType;

        fadeMenuType = FadeMenuEnum.LeftMenu;

        fadeData_MenuList.Remove(fadeMenuType);

        UITweener tween = fadeList[(int)fadeMenuType];
        tween.enabled = false;
        tween.tweenFactor = 0f;
        tween.Sample(0f, true);

        leftMenuWidget.alpha = 0f;
        arcadeSidebarHidden = true;
        FadeMenu((int)fadeMenuType, false, 0f);
        fadeMenuType = FadeMenuEnum.UserStat;

        fadeData_MenuList.Remove(fadeMenuType);

        UITweener tween2 = fadeList[1];
        tween2.enabled = false;
        tween2.tweenFactor = 0f;
        tween2.gameObject.SetActive(false);
        arcadeProfileHidden = true;
    }

    public bool IsFadeMenuVisible(FadeMenuEnum _fade)
    {
        return fadeData_MenuList.IndexOf(_fade) >= 0;
    }

    public void FadeMenuGroupIfInvisible(FadeMenuEnum _fade, bool _fadeIn)
    {
        if (!IsFadeMenuVisible(_fade) && (int)_fade >= 0 && (int)_fade < fadeList.Length)
        {
            UITweener tween = fadeList[(int)_fade];
            tween.Sample(!_fadeIn ? 0f : 1f, true);
            tween.enabled = false;
        }
    }

    private void FadeMenu(int _index, bool _open, float _tweenTime)
    {
        if (_open == true && _index == 0 && arcadeSidebarHidden == true)
        {
            leftMenuWidget.alpha = 1;
            arcadeSidebarHidden = false;
        }

        UITweener tween = fadeList[_index];

        if (_open == true && _index == 1 && arcadeProfileHidden == true)
        {
            tween.gameObject.SetActive(true);
            arcadeProfileHidden = false;
        }

        bool _previouslyOpen = tween.tweenFactor == 1f;
        Collider2D[] cols = tween.GetComponentsInChildren<Collider2D>();

        if (_previouslyOpen != _open)
        {
            tween.enabled = true;
            tween.duration = _tweenTime;
            if (_open == true)
            {
                tween.tweenFactor = 0;
                tween.PlayForward();
            }
            else
            {
                tween.tweenFactor = 1;
                tween.PlayReverse();
            }
        }

        for (int j = 0; j < cols.Length; ++j)
            cols[j].enabled = _open;
    }

    //크레딧 연출에 사용되는 UI 보이기
    public void AlphaMenuGroup(FadeMenuEnum _fadeMenuGroup, int _alpha)
    {
        if (_fadeMenuGroup == FadeMenuEnum.All)
        {
            for (int i = 0; i < fadeList.Length; i++)
            {
                UIWidget tweenWidget = fadeList[i].GetComponent<UIWidget>();
                if (tweenWidget != null)
                    tweenWidget.alpha = _alpha;
            }
        }
        else
        {
            UIWidget tweenWidget = fadeList[(int)_fadeMenuGroup].GetComponent<UIWidget>();
            if (tweenWidget != null)
                tweenWidget.alpha = _alpha;
        }
    }
    #endregion //UI 표시 빌드업

    #region 터치 유도 손가락 연출
    public void ShowGuideHand(bool isShow, GlobalMenuEnum menu)
    {
        if (isShow)
        {
            if (menu < (GlobalMenuEnum)menuAreaList.Length)
                guideHand.transform.parent = menuAreaList[(int)menu].transform;

            guideHand.transform.localPosition = Vector3.zero;
        }

        guideHand.SetActive(isShow);
    }
    #endregion //터치 유도 손가락 연출

    /// <summary>
    /// 클랜 가입을 유도하기 위한 이펙트를 띄워주고 계급장 설정 팝업을 띄워준다.
    /// </summary>
    public IEnumerator ClanInducePopup()
    {
        using (DisableCameraEventScope.Lock())
        {
            GameObject effect = DynamicEffect(effAreaGuide, menuAreaList[(int)GlobalMenuEnum.Clan].transform);
            ParticleSystem ps = effect.GetComponent<ParticleSystem>();
            if (ps != null)
            {
                float effectTime = ps.main.duration + ps.main.startDelayMultiplier;
                yield return new WaitForSeconds(effectTime);
            }
            GameObject.Destroy(effect);
            MainSystem.ui.main.Popup.CreatePopup<ClanUI.ClanInducedPopup>();

            yield return new WaitForSeconds(1.5f);
        }
    }

    #region 리더 트레이닝 연출
    public void ShowLtCore()
    {
        if (ltCore == null) return;

        if (!ltCore.activeSelf)
        {
            ltCore.SetActive(true);
        }

        SetLtCore(InventorySystem.Common.GetItemCount((int)StaticItemEnum.LT_CORE));

        UpdateLtCoreAlarm();
    }

    public void HideLtCore()
    {
        if (ltCore == null) return;

        if (ltCore.activeSelf)
        {
            ltCore.SetActive(false);
        }

        MainSystem.user.needLtCoreAlarm = false;
    }

    public void UpdateLtCoreAlarm()
    {
        bool display = MainSystem.user.isNeedLtCoreAlarm();

        for (int i = 0, cnt = ltCoreAlarmList.Length; i < cnt; ++i)
            if (ltCoreAlarmList[i].activeSelf != display) ltCoreAlarmList[i].SetActive(display);
    }

    public void OnClickLtCore()
    {
        MainSystem.user.needLtCoreAlarm = false;
        UpdateLtCoreAlarm();

        LeaderTraining.CardDecomposePopup popup = MainSystem.ui.main.Popup.CreatePopup<LeaderTraining.CardDecomposePopup>();
        popup.OnDecompose += delegate (int cardID)
        {
            SetLtCore(InventorySystem.Common.GetItemCount((int)StaticItemEnum.LT_CORE));

            if(MainSystem.ui.current is DeckEdit)
                (MainSystem.ui.current as DeckEdit).UpdateUI(false, false);
        };

        popup.UpdateUI();
    }
    #endregion //리더 트레이닝 연출

    #region IOnIdleStartListener method
    void IOnIdleStartListener.OnIdleStart() {}
    #endregion

    public void OnClickHomeBtn()
    {
        MainSystem.RunSystemCoroutine(MainSystem.ui.current.HomeLoadLevel());
        MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.Lobby);
    }

    public void OnClickBackBtn()
    {
        MainSystem.RunSystemCoroutine(MainSystem.ui.current.PrevLoadLevel(true));
    }
}
