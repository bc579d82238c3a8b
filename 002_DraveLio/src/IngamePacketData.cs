/*
 * Records in-game packets as lists of typed values. Begin opens a new PacketData and writes its
 * type byte and time integer, the AddData overloads append more values to the most recent packet
 * and add to its totalSize, and the static dataTo helpers read a value back by index. Each value
 * is wrapped in a small IData struct, so a reader must cast to the same struct type that was
 * written. packetDatas holds packets in the order they were begun, and every write goes through
 * GetLastData, so a packet must exist before values are added.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Nettention.Proud;

public partial class IngamePacketData
{
    /// <summary>
    /// Index of the packet type byte in datas. Index 1 holds the time, and payload values start at
    /// index 2, right after the two header entries that Begin writes.
    /// </summary>
    public static readonly int DATAOFFSET_DATATYPE = 0;
    public static readonly int DATAOFFSET_TIME = 1;
    public static readonly int DATAOFFSET_DATA = 2;
    public static readonly int DATAOFFSET_TERM = 2;

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataByte : IData
    {
        public byte value { get; private set; }

        public DataByte(byte value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataInteger : IData
    {
        public int value { get; private set; }

        public DataInteger(int value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataUnsignedInteger : IData
    {
        public uint value { get; private set; }

        public DataUnsignedInteger(uint value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataBigInteger : IData
    {
        public long value { get; private set; }

        public DataBigInteger(long value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataFloat : IData
    {
        public float value { get; private set; }

        public DataFloat(float value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataDouble : IData
    {
        public double value { get; private set; }

        public DataDouble(double value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataList : IData
    {
        public IList value { get; private set; }

        public DataList(IList value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataByteArray : IData
    {
        public ByteArray value { get; private set; }

        public DataByteArray(ByteArray value)
        {
            this.value = value;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Size = 1)]
    public struct DataString : IData
    {
        public string value { get; private set; }

        public DataString(string value)
        {
            this.value = value;
        }
    }

    /// <summary>
    /// Stored as a single byte in the header, so values must fit in 0 to 255. The client-side
    /// entries start at 200, which makes UserInfo_byClient 201, GameOver_byClient 202 and MaxCount
    /// 203.
    /// </summary>
    public enum DataType
    {
        Version,
        UserInfo,
        LoadLevel,
        DemoStartGame,
        AiCreateEntity,
        AiUpdateEntity,
        AiDestroyEntity,
        LevelResourceData,
        GameOver,
        PingAlarm,
        EmotionAlarm,
        GlobalInfo,
        Start_byClient = 200,
        UserInfo_byClient,
        GameOver_byClient,
        MaxCount,
    }

    /// <summary>
    /// Not assigned in this class. They are read through GetPlayStartTime and
    /// GetFirstPlayDataOffset.
    /// </summary>
    protected float playStartTime;
    protected int firstPlayDataOffset;
    protected BetterList<PacketData> packetDatas = new BetterList<PacketData>();

    /// <summary>
    /// Each reader unboxes the IData at the given index. If a different struct type is stored
    /// there, the cast throws InvalidCastException.
    /// </summary>
    public static byte dataToByte(BetterList<IData> stream, int offset)
    {
        return ((DataByte)stream[offset]).value;
    }

    public static int dataToInt(BetterList<IData> stream, int offset)
    {
        return ((DataInteger)stream[offset]).value;
    }

    public static uint dataToUnsignedInt(BetterList<IData> stream, int offset)
    {
        return ((DataUnsignedInteger)stream[offset]).value;
    }

    public static long dataToBigInt(BetterList<IData> stream, int offset)
    {
        return ((DataBigInteger)stream[offset]).value;
    }

    public static float dataToFloat(BetterList<IData> stream, int offset)
    {
        return ((DataFloat)stream[offset]).value;
    }

    public static double dataToDouble(BetterList<IData> stream, int offset)
    {
        return ((DataDouble)stream[offset]).value;
    }

    public static IList dataToList(BetterList<IData> stream, int offset)
    {
        return ((DataList)stream[offset]).value;
    }

    public static ByteArray dataToByteArray(BetterList<IData> stream, int offset)
    {
        return ((DataByteArray)stream[offset]).value;
    }

    public static string dataToString(BetterList<IData> stream, int offset)
    {
        return ((DataString)stream[offset]).value;
    }

    [Serializable]
    public class PacketData
    {
        /// <summary>
        /// Running size count: 1 for a byte, 4 for int, uint and float, 8 for long and double,
        /// Count for list and ByteArray values, and Length for strings.
        /// </summary>
        public int totalSize
        {
            get;
            set;
        }

        public BetterList<IData> datas
        {
            get;
            private set;
        }

        /// <summary>
        /// Begin adds the index where payload values start, which is 2 after the two header values.
        /// </summary>
        public BetterList<int> offsets
        {
            get;
            set;
        }

        public PacketData()
        {
            totalSize = 0;
            datas = new BetterList<IData>();
            offsets = new BetterList<int>();
        }

        public DataType GetPacketType()
        {
            return (DataType)dataToByte(datas, DATAOFFSET_DATATYPE);
        }

        public int GetPacketTime()
        {
            return dataToInt(datas, DATAOFFSET_TIME);
        }
    }

    public float GetPlayStartTime()
    {
        return playStartTime;
    }

    public int GetFirstPlayDataOffset()
    {
        return firstPlayDataOffset;
    }

    public int GetDataCount()
    {
        return packetDatas.size;
    }

    public PacketData GetData(int index)
    {
        // An out-of-range index returns null instead of throwing, for example -1 or an index equal
        // to GetDataCount().
        if (0 > index || index >= GetDataCount())
        {
            return null;
        }

        return packetDatas[index];
    }

    public PacketData GetLastData()
    {
        if (GetDataCount() <= 0)
        {
            return null;
        }

        return packetDatas[GetDataCount() - 1];
    }

    public void ClearData()
    {
        packetDatas.Clear();
    }

    public void Begin(DataType dataType, int dataTime)
    {
        // After these three steps datas is [type byte, time int], so the offset recorded is 2 and
        // totalSize is 1 + 4 = 5.
        AddPacketData();
        AddData((byte)dataType);
        AddData((int)dataTime);

        GetLastData().offsets.Add(GetLastData().datas.size);
    }

    public void End()
    {
    }

    public virtual void AddPacketData()
    {
        // Only appends an empty packet. Callers such as Begin must then write the header
        // themselves.
        packetDatas.Add(new PacketData());
    }

    public virtual void AddData(byte value)
    {
        // GetLastData returns null when no packet exists, so calling any AddData overload before
        // Begin or AddPacketData throws NullReferenceException.
        GetLastData().datas.Add(new DataByte(value));
        GetLastData().totalSize += 1;
    }

    public virtual void AddData(int value)
    {
        GetLastData().datas.Add(new DataInteger(value));
        GetLastData().totalSize += 4;
    }

    public virtual void AddData(uint value)
    {
        GetLastData().datas.Add(new DataUnsignedInteger(value));
        GetLastData().totalSize += 4;
    }

    public virtual void AddData(long value)
    {
        GetLastData().datas.Add(new DataBigInteger(value));
        GetLastData().totalSize += 8;
    }

    public virtual void AddData(float value)
    {
        GetLastData().datas.Add(new DataFloat(value));
        GetLastData().totalSize += 4;
    }

    public virtual void AddData(double value)
    {
        GetLastData().datas.Add(new DataDouble(value));
        GetLastData().totalSize += 8;
    }

    public virtual void AddData(IList value)
    {
        DataList data = new DataList(value);
        GetLastData().datas.Add(data);
        // Adds the number of list elements to totalSize, not a byte count. A null list throws at
        // Count.
        GetLastData().totalSize += data.value.Count;
    }

    public virtual void AddData(ByteArray value)
    {
        DataByteArray data = new DataByteArray(value);
        GetLastData().datas.Add(data);
        GetLastData().totalSize += data.value.Count;
    }

    public virtual void AddData(string value)
    {
        DataString data = new DataString(value);
        GetLastData().datas.Add(data);
        // Adds the character count (Length), not an encoded byte count. A null string throws here.
        GetLastData().totalSize += data.value.Length;
    }
}
