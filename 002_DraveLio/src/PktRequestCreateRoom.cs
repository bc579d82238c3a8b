/*
 * Room creation request that carries match mode, AI match type, stage, and the dark and light team
 * rosters as PktMatchingInfo lists.
 */
using System.Collections.Generic;

public class PktRequestCreateRoom
{
    public eMatchMode managerMatchMode = eMatchMode.None;
    public eAiMatchType aiMatchType = eAiMatchType.None;

    /// <summary>
    /// 메니저 우너격
    /// </summary>
    public ulong matchIndex;

    public string uuid;

    public int stageId;
    public int resourceLevel;
    public List<PktMatchingInfo> darkMatchList;
        
    public List<PktMatchingInfo> lightMatchList;

    public long   darkClanNo;//길드전시 필요 PktMatchUserInfo
    public long   darkBattleKey;
    public long   lightClanNo;
    public long   lightBattleKey;


    /// <summary>
    /// Both team lists start empty and both modes default to None, so callers only need to append
    /// players.
    /// </summary>
    public PktRequestCreateRoom()
    {
        darkMatchList = new List<PktMatchingInfo>( );
        lightMatchList = new List<PktMatchingInfo>( );
    }
}
