/*
 * Displays one reward slot in an attendance calendar: its icon, name, count and day, plus the
 * stamp, the countdown and an optional particle effect for its state. UpdateUI fills the slot from
 * the reward data and clears state left from an earlier use. After that, the calendar applies at
 * most one of UpdateBeforeUI, UpdateTodayUI or UpdateTomorrowUI. The today path starts
 * ShowEffectAsync, which raises IsPlaying while the stamp animates and the reward popup or reward
 * effect is shown. The owning CommonAttendancePopup, set through SetAttedanceManager, supplies
 * effect prefabs and closes tooltips, so it must be set before ShowFxPrefab or OnClickTooltip
 * runs.
 */
using System.Collections;
using TordeVia;
using UnityEngine;

namespace AttendanceUI
{
    public class AttendanceRewardItem : MonoBehaviour
    {
        [SerializeField]
        private UILabel infoAreaDayLabel;
        [SerializeField]
        private UILabel infoAreaNameLabel;
        [SerializeField]
        private UILabel infoAreaCountLabel;
        [SerializeField]
        private PackImgSetting infoAreaDefaultSprite;
        [SerializeField]
        private GameObject infoAreaCardToggle;
        [SerializeField]
        private UISprite[] infoAreaCardSprite;
        [SerializeField]
        private GameObject infoAreaCardLeaderToggle; // 카드프레임 승급레벨 보기
        [SerializeField]
        private GameObject infoAreaCardSelectToggle;
        [SerializeField]
        private GameObject infoAreaTimeToggle;
        [SerializeField]
        private UILabel infoAreaTimeLabel;
        [SerializeField]
        private UIToggle infoAreaRewardedToggle;
        [SerializeField]
        private GameObject smallIconTooltip;
        [SerializeField]
        private UILabel tooltipLabel;

        [SerializeField]
        private float effAreaStampDelay = 0.2f;
        [SerializeField]
        private UITweener[] effAreaStamp;
        [SerializeField]
        private AudioClip effAreaStampSe;
        [SerializeField]
        private GameObject effAreaStampBorderToggle;

        [SerializeField]
        private Color[] colorPolicy;

        [SerializeField]
        private Transform fxCenter = null;

        private CommonAttendancePopup attendanceManger;

        private WWWResponse.AttendanceRewardItem data;

        /// <summary>
        /// True from the start of today's stamp effect until its reward display has finished. The
        /// calendar popup's Close refuses to close while this is set.
        /// </summary>
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Set only while OnClickTooltip runs, so that CloseTooltip leaves this slot's tooltip
        /// alone during the close-all sweep.
        /// </summary>
        private bool reserveTooltip;

        /// <summary>
        /// Kept so that the next UpdateUI destroys the effect before the slot is reused.
        /// </summary>
        private GameObject fxInstance;

        public void SetAttedanceManager(CommonAttendancePopup manager)
        {
            this.attendanceManger = manager;
        }

        private void UpdateCountLabel()
        {
            // Only the default branch exists, so every product type gets an x followed by the
            // count formatted with N0.
            switch ((ProductEnum)data.item_type)
            {
                default:
                    if (infoAreaCountLabel != null)
                    {
                        infoAreaCountLabel.text = string.Format("x{0}", StringTable.GetNumber("N0", data.item_count));
                    }
                    break;
            }
        }

