/*
 * Holds one clan's listing data, filled either from a server clan-list entry or by copying another
 * ClanInfo, and reset by Clear to the same values the default constructor sets. Its properties
 * turn the raw fields into display text through StringTable, while the static JoinType maps a join
 * mode to its label.
 */
using System;
using DG.Tweening;
using DraveLio;
using UnityEngine;

namespace ClanUI
{
    /// <summary>
    /// 클랜 정보 관련 클래스
    /// </summary>
    public class ClanInfo
    {
        /// <summary>
        /// The three join modes, held as an Array of JoinEnum in APPROVE, IMMEDIATE, RESTRICT
        /// order.
        /// </summary>
        public static readonly Array joinList = new JoinEnum[] { JoinEnum.APPROVE, JoinEnum.IMMEDIATE, JoinEnum.RESTRICT };
        public int page;
        public long clanCode;
        public string clanName;
        public int clanLevel;
        public long clanExp;
        public long point;
        public JoinEnum joinType;
        public bool isAutoEntrust;
        public bool isDisperse;
        public long regTime;
        public string leaderName;
        public long leaderCode;
        public string emblem;
        public string notice;
        public int memberCount;
        public int minimumSpec;
        public int maxPersons;
        public int applicantCount;
        public bool isReqest;
        public DraveLio.Language language;
        /// <summary>
        /// Neither constructor, neither SetClanInfo overload nor Clear sets this field, so it keeps
        /// whatever was assigned directly.
        /// </summary>
        public long donationPointExpireTime = 0;

        /// <summary>
        /// 나라 플래그 스프라이트 이름
        /// </summary>
        public string ContryIconName
        {
            // Language None gives the sprite name "NONE"; any other language gives its language
            // code.
            get { return (language == DraveLio.Language.None) ? "NONE" : StringTable.GetLanguageCode(language); }
        }

        /// <summary>
        /// 나라
        /// </summary>
        public string LanguageType
        {
            get
            {
                var code = StringTable.GetLanguageCode(language);
                // None shows the all-languages text, and any other language shows the
                // clan-language name looked up by its code.
                return (language == DraveLio.Language.None) ? StringTable.Get("CLAN_LANGUAGE_ALL") : StringTable.GetClanLanguage(code);
            }
        }

        /// <summary>
        /// 인원
        /// </summary>
        public string Persons
        {
            get
            {
                return String.Format("{0} / {1}", memberCount, maxPersons);
            }
        }

        /// <summary>
        /// 회원 최소 레벨
        /// </summary>
        public string MinimumSpec
        {
            get
            {
                // Only values above 1 name a tier; 0, which the constructor and Clear set, and 1
                // both show the no-limit text.
                if (minimumSpec > 1)
                {
                    return StringTable.GetTierName(minimumSpec);
                }
                else
                {
                    return StringTable.Get("CLAN_MENU_JOIN_LIMIT_NOT");
                }
            }
        }

        /// <summary>
        /// 클랜 기본 생성자
        /// </summary>
        public ClanInfo()
        {
            // applicantCount and donationPointExpireTime are left at their field defaults of 0.
            this.page = 0;
            this.clanCode = 0;
            this.clanName = string.Empty;
            this.clanLevel = 0;
            this.clanExp = 0;
            this.point = 0;
            this.minimumSpec = 0;
            this.maxPersons = 0;
            this.joinType = JoinEnum.APPROVE;
            this.isAutoEntrust = false;
            this.isDisperse = false;
            this.leaderName = string.Empty;
            this.leaderCode = 0;
            this.regTime = 0;
            this.emblem = string.Empty;
            this.notice = string.Empty;
            this.language = DraveLio.Language.None;
            this.memberCount = 0;
            this.isReqest = false;
        }

        /// <summary>
        /// 클랜 생성자
        /// </summary>
        /// <param name="data"></param>
        public ClanInfo(WWWResponse.ClanList.ClanInfo data, bool isReqest)
        {
            // page keeps its default 0, because the server-data overload of SetClanInfo does not
            // touch it.
            SetClanInfo(data, isReqest);
        }

