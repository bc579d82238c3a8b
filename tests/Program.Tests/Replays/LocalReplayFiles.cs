/*
 * Recording writes a sequence of typed records into one Message and returns only the bytes used.
 * Zlib compresses that recording. Metadata describes the compressed bytes by length and SHA-256
 * and adds participants, null signing fields and, optionally, the balance tables. MarkSigned fills
 * the signing fields, and NewKey's delegate signs a metadata and replay pair. Package then stores
 * metadata.json, replay.rpl and any signature in a stored ZIP built by Zip. The bytes hashed in
 * Metadata must be the same packed bytes later handed to Package.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using JALVAVIO.Replays;
using LitJson;
using Nettention.Proud;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;

namespace Program.Tests.Replays {
// Builds local replay files in the formats the game reads: the recording as the records ReplayDataLoader
// parses (written with the networking library's Message and, from data version 22, the game's own
// grmar.Write of each player), zlib-packed; a .zrpl package as a stored ZIP of metadata.json, replay.rpl
// and an optional signature.bin. (The game's recorder only fills an in-memory packet list; it writes no file.)
static class LocalReplayFiles {
    /// <summary>
    /// The same constants feed both the recording and the metadata, so they describe one match.
    /// Unit / 100 gives leader card 1001, the card in the result JSON's user lists and in the card
    /// table's single row.
    /// </summary>
    public const int Stage = 7, Level = 3, Mode = 104, Unit = 100101;
    public static readonly long[] Ids = { 11, 22 };
    public static readonly string[] Names = { "Alpha", "Bravo" };

    /// <summary>
    /// winner goes into the result record's win_faction, and secondDeckEmpty leaves the second
    /// player with no deck card.
    /// </summary>
    public static byte[] Recording(int version, int winner = 1, bool secondDeckEmpty = false) {
        var m = new Message();
        // Every record starts with a one-byte type and an int 0, then its fields.
        void Head(int type) { m.Write((byte)type); m.Write(0); }
        // Record 0 carries the data version. Record 1 carries the player count, 2, followed by
        // both players.
        Head(0); m.Write(version);
        Head(1); m.Write(2);
        for (int i = 0; i < 2; i++) {
            var p = new PktMatchUserInfo { usn = Ids[i], leaderCard = Unit / 100, nick = Names[i], tierCode = 5, faction = i + 1 };
            if (i == 0 || !secondDeckEmpty) p.deckinfo.Add(Unit);
            // From data version 22 on, each player is written whole by grmar.Write, and the
            // field-by-field layout below is skipped.
            if (version >= 22) { grmar.Write(m, p); continue; }
            // The older layout (ReplayDataParser_V1.ReadRef): no foil id, training fields or era lists.
            m.Write(p.usn); m.Write(p.elo); m.Write(p.level); m.Write(p.ladder_rank); m.Write(p.leaderCard);
            grmar.Write(m, p.deckinfo); m.Write(p.good_point); m.Write(p.send_good); m.Write(p.ai_id); m.Write(p.nick);
            // Five false booleans are written between nick and slot_idx in this older layout.
            for (int b = 0; b < 5; b++) m.Write(false);
            m.Write(p.slot_idx); m.Write(p.clanName); m.Write(p.clanNo); m.Write(p.battleKey); m.Write(p.tierCode);
            m.Write(p.faction); m.Write(p.deck_id); m.Write(p.rematch_count);
        }
        // Record 2 holds Level, Mode and Stage, in that order.
        Head(2); m.Write(Level); m.Write(Mode); m.Write(Stage);
        // Records 7, 3 and 4 have fixed contents. Record 7 carries six floats and record 4 carries
        // eleven, and both reuse Unit.
        Head(7); m.Write(0L); m.Write(1); m.Write(0); m.Write(1); m.Write(Unit); for (int f = 0; f < 6; f++) m.Write(1f);
        Head(3); m.Write(1f);
        Head(4); m.Write(0); m.Write(1); m.Write(2); m.Write(Unit); for (int f = 0; f < 11; f++) m.Write(0.5f);
        // The result JSON is encoded as UTF-16 through Encoding.Unicode. play_time and the usns
        // are strings, and the usns match Ids.
        byte[] json = Encoding.Unicode.GetBytes("{\"win_faction\":" + winner + ",\"play_time\":\"95\","
            + "\"user_dark\":[{\"usn\":\"11\",\"leader_card\":1001}],\"user_light\":[{\"usn\":\"22\",\"leader_card\":1001}]}");
        // Record 8 is a byte count followed by each byte written one at a time.
        Head(8); m.Write(json.Length); foreach (byte b in json) m.Write(b);
        // Only the first m.Length bytes are taken, because the Message's underlying array can be
        // longer than what was written.
        return m.Data.data.Take(m.Length).ToArray();
    }

    public static byte[] Zlib(byte[] data) {
        var output = new MemoryStream();
        // The zlib stream is disposed before ToArray so its final block and trailer reach the
        // output stream.
        using (var z = new ZLibStream(output, CompressionLevel.Optimal)) z.Write(data, 0, data.Length);
        return output.ToArray();
    }

    /// <summary>
    /// Gives lowercase hex, the form the metadata hashes use.
    /// </summary>
    static string Sha256(byte[] data) => Convert.ToHexString(SHA256.HashData(data)).ToLowerInvariant();

    // The balance tables a package carries (ZrplHistory, GameBridge.BeginImportedReplay): every required
    // table with one row, the stage's game config and its level text.
    public static readonly (int type, string name, string text)[] Tables = {
        (1, "", "CARD_ID,TYPE,UNIT_SIZE,ERA,FACTION\n1001,1,1,1,1"), (2, "", "CARD_ID,SIGHT,MASS,LIFE_TIME,LIFE_TIME_GROWTH\n1001,10,1,0,0"),
        (3, "", "SKILL_ID\n100100"), (4, "", "ABIL_GROUP_ID\n1"), (5, "", "FORM_ID\n1"), (9, "", "AI_ID\n1"),
        (11, "", "SKILL_ID,ERA\n900001,1"), (12, "", "STAGE_ID,JSON,GAME_CONFIG\n" + Stage + ",level7.json,config7.json"),
        (14, "", "TRAINING_ID,UNIT_ID\n1,9999"), (15, "", "INDEX\n1"), (16, "", "SKILL_ID\n100199"),
        (13, "config7.json", "{}"), (100, "level7.json", "{}"),
    };

    /// <summary>
    /// replay_byte_length and replay_sha256 describe packed, while rawLength is passed in for the
    /// uncompressed size. tables set to false leaves engine_resources empty, and replayFormat lets
    /// a test claim another format version.
    /// </summary>
    public static JsonData Metadata(byte[] packed, int rawLength, bool tables = true, int replayFormat = 23) {
        var md = new JsonData();
        md["format"] = "ZRPL"; md["package_version"] = 1; md["replay_format_version"] = replayFormat;
        md["replay_byte_length"] = packed.Length; md["replay_raw_byte_length"] = rawLength; md["replay_sha256"] = Sha256(packed);
        md["match_timestamp"] = 1700000000L; md["map_id"] = Level; md["game_mode"] = Mode; md["winner_team"] = 1;
        md["level_id"] = Level; md["stage_id"] = Stage; md["duration_seconds"] = 95;
        // Setting the type makes participants an array before any element is added.
        md["participants"] = new JsonData(); md["participants"].SetJsonType(JsonType.Array);
        for (int i = 0; i < 2; i++) {
            var p = new JsonData();
            p["participant_id"] = Ids[i].ToString(); p["display_name"] = Names[i]; p["team"] = i + 1; p["slot"] = 0; p["tier_code"] = 5;
            p["deck"] = new JsonData(); p["deck"].Add(Unit);
            md["participants"].Add(p);
        }
        // The four signing fields are present but null, so an unsigned package still carries them
        // until MarkSigned fills them.
        foreach (string f in new[] { "signing_version", "signature_algorithm", "issuer_id", "signing_key_id" }) md[f] = null;
        md["engine_resources"] = new JsonData(); md["engine_resources"].SetJsonType(JsonType.Array);
        if (tables)
            foreach (var (type, name, text) in Tables) {
                var r = new JsonData();
                // Each table is hashed over its UTF-8 text and stored whole as a single chunk.
                r["resource_type"] = type; r["name"] = name; r["encoding"] = "utf-8"; r["sha256"] = Sha256(Encoding.UTF8.GetBytes(text));
                r["chunks"] = new JsonData(); r["chunks"].Add(text);
                md["engine_resources"].Add(r);
            }
        return md;
    }

    /// <summary>
    /// Changes the metadata object in place. It signs nothing itself.
    /// </summary>
    public static void MarkSigned(JsonData md, string issuer, string keyId) {
        md["signing_version"] = 1; md["signature_algorithm"] = "Ed25519"; md["issuer_id"] = issuer; md["signing_key_id"] = keyId;
    }

    /// <summary>
    /// Returns the new public key and a signing delegate that keeps the matching private key.
    /// </summary>
    public static (byte[] publicKey, Func<byte[], byte[], byte[]> sign) NewKey() {
        var generator = new Ed25519KeyPairGenerator();
        generator.Init(new Ed25519KeyGenerationParameters(new SecureRandom()));
        var pair = generator.GenerateKeyPair();
        return (((Ed25519PublicKeyParameters)pair.Public).GetEncoded(), (metadata, replay) => {
            var signer = new Ed25519Signer();
            // A fresh signer is made on every call, so the delegate can sign any number of
            // packages.
            signer.Init(true, pair.Private);
            byte[] payload = ZrplSignature.SigningPayload(metadata, replay);
            signer.BlockUpdate(payload, 0, payload.Length);
            return signer.GenerateSignature();
        });
    }

    /// <summary>A stored (method 0) ZIP of the given entries in order, as ZrplPreview.Read accepts it.</summary>
    public static byte[] Zip(params (string name, byte[] data)[] entries) {
        var body = new MemoryStream(); var directory = new MemoryStream();
        var w = new BinaryWriter(body); var d = new BinaryWriter(directory);
        foreach (var (name, data) in entries) {
            // offset is the position of this entry's local header, which the central directory
            // record points back to.
            byte[] n = Encoding.UTF8.GetBytes(name); uint crc = Crc32(data); int offset = (int)body.Position;
            // This is the ZIP local file header: signature, version 20, no flags, method 0
            // (stored), and zero for both time and date.
            w.Write(0x04034b50u); w.Write((ushort)20); w.Write((ushort)0); w.Write((ushort)0); w.Write(0u);
            // Because the data is stored uncompressed, both size fields are data.Length. There is
            // no extra field.
            w.Write(crc); w.Write(data.Length); w.Write(data.Length); w.Write((ushort)n.Length); w.Write((ushort)0); w.Write(n); w.Write(data);
            // This is the matching central directory record: versions 20 and 20, no flags, stored,
            // and zero for both time and date.
            d.Write(0x02014b50u); d.Write((ushort)20); d.Write((ushort)20); d.Write((ushort)0); d.Write((ushort)0); d.Write(0u);
            d.Write(crc); d.Write(data.Length); d.Write(data.Length); d.Write((ushort)n.Length); d.Write((ushort)0); d.Write((ushort)0);
            // Disk number and internal attributes are zero and the external attributes are zero.
            // Then come the local header offset and the name. The comment length is the last zero
            // on the line above.
            d.Write((ushort)0); d.Write((ushort)0); d.Write(0u); d.Write(offset); d.Write(n);
        }
        // Both writers are flushed before body.Position and directory.ToArray are read, so every
        // written byte is counted.
        w.Flush(); d.Flush();
        // The central directory follows all the entries, and start records where it begins for the
        // end record.
        int start = (int)body.Position; body.Write(directory.ToArray());
        // This is the end-of-central-directory record: both disk numbers 0, the entry count for
        // this disk and in total, the directory's size and offset, and an empty comment.
        w.Write(0x06054b50u); w.Write((ushort)0); w.Write((ushort)0); w.Write((ushort)entries.Length); w.Write((ushort)entries.Length);
        w.Write((int)directory.Length); w.Write(start); w.Write((ushort)0); w.Flush();
        return body.ToArray();
    }

    public static byte[] Package(JsonData md, byte[] packed, byte[] signature = null) {
        byte[] meta = Encoding.UTF8.GetBytes(md.ToJson());
        // Entries always go in the order metadata.json, replay.rpl, then signature.bin only when a
        // signature is given.
        return signature == null ? Zip(("metadata.json", meta), ("replay.rpl", packed))
            : Zip(("metadata.json", meta), ("replay.rpl", packed), ("signature.bin", signature));
    }

    static uint Crc32(byte[] data) {
        // This is the CRC-32 that ZIP uses. It starts from all ones, folds in each byte bit by bit
        // with the reflected polynomial 0xEDB88320, and inverts the result.
        uint crc = uint.MaxValue;
        foreach (byte b in data) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320u ^ (crc >> 1) : crc >> 1; }
        return ~crc;
    }
}
}
