/*
 * Displays one inbox message as a scrollable row and handles claiming, deleting and opening
 * replays for it. UpdateUI stores the server message, parses its JSON parameter array and looks up
 * its inbox properties, then fills the text, reward icon and expiry countdown. Claiming and
 * deleting go through WWWHelper, and the response handlers update user resources, show toasts or
 * popups, and send a log. Every path that finishes the message, including the countdown running
 * out, ends in Delete. Delete raises OnDeleteEvent with the message number.
 */
using LitJson;
using System.Collections;
using System;
using UnityEngine;

namespace NoticeUI
{
    /// <summary>
    /// Each instance is bound to one message at a time through UpdateUI. The shared fields data,
    /// parameter and property are read by every handler below, so UpdateUI must run before any
    /// button or response handler.
    /// </summary>
    public class MessageItem : MonoBehaviour, IScrollContollerItem
    {
        [SerializeField]
        private UILabel titleLabel;

        [SerializeField]
        private UILabel messageLabel;

        [SerializeField]
        private GameObject timeToggle;

        [SerializeField]
        private UILabel timeLabel;

        /// <summary>
        /// Indexed 0 to 2 by UpdateTimeAsync, so the serialized array needs at least three colors.
        /// </summary>
        [SerializeField]
        private Color[] timeColor;

        [SerializeField]
        private GameObject itemToggle;

        [SerializeField]
        private GameObject itemDefaultToggle;

        [SerializeField]
        private PackImgSetting itemDefaultSprite;

        [SerializeField]
        private GameObject itemCardToggle;

        /// <summary>
        /// Index 0 receives the card portrait and index 1 the grade sprite, so at least two sprites
        /// are required.
        /// </summary>
        [SerializeField]
        private UISprite[] itemCardSprite;

        [SerializeField]
        private GameObject itemCardSelectToggle;

        [SerializeField]
        private UILabel itemLabel;

        [SerializeField]
        private GameObject replayToggle;

        // Private-Data
        private WWWResponse.GetMessageList.Message data;
        /// <summary>
        /// Built from data.parameter in UpdateUI. Indices are read by category, for example index 0
        /// is the faction for ladder rewards and index 1 is the rank number in the NORMAL
        /// description.
        /// </summary>
        private MessageItem.ParameterParser parameter;
        private InboxProperty property;
        /// <summary>
        /// Holds the single running countdown so UpdateUI and OnEnable can stop it before starting
        /// a new one. Without this, two countdowns could both call Delete.
        /// </summary>
        private Coroutine updateTimeCoroutine;

        /// <summary>
        /// Receives data.message_no. Every completion path calls it, including expiry, a successful
        /// claim, server codes -100 and -103, and a confirmed delete.
        /// </summary>
        public event Action<long> OnDeleteEvent;

        #region For_Rune
        [SerializeField]
        [Header("Prefab 내부에 Prefab 이 있는 경우 동적 생성을 위한 링크") ]
        private RuneItem slotPrefab;

        [SerializeField]
        [Header("동적 생성된 Prefab의 Parent Transform")]
        private Transform prefabParent;

        [SerializeField]
        private UIToggle runeIconToggle;

        /// <summary>
        /// Created lazily by RuneIcon and kept for reuse across later messages shown in this row.
        /// </summary>
        private RuneItem _runeIcon;
        /// <summary>
        /// Set only while the exchange-coin confirmation popup is open. OnExchangeEventCoinResponse
        /// replays it and then clears it.
        /// </summary>
        private WWWResponse.ReceiptMessage _cached_response;

        /// <summary>
        /// Instantiates slotPrefab under prefabParent on first access and returns the same instance
        /// afterwards. If prefabParent is null, nothing is created and the property returns
        /// whatever _runeIcon holds, which may be null.
        /// </summary>
        private RuneItem RuneIcon
        {
            get
            {
                if (null != prefabParent)
                {
                    if (null == _runeIcon)
                    {
                        // Every widget in the new copy gets its depth raised by 1000 so it draws
                        // above the row's own widgets. For example, a widget at depth 5 becomes
                        // 1005. This runs only once, at creation, so depths are not raised again
                        // on reuse.
                        _runeIcon = Instantiate(slotPrefab, prefabParent);
                        {
                            // 아이템 크기, 깊이 조정
                            UIWidget[] widcomps = _runeIcon.GetComponentsInChildren<UIWidget>();
                            for (int i = 0, count = widcomps.Length; i < count; ++i)
                                widcomps[i].depth += 1000;
                        }
                    }
                }
                return _runeIcon;
            }
        }

