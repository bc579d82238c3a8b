/*
 * One popup handles both creating a clan and editing an existing clan's settings. UpdateUI() sets
 * up creation mode and UpdateUI(ClanInfo) sets up modify mode; each toggles which buttons and name
 * widgets are visible, hooks the language item, and stamps the open time that Close uses to ignore
 * early closes. Join type and tier live in fields whose setters refresh their labels, and the
 * prev/next handlers cycle through them. OnCreateClick validates the name and then chains a
 * nickname filter, a gold purchase check and a notice filter before sending the request.
 * OnModifyClick only filters the notice. Both responses update user state, refresh the Clan screen
 * when it is current, and close the popup.
 */
using System;
using DraveLio;
using UnityEngine;
using WWWResponse;

namespace ClanUI
{
    public class CreateClanPopup : BasePopup
    {
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private CustomInput nameInput;
        [SerializeField] private UILabel joinLabel;
        [SerializeField] private UILabel tierLabel;
        [SerializeField] private UILabel clanName;
        [SerializeField] private UILabel clanNotice;
        [SerializeField] private GameObject ClanName_Input;
        [SerializeField] private GameObject ClanName;
        [SerializeField] private GameObject ClanModifyBtn;
        [SerializeField] private GameObject ClanCreateBtn;
        [SerializeField] private LanguageItem language;
        [SerializeField] private UIInput noticeInput;
        public UILabel requireGold;

        private JoinEnum joinType;
        private int tier;
        /// <summary>
        /// Unscaled time of the last UpdateUI call; Close refuses to close for 0.5 seconds after
        /// it.
        /// </summary>
        private float time;

        /// <summary>
        /// Language the clan had when modify mode opened; it is sent next to the newly chosen
        /// language in the modify request. It stays default in creation mode.
        /// </summary>
        private Language orgLanguage;

        /// <summary>
        /// The setter refreshes joinLabel, so the label matches the field after every assignment.
        /// </summary>
        public JoinEnum JoinType
        {
            get { return joinType; }
            private set
            {
                joinType = value;
                joinLabel.text = ClanInfo.JoinType(joinType);
            }
        }

        /// <summary>
        /// Tier 1 or below shows the no-limit text; higher values show the tier name. Both send
        /// paths turn tier 1 into a limit of 0.
        /// </summary>
        public int Tier
        {
            get { return tier; }
            set
            {
                tier = value;
                if (tier <= 1)
                {
                    tierLabel.text = StringTable.Get("CLAN_MENU_JOIN_LIMIT_NOT");
                }
                else
                {
                    tierLabel.text = StringTable.GetTierName(tier);
                }
            }
        }

        /// <summary>
        /// Creation-mode defaults are immediate join, tier 1 (no limit), the DraveLioDK language
        /// and the default notice text.
        /// </summary>
        public void UpdateUI()
        {
            int gold = GameBridge.Setting.CLAN_CREATION_CREDIT;
            requireGold.text = string.Format("{0:n0}", gold);

            titleLabel.text = StringTable.Get("CLAN_ALL_CLANMAKE");
            noticeInput.value = StringTable.Get("CLAN_MAKE_NAME_DEFAULT");

            language.OnClickEvent += OnLanguageClick;
            language.Language = DraveLioDK.Language;
            language.UpdateUI();

            JoinType = JoinEnum.IMMEDIATE;
            Tier = 1;

            ClanCreateBtn.SetActive(true);
            ClanName_Input.SetActive(true);
            ClanModifyBtn.SetActive(false);
            ClanName.SetActive(false);

            time = Time.unscaledTime;
        }

        public void UpdateUI(ClanInfo info)
        {
            // The stored notice goes through the chat filter first, and the filtered text fills
            // both the read-only label and the editable input.
            string notice = FilteringManager.CheckChat(info.notice);

            titleLabel.text = StringTable.Get("CLAN_BTN_INFO_ADMIN_SETTING");
            clanName.text = info.clanName;
            clanNotice.text = notice;
            noticeInput.value = notice;

            ClanCreateBtn.SetActive(false);
            ClanName_Input.SetActive(false);
            ClanModifyBtn.SetActive(true);
            ClanName.SetActive(true);

            language.OnClickEvent += OnLanguageClick;
            language.Language = info.language;
            language.UpdateUI();

            JoinType = info.joinType;
            Tier = info.minimumSpec;

            orgLanguage = info.language;
            time = Time.unscaledTime;
        }

