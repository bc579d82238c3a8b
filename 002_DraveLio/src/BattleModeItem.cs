/*
 * Drives one battle-mode button: its lock visuals, click handling and unlock animation. Lock state
 * combines content switches, user tier and menu-guide progress, and the PvP connection failure
 * flags in MainSystem.gameStartInfo. Start subscribes SetContentsOff for every listed content and
 * OnDestroy unsubscribes. Content changes re-run UpdateUI. OnClick checks its gates in a fixed
 * order and raises OnClickEvent only when every gate passes.
 */
using UnityEngine;
using TordeVia;
using System;
using System.Collections;

public class BattleModeItem : MonoBehaviour
{
    /// <summary>
    /// Content switches gating this mode. An ARCADE first entry also makes UpdateUI force the type
    /// to Arcade_Draft.
    /// </summary>
    [SerializeField]
    MANAGED_CONTENTS[] checkTypes;

    [SerializeField]
    BattleEnum battleType = BattleEnum.Off_None;
    public BattleEnum BattleType { get { return this.battleType; } }

    [SerializeField]
    UISprite battleSprite;

    [SerializeField]
    GameObject lockToggle;

    [SerializeField]
    GameObject lockSprite;

    [SerializeField]
    UITweener effUnlockTweener;

    [SerializeField]
    GameObject effCompleteToggle;

    [SerializeField]
    GameObject effFocusToggle;

    [SerializeField]
    AudioClip effBreakSe;

    [SerializeField]
    float effUnlockTime = 1.0f;

    [SerializeField]
    float effDelayTime = 1.0f;

    [SerializeField]
    GameObject guideHandToggle;

    /// <summary>
    /// The bool is true only after the user accepts restoring the previous game settings, which are
    /// then stored in MainSystem.reconnect.
    /// </summary>
    public event Action<BattleModeItem, bool> OnClickEvent;