        #endregion

        /// <summary>
        /// Returns a fixed 155 through IScrollContollerItem, the same for every message regardless
        /// of content.
        /// </summary>
        public float GetSize()
        {
            return 155;
        }

        /// <summary>
        /// The order matters. The parser and property must be set before UpdateMessageUI and
        /// UpdateRewardUI read them. The countdown is restarted last, using the new message's
        /// expire_time.
        /// </summary>
        public void UpdateUI(WWWResponse.GetMessageList.Message _data)
        {
            data = _data;

            // A malformed parameter string does not throw. Later reads simply return default
            // values.
            parameter = new ParameterParser(data.parameter);
            // May be null. In that case UpdateMessageUI skips all text, and OnShortcutClick
            // refuses to open a replay.
            property = GameBridge.FindInbox(data.category, data.type);

            UpdateMessageUI();
            UpdateRewardUI();

            // 코루틴 재시작
            if (updateTimeCoroutine != null)
                StopCoroutine(updateTimeCoroutine);
            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync(data.expire_time));
        }

        /// <summary>
        /// Sets the base title and description from the property's string keys, then lets the
        /// category switch override one or both with formatted values.
        /// </summary>
        private void UpdateMessageUI()
        {
            // With no property the labels keep whatever text they showed before, and the item and
            // replay toggles are left unchanged too.
            if (property == null) return;

            var category = (MessageCategoryEnum)data.category;
            var type = data.type;

            var title = StringTable.Get(property.TITLE_KEY);
            var desc = StringTable.Get(property.DESC_KEY);
            // Product name built from item_type and item_value. It is used as the {0} argument of
            // the description for the categories that format it.
            var param = StringTable.GetProductName((ProductEnum)data.item_type, data.item_value);

            titleLabel.text = title;
            messageLabel.text = desc;
            // The item area and the replay area are mutually exclusive, so a REPLAY message shows
            // only the replay control.
            itemToggle.SetActive(category != MessageCategoryEnum.REPLAY);
            replayToggle.SetActive(category == MessageCategoryEnum.REPLAY);

            switch (category)
            {
                case MessageCategoryEnum.CUSTOM:
                    messageLabel.text = string.Format(desc, param);
                    break;
                case MessageCategoryEnum.EVENT_TOKEN:
                    // For event tokens, TITLE_KEY is itself a format pattern. Parameter 0 is
                    // inserted to build the actual string key, which is then looked up.
                    titleLabel.text = StringTable.Get(string.Format(property.TITLE_KEY, parameter.Get<int>(0)));
                    break;
                case MessageCategoryEnum.LADDER_RANKING_REWARD:
                    // Parameter 0 selects the faction. The Ranked value uses the ranked-battle
                    // mode label, and any other value uses that faction's name as the title
                    // argument.
                    var faction = parameter.Get<int>(0);
                    if (faction == (int)Faction.Ranked)
                        titleLabel.text = string.Format(title, StringTable.Get("LOBBY_MODE_CATEGORY_RANKED_BATTLE"));
                    else
                        titleLabel.text = string.Format(title, StringTable.GetFaction(faction));

                    switch (type)
                    {
                        // Only the NORMAL type formats the description, using parameter 1. Other
                        // ladder types keep the unformatted description.
                        case MessageTypeEnum.LADDER_RANKING_REWARD.NORMAL:
                            messageLabel.text = string.Format(desc, parameter.Get<int>(1));
                            break;
                    }
                    break;
                case MessageCategoryEnum.DAILY_SUPPLY:
                    // Only the DEFAULT daily-supply type puts parameter 0 into the title, but
                    // every daily-supply type formats the description with the product name.
                    if (type == MessageTypeEnum.DAILY_SUPPLY.DEFAULT)
                    {
                        titleLabel.text = string.Format(title, parameter.Get<int>(0));
                    }
                    messageLabel.text = string.Format(desc, param);
                    break;
                case MessageCategoryEnum.DAILY_SUPPLY_IMMEDIATELY:
                    messageLabel.text = string.Format(desc, param);
                    break;
                case MessageCategoryEnum.DAILY_SUPPLY_DAILY:
                    titleLabel.text = string.Format(title, parameter.Get<int>(0));
                    messageLabel.text = string.Format(desc, param);
                    break;
                case MessageCategoryEnum.PICK_WINNER:
                    messageLabel.text = string.Format(desc, param);
                    break;
                case MessageCategoryEnum.PACKAGE:
                    messageLabel.text = string.Format(desc, param);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picks which reward widget is visible from item_type, then sets that widget's sprite and
        /// count label. Types without a case keep the previous sprite and label text.
        /// </summary>
        private void UpdateRewardUI()
        {
            var type = (ProductEnum)data.item_type;
            var value = data.item_value;
            var count = data.item_count;

            // Only Rune and RuneMaterial show the instantiated rune icon. Card and CardSelect hide
            // the default icon and show their own toggles instead.
            runeIconToggle.value = (ProductEnum.Rune == type || ProductEnum.RuneMaterial == type);
            itemDefaultToggle.SetActive(type != ProductEnum.Card && type != ProductEnum.CardSelect);
            itemCardToggle.SetActive(type == ProductEnum.Card);
            itemCardSelectToggle.SetActive(type == ProductEnum.CardSelect);

            switch (type)
            {
                case ProductEnum.Gold:
                    itemDefaultSprite.Set(StringTable.GetPriceSprite(ProductPriceEnum.Gold));
                    itemLabel.text = StringTable.GetNumber("N0", count);
                    break;
                case ProductEnum.Cash:
                    itemDefaultSprite.Set(StringTable.GetPriceSprite(ProductPriceEnum.Cash));
                    itemLabel.text = StringTable.GetNumber("N0", count);
                    break;
                case ProductEnum.Mileage:
                    itemDefaultSprite.Set(StringTable.GetPriceSprite(ProductPriceEnum.Mileage));
                    itemLabel.text = StringTable.GetNumber("N0", count);
                    break;
                case ProductEnum.EventToken:
                    var tokenEvent = GameBridge.GetTokenEventProperty(value);
                    if (tokenEvent != null)
                    {
                        itemDefaultSprite.Set(tokenEvent.COIN_IMG_BIG);
                    }
                    itemLabel.text = StringTable.GetNumber("N0", count);
                    break;
                case ProductEnum.Card:
                    var card = GameBridge.GetCardProperty(value);
                    // The card lookup result is used without a null check, unlike the pack and
                    // token lookups.
                    StringTable.GetPortraitA(itemCardSprite[0], card.CARD_ID, card.TYPE);
                    StringTable.GetGradeSprite(itemCardSprite[1], card.GRADE);
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.Pack:
                    var pack = GameBridge.GetPack(value);
                    if (pack != null)
                    {
                        itemDefaultSprite.Set(pack.RESOURCE, pack.EFFECT);
                    }
                    else
                    {
                        // Pack and RunePack both fall back to the same generic pack sprite when
                        // the id is not found.
                        itemDefaultSprite.Set("CARDPACK_01");
                    }
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.PremiumBooster:
                    itemDefaultSprite.Set(StringTable.GetPremiumBoosterSprite(value));
                    // The label shows a duration instead of a count. The value is multiplied by
                    // 3600 as a long before formatting, for example 24 becomes 86400.
                    itemLabel.text = TimeUtil.GetTimeText(value * 3600L);
                    break;
                case ProductEnum.Package:
                    itemDefaultSprite.Set("Message_Icon");
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.CardSelect:
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.ETC_Material:
                    var emprops = GameBridge.GetCommonItemProperty(value);
                    if (emprops != null)
                    {
                        itemDefaultSprite.Set(emprops.RESOURCE);
                    }
                    else
                    {
                        // When the lookup fails, the sprite is left as it was, but the count label
                        // is still updated below.
                        Debug.LogError("ETC_Material not Found : " + value.ToString());
                    }
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.Rune:
                    // Accessing RuneIcon here creates the icon the first time a rune reward is
                    // shown. The collider is disabled so the icon does not react to touches inside
                    // the row.
                    RuneIcon.UpdateUI(30, Equipment.SubType.Rune, value);
                    RuneIcon.EnableCollider(false);
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.RuneMaterial:
                    var material = GameBridge.GetCommonItemProperty(value);
                    if (material != null)
                    {
                        // Passes the last decimal digit of the item id as the second argument, for
                        // example 1203 gives 3. The icon is updated only if the material is found.
                        RuneIcon.UpdateMaterial(material.ICON_RESOURCE, (value % 10));
                        RuneIcon.EnableCollider(false);
                    }
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                case ProductEnum.RunePack:
                    var packData = GameBridge.GetRunePack(value);
                    if (null != packData)
                    {
                        itemDefaultSprite.Set(packData.RESOURCE, packData.RESOURCE_EFFECT);
                    }
                    else
                    {
                        itemDefaultSprite.Set("CARDPACK_01");
                    }
                    itemLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", count));
                    break;
                default:
                    break;
            }

            // Runs for every type, including those that never touched itemDefaultSprite, so the
            // default icon is always resized to its height.
            itemDefaultSprite.MakePixelPerfectBasedOnHeight();
        }

        /// <summary>
        /// Plays the menu's reward animation for the given type, starting from
        /// Util.ToFloating(Util.ToCopy(itemDefaultToggle)).
        /// </summary>
        private void ShowRewardEffect(ProductEnum _type)
        {
            MainSystem.ui.main.Menu.ShowRewardEffect(_type, Util.ToFloating(Util.ToCopy(itemDefaultToggle)));
        }

        /// <summary>
        /// The single exit point for this message. The listener decides what removing the row
        /// means.
        /// </summary>
        private void Delete()
        {
            OnDeleteEvent?.Invoke(data.message_no);
        }

        /// <summary>
        /// Extra log field chosen by category. Ladder rewards send parameter 2, pick-winner sends
        /// parameter 0, and every other category sends null.
        /// </summary>
        private object GetLogInfo0()
        {
            var category = (MessageCategoryEnum)data.category;
            switch (category)
            {
                case MessageCategoryEnum.LADDER_RANKING_REWARD:
                    return parameter.Get<int>(2);
                case MessageCategoryEnum.PICK_WINNER:
                    return parameter.Get<int>(0);
                default:
                    return null;
            }
        }

        private object GetLogInfo1()
        {
            // For CRAFT messages, joins parameters 0 and 1 with a dash, so parameters ["4","7"]
            // become "4-7". Any other category gives null.
            return data.category == (int)MessageCategoryEnum.CRAFT ? string.Format("{0}-{1}", parameter.Get<int>(0), parameter.Get<int>(1)) : null;
        }

        /// <summary>
        /// Unity stops a component's coroutines when its object is deactivated, so the countdown is
        /// started again when the row becomes active.
        /// </summary>
        private void OnEnable()
        {
            // 코루틴 재시작
            if (updateTimeCoroutine != null)
                StopCoroutine(updateTimeCoroutine);
            updateTimeCoroutine = StartCoroutine(UpdateTimeAsync(data.expire_time));
        }

        /// <summary>
        /// Wraps the message's parameter field, which is expected to be a JSON array of strings,
        /// and reads entries converted to the requested type.
        /// </summary>
        private class ParameterParser
        {
            private string[] argumentList;

            public ParameterParser(string _data)
            {
                try
                {
                    // Any parse failure leaves the list null instead of throwing, and Get then
                    // falls back to defaults.
                    argumentList = JsonMapper.ToObject<string[]>(_data);
                }
                catch
                {
                    argumentList = null;
                }
            }

            /// <summary>
            /// Every failure returns default(T): a null list, an index out of range, or a failed
            /// conversion. For example, with ["3","abc"], Get&lt;int&gt;(0) is 3, while
            /// Get&lt;int&gt;(1) and Get&lt;int&gt;(5) are both 0.
            /// </summary>
            public T Get<T>(int _index)
            {
                try
                {
                    return (T)Convert.ChangeType(argumentList[_index], typeof(T));
                }
                catch
                {
                    return default(T);
                }
            }
        }
        #region [UI_EVENT] 버튼 동작

        // [받기] 버튼 클릭
        public void OnTakeClick()
        {
            // Uses a strict comparison, so a message can still be claimed at exactly expire_time.
            if (TimerManager.currServerTime > data.expire_time)
            {
                MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("INBOX_ERROR_1"), -100);
                return;
            }
            
            switch ((ProductEnum)data.item_type)
            {
                case ProductEnum.CardSelect:
                    MissionSelectCardPack newPopup = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
                    // Claiming a card-select reward takes two steps. First a pack selection popup,
                    // then a card info popup. Only the second popup's confirm sends the receipt,
                    // with the chosen card id.
                    newPopup.OnReceiveClickEvent = selected => {
                        CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN).UpdateSelectCardUI(
                            selected.currentCardID,
                            data.item_count,
                            (curCard) => 
                            {
                                // Unity objects compare equal to null once destroyed. This check
                                // stops the callback from using a row that went away while the
                                // popups were open.
                                if (this == null)
                                    return;
                                if (newPopup != null)
                                    newPopup.Close();

                                WWWHelper.ReceiptMessage(data.message_no, curCard, OnReceiptMessageResponse);
                            });
                    };
                    // Fills the selection popup after its callback is attached, using the pack id
                    // and count from the message.
                    newPopup.UpdateUI(data.item_value, data.item_count);
                    break;

                case ProductEnum.Rune:
                case ProductEnum.RuneMaterial:
                case ProductEnum.RunePack:
                    // If the rune inventory is full, nothing is sent and the message stays in the
                    // inbox.
                    if (true == InventorySystem.CheckRuneInventoryFull())
                        return;
                    WWWHelper.ReceiptMessage(data.message_no, 0, OnReceiptMessageResponse);
                    break;

                default:
                    // Non-card-select rewards pass 0 as the selected card argument.
                    WWWHelper.ReceiptMessage(data.message_no, 0, OnReceiptMessageResponse);
                    break;
            }
        }

