/*
 * Menu button for one global menu entry. It shows an off icon while its content is disabled, kept
 * current through a contents callback registered in Start and removed in OnDestroy. UpdateUI tints
 * its icon widgets toward a color with one lerp coroutine per widget. A click either shows a toast
 * saying why the menu is unavailable or navigates to the menu, choosing the clan page first for
 * clan members.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 글로벌 메뉴 아이템
/// </summary>
public class GlobalMenuItem : MonoBehaviour
{
    #region SerializeField Field
    [SerializeField]
    private MANAGED_CONTENTS contentsType;
    [SerializeField]
    private GlobalMenuEnum	type;
    [SerializeField]
    private UIWidget[] iconSprite= null;
    [SerializeField]
    private GameObject contentsOffIcon;
    #endregion   

    #region Field
    private BoxCollider2D  collider;
    /// <summary>
    /// One slot per icon widget, sized in Awake; it holds each widget's running color lerp so that
    /// UpdateUI can stop it.
    /// </summary>
    private Coroutine[]		lerpColorEnumerator;
    #endregion

    #region Property
    /// <summary>
    /// The collider is fetched on first use and cached.
    /// </summary>
    private BoxCollider2D _collider
    {
        get
        {
            if (null == collider)
            {
                collider = GetComponent<BoxCollider2D>();
            }
            return collider;
        }
    }

    /// <summary>
    /// 메뉴 타입
    /// </summary>
    public GlobalMenuEnum MenuType
    {
        get { return type; }
    }
    
    /// <summary>
    /// 컨텐츠 Off 여부
    /// </summary>
    public bool IsContentOff
    {
        get { return !MainSystem.contents.GetContentsState(contentsType); }
    }
    #endregion

    #region Method Unity
    /// <summary>
    /// 초기화
    /// </summary>
    private void Awake()
    {        
        lerpColorEnumerator = new Coroutine[iconSprite.Length];
    }

    private void Start()
    {
        MainSystem.contents.AddCallBack(contentsType, SetContentsOff);
    }

    private void OnDestroy()
    {
        if(MainSystem.contents != null)
        {
            MainSystem.contents.RemoveCallBack(contentsType, SetContentsOff);
        }
    }
    #endregion

    /// <summary>
    /// Ignores active and re-reads the state through IsContentOff, and only when the callback
    /// concerns this item's content type.
    /// </summary>
    public void SetContentsOff(MANAGED_CONTENTS type, bool active)
    {
        if(contentsType == type)
        {
            contentsOffIcon.SetActive(IsContentOff);
        }
    }

    public void UpdateUI(Color _color)
    {
        contentsOffIcon.SetActive(IsContentOff);

        // Before Awake has sized the array, only the off icon is updated.
        if(lerpColorEnumerator == null)
        {
            return;
        }

        for(int i = 0; i < iconSprite.Length; ++i)
        {
            // Stopping the previous lerp first keeps one coroutine per widget, so a new color
            // restarts from whatever color the widget has reached.
            if (ReferenceEquals(lerpColorEnumerator[i], null) == false)
            {
                StopCoroutine(lerpColorEnumerator[i]);
            }

            lerpColorEnumerator[i] = StartCoroutine(LerpColorAsync(iconSprite[i], _color));
        }
    }

    private IEnumerator LerpColorAsync(UIWidget _widget, Color _to)
    {
        Color _from = _widget.color;
        float _t = 0.0f;

        while (true)
        {
            // The fraction is elapsed time over TweenTime, and Color.Lerp clamps it, so the last
            // pass after _t reaches TweenTime sets exactly _to; with TweenTime 0.3 and steps of
            // 0.1, the fractions are 0, 1/3, 2/3 and 1.
            _widget.color = Color.Lerp(_from, _to, _t / MainSystem.config.TweenTime);
            if (_t >= MainSystem.config.TweenTime)
            {
                break;
            }

            yield return null;
            _t += TimerManager.deltaTime;
        }
    }

    public string GetDisableMessage()
    {
        // Only the clan menu has a disable message, for users who cannot join a clan; an empty
        // string means the menu is usable.
        if(MenuType == GlobalMenuEnum.Clan && !MainSystem.user.IsCanJoinClan())
        {
            return string.Format(StringTable.Get("CLAN_WEB_RESPONSE_ERROR_110"), GameBridge.Setting.CLAN_OPEN_TIER);
        }

        return string.Empty;
    }

    /// <summary>
    /// 이동
    /// </summary>
    public void MoveToProc()
    {
        if (type == GlobalMenuEnum.Clan && MainSystem.user.ClanId != 0)
        {
            // Clan members land on the mission page when clan mission news is pending, and on chat
            // otherwise.
            if(MainSystem.alarm.GetNews(ALARM_CATEGORY.Clan, ALARM_DIVISION.Clan_Mission) > 0)
            {
                MainSystem.user.ClanPage = ClanUI.ClanUIPage.ClanMission;
            }
            else
            {
                MainSystem.user.ClanPage = ClanUI.ClanUIPage.ClanChat;
            }
        }

        MainSystem.ui.main.Menu.MoveTo(type);
    }

    /// <summary>
    /// 클릭 했을 때
    /// </summary>
    private void OnClick()
    {
        if(IsContentOff)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }

        var disableMessage = GetDisableMessage();
        if(string.IsNullOrEmpty(disableMessage) == false)
        {
            MainSystem.ui.main.Popup.CreateToast(disableMessage);
            return;
        }

        // Clicks are ignored while an event token shop or a board game event screen is current.
        if (MainSystem.ui.current is ShopUI.EventTokenShop ||
            MainSystem.ui.current is BoardGameEvent)
        {
            return;
        }

        if(MainSystem.ui.current is ClanUI.Clan)
        {
            // A friendship battle or a pending battle-list request is cancelled first, with
            // MoveToProc as the callback to run afterwards.
            if (MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList())
            {
                MainSystem.clanClient.CancelFriendshipBattle(MoveToProc);
                return;
            }
            else
            {
                MoveToProc();
                return;
            }
        }

        MoveToProc();
    }

    public void ResizeCollider(float height)
    {
        if (null != _collider)
        {
            // Keeps the collider's current width.
            ResizeCollider(_collider.size.x, height);
        }           
    }

    public void ResizeCollider(float width, float height)
    {
        if (null != _collider)
        {
            _collider.size = new Vector2(width, height);
        }
    }
}
