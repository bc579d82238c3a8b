/*
 * Holds the client-side state of the player's clan: its ID, battle server details, lists of
 * members, chat, donations, battles and replays, and the UI page to open. The constructor
 * allocates every collection, so callers can add to them without null checks. Data about the last
 * card donation request is kept in DraveLioDK under fixed keys. SetLastDonationData writes it,
 * ClearLastDonation erases it, and LastDonationID reads it back, dropping the entry once it
 * belongs to another clan or has expired. Clear resets the object when the player leaves a clan,
 * while ClearHistory only empties the session lists and refreshes the visible clan UI.
 */
using System.Collections.Generic;

public class ClanData
{
    public NmInt64 clanId = new NmInt64(0L);
    private int applicantCount;
    public int mission_reward;
    public string chattingHash;
    public string battleHash;

    public string battleTimestamp;
    public long battleKey;
    public int battleTeam;
    public string serverIP;
    public int serverPort;

    public long clanTimestamp;
    public long lastUpdateTime;
    public bool isInitialized;
    public ClanUI.ClanUIPage page = ClanUI.ClanUIPage.ClanChat;
    public ClanUI.ClanInfo clanInfo;
    public Dictionary<long, ClanUI.ClanContribution> contribution;

    public List<ClanUI.ClanMemberInfo> clanMembers;
    public List<ClanUI.ClanChatInfo> chatHistory;
    public List<ClanUI.ClanChatInfo> donationHistory;
    public List<ClanUI.GeneralBattleMember> generalBattleMemberList;

    public NmInt clanGrade = new NmInt(-1);
    public List<ClanUI.ClanBattleInfo> clanBattleList;

    public List<ClanUI.ClanDonationInfo> donationList;
    public DonationInfo donationInfo = new DonationInfo();
    /// <summary>
    /// Returns the stored card ID of the last donation request, or 0. A nonzero ID is kept only
    /// while the stored clan ID equals this clan's ID and the server time has not passed the stored
    /// timestamp. Otherwise the clan ID, timestamp and ID keys are zeroed, so later reads also give
    /// 0. Example: stored timestamp 1000, server time 1001, so the entry is wiped and 0 is
    /// returned.
    /// </summary>
    public int LastDonationID
    {
        get
        {
            int lastDonationId = DraveLioDK.GetInt("LAST_DONATION_ID");
            if (lastDonationId != 0)
            {
                if (DraveLioDK.GetLong("Clan_Id") != clanId || (TimerManager.currServerTime > DraveLioDK.GetLong("LAST_DONATION_TIMESTAMP")))
                {
                    DraveLioDK.SetLong("Clan_Id", 0);
                    DraveLioDK.SetLong("LAST_DONATION_TIMESTAMP", 0);
                    DraveLioDK.SetInt("LAST_DONATION_ID", 0);
                    DraveLioDK.SetLong("LAST_DONATION_TIMESTAMP", 0);

                    lastDonationId = 0;
                }
            }
            return lastDonationId;
        }
    }
    /// <summary>
    /// Read straight from storage with no clan or expiry check, so it can still hold a value after
    /// LastDonationID has dropped to 0.
    /// </summary>
    public int LastDonationMaximum
    {
        get
        {
            return DraveLioDK.GetInt("LAST_DONATION_MAXIMUM");
        }
    }
    public List<PktCardDonorInfo> donorInfoList;
    public List<ClanUI.ClanReplayInfo> replayList;
    public ClanUI.ClanBattleInfo waitBattleInfo;

    public int connectedCount;

    public long waitBattleStartTime;

    public long clanJoinTime;

    public int clanChatCount;

    public bool isShowMyFriendshipBattle = false; //클랜 우호전 시작 시 팝업 띄워줘야하는지 체크
    public ClanData()
    {
        clanInfo = new ClanUI.ClanInfo();

        clanMembers = new List<ClanUI.ClanMemberInfo>();
        chatHistory = new List<ClanUI.ClanChatInfo>();
        donationHistory = new List<ClanUI.ClanChatInfo>();
        clanBattleList = new List<ClanUI.ClanBattleInfo>();
        donationList = new List<ClanUI.ClanDonationInfo>();
        contribution = new Dictionary<long, ClanUI.ClanContribution>();
        replayList = new List<ClanUI.ClanReplayInfo>();
        generalBattleMemberList = new List<ClanUI.GeneralBattleMember>();

        clanChatCount = 0;
    }

    /// <summary>
    /// Stores the request under the current clanId so that LastDonationID can tell whether it still
    /// applies. initTimestamp becomes the moment that getter compares with server time.
    /// </summary>
    public void SetLastDonationData(PktCardDonationInfo info)
    {
        DraveLioDK.SetLong("Clan_Id", clanId);
        DraveLioDK.SetInt("LAST_DONATION_ID", info.cardId);
        DraveLioDK.SetLong("LAST_DONATION_TIMESTAMP", info.initTimestamp);
        DraveLioDK.SetInt("LAST_DONATION_MAXIMUM", info.maxCard);
    }

    /// <summary>
    /// Zeroes all four stored donation keys, including the maximum, which the expiry path in
    /// LastDonationID leaves as it is.
    /// </summary>
    public void ClearLastDonation()
    {
        DraveLioDK.SetLong("Clan_Id", 0);
        DraveLioDK.SetInt("LAST_DONATION_ID", 0);
        DraveLioDK.SetLong("LAST_DONATION_TIMESTAMP", 0);
        DraveLioDK.SetInt("LAST_DONATION_MAXIMUM", 0);
    }

    /// <summary>
    /// Resets everything tied to membership: the lists, donation info, clanId and the user's clan
    /// name, and it marks the clan client as having no clan. The menu tooltip is refreshed only if
    /// the main menu exists.
    /// </summary>
    public void Clear()
    {
        isInitialized = false;
        clanInfo.Clear();

        clanMembers.Clear();
        chatHistory.Clear();
        donationHistory.Clear();
        clanBattleList.Clear();
        donationList.Clear();

        donationInfo.Clear();

        contribution.Clear();
        replayList.Clear();

        waitBattleInfo = null;

        if (MainSystem.ui.main.Menu != null)
        {
            MainSystem.ui.main.Menu.ShowClanTooltip();
        }

        clanChatCount = 0;

        clanId.Value = 0;

        MainSystem.user.ClanName = string.Empty;

        MainSystem.clanClient.HasClan = false;
    }

    /// <summary>
    /// Empties the chat, donation, battle, replay and member-battle lists but keeps clan identity,
    /// members and contribution. The chat UI is redrawn only when the clan screen is current and on
    /// its chat page.
    /// </summary>
    public void ClearHistory()
    {
        waitBattleInfo = null;
        chatHistory.Clear();
        donationHistory.Clear();
        clanBattleList.Clear();
        generalBattleMemberList.Clear();
        donationList.Clear();
        replayList.Clear();
        clanChatCount = 0;

        ClanUI.Clan clan = MainSystem.ui.current as ClanUI.Clan;
        if (clan != null && clan.CurrentPage == ClanUI.ClanUIPage.ClanChat)
        {
            clan.clanChat.UpdateUI();
        }

        if (MainSystem.ui.main.Menu != null)
        {
            MainSystem.ui.main.Menu.ShowClanTooltip();
        }
    }
}
