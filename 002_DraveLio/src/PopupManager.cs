/*
 * Keeps a stack of popup windows, each a PopupItem wrapper around BasePopup content, and gives
 * every new or raised window a depth one interval above the current top. While any popup is open,
 * the "UI_withoutPopup" layer is removed from the camera culling masks; it is put back when the
 * stack empties. Two toast items and a MissionToast reward queue are drawn above the top popup:
 * rewards play one at a time, and a delay coroutine releases the next one. A small mask texture
 * has transparent rectangles cut into it at screen regions, and each rectangle fades back to
 * opaque after a short hold; every open popup refreshes its mask UI whenever the texture is
 * applied. popupStack is the shared state behind depth, IsEmpty, the culling toggle and the mask
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mission;
using TordeVia;
using SwfaEngine;
using UnityEngine;

/// <summary>
/// Popup wrappers are parented to this component's transform, so it must live on the object that
/// hosts all popups.
/// </summary>
public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// Both toasts start hidden so that nothing is shown until a CreateToast call.
    /// </summary>
    private void Start()
    {
        this.toastItem.Hide();
        this.toastItemEx.Hide();
    }

    public bool IsEmpty
    {
        get
        {
            return this.popupStack.size <= 0;
        }
    }

    /// <summary>
    /// Hides the toasts, instantiates a wrapper and sets its depth from the current top, pushes it,
    /// hides the underlying UI layer and raises OpenAction before the wrapper builds its content.
    /// </summary>
    public BasePopup CreatePopup(string name)
    {
        this.toastItem.Hide();
        this.toastItemEx.Hide();
        PopupItem popupItem = ResourceManager.Instantiate<PopupItem>(this.popupItemPrefab);
        // Passing false keeps the prefab's local position, rotation and scale under the manager
        // instead of preserving its world placement.
        popupItem.transform.SetParent(base.transform, false);
        // Depth must be read before the Add below, otherwise the peek would return the new, still
        // unplaced wrapper. Example: with an empty stack, depth 1000 and depthItv 10, the first
        // popup gets 1010 and the next one 1020.
        int depth = this.GetPeekPopupDepth() + this.depthItv;
        this.popupStack.Add(popupItem);
        this.SetCullingPopupMask(false);
        if (this.OpenAction != null)
        {
            this.OpenAction();
        }


        return popupItem.CreatePopup(this.parent, depth, name);
    }

    /// <summary>
    /// This follows the same steps as the name-based overload, but the wrapper chooses the content
    /// by type T.
    /// </summary>
    public T CreatePopup<T>() where T : BasePopup
    {
        this.toastItem.Hide();
        this.toastItemEx.Hide();
        PopupItem popupItem = ResourceManager.Instantiate<PopupItem>(this.popupItemPrefab);
        popupItem.transform.SetParent(base.transform, false);
        int depth = this.GetPeekPopupDepth() + this.depthItv;
        this.popupStack.Add(popupItem);
        this.SetCullingPopupMask(false);
        if (this.OpenAction != null)
        {
            this.OpenAction();
        }
        return popupItem.CreatePopup<T>(this.parent, depth);
    }

    /// <summary>
    /// Builds the alert through CreatePopup&lt;AlertPopup&gt;, which already raises OpenAction
    /// once, so OpenAction is raised a second time after the sorting step below.
    /// </summary>
    public AlertPopup CreatePopup(AlertEnum _buttonType, string _key, bool _isCloseable = true, Action _onOkEvent = null, Action _onCancelEvent = null, Action _onCloseEvent = null, string _addString = null)
    {
        AlertPopup alertPopup = this.CreatePopup<AlertPopup>();
        alertPopup.UpdateUI(_buttonType, _key, _isCloseable, _onOkEvent, _onCancelEvent, _onCloseEvent, _addString);
        // When front-layer sorting is on or a loading fade is visible, the alert's parent panel
        // moves to the "FrontUI" sorting layer with order 1000.
        if (this.sortingFrontLayer || Loading.IsVisibleFade)
        {
            if (alertPopup.GetParent() && alertPopup.GetParent())
            {
                alertPopup.GetParent().SortingOrderName = "FrontUI";
                alertPopup.GetParent().SortOrder = 1000;
            }
        }
        
        if (this.OpenAction != null)
        {
            this.OpenAction();
        }
        return alertPopup;
    }

    /// <summary>
    /// Shows a yes/no alert keyed "MSG_QUIT" through the main UI's popup manager. Only the OK
    /// callback quits the application; cancel and close have no handler.
    /// </summary>
    public void CreateQuitPopup()
    {
        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.YES_NO, "MSG_QUIT", true, delegate ()
        {
            Application.Quit();
        }, null, null, null);
    }

    /// <summary>
    /// Maps each listed PopupItemType to its concrete popup class. Any value without a case returns
    /// null and creates nothing, so no wrapper is pushed and the culling mask is not touched.
    /// </summary>
    public BasePopup CreatePopupWithItemType(PopupItemType type)
    {
        BasePopup popup = null;
        switch (type)
        {

            case PopupItemType.AlertPopup:
                popup = this.CreatePopup<AlertPopup>();
                break;
            case PopupItemType.PlayerInfoPopup:
                popup = this.CreatePopup<AccountUI.PlayerInfoPopup>();
                break;
            case PopupItemType.PlayerLevelUpPopup:
                popup = this.CreatePopup<PlayerLevelUpPopup>();
                break;
            case PopupItemType.AccountLoadPopup:
                popup = this.CreatePopup<AccountLoadPopup>();
                break;
            case PopupItemType.OptionPopup:
                popup = this.CreatePopup<OptionPopup>();
                break;
            case PopupItemType.SupportPopup:
                popup = this.CreatePopup<SupportPopup>();
                break;
            case PopupItemType.NoticePopup:
                popup = this.CreatePopup<NoticeUI.NoticePopup>();
                break;
            case PopupItemType.ExchangePopup:
                popup = this.CreatePopup<ShopUI.ExchangePopup>();
                break;
            case PopupItemType.CardPackPopup:
                popup = this.CreatePopup<ShopUI.CardPackPopup>();
                break;
            case PopupItemType.SingleCardPopup:
                popup = this.CreatePopup<ShopUI.SingleCardPopup>();
                break;
            case PopupItemType.EventPopup:
                popup = this.CreatePopup<ShopUI.EventPopup>();
                break;
            case PopupItemType.ChargePopup:
                popup = this.CreatePopup<ShopUI.ChargePopup>();
                break;
            case PopupItemType.StarterPackagePopup:
                popup = this.CreatePopup<ShopUI.StarterPackagePopup>();
                break;
            case PopupItemType.OpenPopup:
                popup = this.CreatePopup<OpenPopup>();
                break;
            case PopupItemType.CardOpenPopup:
                popup = this.CreatePopup<CardOpenPopup>();
                break;
            case PopupItemType.CardInfoPopup:
                popup = this.CreatePopup<CardInfoPopup>();
                break;
            case PopupItemType.CardLevelUpPopup:
                popup = this.CreatePopup<CardLevelUpPopup>();
                break;
            case PopupItemType.RevocatPopup:
                popup = this.CreatePopup<ShopUI.RevocatPopup>();
                break;
            case PopupItemType.CouponRewardPopup:
                popup = this.CreatePopup<CouponRewardPopup>();
                break;
            case PopupItemType.ClanInfoPopup:
                popup = this.CreatePopup<ClanUI.ClanInfoPopup>();
                break;
            case PopupItemType.ClanManagePopup:
                popup = this.CreatePopup<ClanUI.ClanManagePopup>();
                break;
            case PopupItemType.RankingInfo:
                popup = this.CreatePopup<LadderRankingUI.TierPopup>();
                break;
            case PopupItemType.DonationCardPopup:
                popup = this.CreatePopup<ClanUI.DonationCardPopup>();
                break;
            
            case PopupItemType.ICTierPopup:
                popup = this.CreatePopup<LadderRankingUI.TierPopup2>();
                break;
            case PopupItemType.ScratchPopup:
                popup = this.CreatePopup<ScratchPopup>();
                break;
            case PopupItemType.ScratchItemBuyPopup:
                popup = this.CreatePopup<ShopUI.ScratchItemBuyPopup>();
                break;
            case PopupItemType.ScratchCardOpenPopup:
                popup = this.CreatePopup<ScratchCardOpenPopup>();
                break;
            case PopupItemType.RuneDungeonUseClearticketPopup:
                popup = this.CreatePopup<RuneDungeonUseClearticketPopup>();
                break;
        }
        return popup;
    }

    /// <summary>
    /// Formats the "ERROR_MSG_1" table string with the response's resultCode and shows it as a
    /// closeable OK alert.
    /// </summary>
    public AlertPopup CreateErrorPopup(WWWResponse.Empty _response, Action _onOkEvent = null, Action _onCancelEvent = null)
    {
        return this.CreatePopup(AlertEnum.OK, string.Format(StringTable.Get("ERROR_MSG_1"), _response.resultCode), true, _onOkEvent, _onCancelEvent, null, null);
    }

    /// <summary>
    /// Removes and destroys the top wrapper. IsClosed is set before Destroy because Unity destroys
    /// the object only at the end of the frame. Unlike the overload that takes an item, this one
    /// does not raise CloseAction.
    /// </summary>
    public void PopPopup()
    {
        if (this.IsEmpty)
        {
            return;
        }
        PopupItem lastItem = this.popupStack.Pop();
        lastItem.IsClosed = true;
        UnityEngine.Object.Destroy(lastItem.gameObject);
        if (this.IsEmpty)
        {
            this.SetCullingPopupMask(true);
        }
    }

    /// <summary>
    /// Removes a given wrapper wherever it sits in the stack. If the stack is already empty, the
    /// method returns without destroying _popup. A wrapper that is not on the stack is still marked
    /// closed and destroyed. The UI layer is restored only when the stack becomes empty, and
    /// CloseAction is raised on every call that gets past the guards.
    /// </summary>
    public void PopPopup(PopupItem _popup)
    {
        if (this.IsEmpty)
        {
            return;
        }
        if (_popup == null)
        {
            return;
        }
        if (this.popupStack.Contains(_popup))
        {
            this.popupStack.Remove(_popup);
        }
        _popup.IsClosed = true;
        UnityEngine.Object.Destroy(_popup.gameObject);
        if (this.IsEmpty)
        {
            this.SetCullingPopupMask(true);
        }
        if (this.CloseAction != null)
        {
            this.CloseAction();
        }
    }

    /// <summary>
    /// Reads the last element without an emptiness check, so at least one popup must be open when
    /// this is called.
    /// </summary>
    public bool IsFront(PopupItem _popup)
    {
        return this.popupStack[this.popupStack.size - 1] == _popup;
    }

    /// <summary>
    /// Sets or clears the bit for the "UI_withoutPopup" layer. If that layer is 8, the mask is 256:
    /// OR adds the bit and AND-NOT removes it. Only Camera.main is changed when one exists;
    /// otherwise every camera in Camera.allCameras is changed.
    /// </summary>
    private void SetCullingPopupMask(bool activeMask)
    {
        if (Camera.main != null)
        {
            if (activeMask)
            {
                Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("UI_withoutPopup");
            }
            else
            {
                Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("UI_withoutPopup"));
            }
        }
        else
        {
            for (int i = 0; i < Camera.allCamerasCount; i++)
            {
                if (activeMask)
                {
                    Camera.allCameras[i].cullingMask |= 1 << LayerMask.NameToLayer("UI_withoutPopup");
                }
                else
                {
                    Camera.allCameras[i].cullingMask &= ~(1 << LayerMask.NameToLayer("UI_withoutPopup"));
                }
            }
        }
    }

    public PopupItem GetPeekPopup()
    {
        if (this.IsEmpty)
        {
            return null;
        }
        return this.popupStack[this.popupStack.size - 1];
    }

    /// <summary>
    /// With no popup open, this returns the serialized base depth, so the first popup sits one
    /// interval above it.
    /// </summary>
    public int GetPeekPopupDepth()
    {
        PopupItem peek = this.GetPeekPopup();
        if (peek == null)
        {
            return this.depth;
        }
        return peek.Depth;
    }

    /// <summary>
    /// The item is removed before the peek so its new depth is computed from the window that is now
    /// on top. Example: A 1010, B 1020, C 1030; raising A gives C's 1030 plus 10, so A becomes
    /// 1040. Items not on the stack are ignored, and the other windows keep their depths.
    /// </summary>
    public void BringToTop(PopupItem _item)
    {
        if (this.popupStack.Contains(_item))
        {
            this.popupStack.Remove(_item);
            int depth = this.GetPeekPopupDepth() + this.depthItv;
            this.popupStack.Add(_item);
            _item.Depth = depth;
        }
    }

    /// <summary>
    /// Pops through the parameterless PopPopup, so CloseAction is not raised while clearing.
    /// </summary>
    public void ClearPopup()
    {
        while (!this.IsEmpty)
        {
            this.PopPopup();
        }
    }

    /// <summary>
    /// An empty or null key falls through to the single-argument overload, so _default is ignored
    /// in that case.
    /// </summary>
    public void CreateToast(string _key, string _default)
    {
        if (string.IsNullOrEmpty(_key))
        {
            this.CreateToast(_key);
        }
        else
        {
            this.toastItem.Show(StringTable.Get(_key, _default));
            // The depth is set after Show and placed one interval above the top popup; a toast
            // shown with no popup open lands one interval above the base depth.
            this.toastItem.Depth = this.GetPeekPopupDepth() + this.depthItv;
        }
    }

    public void CreateToast(string _key)
    {
        this.toastItem.Show(StringTable.Get(_key, null));
        this.toastItem.Depth = this.GetPeekPopupDepth() + this.depthItv;
    }

    /// <summary>
    /// _format is used directly as a format string and is not looked up in the string table.
    /// </summary>
    public void CreateToastFormat(string _format, params object[] _paramList)
    {
        this.toastItem.Show(string.Format(_format, _paramList));
        this.toastItem.Depth = this.GetPeekPopupDepth() + this.depthItv;
    }

    /// <summary>
    /// This is a coroutine and must be started with StartCoroutine. It checks once per frame until
    /// the current scene equals scene and the cached loading object is hidden, then shows the toast
    /// once.
    /// </summary>
    public IEnumerator SceneStartToast(string key, SceneEnum scene)
    {
        while (MainSystem.GetCurScene() != scene || Loading.IsVisibleCachedGameObject)
        {
            yield return null;
        }
        this.CreateToast(key);
        yield break;
    }

    public void CreateDummyToast()
    {
        this.CreateToast("MSG_NOTREADY");
    }

    public void CloseToast()
    {
        this.toastItem.Hide();
    }

    /// <summary>
    /// Returns the single shared ToastItemEx, so a second call replaces the text on the same
    /// object.
    /// </summary>
    public ToastItemEx CreateToastEx(string text)
    {
        this.toastItemEx.Show(text);
        this.toastItemEx.Depth = this.GetPeekPopupDepth() + this.depthItv;
        return this.toastItemEx;
    }

    public void CloseToastEx()
    {
        this.toastItemEx.Hide();
    }

    /// <summary>
    /// Projects the bounds' min and max corners to screen pixels, shrinks each side by maskMargin
    /// and normalises to 0–1. Example: screen 1000×500, p0 (100,100), p1 (300,200), margin 5 gives
    /// x 0.105, y 0.21, width 0.19 and height 0.18.
    /// </summary>
    private Rect GetScreenRect(Bounds _bounds)
    {
        Camera cam = UICamera.mainCamera;
        Vector3 p0 = cam.WorldToScreenPoint(_bounds.min);
        Vector3 p1 = cam.WorldToScreenPoint(_bounds.max);
        Vector2 screenSize = NGUITools.screenSize;
        Rect result;
        
        result = default(Rect);
        p0.x += this.maskMargin;
        p0.y += this.maskMargin;
        p1.x -= this.maskMargin;
        p1.y -= this.maskMargin;
        result.x = p0.x / screenSize.x;
        result.y = p0.y / screenSize.y;
        result.width = (p1.x - p0.x) / screenSize.x;
        result.height = (p1.y - p0.y) / screenSize.y;
        return result;
    }

    /// <summary>
    /// If this product already has a cut-out, that rectangle is first repainted opaque white and
    /// its fade coroutine stopped. The texture is created on first use and filled opaque black. The
    /// new normalised rectangle is then scaled to texture pixels and painted fully transparent. A
    /// fade coroutine restores it later.
    /// </summary>
    public void UpdateMaskTexture(ProductEnum _type, Bounds _bounds)
    {
        // MaskItem is a struct, so a miss leaves it at default values, and the copy must be
        // written back into maskTable at the end.
        PopupManager.MaskItem maskItem;
        if (this.maskTable.TryGetValue(_type, out maskItem))
        {
            this.SetPixel(maskItem.rect, new Color(1f, 1f, 1f, 1f));
            this.ApplyMaskTexture();
            if (maskItem.coroutine != null)
            {
                base.StopCoroutine(maskItem.coroutine);
            }
        }
        if (this.maskTexture == null)
        {
            // Point filtering and clamping keep each mask texel a hard-edged block with no
            // bleeding across the edges.
            this.maskTexture = new Texture2D(this.maskWidth, this.maskHeight, TextureFormat.ARGB32, false, false)
            {
                filterMode = FilterMode.Point,
                anisoLevel = 0,
                wrapMode = TextureWrapMode.Clamp
            };
            this.maskMaterial.SetTexture("_Mask", this.maskTexture);
            this.SetPixel(new Rect(0f, 0f, (float)this.maskWidth, (float)this.maskHeight), new Color(0f, 0f, 0f, 1f));
        }
        Rect rect = this.GetScreenRect(_bounds);
        // Converts 0–1 coordinates to texels. With a width of 128, x 0.105 becomes 13.44, which
        // SetPixel floors to column 13.
        rect.x *= (float)this.maskWidth;
        rect.y *= (float)this.maskHeight;
        rect.width *= (float)this.maskWidth;
        rect.height *= (float)this.maskHeight;
        this.SetPixel(rect, new Color(0f, 0f, 0f, 0f));
        this.ApplyMaskTexture();
        maskItem.rect = rect;
        maskItem.coroutine = base.StartCoroutine(this.RestoreMaskAsync(rect));
        this.maskTable[_type] = maskItem;
    }

    /// <summary>
    /// Uploads the pixel edits to the GPU, then has every open popup, from top to bottom, refresh
    /// its mask UI.
    /// </summary>
    private void ApplyMaskTexture()
    {
        this.maskTexture.Apply();
        for (int i = this.popupStack.size - 1; i >= 0; i--)
        {
            this.popupStack[i].UpdateMaskUI();
        }
    }

    /// <summary>
    /// Waits about 1.5 seconds of unscaled time, so it is unaffected by Time.timeScale, then fades
    /// the rectangle to opaque white over 0.25 seconds. Alpha is 1 − 4t, so t = 0.1 gives 0.6.
    /// </summary>
    private IEnumerator RestoreMaskAsync(Rect _rect)
    {
        for (float stayTime = 1.5f; stayTime > 0f; stayTime -= Time.unscaledDeltaTime)
        {
            yield return null;
        }
        for (float t = 0.25f; ; t -= Time.unscaledDeltaTime)
        {
            this.SetPixel(_rect, new Color(1f, 1f, 1f, 1f - t * 4f));
            this.ApplyMaskTexture();
            // The break comes after painting, so the final frame writes the fully restored colour
            // before the coroutine ends.
            if (t <= 0f)
            {
                break;
            }
            yield return null;
        }
        yield break;
    }

    /// <summary>
    /// Floors the minimum and ceils the maximum so that partly covered texels are included. For
    /// example, xMin 13.44 and xMax 37.76 cover columns 13 through 37. This only edits the CPU
    /// copy, and ApplyMaskTexture must follow.
    /// </summary>
    private void SetPixel(Rect _rect, Color _color)
    {
        int min = Mathf.FloorToInt(_rect.xMin);
        int max = Mathf.CeilToInt(_rect.xMax);
        int min2 = Mathf.FloorToInt(_rect.yMin);
        int max2 = Mathf.CeilToInt(_rect.yMax);
        for (int i = min2; i < max2; i++)
        {
            for (int j = min; j < max; j++)
            {
                this.maskTexture.SetPixel(j, i, _color);
            }
        }
    }

    /// <summary>
    /// Runs func unless a board game event is moving, in which case the call is silently dropped.
    /// If the clan UI is showing and a friendship battle is entered or a battle list is being
    /// requested, func is handed to CancelFriendshipBattle and not called here. A null func does
    /// nothing.
    /// </summary>
    public static void OpenPopupWithCheckBattleStatus(Action func)
    {
        if (func == null)
        {
            return;
        }
        if (MainSystem.ui.current is BoardGameEvent)
        {
            BoardGameEvent boardGameEvent = MainSystem.ui.current as BoardGameEvent;
            if (boardGameEvent != null && boardGameEvent.IsMoving)
            {
                return;
            }
        }
        else if (MainSystem.ui.current is ClanUI.Clan && (MainSystem.user.EnterFriendshipBattle || MainSystem.clanClient.IsRequestingBattleList()))
        {
            MainSystem.clanClient.CancelFriendshipBattle(func);
            return;
        }
        func();
    }

    /// <summary>
    /// Stores the flag, which alert creation reads later, and moves each open popup's UIPanel to
    /// "FrontUI" or "Default". Non-alert popups opened afterwards are not relabelled by this
    /// method.
    /// </summary>
    public void SetSortingFrontLayer(bool enable)
    {
        this.sortingFrontLayer = enable;
        for (int i = 0; i < this.popupStack.size; i++)
        {
            UIPanel component = this.popupStack[i].GetComponent<UIPanel>();
            if (component)
            {
                component.sortingLayerName = (this.sortingFrontLayer ? "FrontUI" : "Default");
            }
        }
    }

    /// <summary>
    /// The check uses "is", so a subclass of T also counts as opened.
    /// </summary>
    public bool IsOpened<T>() where T : BasePopup
    {
        for (int i = 0; i < this.popupStack.size; i++)
        {
            if (this.popupStack[i].Popup is T)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clears the queue and any pending delay before installing the callbacks. Passing no effect
    /// callback selects DefaultReceiveRewardEffect.
    /// </summary>
    public void InitReceiveRewardMessage(Action _enqueueBeforeAction = null, Action<int, GameObject, int> _receiveEffectAction = null)
    {
        this.ClearReceiveRewardMessage();
        this.customReceiveEffect = _receiveEffectAction;
        this.enqueueBeforeAction = _enqueueBeforeAction;
    }

    /// <summary>
    /// Every enqueue raises enqueueBeforeAction. Processing starts only when nothing is showing.
    /// isShowMessage stays true until ChechEffectEnd clears it.
    /// </summary>
    public void ShowReceiveRewardMessage(int RewardID, int RewardType, int RewardAmount)
    {
        this.receiveRewarMessageQueue.Enqueue(new ReceiveMSG(RewardID, RewardType, RewardAmount));
        if (this.enqueueBeforeAction != null)
        {
            this.enqueueBeforeAction();
        }
        if (!this.isShowMessage)
        {
            this.isShowMessage = true;
            this.CheckReceiveRewardMessageQueue();
        }
    }

    /// <summary>
    /// isShowMessage is left unchanged here.
    /// </summary>
    public void ClearReceiveRewardMessage()
    {
        this.toastMission.ClearMessage();
        this.customReceiveEffect = null;
        this.enqueueBeforeAction = null;
        this.receiveRewarMessageQueue.Clear();
        if (this.reviceRewardMessageDelayed != null)
        {
            base.StopCoroutine(this.reviceRewardMessageDelayed);
        }
    }

    /// <summary>
    /// Dequeues one message and shows it. The completion callback runs the custom effect if one is
    /// set, otherwise the default effect. Only the default path schedules CheckEffectEnd, so with a
    /// custom effect, moving on to the next message is left to that callback's owner.
    /// </summary>
    public void CheckReceiveRewardMessageQueue()
    {
        if (this.receiveRewarMessageQueue.Count <= 0)
        {
            return;
        }
        ReceiveMSG msg = this.receiveRewarMessageQueue.Dequeue();
        if (msg == null)
        {
            return;
        }
        this.toastMission.ShowMessage(msg.RewardType, msg.RewardAmount, msg.RewardID, false, delegate
        {
            if (this.customReceiveEffect != null)
            {
                this.customReceiveEffect(msg.RewardType, this.toastMission.rewardRoot, msg.RewardAmount);
                return;
            }
            this.DefaultReceiveRewardEffect(msg.RewardType, this.toastMission.rewardRoot, msg.RewardAmount);
        });
    }

    /// <summary>
    /// For the listed reward type codes, a floating copy of the reward icon is handed to the menu's
    /// reward effect, with the int cast to ProductEnum. Every type, listed or not, then waits 0.55
    /// seconds before the next message. A null icon returns before any delay is scheduled.
    /// </summary>
    private void DefaultReceiveRewardEffect(int rewardType, GameObject rewardIcon, int amount)
    {
        if (rewardIcon == null)
        {
            return;
        }
        switch (rewardType)
        {
            case 1:
            case 2:
            case 3:
            case 6:
            case 10:
            case 14:
            case 28:
            case 30:
            case 31:
            case 33:
                {
                    MainSystem.ui.main.Menu.ShowRewardEffect((ProductEnum)rewardType, Util.ToFloating(Util.ToCopy(rewardIcon)));
                }
                break;
        }
        this.CheckEffectEnd(0.55f);
    }

    /// <summary>
    /// Stops any pending delay first, so only one timer can release the queue at a time.
    /// </summary>
    private void CheckEffectEnd(float _delay)
    {
        if (this.reviceRewardMessageDelayed != null)
        {
            base.StopCoroutine(this.reviceRewardMessageDelayed);
        }
        this.reviceRewardMessageDelayed = base.StartCoroutine(this.ChechEffectEnd(_delay));
    }

    /// <summary>
    /// After the wait, this clears the showing flag and pulls the next message. An empty queue
    /// simply ends the chain.
    /// </summary>
    private IEnumerator ChechEffectEnd(float _delay)
    {
        yield return base.StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(_delay));
        this.isShowMessage = false;
        Debug.LogWarning("MissionPopup >> ChechEffectEnd() - Camera Unlock", null, LogFilter.SYSTEM);
        this.CheckReceiveRewardMessageQueue();
        yield break;
    }

    /// <summary>
    /// This base depth is used when the stack is empty.
    /// </summary>
    [SerializeField]
    private int depth = 1000;

    /// <summary>
    /// Each new popup or toast sits this many depth units above the current top.
    /// </summary>
    [SerializeField]
    private int depthItv = 10;

    /// <summary>
    /// This object is passed to each wrapper as the parent of the popup content it creates.
    /// </summary>
    [SerializeField]
    private GameObject parent;

    [SerializeField]
    private PopupItem popupItemPrefab;

    [SerializeField]
    private ToastItem toastItem;

    [SerializeField]
    private ToastItemEx toastItemEx;

    /// <summary>
    /// Its rewardRoot is the icon handed to the reward effects.
    /// </summary>
    [SerializeField]
    public MissionToast toastMission;

    /// <summary>
    /// The mask texture is bound to this material's "_Mask" property.
    /// </summary>
    [SerializeField]
    private Material maskMaterial;

    [SerializeField]
    private int maskWidth = 128;

    [SerializeField]
    private int maskHeight = 128;

    /// <summary>
    /// This margin, in screen pixels, is trimmed from each side of a cut-out before normalising.
    /// </summary>
    [SerializeField]
    private float maskMargin = 5f;

    private Texture2D maskTexture;

    /// <summary>
    /// Holds one cut-out per product type; a new update for the same type replaces the previous
    /// one.
    /// </summary>
    private ListMap<ProductEnum, PopupManager.MaskItem> maskTable = new ListMap<ProductEnum, PopupManager.MaskItem>();

    /// <summary>
    /// These sort order bands are spaced 100 apart, from lobby at the lowest to toast at the
    /// highest.
    /// </summary>
    public const int lobbySortOrder = 0;

    public const int ingameSortOrder = 200;

    public const int fadeSortOrder = 300;

    public const int popupSortOrder = 400;

    public const int toastSortOrder = 500;

    /// <summary>
    /// The last element is the top popup. As long as only this class changes the list, its order
    /// matches ascending depth.
    /// </summary>
    private BetterList<PopupItem> popupStack = new BetterList<PopupItem>();

    /// <summary>
    /// OpenAction is raised on every popup creation. CloseAction is raised only by
    /// PopPopup(PopupItem).
    /// </summary>
    public Action OpenAction;

    public Action CloseAction;

    private bool sortingFrontLayer;

    private Queue<ReceiveMSG> receiveRewarMessageQueue = new Queue<ReceiveMSG>();

    /// <summary>
    /// This handle lets a pending reward delay be stopped before a new one starts or on clear.
    /// </summary>
    private Coroutine reviceRewardMessageDelayed;

    private Action<int, GameObject, int> customReceiveEffect;

    private Action enqueueBeforeAction;

    /// <summary>
    /// This is true while a reward message is showing or its release delay is pending.
    /// </summary>
    public bool isShowMessage;

    /// <summary>
    /// This struct is copied by value, so any change must be stored back into maskTable.
    /// </summary>
    private struct MaskItem
    {
        public Rect rect;

        public Coroutine coroutine;
    }
}
