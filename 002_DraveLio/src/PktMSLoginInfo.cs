using System.Collections.Generic;

public class PktMSLoginInfo
{
    /// <summary>
    /// 모드
    /// </summary>
    public eMatchMode mode = eMatchMode.None;

    /// <summary>
    /// 덱ID
    /// </summary>
    public int deck_id;
    /// <summary>
    /// UID
    /// </summary>
    public long usn;
    /// <summary>
    /// 닉네임
    /// </summary>
    public string nick;
    /// <summary>
    /// 레이팅
    /// </summary>
    public int elo;
    /// <summary>
    /// 진영
    /// </summary>
    public int faction;

    /// <summary>
    /// No summary; it starts at 0 when not sent.
    /// </summary>
    public int faction_level;

    /// <summary>
    /// 사다리 랭킹
    /// </summary>
    public int ladder_rank;

    public int mental_point;
    /// <summary>
    /// 2015-11-19 추가, 서버에서 끝장조절봇 시즌1 항목에 대해 AI Match인지 아니면 유저를 생성해야하는지 결정하기위해 사용됨.
    /// </summary>
    public eAiMatchType ai_match_type = eAiMatchType.None;

    /// <summary>
    /// tier_code and tier are two separate ints; each is filled on its own.
    /// </summary>
    public int tier_code;

    public int tier;

    /// <summary>
    /// 첨부한 리더 카드 ID
    /// </summary>
    public int leaderCardId;

    /// <summary>
    /// 리더카드 변신후 포일 스킨 ID
    /// </summary>
    public int foil_id;

    /// <summary>
    /// 카드 포인트
    /// 누적되는 총합.
    /// </summary>
    public int card_point;

    /// <summary>
    /// Deck contents as ints; the list is created empty in the constructor.
    /// </summary>
    public List<int> deckinfo;

    /// <summary>
    /// 클랜 고유번호...기본은 -1.
    /// </summary>
    public long clanNo;
    /// <summary>
    /// 클랜멤버등급.
    /// </summary>
    public int clanMemberGrade;
    /// <summary>
    /// 클랜 이름
    /// </summary>
    public string clanName;

    /// <summary>
    /// 멀티플레이에서 특정 모드(대장전,진영전) 선택시 맺은 배틀키
    /// </summary>
    public long battleKey;
    /// <summary>
    /// 맺은 배틀키 팀에 대한 정보
    /// </summary>
    public int team;

    /// <summary>
    /// Defaults to false.
    /// </summary>
    public bool is_challenge;

    /// <summary>
    /// 재 대결 횟수
    /// </summary>
    public int rematch_count;

    /// <summary>
    /// 전용 챌린지 선택 리더
    /// </summary>
    public int leader_trainind_idx;

    /// <summary>
    /// 리더 훈련 스킨 복장 전용 ID
    /// </summary>
    public int foil_training_id;

    /// <summary>
    /// 챌린지 AI인경우 입장으로 가지고 있는 시대 관련 효과를 가지고 있는 배열
    /// </summary>
    public List<int> era_skill_list;

    /// <summary>
    /// 방장유저가 프리매칭으로 입장하였는지 여부.
    /// </summary>
    public bool is_free_matching;

    /// <summary>
    /// 버프 받은 상태인지
    /// </summary>
    public bool is_active_game;

    /// <summary>
    /// 입장에 있는 ai의 포인트 속도
    /// </summary>
    public int ai_point_delay;

    /// <summary>
    /// 시대 그룹 어빌리티 값
    /// </summary>
    public List<int> era_group_skill_list;

    /// <summary>
    /// The three lists are created empty, so a login with no deck or era data still carries
    /// non-null lists. mode and ai_match_type already start at None through their initializers.
    /// </summary>
    public PktMSLoginInfo()
    {
        deckinfo = new List<int>();
        era_skill_list = new List<int>();
        era_group_skill_list = new List<int>();
    }
}
