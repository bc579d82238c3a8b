using System.Collections.Generic;

/// <summary>
/// 배틀 에뮬레이션에서 사용될 정보 , 매칭서버 -> game server로 해당정보를 보내고 RMI_C2S_ConnectToBattleEmulationServer pkt에
/// 첨부 할 방장 정보들
/// </summary>
public class PktMatchUserInfo
{
    /// <summary>
    /// 계정 주인 usn
    /// </summary>
    public long usn;
    /// <summary>
    /// elo 점수
    /// </summary>
    public int elo;
    /// <summary>
    /// 숙련도
    /// </summary>
    public int level;
    /// <summary>
    /// 숙련도 점수
    /// </summary>
    public int ladder_rank;
    /// <summary>
    /// 영웅 카드 id
    /// </summary>
    public uint leaderCard;
    /// <summary>
    /// 포일 id
    /// </summary>
    public uint foil_id;
    /// <summary>
    /// 덱 카드 id 정보
    /// </summary>
    public List<int> deckinfo;
    /// <summary>
    /// 좋아요 횟수
    /// </summary>
    public int good_point;
    /// <summary>
    /// 좋아요를 보냈ㄴ느가?
    /// </summary>
    public bool send_good;
    /// <summary>
    /// ai인지?
    /// </summary>
    public long ai_id;
    /// <summary>
    /// Null until set; there is no default nickname.
    /// </summary>
    public string nick;
    /// <summary>
    /// login?
    /// </summary>
    public bool is_login;
    /// <summary>
    /// connect?
    /// </summary>
    public bool is_connected;
    /// <summary>
    /// 로딩?
    /// </summary>
    public bool is_loading;
    /// <summary>
    /// 인트로?
    /// </summary>
    public bool is_intro;
    /// <summary>
    /// Another state flag beside is_login, is_connected, is_loading and is_intro. All of them start
    /// false.
    /// </summary>
    public bool is_leader_create;
    /// <summary>
    /// Starts at 0, which is also a valid-looking index, so 0 cannot mark an unset slot.
    /// </summary>
    public int slot_idx;
    public string clanName;
    /// <summary>
    /// 위에꺼 저장 하기 위한 길드 키 ㅇ
    /// </summary>
    public long clanNo;
    /// <summary>
    /// Stays 0 when the player did not enter through a battle key.
    /// </summary>
    public long battleKey;
    /// <summary>
    /// 숙련도
    /// </summary>
    public int tierCode;
    /// <summary>
    /// 진영
    /// </summary>
    public int faction;
    /// <summary>
    /// 선택 된 덱에 대한 정보
    /// </summary>
    public int deck_id;
    /// <summary>
    /// 리매치 카운터
    /// </summary>
    public int rematch_count;
    /// <summary>
    /// 리더 훈련 관련 UI의 리더(367)
    /// </summary>
    public int leader_training_idx;

    /// <summary>
    /// No summary; it starts at 0 when not sent.
    /// </summary>
    public int foil_training_id;

    /// <summary>
    /// 챌린지 AI인경우 입장으로 가지고 있는 시대 관련 효과를 가지고 있는 배열
    /// </summary>
    public List<int> era_skill_list;
    /// <summary>
    /// 시대 그룹 관련 효과
    /// </summary>
    public List<int> era_group_skill_list;

    /// <summary>
    /// All three lists are created empty, so PktMatchingInfo and other readers get non-null lists
    /// even when no deck or era data is sent.
    /// </summary>
    public PktMatchUserInfo()
    {
        deckinfo = new List<int>();
        era_skill_list = new List<int>();
        era_group_skill_list = new List<int>();
    }
}