    /// <summary>
    /// True as soon as any listed content is off. An empty array gives false.
    /// </summary>
    public bool IsContentOff
    {
        get
        {
            for (int i = 0, length = this.checkTypes.Length; i < length; ++i)
            {
                bool contentsState = MainSystem.contents.GetContentsState(this.checkTypes[i]);
                if (!contentsState)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Set only after a PvP reconnect retry failed, and only for On_1vs1, On_2vs2 and
    /// Clan_Other_2vs2. Other modes stay usable.
    /// </summary>
    public bool IsBlocked
    {
        get
        {
            if (MainSystem.gameStartInfo == null || false == MainSystem.gameStartInfo.failRetryConnectPvPServer)
            {
                return false;
            }

            BattleEnum type = this.BattleType;
            if (type == BattleEnum.On_1vs1 || type == BattleEnum.On_2vs2 || type == BattleEnum.Clan_Other_2vs2)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Same three modes as IsBlocked, but keyed on the plain connection failure flag. OnClick
    /// answers it by fetching game info instead of refusing.
    /// </summary>
    public bool IsFailConnect
    {
        get
        {
            if (MainSystem.gameStartInfo == null || false == MainSystem.gameStartInfo.failConnectPvPServer)
            {
                return false;
            }

            BattleEnum type = this.BattleType;
            if (type == BattleEnum.On_1vs1 || type == BattleEnum.On_2vs2 || type == BattleEnum.Clan_Other_2vs2)
            {
                return true;
            }

            return false;
        }
    }

    private void Start()
    {
        for (int i = 0, length = this.checkTypes.Length; i < length; ++i)
        {
            // Registers once per array entry, so a repeated entry registers more than once.
            MainSystem.contents.AddCallBack(this.checkTypes[i], SetContentsOff);
        }
    }

    private void OnDestroy()
    {
        if (MainSystem.contents != null)
        {
            for (int i = 0, length = this.checkTypes.Length; i < length; ++i)
            {
                MainSystem.contents.RemoveCallBack(this.checkTypes[i], SetContentsOff);
            }
        }
    }

    public void SetBattleType(BattleEnum _type)
    {
        this.battleType = _type;
    }

    public bool CheckType(MANAGED_CONTENTS type)
    {
        for (int i = 0, length = this.checkTypes.Length; i < length; ++i)
        {
            if (this.checkTypes[i] == type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ignores active and refreshes once per matching entry.
    /// </summary>
    public void SetContentsOff(MANAGED_CONTENTS type, bool active)
    {
        for (int i = 0, length = this.checkTypes.Length; i < length; ++i)
        {
            if (this.checkTypes[i] == type)
            {
                this.UpdateUI();
            }
        }
    }

    public void UpdateUI()
    {
        if (this.checkTypes.Length > 0 && this.checkTypes[0] == MANAGED_CONTENTS.ARCADE)
        {
            this.battleType = BattleEnum.Arcade_Draft;
        }

        string text = GetLockMessage();
        // Any non-empty lock message locks the item, including the single-space strings below.
        // lockToggle also reacts to IsBlocked, but lockSprite does not, so a blocked mode shows
        // the toggle without the lock sprite.
        this.lockToggle.SetActive(MainSystem.user.IsInvalid || false == string.IsNullOrEmpty(text) || this.IsBlocked || IsContentOff);
        this.lockSprite.SetActive(MainSystem.user.IsInvalid || false == string.IsNullOrEmpty(text) || this.IsContentOff);
    }

    /// <summary>
    /// A non-empty result means locked and doubles as the toast text, and an empty result means
    /// open. Modes not listed are never locked here.
    /// </summary>
    public string GetLockMessage()
    {
        if (this.BattleType == BattleEnum.Clan_Other_2vs2)
        {
            if (!MainSystem.user.IsCanJoinClan())
            {
                return string.Format(StringTable.Get("LOCK_MSG_04"), GameBridge.Setting.CLAN_OPEN_TIER);
            }
        }
        else if (this.BattleType == BattleEnum.On_1vs1)
        {
            // On_1vs1 locks only for users past tier 0 whose guide still locks battle modes.
            if (!MainSystem.user.MenuGuide.IsTier0() && MainSystem.user.MenuGuide.IsBattleModeLocked())
            {
                return " ";
            }
        }
        else if (this.BattleType == BattleEnum.On_2vs2)
        {
            // On_2vs2 stays locked during tier 0 or while the guide lock holds, with fallback text
            // if the string key is absent.
            if (MainSystem.user.MenuGuide.IsTier0() || MainSystem.user.MenuGuide.IsBattleModeLocked())
            {
                return TeamPlay.Text("TEAMPLAY_ERR_TUTORIAL", "Finish the tutorial battles first.");
            }
        }
        else if (this.BattleType == BattleEnum.Off_Training)
        {
            if (MainSystem.user.MenuGuide.IsBattleModeLocked())
            {
                return " ";
            }
        }
        else if (GameLevel.IsArcadeMode(this.BattleType))
        {
            // Example: with ARCADE_OPEN_TIER 5 and HighestTier 3, the formatted message locks
            // arcade.
            if (MainSystem.user.HighestTier < GameBridge.Setting.ARCADE_OPEN_TIER)
            {
                return string.Format(StringTable.Get("LOCK_MSG_ARCADE"), GameBridge.Setting.ARCADE_OPEN_TIER);
            }

            return string.Empty;
        }
        else if (this.BattleType == BattleEnum.Off_None)
        {
            // Off_None always returns text, so it always stays locked.
            return StringTable.Get("ATTENDANCE_EVENT_POPUP_02");
        }

        return string.Empty;
    }
    
    public Vector3 GetCenterPosition()
    {
        return this.battleSprite.worldCenter;
    }

    public SWCoroutine ShowUnlockEffect()
    {
        return SWCoroutineManager.StartSWCoroutine(this, ShowUnlockEffectAsync());
    }

    public void ToggleGuideHand(bool tf)
    {
        if (null != this.guideHandToggle)
        {
            this.guideHandToggle.gameObject.SetActive(tf);
        }
    }

    void OnClick()
    {
        // Gates run in order: invalid user or loading screen ignores the tap, switched-off
        // content, a lock message, a blocked reconnect, a failed connection, and only then the
        // plain click event.
        if (MainSystem.user.IsInvalid || Loading.IsVisibleCachedGameObject)
        {
            return;
        }
        else if (this.IsContentOff)
        {
            MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("CONTENT_CLOSE_MSG_1"), 1));
            return;
        }
        else 
        {
            var lockMessage = this.GetLockMessage();
            if (!string.IsNullOrEmpty(lockMessage))
            {
                MainSystem.ui.main.Popup.CreateToast(lockMessage);
                // Arcade items re-run UpdateUI so their lock visuals follow the latest tier.
                if (GameLevel.IsArcadeMode(this.BattleType))
                {
                    UpdateUI();
                }
                return;
            }
            else if (this.IsBlocked)
            {
                MainSystem.ui.main.Popup.CreateToast("MATCH_MSG_CANCEL_4");
                return;
            }
            else if (this.IsFailConnect)
            {
                // The callback returns true when the item is gone or the request succeeded, and
                // false on an unsuccessful response.
                WWWHelper.GetGameInfo(_response =>
                {
                    // Unity's overloaded equality catches a destroyed component, so no UI is
                    // touched after teardown.
                    if (this == null) // battle item destroyed
                    {
                        return true;
                    }

                    if (WWWError.IsSuccess(_response))
                    {
                        // Without a subscriber a successful response is still reported as handled,
                        // and nothing else happens.
                        if (this.OnClickEvent != null)
                        {
                            if (!string.IsNullOrEmpty(_response.gameinfo))
                            {//게임 설정값을 이전으로 되돌림
                                // The event fires only after the OK button, so dismissing the
                                // popup some other way leaves MainSystem.reconnect untouched.
                                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, StringTable.Get("MATCH_MSG_CONNECT_PAST"), true, () =>
                                {
                                    MainSystem.reconnect = GameSettingInfo.Create(_response.gameinfo);
                                    this.OnClickEvent(this, true);
                                });
                            }
                            else//신규 게임 설정값 사용
                            {
                                this.OnClickEvent(this, false);
                            }
                        }
                        return true;
                    }
                    return false;
                });
                return;
            }
            else
            {
                if (this.OnClickEvent != null)
                {
                    this.OnClickEvent(this, false);
                }
            }
        }
    }

    /// <summary>
    /// Rewinds and plays the unlock tween, waits effUnlockTime, and then hides the lock. It then
    /// spawns the completion effect at the sprite centre, attaches a focus effect at this item's
    /// local origin and plays the break sound. The focus effect is destroyed after effDelayTime.
    /// </summary>
    System.Collections.IEnumerator ShowUnlockEffectAsync()
    {
        this.effUnlockTweener.tweenFactor = 0;
        this.effUnlockTweener.PlayForward();
        yield return SWCoroutineManager.WaitForSeconds(effUnlockTime);

        this.lockToggle.SetActive(false);
        GraphicsUtil.EffectUtil.Spawn(this.effCompleteToggle, GetCenterPosition(), false);

        var _effect = ResourceManager.Instantiate(this.effFocusToggle);
        // Parenting keeps the world transform, so scale and position are reset to local identity
        // right after.
        _effect.transform.parent = this.transform;
        _effect.transform.localScale = Vector3.one;
        _effect.transform.localPosition = Vector3.zero;
        AudioManager.PlaySFX2D(effBreakSe);

        yield return SWCoroutineManager.WaitForSeconds(effDelayTime);
        // Unity null also covers an effect already destroyed during the wait.
        if (_effect != null)
        {
            Destroy(_effect);
        }
    }
}
