/*
 * Turns a recorded match replay into in-game packet records. ReplayDataLoader reads the whole
 * input, optionally decrypts it with Rijndael in CBC mode and then inflates it, and wraps the
 * bytes in a Proud Message. It then walks that message as a sequence of records, each a type byte
 * followed by an integer. The Version record picks a concrete ReplayDataParserImpl subclass, and
 * every later record is dispatched to the matching Parse_ method, which reads its fields through
 * the loader's ReadData_ helpers and appends them to the shared IngamePacketData. Parsers also
 * write back to the loader (start and end times, a GameOver summary in exData) and register
 * players in UnitManager and MainSystem.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Nettention.Proud;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

/// <summary>
/// Base for the version-specific record parsers. LoadData calls each Parse_ method after the record
/// header has been consumed; the method must read exactly that record's fields and returns false to
/// make the whole load fail. The integer passed as occurTime is the one read right after the
/// record's type byte.
/// </summary>
public abstract class ReplayDataParserImpl
{
    /// <summary>
    /// Loader whose message the parser reads from and whose times and exData it sets.
    /// </summary>
    protected ReplayDataLoader loader;
    /// <summary>
    /// Same IngamePacketData the loader was built with; parsers append records to it between Begin
    /// and End calls.
    /// </summary>
    protected IngamePacketData packetData = null;
    /// <summary>
    /// Set after the first LevelResourceData record, so later ones are read but not recorded.
    /// LoadData creates a new parser for each Version record, so the flag starts false for every
    /// load.
    /// </summary>
    protected bool loadedLevelResPacket = false;

    public abstract bool Parse_UserInfo(int occurTime);
    public abstract bool Parse_LoadLevel(int occurTime);
    public abstract bool Parse_DemoStartGame(int occurTime);
    public abstract bool Parse_AiCreateEntity(int occurTime);
    public abstract bool Parse_AiUpdateEntity(int occurTime);
    public abstract bool Parse_AiDestroyEntity(int occurTime);
    public abstract bool Parse_LevelResourceData(int occurTime);
    public abstract bool Parse_GameOver(int occurTime);
    public abstract bool Parse_PingAlarm(int occurTime);
    public abstract bool Parse_EmotionAlarm(int occurTime);
    public abstract bool Parse_GlobalInfo(int occurTime);
    public abstract bool Parse_UserInfo_byClient(int occurTime);
    public abstract bool Parse_GameOver_byClient(int occurTime);

    protected abstract bool LoadUserInfo(int occurTime);
    
    /// <summary>
    /// Must run before any Parse_ method, since they all dereference loader and packetData;
    /// LoadData calls it right after choosing the parser. It always returns true.
    /// </summary>
    public bool Init(ReplayDataLoader _loader, IngamePacketData _packetData)
    {
        loader = _loader;
        packetData = _packetData;
        return true;
    }
}

/// <summary>
/// Implements each record layout by reading fields in a fixed order and re-emitting them, mostly
/// unchanged, as one packet per record.
/// </summary>
public class ReplayDataParser_V1 : ReplayDataParserImpl
{
    /// <summary>
    /// Shape of the GameOver JSON payload, filled by UnityEngine.JsonUtility, which maps public
    /// fields by name, so renaming a field breaks the match with the recorded JSON.
    /// </summary>
    [Serializable]
    public class ReplayGameOverData
    {
        [Serializable]
        public struct GameOverData
        {
            /// <summary>
            /// Kept as a string to match the JSON; numeric access goes through GetUsn.
            /// </summary>
            public string usn;
            public int elo;
            public int leader_card;
            public int leader_die;
            public int enemy_kill_leader;
            public int enemy_broken_tower;
            public int enemy_broken_nexus;
            
            public int tier_code;
            public int card_0;
            public int card_1;
            public int card_2;
            public int card_3;
            public int card_4;
            public int card_5;
            public int card_6;
            public int card_7;

            /// <summary>
            /// Uses long.Parse, so a missing or non-numeric value throws; for example "12345" gives
            /// 12345. Inside LoadData that exception ends the load with false.
            /// </summary>
            public long GetUsn
            {
                get
                {
                    return long.Parse(usn);
                }
            }
        }

        public int win_faction;
        public string play_time;
        public int dark_enemy_kill_leader;
        public int dark_enemy_broken_tower;
        public int dark_enemy_kill_squad;
        public int light_enemy_kill_leader;
        public int light_enemy_broken_tower;
        public int light_enemy_kill_squad;

        /// <summary>
        /// Parse_GameOver always writes dark users before light users, both in the packet and in
        /// exData.
        /// </summary>
        public GameOverData[] user_dark;
        public GameOverData[] user_light;

        /// <summary>
        /// ulong.Parse of play_time, which throws on null, non-numeric or negative text.
        /// </summary>
        public ulong GetPlayTime
        {
            get { return ulong.Parse(play_time); }
        }
    };

    public override bool Parse_UserInfo(int occurTime)
    {
        // The record holds a count followed by that many PktMatchUserInfo entries. Each entry
        // takes at least one byte, so a count larger than the bytes left in the message cannot be
        // valid and is rejected before any entry is read.
        int userCount = loader.ReadData_Integer();
        if (userCount > loader.DataMessge.Length - loader.DataMessge.ReadOffset)
        {
            return false;
        }
        for (int i = 0; i < userCount; ++ i)
        {
            // Stops at the first failing entry; entries already added stay in packetData and in
            // the player registries.
            if (LoadUserInfo(occurTime) == false) return false;
        }
        return true;
    }

    public override bool Parse_LoadLevel(int occurTime)
    {
        // Re-emits the single level preload integer as a LoadLevel packet.
        int levelPreLoad = loader.ReadData_Integer();
        packetData.Begin(IngamePacketData.DataType.LoadLevel, occurTime);
        packetData.AddData(levelPreLoad);
        packetData.End();
        return true;
    }

    public override bool Parse_DemoStartGame(int occurTime)
    {
        // The start time is taken from occurTime before the seed is read; TotalGamePlayTime later
        // subtracts it from the GameOver time.
        loader.SetGameStartTime(occurTime);
        
        float randomSeed = loader.ReadData_Float();
        packetData.Begin(IngamePacketData.DataType.DemoStartGame, occurTime);
        packetData.AddData(randomSeed);
        packetData.End();
        return true;
    }

    public override bool Parse_AiCreateEntity(int occurTime)
    {
        // Field order must match the writer: four integers, then seven floats (position, forward
        // vector, health). The packet repeats them in the same order.
        int entityNo = loader.ReadData_Integer();
        int uniqNo = loader.ReadData_Integer();
        int deckIndex = loader.ReadData_Integer();
        int archerySlot = loader.ReadData_Integer();

        float x = loader.ReadData_Float();
        float y = loader.ReadData_Float();
        float z = loader.ReadData_Float();
        float forwardx = loader.ReadData_Float();
        float forwardy = loader.ReadData_Float();
        float forwardz = loader.ReadData_Float();
        float health = loader.ReadData_Float();

        packetData.Begin(IngamePacketData.DataType.AiCreateEntity, occurTime);
        packetData.AddData(entityNo);
        packetData.AddData(uniqNo);
        packetData.AddData(deckIndex);
        packetData.AddData(archerySlot);
        packetData.AddData(x);
        packetData.AddData(y);
        packetData.AddData(z);
        packetData.AddData(forwardx);
        packetData.AddData(forwardy);
        packetData.AddData(forwardz);
        packetData.AddData(health);
        packetData.End();

        return true;
    }

    public override bool Parse_AiUpdateEntity(int occurTime)
    {
        int entityNo = loader.ReadData_Integer();
        int uniqNo = loader.ReadData_Integer();
        // Length prefix of the opaque update payload; ReadData_ByteArray rejects a negative size
        // or one larger than the bytes remaining.
        int dataSize = loader.ReadData_Integer();
        
        ByteArray byteArray = loader.ReadData_ByteArray(dataSize);

        packetData.Begin(IngamePacketData.DataType.AiUpdateEntity, occurTime);
        packetData.AddData(entityNo);
        packetData.AddData(uniqNo);
        packetData.AddData(byteArray);
        packetData.End();
        return true;
    }

    public override bool Parse_AiDestroyEntity(int occurTime)
    {
        int entityNo = loader.ReadData_Integer();

        packetData.Begin(IngamePacketData.DataType.AiDestroyEntity, occurTime);
        packetData.AddData(entityNo);
        packetData.End();
        return true;
    }

    public override bool Parse_LevelResourceData(int occurTime)
    {
        // Only the first LevelResourceData record becomes a packet. Later ones still have every
        // field read so that the cursor lands on the next record header, but nothing is added;
        // with objectCount 3, each call reads 3 times 7 values either way.
        if (loadedLevelResPacket == false)
        {
            packetData.Begin(IngamePacketData.DataType.LevelResourceData, occurTime);
        }
        // The seed is read only to move past it; it is not stored.
        long levelSeed = loader.ReadData_BigInteger();
        int objectCount = loader.ReadData_Integer();
        if (loadedLevelResPacket == false)
        {
            packetData.AddData(objectCount);
        }

        for (int i = 0; i < objectCount; ++i)
        {
            int objectType = loader.ReadData_Integer();
            int objectID = loader.ReadData_Integer();
            int uniqID = loader.ReadData_Integer();
            float x = loader.ReadData_Float();
            float y = loader.ReadData_Float();
            float z = loader.ReadData_Float();
            float degree = loader.ReadData_Float();

            if (loadedLevelResPacket == false)
            {
                packetData.AddData(objectType);
                packetData.AddData(objectID);
                packetData.AddData(uniqID);
                packetData.AddData(x);
                packetData.AddData(y);
                packetData.AddData(z);
                packetData.AddData(degree);
            }
        }

        if (loadedLevelResPacket == false)
        {
            packetData.End();
        }

        // Set even when the record had zero objects, so any later record is skipped as well.
        loadedLevelResPacket = true;
        return true;
    }

    public override bool Parse_GameOver(int occurTime)
    {
        // The payload is a byte length followed by UTF-16 JSON; for example a length of 40 yields
        // 20 characters.
        int dataSize = loader.ReadData_Integer();
        string jsonData = loader.ReadData_UnicodeString(dataSize);

        // Both user_dark and user_light are dereferenced below, so the JSON must contain both
        // arrays.
        ReplayGameOverData replayData = UnityEngine.JsonUtility.FromJson<ReplayDataParser_V1.ReplayGameOverData>(jsonData);
        packetData.Begin(IngamePacketData.DataType.GameOver, occurTime);
        packetData.AddData(replayData.win_faction);

        // Packet layout: win_faction, total user count, then six values per user, dark before
        // light. For example, 2 dark and 3 light users give a count of 5 followed by 30 values.
        int userSize = replayData.user_dark.Length + replayData.user_light.Length;
        packetData.AddData(userSize);

        for (int i = 0; i < replayData.user_dark.Length; i++)
        {
            long usn = replayData.user_dark[i].GetUsn;
            packetData.AddData(usn);

            int leader_card = replayData.user_dark[i].leader_card;
            packetData.AddData(leader_card);

            int total_enemy_kill_leader = replayData.user_dark[i].enemy_kill_leader;
            packetData.AddData(total_enemy_kill_leader);

            int total_enemy_broken_tower = replayData.user_dark[i].enemy_broken_tower;
            packetData.AddData(total_enemy_broken_tower);

            int leader_die = replayData.user_dark[i].leader_die;
            packetData.AddData(leader_die);

            int total_enemy_broken_nexus = replayData.user_dark[i].enemy_broken_nexus;
            packetData.AddData(total_enemy_broken_nexus);
        }

        for (int i = 0; i < replayData.user_light.Length; i++)
        {
            long usn = replayData.user_light[i].GetUsn;
            packetData.AddData(usn);

            int leader_card = replayData.user_light[i].leader_card;
            packetData.AddData(leader_card);

            int total_enemy_kill_leader = replayData.user_light[i].enemy_kill_leader;
            packetData.AddData(total_enemy_kill_leader);

            int total_enemy_broken_tower = replayData.user_light[i].enemy_broken_tower;
            packetData.AddData(total_enemy_broken_tower);

            int leader_die = replayData.user_light[i].leader_die;
            packetData.AddData(leader_die);

            int total_enemy_broken_nexus = replayData.user_light[i].enemy_broken_nexus;
            packetData.AddData(total_enemy_broken_nexus);
        }

        packetData.End();
        // The end time comes from this record's occurTime, so TotalGamePlayTime is meaningful only
        // after both DemoStartGame and GameOver have been parsed.
        loader.SetGameEndTime(occurTime);

        // exData is replaced on every GameOver record. It keeps the fuller per-user data (elo,
        // tier, cards) that the packet leaves out, for lookup through ExData.FindUserData.
        loader.exData = new ReplayDataLoader.ExData();
        loader.exData.userData_Dark = new ReplayDataLoader.ExData.UserData[replayData.user_dark.Length];
        loader.exData.userData_Light = new ReplayDataLoader.ExData.UserData[replayData.user_light.Length];

        loader.exData.win_faction = replayData.win_faction;

        loader.exData.dark_enemy_kill_leader = replayData.dark_enemy_kill_leader;
        loader.exData.dark_enemy_broken_tower = replayData.dark_enemy_broken_tower;
        loader.exData.dark_enemy_kill_squad = replayData.dark_enemy_kill_squad;

        loader.exData.light_enemy_kill_leader = replayData.light_enemy_kill_leader;
        loader.exData.light_enemy_broken_tower = replayData.light_enemy_broken_tower;
        loader.exData.light_enemy_kill_squad = replayData.light_enemy_kill_squad;
        
        for (int i = 0; i < replayData.user_dark.Length; i++)
        {
            loader.exData.userData_Dark[i] = new ReplayDataLoader.ExData.UserData();

            loader.exData.userData_Dark[i].usn = replayData.user_dark[i].GetUsn;
            loader.exData.userData_Dark[i].elo = replayData.user_dark[i].elo;
            loader.exData.userData_Dark[i].tier_code = replayData.user_dark[i].tier_code;
            loader.exData.userData_Dark[i].enemy_kill_leader = replayData.user_dark[i].enemy_kill_leader;
            // The JSON's leader_die is stored under the name leader_death.
            loader.exData.userData_Dark[i].leader_death = replayData.user_dark[i].leader_die;
            loader.exData.userData_Dark[i].enemy_broken_tower = replayData.user_dark[i].enemy_broken_tower;
            loader.exData.userData_Dark[i].enemy_broken_nexus = replayData.user_dark[i].enemy_broken_nexus;

            loader.exData.userData_Dark[i].card_0 = replayData.user_dark[i].card_0;
            loader.exData.userData_Dark[i].card_1 = replayData.user_dark[i].card_1;
            loader.exData.userData_Dark[i].card_2 = replayData.user_dark[i].card_2;
            loader.exData.userData_Dark[i].card_3 = replayData.user_dark[i].card_3;
            loader.exData.userData_Dark[i].card_4 = replayData.user_dark[i].card_4;
            loader.exData.userData_Dark[i].card_5 = replayData.user_dark[i].card_5;
            loader.exData.userData_Dark[i].card_6 = replayData.user_dark[i].card_6;
            loader.exData.userData_Dark[i].card_7 = replayData.user_dark[i].card_7;
        }

        for (int i = 0; i < replayData.user_light.Length; i++)
        {
            loader.exData.userData_Light[i] = new ReplayDataLoader.ExData.UserData();

            loader.exData.userData_Light[i].usn = replayData.user_light[i].GetUsn;
            loader.exData.userData_Light[i].elo = replayData.user_light[i].elo;
            loader.exData.userData_Light[i].tier_code = replayData.user_light[i].tier_code;
            loader.exData.userData_Light[i].enemy_kill_leader = replayData.user_light[i].enemy_kill_leader;
            loader.exData.userData_Light[i].leader_death = replayData.user_light[i].leader_die;
            loader.exData.userData_Light[i].enemy_broken_tower = replayData.user_light[i].enemy_broken_tower;
            loader.exData.userData_Light[i].enemy_broken_nexus = replayData.user_light[i].enemy_broken_nexus;

            loader.exData.userData_Light[i].card_0 = replayData.user_light[i].card_0;
            loader.exData.userData_Light[i].card_1 = replayData.user_light[i].card_1;
            loader.exData.userData_Light[i].card_2 = replayData.user_light[i].card_2;
            loader.exData.userData_Light[i].card_3 = replayData.user_light[i].card_3;
            loader.exData.userData_Light[i].card_4 = replayData.user_light[i].card_4;
            loader.exData.userData_Light[i].card_5 = replayData.user_light[i].card_5;
            loader.exData.userData_Light[i].card_6 = replayData.user_light[i].card_6;
            loader.exData.userData_Light[i].card_7 = replayData.user_light[i].card_7;
        }

        return true;
    }

    public override bool Parse_PingAlarm(int occurTime)
    {
        // Fields are read and appended one at a time inside an open Begin. A failed read throws
        // before End, and LoadData then aborts the whole load.
        packetData.Begin(IngamePacketData.DataType.PingAlarm, occurTime);
        long entityBoxUSN = loader.ReadData_BigInteger();
        packetData.AddData(entityBoxUSN);
        int entityUniqNo = loader.ReadData_Integer();
        packetData.AddData(entityUniqNo);
        int markType = loader.ReadData_Integer();
        packetData.AddData(markType);
        float x = loader.ReadData_Float();
        packetData.AddData(x);
        float y = loader.ReadData_Float();
        packetData.AddData(y);
        float z = loader.ReadData_Float();
        packetData.AddData(z);
        packetData.End();
        return true;
    }

    public override bool Parse_EmotionAlarm(int occurTime)
    {
        // Same interleaved pattern as PingAlarm: an entity USN, then an emotion id.
        packetData.Begin(IngamePacketData.DataType.EmotionAlarm, occurTime);
        long entityBoxUSN = loader.ReadData_BigInteger();
        packetData.AddData(entityBoxUSN);

        int emotion = loader.ReadData_Integer();
        packetData.AddData(emotion);
        packetData.End();
        return true;
    }

    public override bool Parse_GlobalInfo(int occurTime)
    {
        // Produces no packet. The integers are read only to move the cursor to the next record
        // header, and every value is discarded.
        int actionCash = loader.ReadData_Integer();
        int actionCashTime = loader.ReadData_Integer();
        int actionCashTimeMax = loader.ReadData_Integer();

        int userCount = actionCash;
        for (int i = 0; i < userCount; ++i)
        {
            long usn = loader.ReadData_BigInteger();
            int cardCount = loader.ReadData_Integer();
            for (int k = 0; k < cardCount; ++k)
            {
                int cardId = loader.ReadData_Integer();
            }
        }
        return true;
    }

    public override bool Parse_UserInfo_byClient(int occurTime)
    {
        // A client-side user record holds exactly one entry with no count prefix, unlike
        // Parse_UserInfo.
        return LoadUserInfo(occurTime);
    }

    public override bool Parse_GameOver_byClient(int occurTime)
    {
        // Emits a packet with the same GameOver type as Parse_GameOver but a different layout:
        // result value, count, then usn and five integers per user. It sets the end time but
        // leaves exData untouched.
        packetData.Begin(IngamePacketData.DataType.GameOver, occurTime);
        int GameResultenum = loader.ReadData_Integer();
        packetData.AddData(GameResultenum);

        // A count of zero or less writes only the result and the count.
        int count = loader.ReadData_Integer();
        packetData.AddData(count);
        for (int i = 0; i < count; ++i)
        {
            long usn = loader.ReadData_BigInteger();
            packetData.AddData(usn);

            int CombatResult 			= loader.ReadData_Integer();
            packetData.AddData(CombatResult);

            int KillHero                = loader.ReadData_Integer();
            packetData.AddData(KillHero);

            int OccupationTower         = loader.ReadData_Integer();
            packetData.AddData(OccupationTower);

            int DyingCnt                = loader.ReadData_Integer();
            packetData.AddData(DyingCnt);

            int DamageToMainTower = loader.ReadData_Integer();
            packetData.AddData(DamageToMainTower);
        }
        packetData.End();
        
        loader.SetGameEndTime(occurTime);
        return true;
    }

    protected override bool LoadUserInfo(int occurTime)
    {
        // Reads one PktMatchUserInfo, emits a UserInfo packet, and registers the player the first
        // time its usn is seen.
        PktMatchUserInfo userInfo = new PktMatchUserInfo();
        Read(loader.DataMessge, out userInfo);

        packetData.Begin(IngamePacketData.DataType.UserInfo, occurTime);
        packetData.AddData(userInfo.usn);
        // The team comes from the first deck card: an id divided by 100000 that equals 1 means
        // Dark, and anything else, including an empty deck, means Light. For example, 100123 gives
        // 1 and Dark, while 200045 gives 2 and Light.
        TeamType assignedTeam = (TeamType)((userInfo.deckinfo.Count > 0 && (userInfo.deckinfo[0] / 100000) == 1) ? TeamType.Dark : TeamType.Light);
        // An explicit faction of 1 or 2 overrides the deck-derived team; any other value falls
        // back to it. The packet carries both, assignedTeam near the start and team at the end.
        TeamType team = (userInfo.faction == 1 || userInfo.faction == 2) ? (TeamType)userInfo.faction : assignedTeam;
        packetData.AddData((int)assignedTeam);
        packetData.AddData(userInfo.leaderCard);
        packetData.AddData(0u);
        packetData.AddData(userInfo.deckinfo.Count);
        for (int k = 0; k < userInfo.deckinfo.Count; ++k)
        {
            packetData.AddData(userInfo.deckinfo[k]);
        }
        packetData.AddData(userInfo.slot_idx);
        packetData.AddData(userInfo.ladder_rank);
        // The nick is URL-decoded and has its guest marker removed. The same string goes to the
        // packet, to PlayerData and to the match-user entry.
        string nickname = Util.NickName.WithoutGuestWord(WWWHelper.UrlDecode(userInfo.nick));
        packetData.AddData(nickname);
        packetData.AddData(userInfo.ai_id);
        packetData.AddData(userInfo.level);
        string clanName = WWWHelper.UrlDecode(userInfo.clanName);
        packetData.AddData(clanName);
        packetData.AddData(userInfo.clanNo);
        packetData.AddData(userInfo.ladder_rank);
        packetData.AddData((int)team);
        packetData.End();

        // LoadData clears UnitManager.PlayerDatas at the start of each load, so this check only
        // guards against the same usn appearing twice within one replay.
        if (UnitManager.GetPlayerData(userInfo.usn) == null)        // added only once !
        {
            PlayerData playerData = new PlayerData();
            playerData.usn = userInfo.usn;
            playerData.team = team;
            if (userInfo.deckinfo.Count > 0)
            {
                playerData.SetHeroID(userInfo.deckinfo[0], false);
            }
            playerData.slotIndex = userInfo.slot_idx;
            // A level of zero or less leaves PlayerData's default account level in place.
            if (userInfo.level > 0)
            {
                playerData.accountLevel = userInfo.level;
            }

            playerData.isEscaped = false;
            playerData.nickname = nickname;
            playerData.eraSkillId = Util.GetEraSkillId(userInfo.deckinfo.ToArray());
            if (userInfo.ai_id > 0)
            {
                playerData.ladder_rank = MainSystem.user.CurrentRankingPoint;                        // Ai_Bot의 경우 자신의 ladder_rank로 기록한다. (전용 필드가 없음)
                playerData.ai = true;
            }
            UnitManager.AddPlayerData(playerData);
            MatchUserData? matchUserData;
            // A match-user entry is created only when MainSystem has none for this usn. It is
            // built from the same decoded strings and team used above.
            if (MainSystem.GetMatchUserData(playerData.usn, out matchUserData) == false)
            {
                PktMatchUserSimpleInfo info = new PktMatchUserSimpleInfo();
                info.usn = playerData.usn;
                if (userInfo.deckinfo.Count > 0)
                {
                    info.leaderCardId = userInfo.deckinfo[0];
                }
                info.foilID = 0;
                info.nick = nickname;
                info.faction = (int)team;
                info.tierCode = userInfo.tierCode;
                info.clanNo = userInfo.clanNo;
                info.clanMemberGrade = 0;
                for (int k = 0; k < userInfo.deckinfo.Count; ++k)
                {
                    info.deckinfo.Add(userInfo.deckinfo[k]);
                }
                info.clanName = clanName;
                info.ladder_rank = userInfo.ladder_rank;
                MainSystem.AddMatchUser(new MatchUserData(info));
            }
        }

        return true;
    }
    
    /// <summary>
    /// Deserializes a PktMatchUserInfo field by field. The message carries no field names, so the
    /// read order must match the writer exactly.
    /// </summary>
    public static bool Read(Message __msg__, out PktMatchUserInfo __out__)
    {
        __out__ = new PktMatchUserInfo();
        return ReadRef(__msg__, __out__);
    }

    public static bool ReadRef(Message __msg__, PktMatchUserInfo __out__)
    {
        // Only usn, leaderCard, ai_id, clanNo and battleKey affect the result. A failure in one of
        // them sets false, but reading still continues through the remaining fields.
        bool __suc__ = true;

        if (!__msg__.Read(ref __out__.usn))
        {
            __suc__ = false;
        }
        
        __msg__.Read(ref __out__.elo);
        __msg__.Read(ref __out__.level);
        __msg__.Read(ref __out__.ladder_rank);

        if (!__msg__.Read(ref __out__.leaderCard))
        {
            __suc__ = false;
        }
        
        // The deck list is read through grmar.Read, and its result does not affect the return
        // value.
        grmar.Read(__msg__, out __out__.deckinfo);
        __msg__.Read(ref __out__.good_point);
        __msg__.Read(ref __out__.send_good);
        if (!__msg__.Read(ref __out__.ai_id))
        {
            __suc__ = false;
        }
        
        __msg__.Read(out __out__.nick);
        __msg__.Read(ref __out__.is_login);
        __msg__.Read(ref __out__.is_connected);
        __msg__.Read(ref __out__.is_loading);
        __msg__.Read(ref __out__.is_intro);
        __msg__.Read(ref __out__.is_leader_create);
        __msg__.Read(ref __out__.slot_idx);
        __msg__.Read(out __out__.clanName);
        if (!__msg__.Read(ref __out__.clanNo))
        {
            __suc__ = false;
        }

        if (!__msg__.Read(ref __out__.battleKey))
        {
            __suc__ = false;
        }

        __msg__.Read(ref __out__.tierCode);
        __msg__.Read(ref __out__.faction);
        __msg__.Read(ref __out__.deck_id);
        __msg__.Read(ref __out__.rematch_count);
        
        return __suc__;
    }
};

/// <summary>
/// Owns the decoded message and read cursor for one replay load. It exposes typed read helpers to
/// the parsers and holds the times and GameOver summary they report back.
/// </summary>
public class ReplayDataLoader
{ 
    /// <summary>
    /// Per-user and per-team totals taken from the GameOver JSON by Parse_GameOver.
    /// </summary>
    public class ExData
    {
        public class UserData
        {
            public long usn;
            public int elo;
            public int tier_code;
            public int enemy_kill_leader;
            public int leader_death;
            public int enemy_broken_tower;
            public int enemy_broken_nexus;

            public int card_0;
            public int card_1;
            public int card_2;
            public int card_3;
            public int card_4;
            public int card_5;
            public int card_6;
            public int card_7;
        };

        public int win_faction;

        public int dark_enemy_kill_leader;
        public int dark_enemy_broken_tower;
        public int dark_enemy_kill_squad;

        public int light_enemy_kill_leader;
        public int light_enemy_broken_tower;
        public int light_enemy_kill_squad;

        public UserData[] userData_Dark;
        public UserData[] userData_Light;

        /// <summary>
        /// Linear search of dark users, then light users, returning the first entry with a matching
        /// usn, or null if none matches. Both arrays must be set, as Parse_GameOver does when it
        /// builds this object.
        /// </summary>
        public UserData FindUserData(long usn)
        {
            for (int i = 0; i < userData_Dark.Length; i++)
            {
                if (userData_Dark[i].usn == usn)
                {
                    return userData_Dark[i];
                }
            }

            for (int i = 0; i < userData_Light.Length; i++)
            {
                if (userData_Light[i].usn == usn)
                {
                    return userData_Light[i];
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Set by LoadData and read by every ReadData_ helper. Its read offset is the single cursor the
    /// parsers share.
    /// </summary>
    private Message dataMessage = null;
    private IngamePacketData packetData = null;
    /// <summary>
    /// Replaced on each Version record; stays null until the first one is seen.
    /// </summary>
    private ReplayDataParserImpl dataParser = null;

    private int dataVersion = 0;
    private int gameStartTime = 0;
    private int gameEndTime = 0;

    /// <summary>
    /// Replaced whenever a parser builds a GameOver summary; stays null if none does.
    /// </summary>
    public ExData exData;

    public Message DataMessge { get { return this.dataMessage; } }
    public int DataVersion { get { return this.dataVersion; } }
    public int GameStartTime { get { return this.gameStartTime; } }
    public int GameEndTime { get { return this.gameEndTime; } }
    /// <summary>
    /// Difference of the two recorded occurTime values; for example, a start of 5000 and an end of
    /// 185000 give 180000.
    /// </summary>
    public int TotalGamePlayTime { get { return this.gameEndTime - this.gameStartTime; } }

    public ReplayDataLoader(IngamePacketData _packetData)
    {
        // The packet buffer is fixed for the loader's lifetime, and each Version record hands it
        // to the newly created parser.
        packetData = _packetData;
    }

    public void SetGameStartTime(int value)
    {
        this.gameStartTime = value;
    }

    public void SetGameEndTime(int value)
    {
        this.gameEndTime = value;
    }

    public bool LoadDataFromFile(string fileName, bool zipEncoded = true, bool encrypted = true, byte[] encryptKey = null, byte[] encryptIV = null)
    {
        // Opens the file read-only and closes it once loading finishes, whatever the result.
        using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        {
            return LoadDataFromStream(fileStream, zipEncoded, encrypted, encryptKey, encryptIV);
        }
    }

    public bool LoadDataFromStream(Stream _dataStream, bool zipEncoded = true, bool encrypted = true, byte[] encryptKey = null, byte[] encryptIV = null)
    {
        // Reads the whole stream into memory, so the stream must report its Length. Decryption
        // runs before inflation, the reverse of compress-then-encrypt; swapping the two would feed
        // ciphertext to the inflater. With both flags off, the original bytes are parsed directly.
        byte[] data = new byte[_dataStream.Length];
        MemoryStream memoryStream = new MemoryStream(data);
        try
        {
            _dataStream.Read(data, 0, (int)_dataStream.Length);
            if (encrypted)
            {
                // DecryptData returns null on a cryptographic error. The Seek that follows then
                // throws, and the catch below turns that into false.
                memoryStream = DecryptData(data, encryptKey, encryptIV);
                memoryStream.Seek(0, SeekOrigin.Begin);
            }

            if (zipEncoded)
            {
                memoryStream = DecompressionData(memoryStream.ToArray());
                memoryStream.Seek(0, SeekOrigin.Begin);
            }
        }
        catch (Exception e)
        {
            return false;
        }

        // The final buffer is wrapped as a ByteArray of its full length and parsed as one Message.
        ByteArray byteArray = new ByteArray(memoryStream.ToArray(), (int)memoryStream.Length);
        Message dataMessage = new Message(byteArray);
        
        return LoadData(dataMessage);

    }

    /// <summary>
    /// True only while LoadValidatedLocalData is running; it disables the minimum-version check in
    /// LoadData.
    /// </summary>
    private bool localPackage = false;
    /// <summary>
    /// Parses raw bytes as plain data, with no decryption or inflation. The finally block resets
    /// localPackage even if loading throws, so later file or stream loads still get the version
    /// check.
    /// </summary>
    public bool LoadValidatedLocalData(byte[] raw)
    {
        this.localPackage = true;
        try
        {
            using (MemoryStream ms = new MemoryStream(raw, false))
            {
                return LoadDataFromStream(ms, false, false, null, null);
            }
        }
        finally
        {
            this.localPackage = false;
        }
    }

    private bool LoadData(Message _dataStream)
    {
        // Clears the player registry, match users and packet data, then reads records until the
        // cursor reaches the end. Any exception, whether from a bad read, an unknown type or a
        // parser returning false, is logged and reported as false. Records parsed before the
        // failure stay in packetData.
        UnitManager.PlayerDatas.Clear();
        MainSystem.ClearMatchUser();
        packetData.ClearData();

        bool isSuccess = true;
        IngamePacketData.DataType prevType = IngamePacketData.DataType.MaxCount;

        try
        {
            dataMessage = _dataStream;

            IngamePacketData.DataType curType = IngamePacketData.DataType.MaxCount;
            int dataSize = 0;
            // The size integer is never used to skip ahead, so the loop relies on each parser
            // consuming exactly its own record's bytes.
            while (dataMessage.ReadOffset < dataMessage.Length)
            {
                prevType = curType;
                curType = (IngamePacketData.DataType)ReadData_Byte();
                dataSize = ReadData_Integer();

                switch (curType)
                {
                case IngamePacketData.DataType.Version:
                    {
                        dataVersion = ReadData_Integer();
                        // The server's minimum version applies unless localPackage is set. For
                        // example, with a minimum of 21, version 20 is rejected here even though a
                        // parser exists for it.
                        if (this.localPackage == false && dataVersion < MainSystem.server.replay_play_min_version)
                        {
                            isSuccess = false;
                            throw new Exception(string.Format("Invalid Data Version : {0}", dataVersion));
                        }

                        // Versions 20 and 21 share one parser, 22 and 23 share another, and any
                        // other version throws.
                        switch (dataVersion)
                        {
                        case 20:
                        case 21:
                            this.dataParser = new ReplayDataParser_V9();
                            break;
                        case 22:
                        case 23:
                            this.dataParser = new ReplayDataParser_V11();
                            break;
                        default:
                            isSuccess = false;
                            throw new Exception(string.Format("Invalid Data Version : {0}", dataVersion));
                        }

                        if (this.dataParser != null)
                        {
                            this.dataParser.Init(this, packetData);
                        }

                        break;
                    }
                case IngamePacketData.DataType.UserInfo:
                    // A record that arrives before the first Version record meets a null
                    // dataParser; the resulting exception is caught below and the load fails.
                    isSuccess = dataParser.Parse_UserInfo(dataSize);
                    break;
                case IngamePacketData.DataType.LoadLevel:
                    isSuccess = dataParser.Parse_LoadLevel(dataSize);
                    break;
                case IngamePacketData.DataType.DemoStartGame:
                    isSuccess = dataParser.Parse_DemoStartGame(dataSize);
                    break;
                case IngamePacketData.DataType.AiCreateEntity:
                    isSuccess = dataParser.Parse_AiCreateEntity(dataSize);
                    break;
                case IngamePacketData.DataType.AiUpdateEntity:
                    isSuccess = dataParser.Parse_AiUpdateEntity(dataSize);
                    break;
                case IngamePacketData.DataType.AiDestroyEntity:
                    isSuccess = dataParser.Parse_AiDestroyEntity(dataSize);
                    break;
                case IngamePacketData.DataType.LevelResourceData:
                    isSuccess = dataParser.Parse_LevelResourceData(dataSize);
                    break;
                case IngamePacketData.DataType.GameOver:
                    isSuccess = dataParser.Parse_GameOver(dataSize);
                    break;
                case IngamePacketData.DataType.PingAlarm:
                    isSuccess = dataParser.Parse_PingAlarm(dataSize);
                    break;
                case IngamePacketData.DataType.EmotionAlarm:
                    isSuccess = dataParser.Parse_EmotionAlarm(dataSize);
                    break;
                case IngamePacketData.DataType.GlobalInfo:
                    isSuccess = dataParser.Parse_GlobalInfo(dataSize);
                    break;
                case IngamePacketData.DataType.UserInfo_byClient:
                    isSuccess = dataParser.Parse_UserInfo_byClient(dataSize);
                    break;
                case IngamePacketData.DataType.GameOver_byClient:
                    isSuccess = dataParser.Parse_GameOver_byClient(dataSize);
                    break;
                default:
                    // An unknown type aborts the load, because nothing tells where that record
                    // ends.
                    throw new Exception(string.Format("Invalid DataType - PrevType : {0}, CurType : {1}", prevType, curType));
                }

                if (isSuccess == false)
                {
                    throw new Exception(string.Format("Load Replay Fail! - PrevType : {0}, CurType : {1}", prevType, curType));
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError(e.StackTrace);
            NMCrash.LogHandledException(e);
            isSuccess = false;
        }

        return isSuccess;
    }


    // Byte
    public byte ReadData_Byte()
    {
        // Each ReadData_ helper reads at the shared cursor and throws on failure, which LoadData
        // turns into a failed load, so parsers need no per-field checks.
        byte data = 0;
        if (dataMessage.Read(ref data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }

    // Integer
    public int ReadData_Integer()
    {
        int data = 0;
        if (dataMessage.Read(ref data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }

    // UnsignedInteger
    public uint ReadData_UnsignedInteger()
    {
        uint data = 0U;
        if (dataMessage.Read(ref data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }

    // BigInteger
    public long ReadData_BigInteger()
    {
        long data = 0;
        if (dataMessage.Read(ref data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }

    // Float
    public float ReadData_Float()
    {
        float data = 0f;
        if (dataMessage.Read(ref data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }

    // Double
    public double ReadData_Double()
    {
        double data = 0.0;
        if (dataMessage.Read(ref data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }

    // String
    public string ReadData_String()
    {
        string data;
        if (dataMessage.Read(out data) == false)
        {
            throw new Exception("Read Data Error");
        }
        return data;
    }
    
    // UnicodeString
    public string ReadData_UnicodeString(int length)
    {
        // length counts bytes of UTF-16 text, so 10 bytes give 5 characters. It is checked against
        // the bytes remaining before the buffer is allocated.
        if (length < 0 || length > dataMessage.Length - dataMessage.ReadOffset)
        {
            throw new Exception("Read Data Error");
        }
        byte[] d1 = new byte[length];
        dataMessage.Read(ref d1, length);
        string data = Encoding.Unicode.GetString(d1, 0, length);

        return data;
    }

    // ByteArray
    public ByteArray ReadData_ByteArray(int dataSize)
    {
        // The size is checked against the remaining bytes before allocating, so a corrupt size
        // cannot request a buffer larger than the message.
        if (dataSize < 0 || dataSize > dataMessage.Length - dataMessage.ReadOffset)
        {
            throw new Exception("Read Data Error");
        }
        byte[] data = new byte[dataSize];
        if (dataMessage.Read(ref data, dataSize) == false)
        {
            throw new Exception("Read Data Error");
        }

        return new ByteArray(data, dataSize);
    }

    public static MemoryStream DecompressionData(byte[] data)
    {
        // InflaterInputStream expects zlib-framed deflate data. Output is copied in 4096-byte
        // chunks until Read returns 0, and the returned stream is left positioned at its end.
        Stream inStream = new InflaterInputStream(new MemoryStream(data));
        int totalLength = 0;
        int length = 0;

        byte[] buf = new byte[4096];
        MemoryStream memoryStream = new MemoryStream();
        try
        {
            while (true)
            {
                length = inStream.Read(buf, 0, buf.Length);
                if (length <= 0) break;

                memoryStream.Write(buf, 0, length);
                totalLength = totalLength + length;
            }

            return memoryStream;
        }
        finally
        {
            inStream.Dispose();
            inStream.Close();
        }
    }

    public static MemoryStream DecryptData(byte[] data, byte[] encryptKey, byte[] encryptIV)
    {
        try
        {
            // Rijndael in CBC mode with RijndaelManaged's default PKCS7 padding. The whole
            // CryptoStream is read into a new MemoryStream, left positioned at its end. A
            // CryptographicException, such as a wrong key or bad padding, yields null; other
            // exception types propagate to the caller.
            using (RijndaelManaged managed = new RijndaelManaged
            {
                Key = encryptKey,
                IV = encryptIV,
                Mode = CipherMode.CBC
            })
            {
                // Create a decrytor to perform the stream transform.
                ICryptoTransform decryptor = managed.CreateDecryptor(encryptKey, encryptIV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(data))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // as they are, since they are packed or binary data.
                        MemoryStream plaintext = new MemoryStream();
                        // CopyTo drains the decryptor, including the final padded block, before
                        // the streams are disposed.
                        csDecrypt.CopyTo(plaintext);
                        return plaintext;
                    }
                }
            }
        }
        catch (CryptographicException e)
        {
            Console.WriteLine("A Cryptographic error occurred: {0}", e.Message);
            return null;
        }
    }

    private double ConversionTime(int orgTime)
    {
        // Converts an integer time to a double divided by 1000; for example, 2500 gives 2.5.
        return (double)orgTime / 1000.0;
    }
}