        private string GetNameLabel(bool attachCount)
        {
            string resultString = string.Empty;
            // Any type not listed leaves the name empty.
            switch ((ProductEnum)data.item_type)
            {
                case ProductEnum.Gold:
                case ProductEnum.Cash:
                case ProductEnum.Mileage:
                    resultString = string.Format("{0}", StringTable.Get(string.Format("ITEM_{0}", data.item_type)));
                    break;
                case ProductEnum.Card:
                    resultString = StringTable.GetCardName(data.item_value);
                    break;
                case ProductEnum.Pack:
                    resultString = StringTable.GetCardPackName(data.item_value);
                    break;
                case ProductEnum.PremiumBooster:
                    // item_value is multiplied by 3600 as a long, so 24 becomes 86400, before
                    // TimeUtil formats it.
                    resultString = string.Format("{0} {1}", StringTable.Get("ITEM_8"), TimeUtil.GetTimeText(data.item_value * 3600L));
                    break;
                case ProductEnum.Package:
                    resultString = StringTable.Get(string.Format("PACKAGE_{0}", data.item_value));
                    break;
                case ProductEnum.CardSelect:
                    resultString = StringTable.Get(string.Format("PICK_ID_{0}", data.item_value));
                    break;
                case ProductEnum.EventToken:
                    resultString = StringTable.Get(string.Format("{0}", StringTable.Get("COIN_EVENT_RESOURCE")));
                    break;
                case ProductEnum.ETC_Material:
                    resultString = StringTable.Get(string.Format("ITEM_NAME_{0}", data.item_value));
                    break;
                case ProductEnum.Rune:
                    resultString = string.Format("{0}", "-Test- Rune");
                    break;
                case ProductEnum.RuneMaterial:
                    // Only the last digit of item_value picks the key: 1023 gives
                    // RUNE_PROMOTION_3.
                    resultString = StringTable.Get(string.Format("RUNE_PROMOTION_{0:0}", data.item_value % 10));
                    break;
                case ProductEnum.RunePack:
                    resultString = StringTable.Get(string.Format("RUNEPACK_{0}", data.item_value));
                    break;
            }

            // UpdateUI passes true here only for special items, whose name then ends with x and
            // the count.
            if (attachCount)
            {
                return string.Format("{0} x{1}", resultString, StringTable.GetNumber("N0", data.item_count));
            }

            return resultString;
        }

        public void ShowFxPrefab(int index)
        {
            // index is reward_effect minus one, so reward_effect 1 asks for prefab 0. A null
            // prefab logs a warning and adds nothing.
            GameObject fxPrefab = attendanceManger.GetFxPrefab(index);
            if (fxPrefab == null)
            {
                Debug.LogWarning("out of range fx index:" + index, null, LogFilter.SYSTEM);
                return;
            }

            GameObject instance = ResourceManager.Instantiate(fxPrefab);
            fxInstance = instance;

            // 센터 노드가 달려있는 경우, 무조건 해당 센터 노드에 붙이는 식으로 동작한다. (위치무시)
            if (this.fxCenter != null)
            {
                instance.transform.parent = this.fxCenter;
                instance.transform.localPosition = Vector3.zero;
            }
            else
            {
                // Without a center node, the effect is placed at half the BoxCollider2D size with
                // y flipped, so a 200 by 100 box puts it at (100, -50). This branch needs a
                // BoxCollider2D on the slot.
                Vector3 boxSize = (Vector3) (this.transform.GetComponent<BoxCollider2D>().size / 2f);
                instance.transform.parent = this.transform;
                instance.transform.localPosition = new Vector3(boxSize.x, -boxSize.y, boxSize.z);
            }
            // The scale is reset after parenting because assigning transform.parent keeps the
            // world scale.
            instance.transform.localScale = Vector3.one;
        }

