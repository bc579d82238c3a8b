using System.IO;
using Nettention.Proud;

/// <summary>
/// Holds the game room's unit events (create, update, destroy) while the scene cannot apply
/// them - on reconnect, on joining as an observer, while the network lags - and replays them
/// later with their original spacing.
/// <para>
/// Open: events are only recorded. Processing: events are recorded and UpdateConsume plays
/// them back. Close: events go straight to UnitManager. Each record is written by PVPClient as
/// its arrival time, a kind tag (0 create, 1 update, 2 destroy) and the event's fields, and is
/// read back here in the same order.
/// </para>
/// </summary>
public static class PacketBuffer
{
    public enum PackBufferMode
    {
        PacketBufferOpen,
        PacketBufferProcessing,
        PacketBufferClose,
    }

    public static PackBufferMode Mode = PackBufferMode.PacketBufferClose;

    /// <summary>Records written and not yet played back.</summary>
    public static int PacketCount;

    private static readonly MemoryStream stream = new MemoryStream();
    private static readonly BinaryWriter writer = new BinaryWriter(stream);
    private static readonly BinaryReader reader = new BinaryReader(stream);
    private static long readPosition;
    private static int clearCount;

    /// <summary>
    /// The playback clock, in the recorded arrival times; it starts at the first record played
    /// after the buffer was empty, so that record goes at once and the rest keep their spacing.
    /// </summary>
    private static float playTime;
    private static bool playing;

    public static void Add(int value)
    {
        writer.Write(value);
    }

    public static void Add(float value)
    {
        writer.Write(value);
    }

    public static void Add(ByteArray value)
    {
        int count = value != null ? value.Count : 0;
        writer.Write(count);
        if (count > 0)
        {
            writer.Write(value.data, 0, count);
        }
    }

    /// <summary>
    /// Advances the playback clock by deltaTime and hands every record that is due to UnitManager.
    /// </summary>
    public static void UpdateConsume(float deltaTime)
    {
        if (PacketCount <= 0)
        {
            playing = false;
            return;
        }

        long writePosition = stream.Position;
        int clears = clearCount;
        stream.Position = readPosition;
        try
        {
            if (playing)
            {
                playTime += deltaTime;
            }
            while (PacketCount > 0)
            {
                long recordStart = stream.Position;
                float time = reader.ReadSingle();
                if (!playing)
                {
                    playTime = time;
                    playing = true;
                }
                if (time > playTime)
                {
                    stream.Position = recordStart;
                    break;
                }
                Dispatch(reader.ReadInt32());
                // A handler may have cleared the buffer (the game ended or reconnected).
                if (clears != clearCount)
                {
                    return;
                }
                PacketCount--;
            }
            readPosition = stream.Position;
        }
        finally
        {
            if (clears == clearCount)
            {
                stream.Position = writePosition;
            }
        }

        // Everything recorded has been played: the stream starts over.
        if (PacketCount <= 0)
        {
            StreamClear();
        }
    }

    private static void Dispatch(int kind)
    {
        switch (kind)
        {
            case 0:
            {
                int parentId = reader.ReadInt32();
                int entityId = reader.ReadInt32();
                int teamType = reader.ReadInt32();
                int unitId = reader.ReadInt32();
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                float z = reader.ReadSingle();
                float dirX = reader.ReadSingle();
                float dirY = reader.ReadSingle();
                float dirZ = reader.ReadSingle();
                float skillCoolTime = reader.ReadSingle();
                PktEntityCreateData createData = new PktEntityCreateData();
                createData.hp = reader.ReadSingle();
                createData.maxHP = reader.ReadSingle();
                createData.secondHP = reader.ReadSingle();
                createData.maxSecondHP = reader.ReadSingle();
                UnitManager.ListenCreateEntity(0, parentId, entityId, teamType, unitId, x, y, z, dirX, dirY, dirZ, skillCoolTime, createData);
                break;
            }
            case 1:
            {
                int entityId = reader.ReadInt32();
                int updateState = reader.ReadInt32();
                int count = reader.ReadInt32();
                byte[] bytes = reader.ReadBytes(count);
                UnitManager.ListenUpdateEntity(0, entityId, updateState, new ByteArray(bytes, count));
                break;
            }
            case 2:
            {
                UnitManager.ListenDestroyEntity(0, reader.ReadInt32());
                break;
            }
        }
    }

    /// <summary>Drops every record not yet played.</summary>
    public static void StreamClear()
    {
        stream.SetLength(0);
        readPosition = 0;
        clearCount++;
        PacketCount = 0;
        playing = false;
    }

    public static void CloseBuffer()
    {
        Mode = PackBufferMode.PacketBufferClose;
    }
}
