/*
 * Replays version-11 load-level and user-info records. Each method pulls fields from the loader in
 * recorded order, re-emits them through packetData between Begin and End stamped with occurTime,
 * and then applies them to game state. Parse_LoadLevel pushes mode, level id and stage id into
 * MainSystem.level. LoadUserInfo decodes one serialized match-user record and registers the player
 * with UnitManager and MainSystem unless they are already known.
 */
using UnityEngine;

public class ReplayDataParser_V11 : ReplayDataParser_V9
{
    public override bool Parse_LoadLevel(int occurTime)
    {
        // The three reads must stay in this order because each loader read consumes the next
        // value; stage id is the third.
        int levelId = loader.ReadData_Integer();
        int mode = loader.ReadData_Integer();
        int stageId = loader.ReadData_Integer();

        eMatchMode matchMode = (eMatchMode)mode;
        // Both match modes are replayed as a 1-vs-1 battle, and the remapped value goes into both
        // the packet and MainSystem.level, so the two agree.
        if (matchMode == eMatchMode.MentalManagement || matchMode == eMatchMode.MatchingDelayAi)
		{
            mode = (int)BattleEnum.On_1vs1;
		}

        packetData.Begin(IngamePacketData.DataType.LoadLevel, occurTime);
        packetData.AddData(levelId);
        packetData.AddData(mode);
        packetData.AddData(stageId);
        packetData.End();

        MainSystem.level.SetMode((BattleEnum)mode);
        MainSystem.level.SetId(levelId);
        MainSystem.level.SetStageId(stageId);
        return true;
    }

    protected override bool LoadUserInfo(int occurTime)
    {
        PktMatchUserInfo match_info = new PktMatchUserInfo();
        // The whole user record arrives as one serialized message, the counterpart of the
        // grmar.Write call in ReplayDataRecorder_V1.Record_UserInfo_byClient.
        grmar.Read(loader.DataMessge, out match_info);

        packetData.Begin(IngamePacketData.DataType.UserInfo, occurTime);
        packetData.AddData(match_info.usn);

        // Team comes from the first deck value divided by 100000. For example, 100523 / 100000 = 1
        // gives team 1, while 200017, or an empty deck, gives 2. A faction of exactly 1 or 2
        // overrides this for type.
        TeamType team_type = (TeamType)((match_info.deckinfo.Count > 0 && (match_info.deckinfo[0] / 100000) == 1) ? 1 : 2);
        TeamType type = (match_info.faction == 1 || match_info.faction == 2) ? ((TeamType)match_info.faction) : ((TeamType)team_type);

        // The packet carries the deck-derived team here and the faction-aware type at the end, so
        // both values are kept in the replay.
        packetData.AddData((int)team_type);
        packetData.AddData(match_info.leaderCard);
        packetData.AddData(match_info.foil_id);
        packetData.AddData(match_info.deckinfo.Count);
        for (int i = 0; i < match_info.deckinfo.Count; ++i)
        {
            packetData.AddData(match_info.deckinfo[i]);
        }

        packetData.AddData(match_info.slot_idx);
        packetData.AddData(match_info.ladder_rank);

        string nickname = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(match_info.nick));
        packetData.AddData(nickname);
        packetData.AddData(match_info.ai_id);
        packetData.AddData(match_info.level);

        string clanName = WWWHelper.UrlDecode(match_info.clanName);
        packetData.AddData(clanName);
        packetData.AddData(match_info.clanNo);
        // ladder_rank is added a second time here, after clanNo, with the faction-aware type last;
        // this order is the packet layout.
        packetData.AddData(match_info.ladder_rank);
        packetData.AddData((int)type);

        packetData.End();

        // A new PlayerData is created only for a usn that UnitManager does not know yet, so
        // repeated user-info records leave the first registration unchanged.
        if (UnitManager.GetPlayerData(match_info.usn) == null)
        {
            PlayerData player_data = new PlayerData();
            player_data.usn = match_info.usn;
            player_data.team = type;
            if (match_info.deckinfo.Count > 0)
                player_data.SetHeroID(match_info.deckinfo[0], false);
            player_data.slotIndex = match_info.slot_idx;
            if (match_info.level > 0)
                player_data.accountLevel = match_info.level;
            player_data.isEscaped = false;
            player_data.nickname = nickname;
            player_data.eraSkillId = Util.GetEraSkillId(match_info.deckinfo.ToArray());
            // A positive ai_id marks an AI player, which takes the local user's current ranking
            // point rather than the recorded ladder rank.
            if (match_info.ai_id > 0)
            {
                player_data.ladder_rank = MainSystem.user.CurrentRankingPoint;
                player_data.ai = true;
            }

            UnitManager.AddPlayerData(player_data);

            MatchUserData? userData = null;
            // Match user data is added only when MainSystem has none for this usn. It is built
            // from the same decoded nickname, faction-aware type and clan name used above.
            if (MainSystem.GetMatchUserData(player_data.usn, out userData) != true)
            {
                PktMatchUserSimpleInfo match_sinfo = new PktMatchUserSimpleInfo();
                match_sinfo.usn = player_data.usn;
                if (match_info.deckinfo.Count > 0)
                    match_sinfo.leaderCardId = match_info.deckinfo[0];
                match_sinfo.foilID = (int)match_info.foil_id;
                match_sinfo.nick = nickname;
                match_sinfo.faction = (int)type;
                match_sinfo.tierCode = match_info.tierCode;
                match_sinfo.clanNo = match_info.clanNo;
                match_sinfo.clanMemberGrade = (int)0;
                for (int i = 0; i < match_info.deckinfo.Count; ++i)
                    match_sinfo.deckinfo.Add(match_info.deckinfo[i]);
                match_sinfo.clanName = clanName;
                match_sinfo.ladder_rank = match_info.ladder_rank;
                MainSystem.AddMatchUser(new MatchUserData(match_sinfo));
            }
        }

        return true;
    }
}