        // [바로가기] 버튼 클릭
        public void OnShortcutClick()
        {
            // Only REPLAY messages that have not expired can open a replay.
            if (property == null || data.category != (int)MessageCategoryEnum.REPLAY || (TimerManager.currServerTime > data.expire_time))
                return;

            // 컨텐츠 오픈 체크
            if (!MainSystem.contents.GetContentsState(MANAGED_CONTENTS.BATTLE_LOG))
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CONTENT_CLOSE_MSG_1");
                return;
            }

            // Splits time into periods of TV_RESET_TIME*60. expire_time moved back by MSG_TIME*60
            // must fall in the same period as now. For example, with period 600, expire_time 2000
            // and MSG_TIME 10: (2000-600)/600 = 2. A current time of 1300 also gives 2, so the
            // replay opens.
            long tvPeriodSec = (long)GameBridge.Setting.TV_RESET_TIME * 60;        // 주기(초)
            long delTimeOfWeek = (data.expire_time - ((long)property.MSG_TIME * 60)) / tvPeriodSec;  // 삭제되어야할 시점의 주간.
            long curTimeOfWeek = TimerManager.currServerTime / tvPeriodSec;         // 현재시간의 주간.

            // 현재 재생 가능한 시리즈인지..
            if (delTimeOfWeek != curTimeOfWeek)
            {
                MainSystem.ui.main.Popup.CreateToast("INBOX_MSG_HILIGHT_DELETED");
                return;
            }