        /// <summary>
        /// 클랜 복사 생성자
        /// </summary>
        /// <param name="data"></param>
        public ClanInfo(ClanInfo original)
        {
            // The copy goes through SetClanInfo, so page is reset to 0 and applicantCount and
            // donationPointExpireTime are not copied.
            SetClanInfo(original);
        }

        /// <summary>
        /// 가입 방식
        /// </summary>
        public static string JoinType(JoinEnum joinType)
        {
            // Only APPROVE and IMMEDIATE have their own labels; RESTRICT and any other value fall
            // to the unable-to-join text.
            switch (joinType)
            {
                case JoinEnum.APPROVE: return StringTable.Get("CLAN_MENU_JOIN_WAY_APPROVAL");
                case JoinEnum.IMMEDIATE: return StringTable.Get("CLAN_MENU_JOIN_WAY_NOW");
                default: return StringTable.Get("CLAN_MENU_JOIN_WAY_UNABLE");
            }
        }

        /// <summary>
        /// 클랜 정보 설정
        /// </summary>
        /// <param name="original">원본</param>
        public void SetClanInfo(ClanInfo original)
        {
            // page is reset to 0 rather than copied from the source.
            this.page = 0;
            this.clanCode = original.clanCode;
            this.clanName = original.clanName;
            this.clanLevel = original.clanLevel;
            this.clanExp = original.clanExp;
            this.point = original.point;
            this.minimumSpec = original.minimumSpec;
            this.maxPersons = original.maxPersons;
            this.joinType = original.joinType;
            this.isAutoEntrust = original.isAutoEntrust;
            this.isDisperse = original.isDisperse;
            this.leaderName = original.leaderName;
            this.leaderCode = original.leaderCode;
            this.regTime = original.regTime;
            this.emblem = original.emblem;
            this.notice = original.notice;
            this.language = original.language;
            this.memberCount = original.memberCount;
            this.isReqest = original.isReqest;
        }

        /// <summary>
        /// 클랜 정보 설정
        /// </summary>
        /// <param name="data">길드 정보</param>
        public void SetClanInfo(WWWResponse.ClanList.ClanInfo data, bool isReqest = false)
        {
            this.clanCode = data.clan_no;
            this.clanName = data.ClanName;
            this.clanLevel = data.level;
            this.clanExp = data.exp;
            this.point = data.point;
            this.minimumSpec = data.limit_tier;
            this.maxPersons = data.max_user;
            // The server number is cast straight to JoinEnum, so its values must line up with the
            // enum's.
            this.joinType = (JoinEnum)data.auto_join_yn;
            // Only 1 counts as true here and for state below; any other value gives false.
            this.isAutoEntrust = (data.auto_entrust_yn == 1) ? true : false;
            this.isDisperse = (data.state == 1) ? true : false;
            this.leaderName = data.Nick;
            this.leaderCode = data.master_user_no;
            this.regTime = data.reg_time;
            this.emblem = data.Emblem;
            this.notice = data.Notice;
            // The language is derived from the server country code rather than stored directly.
            this.language = StringTable.GetCodeToLanguage(data.CountryCode);
            this.memberCount = data.member_count;
            this.isReqest = isReqest;
        }

        /// <summary>
        /// 리셋
        /// </summary>
        public void Clear()
        {
            this.page = 0;
            this.clanCode = 0;
            this.clanName = string.Empty;
            this.clanLevel = 0;
            this.clanExp = 0;
            this.point = 0;
            this.minimumSpec = 0;
            this.maxPersons = 0;
            this.joinType = JoinEnum.APPROVE;
            this.isAutoEntrust = false;
            this.isDisperse = false;
            this.leaderName = string.Empty;
            this.leaderCode = 0;
            this.regTime = 0;
            this.emblem = string.Empty;
            this.notice = string.Empty;
            this.language = DraveLio.Language.None;
            this.memberCount = 0;
            this.isReqest = false;
        }
    }
}