        // 특별 보너스 항목에서 호출할 때는 day_text가 제공되지 않는다(보너스니까). 같이 비활성화한다.
        public void UpdateUI(WWWResponse.AttendanceRewardItem _data, string _title, bool specialItem = false)
        {
            // Slots are reused from week to week, so IsPlaying, the old effect, the rewarded
            // toggle and the countdown toggle are all reset before the new data is applied.
            data = _data;
            IsPlaying = false;

            if (fxInstance != null)
            {
                Destroy(fxInstance);
                fxInstance = null;
            }

            if (infoAreaRewardedToggle != null)
            {
                infoAreaRewardedToggle.value = false;
            }

            if (infoAreaTimeToggle != null)
            {
                infoAreaTimeToggle.SetActive(false);
            }

            ProductEnum productType = (ProductEnum)data.item_type;
            int productValue = data.item_value;

            if (specialItem == false)
            {
                // The generic icon is hidden for cards and card picks, which show their own
                // objects instead.
                infoAreaDefaultSprite.gameObject.SetActive(productType != ProductEnum.Card && productType != ProductEnum.CardSelect);

                if (infoAreaCardToggle != null)
                {
                    infoAreaCardToggle.SetActive(productType == ProductEnum.Card);
                }

                if (infoAreaCardSelectToggle != null)
                {
                    infoAreaCardSelectToggle.SetActive(productType == ProductEnum.CardSelect);
                }

                if (infoAreaDayLabel != null)
                {
                    infoAreaDayLabel.text = _title;
                    // colorPolicy needs at least three entries: index 1 is the normal colour set
                    // here, and index 2 is the today colour set in UpdateTodayUI.
                    infoAreaDayLabel.color = colorPolicy[1];
                }

                if (data.reward_effect >= 1)
                {
                    ShowFxPrefab(data.reward_effect - 1);
                }

                switch (productType)
                {
                    case ProductEnum.Gold:
                        infoAreaDefaultSprite.Set("Price_Type_1", string.Empty);
                        break;
                    case ProductEnum.Cash:
                        infoAreaDefaultSprite.Set("Price_Type_2", string.Empty);
                        break;
                    case ProductEnum.Mileage:
                        infoAreaDefaultSprite.Set(StringTable.GetPriceSprite(ProductPriceEnum.Mileage), string.Empty);
                        break;
                    case ProductEnum.Card:
                        // productValue must resolve to a card property, since its fields are read
                        // directly. infoAreaCardSprite is read at indices 0 to 2 for portrait,
                        // grade and era.
                        CardProperty item = GameBridge.GetCardProperty(productValue);
                        StringTable.GetPortraitA(infoAreaCardSprite[0], item.CARD_ID, item.TYPE);
                        StringTable.GetGradeSprite(infoAreaCardSprite[1], item.GRADE);
                        infoAreaCardSprite[2].spriteName = StringTable.GetEraSprite2(item.ERA);
                        infoAreaCardLeaderToggle.SetActive(item.IsFrame);
                        break;
                    case ProductEnum.Pack:
                        {
                            // A pack id that resolves to nothing falls back to the CARDPACK_01
                            // sprite.
                            PackProperty pack = GameBridge.GetPack(productValue, true);
                            if (pack != null)
                            {
                                infoAreaDefaultSprite.Set(pack.RESOURCE, pack.EFFECT);
                            }
                            else
                            {
                                infoAreaDefaultSprite.Set("CARDPACK_01", string.Empty);
                            }
                        }
                        break;
                    case ProductEnum.PremiumBooster:
                        infoAreaDefaultSprite.Set(StringTable.GetPremiumBoosterSprite(productValue), string.Empty);
                        break;
                    case ProductEnum.Package:
                        infoAreaDefaultSprite.Set("CARDPACK_01", string.Empty);
                        break;
                    case ProductEnum.EventToken:
                        TokenEventProperty tokenEventData = GameBridge.GetTokenEventProperty(productValue);
                        // When no token event matches, the sprite keeps whatever it showed before.
                        if (tokenEventData != null)
                        {
                            infoAreaDefaultSprite.Set(tokenEventData.COIN_IMG_SMALL, string.Empty);
                        }
                        break;
                    case ProductEnum.ETC_Material:
                        // Any id other than the seven listed leaves the sprite as it was.
                        switch (productValue)
                        {
                            case 10101:
                                infoAreaDefaultSprite.Set("Price_Type_5", string.Empty);
                                break;
                            case 10301:
                                infoAreaDefaultSprite.Set("Price_Type_6", string.Empty);
                                break;
                            case 10201:
                                infoAreaDefaultSprite.Set("PassCard_01", string.Empty);
                                break;
                            case 10202:
                                infoAreaDefaultSprite.Set("PassCard_02", string.Empty);
                                break;
                            case 10203:
                                infoAreaDefaultSprite.Set("PassCard_03", string.Empty);
                                break;
                            case 10204:
                                infoAreaDefaultSprite.Set("PassCard_04", string.Empty);
                                break;
                            case 10205:
                                infoAreaDefaultSprite.Set("PassCard_05", string.Empty);
                                break;
                        }
                        break;
                    case ProductEnum.Rune:
                    {
                        // The fifth digit from the right picks the rune kind: 123456 / 10000 is
                        // 12, and 12 % 10 is 2, which selects the defence sprite. Any other digit
                        // leaves the sprite unchanged.
                        switch((int)(productValue / 10000) % 10)
                        {
                            case 1:
                                infoAreaDefaultSprite.Set("rune_attack", string.Empty);
                                break;
                            case 2:
                                infoAreaDefaultSprite.Set("rune_deffence", string.Empty);
                                break;
                            case 3:
                                infoAreaDefaultSprite.Set("rune_support", string.Empty);
                                break;
                        }
                        break;
                    }
                    case ProductEnum.RuneMaterial:
                        infoAreaDefaultSprite.Set("rune_material", string.Empty);
                        break;
                    case ProductEnum.RunePack:
                        RunePackProperty runePack = GameBridge.GetRunePack(this.data.item_value, true);
                        if (runePack != null)
                        {
                            infoAreaDefaultSprite.Set(runePack.RESOURCE, string.Empty);
                        }
                        break;
                }
            }
            else
            {
                // Special items skip the card objects, the day label and the effect, and always
                // show this one sprite.
                infoAreaDefaultSprite.Set("ATTENDANCE_28DAY_1001", string.Empty);
            }

            UpdateCountLabel();

            if (infoAreaNameLabel != null)
            {
                // specialItem doubles as attachCount, so only special items get the count in their
                // name.
                infoAreaNameLabel.text = GetNameLabel(specialItem);
            }

            // Runs after the sprite has been chosen, so the sizing applies to the final image.
            infoAreaDefaultSprite.MakePixelPerfectBasedOnWidth();
        }