        /// <summary>
        /// Returns true without closing when called within 0.5 s of the last UpdateUI. For example,
        /// with time=10.0, a close at 10.3 is swallowed and a close at 10.6 reaches base.Close.
        /// </summary>
        public override bool Close()
        {
            if (Time.unscaledTime <= time + 0.5f)
            {
                return true;
            }

            return base.Close();
        }

        private void OnLanguageClick(Language _language)
        {
            // Opens a picker preset to the current language; the picked value is written back
            // through OnLanguageSelected.
            LanguagePopup popup = MainSystem.ui.main.Popup.CreatePopup<LanguagePopup>();
            popup.OnSelectedEvent += OnLanguageSelected;
            popup.UpdateUI(_language);
        }

        private void OnLanguageSelected(Language _language)
        {
            language.Language = _language;
            language.UpdateUI();
        }

        public void OnJoinPrevClick()
        {
            // Steps backward through ClanInfo.joinList, wrapping from the first entry to the last.
            // If JoinType is absent, IndexOf gives -1, which decrements to -2 and also wraps to
            // the last entry.
            var index = Array.IndexOf(ClanInfo.joinList, JoinType);
            if (--index < 0)
            {
                index = ClanInfo.joinList.Length - 1;
            }

            JoinType = (JoinEnum)ClanInfo.joinList.GetValue(index);
        }

        public void OnJoinNextClick()
        {
            // Steps forward and wraps from the last entry to 0. If JoinType is absent, -1
            // increments to 0, the first entry.
            var index = Array.IndexOf(ClanInfo.joinList, JoinType);
            if (++index >= ClanInfo.joinList.Length)
            {
                index = 0;
            }

            JoinType = (JoinEnum)ClanInfo.joinList.GetValue(index);
        }

        public void OnTierPrevClick()
        {
            // Tier is first set to the decremented value and then overwritten at 0. For example,
            // from 1 the label briefly gets the no-limit text, then the max tier id replaces it.
            var tier = Tier - 1;
            Tier = tier;

            if (tier <= 0)
            {
                Tier = GameBridge.GetMaxTierId();
            }
        }

        public void OnTierNextClick()
        {
            // The same pattern upward: from the max tier the value becomes max+1, then resets to
            // 1.
            var tier = Tier + 1;
            Tier = tier;

            var maxTier = GameBridge.GetMaxTierId();
            if (tier > maxTier)
            {
                Tier = 1;
            }
        }

        public void OnCreateClick()
        {
            // The name checks run in order: empty, fewer than 2 characters, then more than 14
            // bytes as counted by the input control. Each failure shows its own alert and stops.
            var name = nameInput.value;

            if (string.IsNullOrEmpty(name))
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CLAN_MSG_FAIL_NAME_NOTHING", true);
                return;
            }

            if (name.Length < 2)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CLAN_MSG_FAIL_NAME_SHORT", true);
                return;
            }

            if (nameInput.GetByteCount(name) > 14)
            {
                MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CLAN_MSG_FAIL_NAME_LONG", true);
                return;
            }

            // The notice is clamped to 200 bytes before it is filtered.
            var notice = StringTable.ClampByteCountProc(noticeInput.value, 200);

