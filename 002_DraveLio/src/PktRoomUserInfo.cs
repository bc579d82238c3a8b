using Nettention.Proud;

public class PktRoomUserInfo
{
    public int member_idx;
    public int net_id;
    public bool is_host;
    public string nick; //not empty

    public long uid;
    public int user_hero;
    public int user_elo;

    /// <summary>
    /// DB_UserStatus 에서 이놈이 MAX 값이면 그건 200자 메시지 지원 유저이다.
    /// </summary>
    public bool has_signal;


    /// <summary>
    /// Sized and filled in the constructor.
    /// </summary>
    public ByteArray[] player_data;

    public int lat_x1000;
    public int lon_x1000;

    public ulong internal_game_alive_ts;
    public int give_total_damage;

    /// <summary>
    /// 0 . 1           3 . 2
    /// Team0       VS      Team1
    /// Player0             Player1
    /// Player2             Player3
    /// 0. 1            2 . 3
    /// Team0       VS      Team1
    /// Player0             Player1
    /// </summary>
    public byte team;

    public bool is_loading_complete;

    public int slot_id;

    public int ladder_rank;

    public int ai_id;

    public bool introComplete;

    public int account_level;

    /// <summary>
    /// player_data always has exactly two entries, and each is created here. Indices other than 0
    /// and 1 throw IndexOutOfRangeException.
    /// </summary>
    public PktRoomUserInfo()
    {
        player_data = new ByteArray[2];
        for (int i = 0; i < 2; i++)
        {
            this.player_data[i] = new ByteArray();
        }
    }
}

/// <summary>
/// Reduced user entry carrying matchIndex, nick and usn.
/// </summary>
public class PktRoomUserInfoForMatchingServer
{
    public ulong matchIndex;
    public string nick;
    public long usn;
}