        public void UpdateBeforeUI()
        {
            infoAreaRewardedToggle.value = true;
            // Every stamp tween is sampled at its end, which shows the stamp as already placed
            // without animation. The border is hidden for collected days.
            for (int i = 0; i < effAreaStamp.Length; ++i)
            {
                effAreaStamp[i].tweenFactor = 1f;
                effAreaStamp[i].Sample(1f, isFinished: true);
            }
            effAreaStampBorderToggle.SetActive(false);
        }

        public void UpdateTodayUI(WWWResponse.AttendanceRewardDetailItem _data)
        {
            // The tweens are sampled at their start so that ShowEffectAsync can play them forward
            // from an empty stamp. The border stays visible on today's slot.
            infoAreaRewardedToggle.value = true;

            for (int i = 0; i < effAreaStamp.Length; ++i)
            {
                effAreaStamp[i].tweenFactor = 0f;
                effAreaStamp[i].Sample(0f, isFinished: true);
            }

            effAreaStampBorderToggle.SetActive(true);

            if (infoAreaDayLabel != null)
            {
                infoAreaDayLabel.color = colorPolicy[2];
            }

            if (infoAreaNameLabel != null)
            {
                infoAreaNameLabel.color = colorPolicy[2];
            }

            StartCoroutine(ShowEffectAsync(_data));
        }