            // Parameter 0 is passed as a string and parameter 1 as an int. A bad parameter list
            // gives null and 0 rather than throwing.
            MainSystem.ui.main.Popup.CreatePopup<BattleLogUI.BattleLogPopup>().UpdateUI(parameter.Get<string>(0), parameter.Get<int>(1));
        }

        // [x] 버튼 클릭
        public void OnDeleteClick()
        {
            // Only unexpired REPLAY messages can be deleted here, and the server call runs
            // only after the player confirms.
            if (data.category == (int)MessageCategoryEnum.REPLAY && TimerManager.currServerTime <= data.expire_time)
            {
                // The server call is made only from the confirm callback. A successful or
                // -100/-103 response then removes the row through OnDeleteMessageResponse.
                MainSystem.ui.main.Popup.CreatePopup (AlertEnum.YES_NO, "INBOX_MSG_DELETE", true, () => 
                {
                    WWWHelper.DeleteMessage (data.message_no, OnDeleteMessageResponse);
                });
            }
        }
        #endregion

        #region [WWW_EVENT] 응답메시지

        /// <summary>
        /// Runs after the player acknowledges the exchange popup. It turns the cached response into
        /// an ordinary gold receipt and processes it again.
        /// </summary>
        private void OnExchangeEventCoinResponse()
        {
            // Changing item_type before replaying the response makes the icon and the Gold toast
            // branch treat the reward as gold.
            data.item_type = (int)ProductEnum.Gold; // 골드처럼 보이기
            UpdateRewardUI();
            // Clearing the flag sends the replay into the normal branch. Left set, the handler
            // would cache the response and show the exchange popup again.
            _cached_response.is_exchange_coin = 0;  // 재수령 예외처리 오류 방지
            OnReceiptMessageResponse(_cached_response); // 선화폐 1개에 대한 골드 수령을 위해 수령 응답을 다시 수행
            _cached_response = null;    // 메모리 해제
        }

        /// <summary>
        /// Returns true for every outcome it handles itself: success, codes -100 and -103, and an
        /// invalid-amount error. It returns false for any other error.
        /// </summary>
        private bool OnReceiptMessageResponse(WWWResponse.ReceiptMessage _response)
        {
            if (WWWError.IsSuccess(_response))
            {
                // An exchanged event coin defers all bookkeeping until the popup is confirmed. The
                // message is still removed at once by the Delete call below.
                if(_response.is_exchange_coin == (int)Common.ENABLE.TRUE)
                {
                    this._cached_response = _response;  // 재수령을 위해 임시 저장해줌
                    string msg = string.Format(StringTable.Get("INBOX_COIN_EVENT_END_POP"), this._cached_response.RewardGold);
                    MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, msg, false, this.OnExchangeEventCoinResponse);
                    return true;
                }
                else
                {
                    var type = (ProductEnum)data.item_type;     // 할인/이벤트 로직에 사용될 type값.

                    // 로그용 최초 소지량 저장
                    long befGold = MainSystem.user.Gold;
                    // These snapshots are taken before ApplyResource, so the differences computed
                    // afterwards show only what this receipt added.
                    long befCash = MainSystem.user.Cash;
                    long befMileage = MainSystem.user.Mileage;
                    long befTermPremiumBoosterExpiredTime = MainSystem.user.GetTermExpireTime(Common.TermItemKind.PremiumBooster);

                    // 서버에서 받아오는 응답 메세지를 통해 서버의 유저정보와 비교하여 클라 유저 정보를 갱신합니다.

                    // 이벤트 로그용 데이터
                    long eventTokenID = 0;          //이벤트 ID
                    long eventCoinBefCnt = 0;      //로그 기록을 위한 이벤트 수령 전 코인량
                    long eventCoinAddCnt = 0;      //추가 받은 이벤트 코인량
                    long eventCoinUseCnt = 0;
                    long eventCoinAftCnt = 0;      //이벤트 수령 후 코인량

                    // Applies the server's resource values to the user first. The Gold, Cash and
                    // Mileage reads below depend on this having run.
                    MainSystem.user.ApplyResource(_response, 0, 0, 0 );
                    // Event coin data is recorded only while a token event is running. The
                    // pre-receipt balance is read before SetEventCoin overwrites it.
                    if (MainSystem.user.GameEvent.Token.IsOngoing())
                    {
                        eventCoinBefCnt = MainSystem.user.GameEvent.Token.CurrentEvent.BalanceCoin;
                        //이벤트 코인을 수령했을 경우만 체크
                        if (_response.added_coin > 0)
                        {
                            MainSystem.user.SetEventCoin(_response.added_coin_id, _response.balance_coin);
                            if (_response.added_coin_id != 0)
                                eventTokenID = _response.added_coin_id;
                            eventCoinAddCnt = _response.added_coin;
                            eventCoinAftCnt = _response.balance_coin;
                        }
                    }

                    MainSystem.user.InitTermList(_response.term_list, _response.premium_booster);
                    // 로그용 추가받은 양
                    _response.added_gold = MainSystem.user.Gold - befGold;
                    _response.added_cash = MainSystem.user.Cash - befCash;
                    _response.added_mileage = MainSystem.user.Mileage - befMileage;

                    // Currency types get a toast and the reward effect. Item types open OpenPopup,
                    // where cards, materials and runes pass id 0 under the Pack type, while packs
                    // and packages pass their own id and type.
                    switch (type)
                    {
                        case ProductEnum.Gold:
                            MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("INBOX_MSG_GET_GOLD"), StringTable.GetNumber("N0", _response.added_gold));
                            ShowRewardEffect(type);
                            break;
                        case ProductEnum.Cash:
                            MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("INBOX_MSG_GET_CASH"), StringTable.GetNumber("N0", _response.added_cash));
                            ShowRewardEffect(type);
                            break;
                        case ProductEnum.Mileage:
                            MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("INBOX_MSG_GET_MILEAGE"), StringTable.GetNumber("N0", _response.added_mileage));
                            ShowRewardEffect(type);
                            break;
                        case ProductEnum.PremiumBooster:
                            ShowRewardEffect(type);
                            break;
                        case ProductEnum.EventToken:
                            ShowRewardEffect(type);
                            break;
                        case ProductEnum.Card:
                        case ProductEnum.CardSelect:
                        case ProductEnum.ETC_Material:
                        case ProductEnum.Rune:
                        case ProductEnum.RuneMaterial:
                            OpenPopup.Show(0, _response, ProductEnum.Pack);
                            break;
                        case ProductEnum.Pack:
                        case ProductEnum.Package:
                        case ProductEnum.RunePack:
                            OpenPopup.Show(data.item_value, _response, type);
                            break;
                    }

                    // 승리 보상을 받은 경우 UI갱신
                    if (MainSystem.ui.current is DeckEdit)
                    {
                        MainSystem.ui.Get<DeckEdit>().UpdateUI(false, false);
                    }
                    else if (MainSystem.ui.current is Reward_v2)
                    {
                        MainSystem.ui.Get<Reward_v2>().UpdateUI();
                    }
                    else if (MainSystem.ui.current is ShopUI.Shop)
                    {
                        MainSystem.ui.Get<ShopUI.Shop>().UpdateListUI(false, false);
                    }

                    // 로그 보냄.
                    NMLogSender.InboxReward (
                            data.message_no,
                            data.category,
                            GetLogInfo0(),
                            GetLogInfo1(),
                            befGold,
                            MainSystem.user.Gold,
                            befCash,
                            MainSystem.user.Cash,
                            befMileage,
                            MainSystem.user.Mileage,
                            befTermPremiumBoosterExpiredTime,
                            _response.premium_booster,
                            type == ProductEnum.Pack ? data.item_value.ToString() : string.Empty,
                            type == ProductEnum.RunePack ? data.item_value : 0,
                            eventTokenID,
                            eventCoinBefCnt, 
                            eventCoinAddCnt,
                            eventCoinUseCnt,
                            eventCoinAftCnt,
                            _response);
                }

                // Reached for both the exchange-coin path and the normal path, so a successful
                // receipt always removes the message.
                Delete();
                return true;
            }
            else if (_response.resultCode == -100 || _response.resultCode == -103)
            {
                // 인벤에서 받을 수 없는 타입.
                MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("INBOX_ERROR_1"), _response.resultCode);
                // These codes mean the item cannot be received, and the message is removed after
                // the toast.
                Delete();
                return true;
            }
            else if(_response.resultCode == (int)ErrorCode.ITEM_INVALID_AMOUNT)
            {
                // An invalid amount keeps the message and sends the player to rune management
                // instead.
                InventorySystem.GotoRuneManageAlertPopup();
                return true;
            }

            // Other error codes leave the row in place.
            return false;
        }

        /// <summary>
        /// Treats success and codes -100 or -103 the same way: the row is removed. Any other result
        /// keeps the row and returns false.
        /// </summary>
        private bool OnDeleteMessageResponse(WWWResponse.DeleteMessage _response)
        {
            if (WWWError.IsSuccess(_response)|| _response.resultCode == -100 || _response.resultCode == -103)
            {
                Delete();

                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// Updates the remaining-time label every frame until the timer completes, then deletes the
        /// message.
        /// </summary>
        private IEnumerator UpdateTimeAsync(LeftTimer _timer)
        {
            // The time area is shown only when LeftTime is below 31556926.
            timeToggle.SetActive(_timer.LeftTime < 31556926);

            // A do-while loop, so the label is written at least once even for a timer that has
            // already completed.
            do
            {
                timeLabel.text = _timer.LeftTimeText;

                // Colors by remaining time. Above 43200 uses index 0, above 7200 uses index 1, and
                // anything lower uses index 2. For example, 10000 gives index 1.
                if (_timer.LeftTime > 60 * 60 * 12)
                {
                    timeLabel.color = timeColor[0];
                }
                else if (_timer.LeftTime > 60 * 60 * 2)
                {
                    timeLabel.color = timeColor[1];
                }
                else
                {
                    timeLabel.color = timeColor[2];
                }

                yield return null;
            }
            while (!_timer.IsComplete);

            // Expiry removes the row the same way a claim does. Stopping the coroutine in UpdateUI
            // or OnEnable prevents a replaced timer from reaching this line.
            Delete();
        }
    }
}