            // The asynchronous steps nest. A nickname-filter match rejects the name; otherwise the
            // gold cost is checked, then the notice is filtered and its output is sent with the
            // create request.
            FilteringManager.CheckNick(this, name,
                (bool _isMatched) =>
                {
                    if (_isMatched)
                    {
                        MainSystem.ui.main.Popup.CreatePopup(AlertEnum.OK, "CLAN_WEB_RESPONSE_ERROR_300", true);
                        return;
                    }
                    
                    MainSystem.user.IsPurchasable(ProductPriceEnum.Gold, GameBridge.Setting.CLAN_CREATION_CREDIT, () =>
                    {
                        // Unity's overloaded == treats a destroyed popup as null, so nothing is
                        // sent if the popup was closed during the purchase check.
                        if (this == null)
                        {
                            return;
                        }

                        // An unset (default) language is sent as "None". Tier 1 is sent as 0,
                        // meaning no limit, while for example Tier 3 sends 3.
                        var clanLanguageCode     = language.Language != default(Language) ? StringTable.GetLanguageCode(language.Language) : "None";
                        var joinTierLimit        = Tier > 1 ? Tier : 0;

                        FilteringManager.CheckChat(this, notice, (string _output) =>
                        {
                            WWWHelper.ClanCreate(name, (int)JoinType, 0, "NULL", _output, clanLanguageCode, joinTierLimit, OnClanCreateResponse);
                        });
                    });
                });
        }

        /// <summary>
        /// Skips the name and purchase checks, and sends both the chosen and the original language
        /// codes, each built the same way as in creation.
        /// </summary>
        public void OnModifyClick()
        {
            var clanLanguageCode = language.Language != default(Language) ? StringTable.GetLanguageCode(language.Language) : "None";
            var orgClanLanguageCode = orgLanguage != default(Language) ? StringTable.GetLanguageCode(orgLanguage) : "None";
            var joinTierLimit = Tier > 1 ? Tier : 0;
            var notice = StringTable.ClampByteCountProc(noticeInput.value, 200);

            FilteringManager.CheckChat(this, notice, (string _output) =>
            {
                // 클랜 정보 변경 요청
                WWWHelper.ClanInfoModify((int)JoinType, 0, "NULL", _output, clanLanguageCode, orgClanLanguageCode, joinTierLimit,
                    OnClanModifyResponse);
            });
        }

        /// <summary>
        /// On failure, the error popup's result is returned and the popup stays open. On success,
        /// the user's clan info is replaced and a current Clan screen refetches clan info before
        /// this popup closes.
        /// </summary>
        private bool OnClanModifyResponse(ClanInfoModify _response)
        {
            if (!WWWError.IsSuccess(_response))
            {
                return MainSystem.clanClient.ShowErrorPopup(_response);
            }

            MainSystem.user.UpdateClanInfo(_response.clan_info);

            var clanMainUI = MainSystem.ui.current as Clan;
            if (clanMainUI != null)
            {
                clanMainUI.GetClanInfoProc();
            }

            Close();

            return true;
        }

        private bool OnClanCreateResponse(ClanCreate _response)
        {
            if (!WWWError.IsSuccess(_response))
            {
                return MainSystem.clanClient.ShowErrorPopup(_response);
            }

            // Gold and cash are read before ApplyResource so the log can record the amounts before
            // and after the creation cost.
            var prevGold = MainSystem.user.Gold;
            var prevCash = MainSystem.user.Cash;

            // Stores the clan id, name, chat server endpoint, hash and timestamp, and sets grade
            // 0; HasClan is set afterwards.
            MainSystem.user.ClanId = _response.clan_info.clan_no;
            MainSystem.user.ClanName = _response.clan_info.ClanName;
            MainSystem.user.ClanServerIP = _response.clan.server_domain;
            MainSystem.user.ClanServerPort = _response.clan.server_port;
            MainSystem.user.ClanChatHash = _response.clan.chatting_hash;
            MainSystem.user.ClanTimestamp = _response.clan.timestamp;
            MainSystem.user.ApplyResource(_response, 0, 0, 0);
            MainSystem.user.ClanGrade = 0;
            NMLogSender.ClanCreate(MainSystem.user.ClanId, prevGold, MainSystem.user.Gold, prevCash, MainSystem.user.Cash);
            MainSystem.clanClient.HasClan = true;

            // After creation, a current Clan screen requests clan chat rather than clan info.
            var clanMainUI = MainSystem.ui.current as Clan;
            if (clanMainUI != null)
            {
                clanMainUI.GetClanChatProc();
            }

            Close();

            return true;
        }
    }
}