        public void UpdateTomorrowUI(long _time = 0)
        {
            if (infoAreaTimeToggle != null)
            {
                infoAreaTimeToggle.SetActive(true);
            }

            // With no time label, no countdown starts and the time toggle stays shown.
            if (infoAreaTimeLabel != null)
            {
                StartCoroutine(TimerAsync(_time));
            }
        }

        /// <summary>
        /// Updates the label every frame until the timer completes, then hides the countdown area.
        /// </summary>
        private IEnumerator TimerAsync(LeftTimer _timer)
        {
            while (true)
            {
                infoAreaTimeLabel.text = _timer.LeftTimeText;

                if (_timer.IsComplete)
                {
                    break;
                }

                yield return null;
            }

            if (infoAreaTimeToggle != null)
            {
                infoAreaTimeToggle.SetActive(false);
            }
        }

        public void OnClickTooltip()
        {
            if (smallIconTooltip == null)
            {
                return;
            }

            // While reserveTooltip is true, any CloseTooltip call made during CloseAllToptip skips
            // this slot, so the toggle below decides its state. The flag is cleared afterwards.
            this.reserveTooltip = true;
            this.attendanceManger.CloseAllToptip();

            // A second click on an open tooltip hides it. Opening the tooltip fills its label with
            // the name, without the count.
            if (!smallIconTooltip.activeSelf)
            {
                smallIconTooltip.SetActive(true);
                // The bool cast uses Unity's object test, so a destroyed label counts as missing.
                if ((bool)tooltipLabel)
                {
                    tooltipLabel.text = GetNameLabel(false);
                }
            }
            else
            {
                smallIconTooltip.SetActive(false);
            }

            reserveTooltip = false;
        }

        public void CloseTooltip() 
        { 
            if (smallIconTooltip != null && !reserveTooltip) 
                smallIconTooltip.SetActive(false); 
        }

        private IEnumerator ShowEffectAsync(WWWResponse.AttendanceRewardDetailItem _data)
        {
            this.IsPlaying = true;

            // The type and value are read once before the waits, so a later UpdateUI on this slot
            // does not change which reward is shown.
            ProductEnum _type = (ProductEnum) data.item_type;
            int _value = data.item_value;

            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(effAreaStampDelay));

            for (int i = 0; i < effAreaStamp.Length; ++i)
            {
                effAreaStamp[i].Play(isForward: true);
            }

            AudioManager.PlaySFX2D(effAreaStampSe, AudioLoopType.NonLoop);
            // Waits only for the first tween's duration. With no tweens, it goes straight on.
            if (effAreaStamp.Length != 0)
            {
                yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(effAreaStamp[0].duration));
            }

            // A null detail item skips the reward display, so only the stamp plays.
            if (_data != null)
            {
                float _duration = 0f;
                BasePopup _popup = null;

                switch (_type)
                {
                    case ProductEnum.Card:
                    case ProductEnum.CardSelect:
                        // Cards and card picks pass 0, while packs, packages and rune packs pass
                        // their id. Every other type plays the menu reward effect on a floating
                        // copy of the icon and gets back how long that effect lasts.
                        _popup = OpenPopup.Show(0, _data, _type);
                        break;
                    case ProductEnum.Pack:
                    case ProductEnum.Package:
                    case ProductEnum.RunePack:
                        _popup = OpenPopup.Show(_value, _data, _type);
                        break;
                    default:
                        _duration = MainSystem.ui.main.Menu.ShowRewardEffect(_type, Util.ToFloating(Util.ToCopy(infoAreaDefaultSprite)));
                        break;
                }

                // A positive duration is waited out. Otherwise the loop waits until the popup is
                // destroyed, which Unity's equality treats as null, and it ends at once when no
                // popup was opened.
                if (_duration > 0)
                {
                    yield return new WaitForSeconds(_duration);
                }
                else
                {
                    while (_popup != null)
                    {
                        yield return null;
                    }
                }
            }

            // Cleared last, so Close stays blocked through the whole sequence.
            this.IsPlaying = false;
        }
    }
}
