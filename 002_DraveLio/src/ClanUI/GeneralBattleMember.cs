/*
 * Holds one matched battle built from a battle packet: its key, start time, room, server address
 * and port, mode, participant ids and optional map settings. The constructor copies each field and
 * adds the packet's user ids to its own list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ClanUI
{
    public class GeneralBattleMember
    {
        public long                 battleKey = 0;
        public long                 startTime = 0;
        public uint                 roomNumber = 0;
        public string               ip = string.Empty;
        public int                  port = 0;
        public eMatchMode           mode;

        public List<long>           matchingUser = new List<long>();	//대결전 참가자
        public GameSettingInfo      gameSettingInfo = null;	        //대결전 맵 정보

        public GeneralBattleMember(PktBattleInfo _info)
        {
            battleKey = _info.battleKey;
            startTime = _info.startTime;
            roomNumber = _info.roomNumber;
            ip = _info.ip;
            port = _info.port;
            mode = _info.mode;

            for (int i = 0; i < _info.vecUsers.Count; ++i)
            {
                matchingUser.Add(_info.vecUsers[i]);
            }

            // A null or empty gameInfo leaves gameSettingInfo null; a parse failure is logged and
            // also leaves it null.
            if( !string.IsNullOrEmpty(_info.gameInfo) )
            {
                try
                {
                    gameSettingInfo = GameSettingInfo.Create( _info.gameInfo );
                }
                catch
                {
                    Debug.LogError("Json Parsing error - " + _info.gameInfo);
                }
            }
        }
    }
}
