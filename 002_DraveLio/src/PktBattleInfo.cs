/*
 * Battle descriptor whose mode defaults to None; the constructor starts vecUsers as an empty list.
 */
using System.Collections.Generic;

public class PktBattleInfo
{
    public eMatchMode mode = eMatchMode.None;
    public uint roomNumber;
    public long startTime;
    public long battleKey;
    public List<long> vecUsers;
    public string gameInfo;
    public string ip;
    public int port;

    public PktBattleInfo()
    {
        vecUsers = new List<long>();
    }
}
