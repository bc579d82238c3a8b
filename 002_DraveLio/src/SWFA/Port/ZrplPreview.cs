/*
 * Reads a replay either as a ZIP package (metadata.json, replay.rpl and an optional signature.bin)
 * or as a bare .rpl recording, and builds a ZrplPreview holding match fields and players.
 * ZrplPreview.Read parses the ZIP by hand under strict layout rules, checks CRCs and the
 * recording's SHA-256 against the metadata, then fills players from the JSON. Paths ending in .rpl
 * go to ZrplRecording.ReadRaw, which fills the same fields by parsing the recording's records.
 * ZrplRecording.Validate later re-parses a retained recording without discovery and requires it to
 * match the fields already set. OpenedReplayList keeps up to 30 previews, deduplicated by hash,
 * newest first. ZrplTrust inspects the signing fields and verifies the retained bytes against a
 * known key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using LitJson;

namespace SWFA.Port {
    public sealed class ZrplPreview {
        public sealed class Participant { public long Id; public string Name; public int Team, Slot, Tier; public int[] Deck; }
        /// <summary>
        /// Cap on the whole package file, 32 MiB, enforced while the file is read.
        /// </summary>
        public const int MaxPackage = 33554432;
        public string FilePath, ReplayHash; public bool IsRawRpl; public int RecordingVersion;
        /// <summary>
        /// Set only by ReadRaw when retainPayload is true; Validate returns it directly instead of
        /// inflating again.
        /// </summary>
        internal byte[] ValidatedRaw;
        public byte[] MetadataBytes, RecordingBytes, SignatureBytes; public JsonData Metadata;
        /// <summary>
        /// Positive entity ids collected from record types 7 and 4; each parse replaces the set.
        /// </summary>
        internal HashSet<int> RecordedUnits;
        public long MatchUtc; public int MapId, Mode, Winner; public Participant[] Players;
        /// <summary>
        /// Reflected CRC-32 table for polynomial 0xEDB88320, the checksum stored in ZIP headers.
        /// </summary>
        private static readonly uint[] CrcTable = MakeCrcTable();
        private static void Require(bool condition, string message) { if (!condition) throw new InvalidDataException(message); }
        /// <summary>
        /// Little-endian read. The bounds check turns an out-of-range offset into
        /// InvalidDataException rather than an index error; e.g. bytes 0x50 0x4B give 0x4B50.
        /// </summary>
        private static ushort U16(byte[] data, int offset) { Require(offset >= 0 && offset + 2 <= data.Length, "Truncated ZIP header."); return (ushort)(data[offset] | (data[offset + 1] << 8)); }
        private static uint U32(byte[] data, int offset) { return (uint)(U16(data, offset) | (U16(data, offset + 2) << 16)); }
        /// <summary>
        /// Values above int.MaxValue are rejected so that offsets and sizes stay valid in int
        /// arithmetic.
        /// </summary>
        private static int Number(byte[] data, int offset) { uint value = U32(data, offset); Require(value <= int.MaxValue, "ZIP field exceeds limits."); return (int)value; }
        private sealed class Entry { public string Name; public int Offset, Size, Packed, Method; public uint Crc; }
        /// <summary>
        /// Lowercase hex without separators, e.g. {0xAB, 0x01} gives "ab01", the form compared
        /// against replay_sha256.
        /// </summary>
        private static string Hex(byte[] bytes) { return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant(); }
        /// <summary>
        /// With retainPayload the raw metadata, recording and signature bytes are kept; Validate
        /// and ZrplTrust.Check depend on them.
        /// </summary>
        public static ZrplPreview Read(string path, bool retainPayload = false) {
            if (path.EndsWith(".rpl", StringComparison.OrdinalIgnoreCase)) return ZrplRecording.ReadRaw(path, retainPayload);
            // 22 bytes is the smallest end-of-central-directory record. The read loops until the
            // buffer is full, and the final ReadByte must return -1, so a file that grows or
            // shrinks during the read is rejected.
            byte[] data; using (FileStream stream = File.OpenRead(path)) { Require(stream.Length >= 22 && stream.Length <= MaxPackage, "Replay file exceeds the 32 MiB limit."); data = new byte[(int)stream.Length]; int count=0, r; while(count<data.Length && (r=stream.Read(data,count,data.Length-count))>0) count+=r; Require(count==data.Length && stream.ReadByte()==-1, "Replay file changed while opening."); }
            // Scans backward over at most a 65535-byte comment. A match needs the signature and a
            // comment length (offset +20) that ends exactly at end of file; a 1000-byte file with
            // no comment has its record at 978.
            int eocd=-1; for (int offset=data.Length-22; offset>=Math.Max(0,data.Length-22-65535); offset--) if (U32(data,offset)==0x06054b50u && offset+22+U16(data,offset+20)==data.Length){eocd=offset;break;}
            Require(eocd>=0,"Missing ZIP directory.");
            // Requires single-disk fields, 2 or 3 entries, and a directory that ends exactly at
            // the record; the long cast keeps the sum from overflowing.
            int entryCount=U16(data,eocd+10), directoryOffset=Number(data,eocd+16); Require(U16(data,eocd+4)==0 && U16(data,eocd+6)==0 && U16(data,eocd+8)==entryCount && (entryCount==2||entryCount==3) && (long)directoryOffset+Number(data,eocd+12)==eocd,"Unsupported ZIP layout.");
            Dictionary<string,Entry> entries=new Dictionary<string,Entry>(StringComparer.Ordinal); int pos=directoryOffset;
            // Central headers are 46 fixed bytes plus name, extra and comment, all of which must
            // fit before the end record; the disk-start field must be 0.
            for (int i=0;i<entryCount;i++) { Require(pos>=0 && pos+46L<=eocd && U32(data,pos)==0x02014b50u,"Invalid ZIP directory."); int nameLength=U16(data,pos+28), extraLength=U16(data,pos+30), commentLength=U16(data,pos+32); Require(pos+46L+nameLength+extraLength+commentLength<=eocd && U16(data,pos+34)==0,"Invalid ZIP entry."); string name=Encoding.UTF8.GetString(data,pos+46,nameLength);
                // Ordinal dictionary, so names must match exactly in case, and each name may
                // appear once.
                Require((name=="metadata.json"||name=="replay.rpl"||name=="signature.bin") && !entries.ContainsKey(name),"Unexpected/duplicate ZIP entry.");
                Entry entry=new Entry{Name=name,Offset=Number(data,pos+42),Size=Number(data,pos+24),Packed=Number(data,pos+20),Method=U16(data,pos+10),Crc=U32(data,pos+16)};
                // The local header must lie before the directory and agree with the central one on
                // flags, method, CRC and sizes. Flags may only be 0 or 2048, version needed at
                // most 20, deflate is allowed only for metadata.json, and stored entries must have
                // equal packed and unpacked sizes.
                int flags=U16(data,pos+8); int local=entry.Offset; Require(local>=0 && local+30L<=directoryOffset && U32(data,local)==0x04034b50u && U16(data,local+4)<=20 && U16(data,pos+6)<=20 && (flags==0||flags==2048) && flags==U16(data,local+6) && entry.Method==U16(data,local+8) && (entry.Method==0||(entry.Method==8&&name=="metadata.json")) && entry.Crc==U32(data,local+14) && entry.Packed==Number(data,local+18) && entry.Size==Number(data,local+22) && (entry.Method!=0||entry.Packed==entry.Size),"Unsupported/conflicting ZIP header."); int localName=U16(data,local+26), localExtra=U16(data,local+28); Require(local+30L+localName+localExtra+entry.Packed<=directoryOffset && localName==nameLength && Encoding.UTF8.GetString(data,local+30,localName)==name,"Truncated ZIP entry.");
                // Both extra areas are walked so that a ZIP64 block in either is rejected.
                CheckExtra(data, local+30+localName, localExtra); CheckExtra(data, pos+46+nameLength, extraLength);
                // Offset is moved from the local header to the first data byte. Size limits come
                // from ZrplSignature, and a signature must be exactly 64 bytes.
                entry.Offset=local+30+localName+localExtra; int maxSize = name=="metadata.json"?JALVAVIO.Replays.ZrplSignature.MaxMetadata:name=="replay.rpl"?JALVAVIO.Replays.ZrplSignature.MaxReplay:64; Require(entry.Size>0 && entry.Size<=maxSize && (name!="signature.bin"||entry.Size==64),"ZIP entry size limit."); entries.Add(name,entry); pos += 46+nameLength+extraLength+commentLength; }
            // pos equal to eocd means the directory was consumed exactly, with no trailing bytes.
            Require(pos==eocd && entries.ContainsKey("metadata.json") && entries.ContainsKey("replay.rpl"), "Missing replay metadata/recording.");
            // Walking the entries in data order from byte 0 requires each local header to start
            // where the previous data ended. A header at 0 with a 13-byte name and no extra puts
            // data at 43; 100 packed bytes put the next header at 143.
            List<Entry> payloads=new List<Entry>(entries.Values); payloads.Sort((a,b)=>a.Offset.CompareTo(b.Offset)); int cursor=0;
            // Stored entries are CRC-checked here; the deflated metadata is checked after
            // inflation.
            foreach(Entry entry in payloads){Require(U32(data,cursor)==0x04034b50u && entry.Offset==cursor+30+U16(data,cursor+26)+U16(data,cursor+28),"Gapped/overlapping ZIP entries."); cursor=entry.Offset+entry.Packed; if(entry.Method==0)CheckCrc(data,entry.Offset,entry.Size,entry.Crc);}
            // The last entry's data must end exactly where the central directory begins.
            Require(cursor==directoryOffset,"Unexpected ZIP payload."); Entry meta=entries["metadata.json"], replay=entries["replay.rpl"];
            // In the stored case the buffer is one byte longer than meta.Size. Only the first
            // meta.Size bytes are CRC-checked and decoded in either case.
            byte[] metaBytes=new byte[meta.Size+1]; if(meta.Method==0)Buffer.BlockCopy(data,meta.Offset,metaBytes,0,meta.Size);else metaBytes=JALVAVIO.Replays.ZrplCompression.Inflate(data,meta.Offset,meta.Packed,meta.Size,true); CheckCrc(metaBytes,0,meta.Size,meta.Crc);
            // The strict decoder throws on invalid UTF-8. BoundJson limits nesting and token count
            // before LitJson parses the text.
            string metaText=new UTF8Encoding(false,true).GetString(metaBytes,0,meta.Size); BoundJson(metaText); JsonData metadata=JsonMapper.ToObject(metaText);
            Require(metadata.IsObject && Text(metadata,"format")=="ZRPL","Not a ZRPL package.");
            long packageVersion=Integer(metadata,"package_version");
            // Deflated metadata is accepted only in package version 2, and replay_byte_length must
            // equal the stored recording size.
            Require((packageVersion==1||packageVersion==2)&&(meta.Method==0||packageVersion==2)&&Integer(metadata,"replay_format_version")==23,"Unsupported replay package version."); Require(Integer(metadata,"replay_byte_length")==replay.Size,"Recording size mismatch.");
            // The hash covers the recording bytes exactly as stored in the package.
            string recordingHash; using (SHA256 sha=SHA256.Create()) recordingHash=Hex(sha.ComputeHash(data,replay.Offset,replay.Size)); Require(recordingHash==Text(metadata,"replay_sha256"),"Recording checksum mismatch.");
            long matchUtc=Integer(metadata,"match_timestamp"); Require(matchUtc>=0&&matchUtc<=253402300799,"Invalid match date."); JsonData participants=metadata["participants"]; Require(participants.IsArray && (participants.Count==2||participants.Count==4),"Unsupported player count.");
            // These checked casts throw OverflowException rather than InvalidDataException on
            // out-of-range values.
            ZrplPreview result=new ZrplPreview{FilePath=path,ReplayHash=recordingHash,MatchUtc=matchUtc,RecordingVersion=23,MapId=checked((int)Integer(metadata,"map_id")),Mode=checked((int)Integer(metadata,"game_mode")),Winner=checked((int)Integer(metadata,"winner_team")),Players=new Participant[participants.Count]};
            // Winner may be 1 to 3. The sets catch duplicate ids and duplicate team/slot pairs.
            Require(result.MapId>0&&result.Mode>0&&result.Winner>=1&&result.Winner<=3,"Invalid match fields."); HashSet<long> ids=new HashSet<long>(); HashSet<string> slots=new HashSet<string>();
            // participant_id is text parsed to a positive long. The key "team:slot", e.g. "2:1",
            // must be unique, so four players fill both slots of both teams. Decks hold 1 to 18
            // non-negative ids with a positive first card.
            for(int p=0;p<participants.Count;p++){JsonData item=participants[p];JsonData deckJson=item["deck"];long id;Require(long.TryParse(Text(item,"participant_id"),out id)&&id>0&&ids.Add(id),"Invalid player identity.");int team=checked((int)Integer(item,"team")), slot=checked((int)Integer(item,"slot"));Require((team==1||team==2)&&(slot>=0&&slot<2)&&slots.Add(team+":"+slot),"Invalid player slot.");Require(deckJson.IsArray && deckJson.Count>=1 && deckJson.Count<=18,"Invalid deck.");int[] deck=new int[deckJson.Count];for(int i=0;i<deck.Length;i++){deck[i]=checked((int)Numeric(deckJson[i])); Require(deck[i]>=0,"Invalid card ID.");}Require(deck[0]>0,"Missing leader card.");result.Players[p]=new Participant{Id=id,Name=Text(item,"display_name"),Team=team,Slot=slot,Tier=checked((int)Integer(item,"tier_code")),Deck=deck};}
            // MetadataBytes is trimmed to meta.Size, dropping the spare byte of the stored-case
            // buffer.
            if(retainPayload){result.Metadata=metadata;result.MetadataBytes=new byte[meta.Size];Buffer.BlockCopy(metaBytes,0,result.MetadataBytes,0,meta.Size);result.RecordingBytes=new byte[replay.Size];Buffer.BlockCopy(data,replay.Offset,result.RecordingBytes,0,replay.Size);if(entries.ContainsKey("signature.bin")){Entry sig=entries["signature.bin"];result.SignatureBytes=new byte[sig.Size];Buffer.BlockCopy(data,sig.Offset,result.SignatureBytes,0,sig.Size);}}
            return result;
        }
        /// <summary>
        /// Only LitJson int or long values pass; doubles and strings are rejected.
        /// </summary>
        private static long Numeric(JsonData value) { Require(value.IsInt || value.IsLong,"Expected integer metadata."); return value.IsInt ? (int)value : (long)value; }
        private static long Integer(JsonData value,string key) { return Numeric(value[key]); }
        /// <summary>
        /// Text fields must be strings of at most 128 chars with no NUL.
        /// </summary>
        private static string Text(JsonData value,string key) { JsonData item=value[key]; Require(item!=null&&item.IsString,"Expected text metadata."); string text=(string)item; Require(text.Length<=128&&text.IndexOf('\0')<0,"Invalid metadata text."); return text; }
        /// <summary>
        /// CRC-32 starts at all ones and is inverted at the end before it is compared.
        /// </summary>
        private static void CheckCrc(byte[] data,int offset,int length,uint expected){uint crc=uint.MaxValue;for(int i=offset;i<offset+length;i++)crc=CrcTable[(crc^data[i])&255]^(crc>>8);Require((crc^uint.MaxValue)==expected,"Replay archive CRC mismatch.");}
        private static uint[] MakeCrcTable(){uint[] table=new uint[256];for(uint n=0;n<table.Length;n++){uint c=n;for(int k=0;k<8;k++)c=(c&1)!=0?(0xedb88320u^(c>>1)):(c>>1);table[n]=c;}return table;}
        /// <summary>
        /// Each extra block is a 2-byte id plus a 2-byte size and must fit inside the area; id 1,
        /// the ZIP64 extended-information block, is refused.
        /// </summary>
        private static void CheckExtra(byte[] data,int offset,int length){int end=offset+length;while(offset<end){Require(offset+4<=end,"Invalid ZIP extra.");ushort id=U16(data,offset);int size=U16(data,offset+2);offset+=4;Require(id!=1&&offset+size<=end,"ZIP64/invalid extra unsupported.");offset+=size;}}
        /// <summary>
        /// Counts strings, opening brackets and commas as tokens, skipping escaped quotes inside
        /// strings. Depth may reach 16 and must never go negative, with at most 250000 tokens. For
        /// {"a":[1,2]} that is 5 tokens and depth 2; the text must end outside a string with depth
        /// 0.
        /// </summary>
        internal static void BoundJson(string text){int depth=0,tokens=0;bool quote=false,escape=false;foreach(char c in text){if(quote){if(escape)escape=false;else if(c=='\\')escape=true;else if(c=='"')quote=false;}else if(c=='"'){quote=true;tokens++;}
 else if(c=='{'||c=='['){depth++;tokens++;Require(depth<=16,"Metadata nesting limit.");}else if(c=='}'||c==']')depth--;else if(c==',')tokens++;Require(tokens<=250000&&depth>=0,"Metadata complexity limit.");}Require(!quote&&depth==0,"Truncated JSON metadata.");}
    }

    public sealed class OpenedReplayList {
        public const int Limit = 30;
        private readonly List<ZrplPreview> items = new List<ZrplPreview>();
        /// <summary>
        /// Returns a copy, so callers cannot alter the list.
        /// </summary>
        public ZrplPreview[] Items { get { return items.ToArray(); } }
        public void Add(IEnumerable<ZrplPreview> batch) {
            // Entries are deduplicated by ReplayHash. A package replaces a raw .rpl with the same
            // hash; otherwise the first one kept wins. Both readers hash the stored recording
            // bytes, so identical recordings match.
            foreach(ZrplPreview item in batch) if(item!=null){int existing=items.FindIndex(old=>old.ReplayHash==item.ReplayHash); if(existing<0)items.Add(item);else if(items[existing].IsRawRpl&&!item.IsRawRpl)items[existing]=item;}
            // Newest MatchUtc first, ties broken by ordinal hash. Raw files have MatchUtc 0 and
            // sort last.
            items.Sort((a,b)=>{int c=b.MatchUtc.CompareTo(a.MatchUtc);return c==0?string.CompareOrdinal(a.ReplayHash,b.ReplayHash):c;});
            // Trimming after the sort drops the oldest entries beyond 30.
            if(items.Count>Limit)items.RemoveRange(Limit,items.Count-Limit);
        }
    }

    public static class ZrplRecording {
        /// <summary>
        /// Every read checks Left first, so truncated data fails through Check with
        /// InvalidDataException rather than EndOfStreamException.
        /// </summary>
        private sealed class Reader:IDisposable { private readonly BinaryReader reader; private readonly int size; public Reader(byte[] raw,int size){this.size=size;reader=new BinaryReader(new MemoryStream(raw,false));}
            public int Left { get{return size-checked((int)reader.BaseStream.Position);} }
            public int Byte(){ZrplRecording.Check(Left>=1);return reader.ReadByte();}
            public int Int(){ZrplRecording.Check(Left>=4);return reader.ReadInt32();}
            public long Long(){ZrplRecording.Check(Left>=8);return reader.ReadInt64();}
            public int Count(int max){int value=Int();ZrplRecording.Check(value>=0&&value<=max);return value;}
            public void Skip(int bytes){ZrplRecording.Check(bytes>=0&&bytes<=Left);reader.BaseStream.Position+=bytes;}
            public void Float(){ZrplRecording.Check(Left>=4);float value=reader.ReadSingle();ZrplRecording.Check(!float.IsNaN(value)&&!float.IsInfinity(value));}
            /// <summary>
            /// A 16-bit count followed by that many int32 values.
            /// </summary>
            public int[] Ints(int max){ZrplRecording.Check(Left>=2);int count=reader.ReadUInt16();ZrplRecording.Check(count<=max);int[] result=new int[count];for(int i=0;i<count;i++)result[i]=Int();return result;}
            /// <summary>
            /// The length is a 7-bit varint whose last byte must also have bit 0x40 clear, adding
            /// only 6 bits. It must be even and at most 4096; e.g. 0x88 0x01 gives 8 + (1 &lt;&lt;
            /// 7) = 136 bytes, or 68 UTF-16 chars.
            /// </summary>
            public string Text(){unchecked{ulong length=0;int shift=0;for(int i=0;i<10;i++){int b=Byte();if((b&0x80)==0){ZrplRecording.Check((b&0x40)==0&&(shift<63||b==0));length|=(ulong)(b&0x3f)<<shift;ZrplRecording.Check(length<=4096&&!(length%2ul==1));return Unicode((int)length);}ZrplRecording.Check(shift<63);length|=(ulong)(b&0x7f)<<shift;shift+=7;}throw new InvalidDataException("Invalid replay string.");}}
            /// <summary>
            /// Little-endian UTF-16 with no byte order mark; throws on invalid sequences.
            /// </summary>
            public string Unicode(int bytes){ZrplRecording.Check(bytes>=0&&bytes<=Left);return new UnicodeEncoding(false,false,true).GetString(reader.ReadBytes(bytes));}
            public void Dispose(){reader.Dispose();}
        }
        /// <summary>
        /// 128 MiB limit on the decompressed recording.
        /// </summary>
        public const int MaxRaw = 134217728;
        private static void Check(bool ok){if(!ok)throw new InvalidDataException("Invalid or incompatible replay recording.");}
        public static ZrplPreview ReadRaw(string path, bool retainPayload) {
            byte[] raw; using (FileStream stream=File.OpenRead(path)){Check(stream.Length>0&&stream.Length<=JALVAVIO.Replays.ZrplSignature.MaxReplay);raw=new byte[(int)stream.Length];int count=0,r;while(count<raw.Length&&(r=stream.Read(raw,count,raw.Length-count))>0)count+=r;Check(count==raw.Length&&stream.ReadByte()==-1);}
            // Raw files carry no timestamp, so MatchUtc is 0; the fresh Metadata object holds the
            // values derived during parsing.
            ZrplPreview result=new ZrplPreview{FilePath=path,IsRawRpl=true,MatchUtc=0,Metadata=new LitJson.JsonData()};
            byte[] validated=JALVAVIO.Replays.ZrplCompression.InflateBounded(raw,MaxRaw);
            // Hashes the file bytes as stored, not the inflated data, matching the hash a package
            // computes for replay.rpl.
            using(SHA256 sha=SHA256.Create())result.ReplayHash=BitConverter.ToString(sha.ComputeHash(raw)).Replace("-","").ToLowerInvariant();
            // The inflated length is recorded so that Validate can inflate to that exact size
            // later.
            result.Metadata["replay_raw_byte_length"]=(LitJson.JsonData)validated.Length; ParseRecords(result,validated,true);
            if(retainPayload){result.RecordingBytes=raw;result.ValidatedRaw=validated;}return result;
        }
        /// <summary>
        /// Cached raw data is returned directly. Otherwise Metadata must contain
        /// replay_raw_byte_length and RecordingBytes must be retained. The recording is parsed with
        /// discover false, so every field must match what the preview already holds.
        /// </summary>
        public static byte[] Validate(ZrplPreview file){ if(file.IsRawRpl && file.ValidatedRaw!=null)return file.ValidatedRaw; int expected=checked((int)Number(file.Metadata["replay_raw_byte_length"]));Check(expected>0&&expected<=MaxRaw);byte[] raw=JALVAVIO.Replays.ZrplCompression.Inflate(file.RecordingBytes,0,file.RecordingBytes.Length,expected,false);ParseRecords(file,raw,false);return raw; }
        /// <summary>
        /// Each record is a type byte and an int32 tick followed by a type-specific body.
        /// </summary>
        private static void ParseRecords(ZrplPreview file,byte[] raw,bool discover){file.RecordedUnits=new HashSet<int>();using(Reader reader=new Reader(raw,raw.Length)){
// The first five records must be types 0, 1, 2, 7 and 3 in that order. Ticks never decrease, and
// there are at most 1,000,000 records.
int[] expectedTypes={0,1,2,7,3};int record=0,lastTick=-1;bool sawEnd=false;
while(reader.Left>0){Check(!sawEnd&&record<1000000);int type=reader.Byte();int tick=reader.Int();Check(tick>=lastTick&&tick>=0);lastTick=tick;if(record<5)Check(type==expectedTypes[record]);record++;
switch(type){
// Discovery accepts versions 20 to 23, while re-validation requires 23. The version decides the
// player layout below.
case 0: Check(record==1);int version=reader.Int();if(discover&&(version<20||version>23))throw new InvalidDataException("This RPL version is unsupported. Supported versions: 20-23.");Check(discover||version==23);file.RecordingVersion=version;break;
// Discovery allocates the player array; re-validation requires the same count.
case 1: Check(record==2);int players=reader.Count(4);Check(players==2||players==4);if(discover)file.Players=new ZrplPreview.Participant[players];Check(players==file.Players.Length);HashSet<long> ids=new HashSet<long>();HashSet<string> slots=new HashSet<string>();
        // Header fields, a deck, a percent-encoded name, the slot, a second skipped string, tier
        // and team follow. Versions 22 and later have wider skips and two extra int lists of up to
        // 256 entries that are discarded.
        for(int i=0;i<players;i++){long id=reader.Long();Check(id>0&&ids.Add(id));reader.Skip(file.RecordingVersion>=22?20:16);int[] deck=reader.Ints(18);Check(deck.Length>0&&deck[0]>0);foreach(int card in deck)Check(card>=0);reader.Skip(13);string name=Uri.UnescapeDataString(reader.Text());Check(name.Length<=128&&name.IndexOf('\0')<0);reader.Skip(5);int slot=reader.Int();reader.Text();reader.Skip(16);int tier=reader.Int();int team=reader.Int();Check((team==1||team==2)&&(slot>=0&&slot<2)&&slots.Add(team+":"+slot));reader.Skip(file.RecordingVersion>=22?16:8);if(file.RecordingVersion>=22){reader.Ints(256);reader.Ints(256);}
            // Re-validation compares every stored field, card by card.
            if(discover)file.Players[i]=new ZrplPreview.Participant{Id=id,Name=name,Deck=deck,Slot=slot,Tier=tier,Team=team};
            else {ZrplPreview.Participant player=file.Players[i];Check(id==player.Id&&name==player.Name&&slot==player.Slot&&tier==player.Tier&&team==player.Team&&deck.Length==player.Deck.Length);for(int c=0;c<deck.Length;c++)Check(deck[c]==player.Deck[c]);}}
        // Half the players must be on team 1; with unique slots, four players mean two per team.
        Check(Array.FindAll(file.Players,player=>player.Team==1).Length==players/2);break;
// The level becomes MapId. The level and stage ids are kept in Metadata so that re-validation can
// compare them.
case 2: Check(record==3);int level=reader.Int(),mode=reader.Int(),stage=reader.Int();Check(level>0&&mode>0&&stage>0);if(discover){file.MapId=level;file.Mode=mode;file.Metadata["level_id"]=(LitJson.JsonData)level;file.Metadata["stage_id"]=(LitJson.JsonData)stage;}else Check(level==Number(file.Metadata["level_id"])&&mode==file.Mode&&stage==Number(file.Metadata["stage_id"]));break;
// One skipped long, then up to 4096 entities with 6 finite floats each.
case 7: Check(record==4);reader.Long();int instances=reader.Count(4096);for(int i=0;i<instances;i++)Entity(reader,6,file.RecordedUnits);break;
case 3: Check(record==5);reader.Float();break;
// Types 4, 5, 6, 9 and 10 may only appear after the five header records; type 5 skips 8 bytes and
// then a length-prefixed blob.
case 4: Check(record>5);reader.Int();Entity(reader,11,file.RecordedUnits);break;
case 5: Check(record>5);reader.Skip(8);reader.Skip(reader.Count(MaxRaw));break;
case 6: Check(record>5);reader.Skip(4);break;
// The end record holds UTF-16 JSON of even byte length up to 8 MiB. win_faction must be 1 to 3,
// and play_time is digit text parsed to between 0 and int.MaxValue seconds.
case 8: Check(record>5);int bytes=reader.Count(8388608);Check(bytes%2==0);string json=reader.Unicode(bytes);ZrplPreview.BoundJson(json);LitJson.JsonData result=LitJson.JsonMapper.ToObject(json);long win=Number(result["win_faction"]);Check(win>=1&&win<=3&&result["play_time"].IsString&&long.TryParse((string)result["play_time"],out long duration));duration=long.Parse((string)result["play_time"]);Check(duration>=0&&duration<=int.MaxValue);
 // Setting sawEnd makes any later record fail the check at the top of the loop.
 if(discover){ValidateResultPlayers(result,file.Players);file.Winner=(int)win;file.Metadata["duration_seconds"]=(LitJson.JsonData)duration;}else Check(win==file.Winner&&duration==Number(file.Metadata["duration_seconds"]));sawEnd=true;break;
case 9: Check(record>5);reader.Skip(28);break;
case 10: Check(record>5);reader.Skip(12);break;
// Unknown types are rejected, and the recording must contain an end record.
default:Check(false);break;}}Check(sawEnd);}}
        /// <summary>
        /// user_dark maps to team 1 and user_light to team 2. Each list holds half the players, and
        /// each usn must parse to a unique id that belongs to a player on that team.
        /// </summary>
        private static void ValidateResultPlayers(LitJson.JsonData result,ZrplPreview.Participant[] players){HashSet<long> ids=new HashSet<long>();foreach(string key in new[]{"user_dark","user_light"}){Check(result.Keys.Contains(key)&&result[key]!=null&&result[key].IsArray&&result[key].Count==players.Length/2);foreach(LitJson.JsonData user in result[key]){Check(user.IsObject&&user.Keys.Contains("usn")&&user["usn"].IsString&&long.TryParse((string)user["usn"],out long id));id=long.Parse((string)user["usn"]);Check(ids.Add(id)&&Array.Exists(players,player=>player.Id==id&&player.Team==(key=="user_dark"?1:2)));}}}
        /// <summary>
        /// Entity: a non-negative int, team 1 or 2, a positive id added to the unit set, then the
        /// requested number of finite floats.
        /// </summary>
        private static void Entity(Reader reader,int floats,HashSet<int> units){Check(reader.Int()>=0);int team=reader.Int();Check(team==1||team==2);int id=reader.Int();Check(id>0);units.Add(id);for(int i=0;i<floats;i++)reader.Float();}
        /// <summary>
        /// Same rule as ZrplPreview.Numeric, but fails with the recording's exception message.
        /// </summary>
        private static long Number(LitJson.JsonData value){Check(value.IsInt||value.IsLong);return value.IsInt?(int)value:(long)value;}
    }

    public static class ZrplTrust {
        /// <summary>
        /// Each entry is an issuer id, a key id and a hex-encoded public key.
        /// </summary>
        private static readonly string[][] Official={new[]{"force-arena-official","official-v1","8dfc8cf1c64eb329c614d39a3d34008ac4be3714cc314d6d4d69b48e741cb629"}};
        /// <summary>
        /// Consulted only when development is true.
        /// </summary>
        private static readonly string[][] Development={new[]{"lucrehulk-dev-local","dev-20261106-96699c10b02a","e982a90fc361b444c6f35eb560bdfe65c8418d0c35a8d708091f03d4a3c61b71"}};
        /// <summary>
        /// Returns null when verified and a warning text for unsigned or unknown-signer replays; it
        /// throws on contradictory or invalid signing data.
        /// </summary>
        public static string Check(ZrplPreview file,bool development){
 // All four keys must exist even in unsigned replays.
 var m=file.Metadata; string[] fields={"signing_version","signature_algorithm","issuer_id","signing_key_id"}; foreach(string f in fields) if(!m.Keys.Contains(f)) throw new InvalidDataException("Missing replay signing fields.");
 // An unsigned replay must have all four fields null.
 if(file.SignatureBytes==null){foreach(string f in fields)if(m[f]!=null)throw new InvalidDataException("Unsigned replay has contradictory signing fields.");return "This replay is unsigned. Its origin and contents cannot be authenticated.";}
 // Only signing version 1 with Ed25519 and string issuer and key ids is accepted.
 if(!m["signing_version"].IsInt||(int)m["signing_version"]!=1||!m["signature_algorithm"].IsString||(string)m["signature_algorithm"]!="Ed25519"||!m["issuer_id"].IsString||!m["signing_key_id"].IsString)throw new InvalidDataException("Unsupported replay signature.");
 string issuer=(string)m["issuer_id"], key=(string)m["signing_key_id"];
 // Official keys are tried first, so a development entry cannot shadow an official pair.
 byte[] publicKey=Find(Official,issuer,key)??(development?Find(Development,issuer,key):null);
 if(publicKey==null)return "This replay was signed by an unknown server. Its signature cannot be checked by this app.";
 // Verification needs the bytes kept by a retainPayload read.
 if(!JALVAVIO.Replays.ZrplSignature.Verify(file.MetadataBytes,file.RecordingBytes,file.SignatureBytes,publicKey))
  throw new InvalidDataException("Invalid replay signature. The file may have been changed or damaged.");
 return null;}
        /// <summary>
        /// Both issuer and key id must match exactly.
        /// </summary>
        private static byte[] Find(string[][] identities,string issuer,string keyId){foreach(string[] identity in identities)if(identity[0]==issuer&&identity[1]==keyId)return Hex(identity[2]);return null;}
        /// <summary>
        /// Two hex characters per byte, parsed in base 16.
        /// </summary>
        private static byte[] Hex(string text){byte[] bytes=new byte[text.Length/2];for(int i=0;i<bytes.Length;i++)bytes[i]=Convert.ToByte(text.Substring(i*2,2),16);return bytes;}
    }
}
