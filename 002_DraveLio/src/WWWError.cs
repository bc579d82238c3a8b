public static class WWWError
{
  /// <summary>
  /// These values match resultCode as the server returns it. Changing one breaks every check that
  /// compares against it. No constant is defined for 15–19, 64–67 or 69–71.
  /// </summary>
  public const int Ok                                       =  0;         // 정상
  public const int Server                                   =  1;         // 서버 오류
  public const int DB                                       =  2;         // DB 오류
  public const int Redis                                    =  3;         // Redis 오류
  public const int NoData                                   =  4;         // 데이터가 없음
  public const int InvalidParameter                         =  5;         // 파라미터 오류(검증 실패 등)
  public const int Inspection                               =  6;         // 서버 점검 중
  public const int BlockCommand                             =  7;         // 사용 불가능한 명령(특정 상황에서 명령이 불가능하도록 막아둠)
  public const int DuplicatePacket                          =  8;         // 이전 packetSeq와 요청 온 packetSeq가 같음(재요청 시 동일하게 반환)
  public const int DuplicatedLogin                          =  9;         // 중복 로그인 - 다시 로그인하라는 items에 이전 로그인 결과로 내려줬던 items를 그대로 사용할 것.
  public const int SessionExpired                           = 10;         // 세션 만료(다시 로그인해야 함)
  public const int BanWord                                  = 11;         // 금지단어 포함
  public const int ClosedServer                             = 12;         // 서비스 종료
  public const int ClosedContents                           = 13;         // 종료된 컨텐츠
  public const int InvalidVersion                           = 14;
  public const int NotEnoughMoney                           = 20;         // 돈 부족
  public const int NotEnoughMileage                         = 21;         // 마일리지 부족
  public const int ReceiptAlreadyReward                     = 22;         // 이미 지급한 구글 영수증
  public const int UnregisteredPID                          = 23;         // 미등록 PID
  public const int CardFactionNotMatch                      = 24;         // 진영이 다른 카드.
  public const int SlotMaxOver                              = 25;         // 슬롯 오픈 가능 갯수 오버
  public const int NoNewReturnUser                          = 26;         // 신규 취집 유저 없음
  public const int EventInfomationNotExist                  = 27;         // 이벤트 정보를 찾을 수 없음
  public const int RewardDataNotExist                       = 28;         // 보상 데이터를 찾을 수 없음
  public const int OldDataHash                              = 29;         // 이전 데이터의 hash값
  public const int RedisPackSlotList                        = 30;         // redis pack slot list 오류 발생
  public const int RedisTermService                         = 31;         // redis 팩 기간제 유저 리스트 조회 오류
  public const int SlotOpenFailed                           = 32;         // 슬롯 확장 실패
  public const int SecurityError                            = 33;         // 보안오류로 다시 로그인
  public const int DuplicatedNickname                       = 34;         // 닉네임 중복
  public const int BlockUser                                = 35;         // 차단된 계정
  public const int AlreadyInBattle                          = 36;
  public const int DeckError                                = 37;         // 덱 구성 에러, 슬롯 없거나 동일한 슬롯 덱 선택
  public const int InvalidData                              = 38;                            // 현재 유저 데이터나 이벤트 데이터가 손상됨
  public const int DoesNotExpireTime                        = 39;                            // 보상 만료기간 지나지 않아 삭제할 수 없음
  public const int Overlap                                  = 40;                            // 보상함 도배 방지(보상지급 요청이 이미 진행중일 때)
  public const int ModeNotFound                             = 41;					                   // 존재하지 않는 게임모드
  public const int NotReward                                = 42;					                   // 아이템이 지급완료 되지 않음
  public const int KeepReward                               = 43;					                   // 보상한 아이템을 Keep할 수 없음
  public const int AlreadyReward                            = 44;                            // 아이템을 지급할 수 없음(이미 지급했거나 지급하지 않는 아이템임)
  public const int CanNotStart                              = 45;                            // 시작할 수 없는 상태
  public const int Disabled                                 = 46;                            // 사용 불가한 기능 (현재 날짜)
  public const int NotExist                                 = 47;                            // 존재하지 않는 기능
  public const int InvalidRequest                           = 48;                            // 잘못된 요청
  public const int SoldOut                                  = 49;                            // 패키지 판매기간이 지난 패키지 아이템
  public const int PackInfoNotFound                         = 50;                            // 패키지 없음 
  public const int PackDropInfoNotFound                     = 51;                            // 패키지 드롭 정보 없음
  public const int NoMoreReward                             = 52;                            // 보상에 맞는 조건까지 도달하지 못함.
  public const int NotAbleReceiveReward                     = 53;                            // 해당 시간에는 보상을 받지 못함.
  public const int Expired                                  = 54;                            // 만료된 기능
  public const int RewardReaminTime                         = 55;                            // 보수 만료시간이 지나지 않음
  public const int Lack                                     = 56;                            // 개수 부족
  public const int Duplicated                               = 57;                            // 중복, 이미 존재함
  public const int AlreadyArcade                            = 58;                            // 최근 아케이드에 이미 참가했음
  public const int NotFoundUsn                              = 59;                            // USN을 찾을 수 없음
  public const int AlreadyStarted                           = 60;                            // 이벤트가 이미 시작
  public const int Over                                     = 61;                            // 한도 초과
  public const int NotSettingFlag                           = 62;                            // 플래그가 구성되지 않음
  public const int NotEnoughStock                           = 63;                            // 재고 부족
  public const int NotExpendSlot                            = 68;                            // 확장 슬롯이 없음.
  public const int SeasonBreakTime                          = 72;									                 // 시즌 브레이크 시간
  public const int NotEnoughTotalStock                      = 73;                            // 전체 한도 재고 부족

  /// <summary>
  /// A composed code is source * 100000 + value. Within the value, IsError compares only the lowest
  /// three digits.
  /// </summary>
  private const int SOURCE_POS                              = 100000;     // source별 분류 값은 "2자리 수"로 구분
  private const int PACKET_POS                              = 1000;       // packet별 sub index는 3자리 수로 구분

  /// <summary>
  /// Only a raw 0 counts. A source-tagged code such as Make(1, Ok) = 100000 is not a success here.
  /// </summary>
  public static bool IsSuccess(this WWWResponse.Empty _response)
  {
    return _response.resultCode == WWWError.Ok;
  }

  public static bool IsError(this WWWResponse.Empty _response, int _code)
  {
    // This matches only source 1 and compares the last three digits, so 100044 and 101044 both
    // match AlreadyReward (44). A _code of 1000 or more can never match.
    return IsSource(_response.resultCode, 1)
      && _response.resultCode % PACKET_POS == _code;
  }

  public static int Make(int _source, int _value)
  {
    // Example: Make(1, 44) = 100044. _value must stay below 100000, or it carries into the source:
    // Make(1, 100000) = 200000 reads as source 2. A source of 21475 or more overflows int.
    return _source * SOURCE_POS + _value;
  }

  public static bool IsSource(int _value, int _source)
  {
    // Integer division drops the lower five digits, so 100044 / 100000 = 1. A raw code below
    // 100000, such as 44, reads as source 0.
    return _value / SOURCE_POS == _source;
  }

  public static int GetSourceDesc(int _value)
  {
    // This returns the lower five digits, so 100044 gives 44. A raw code below 100000 comes back
    // unchanged.
    return _value % SOURCE_POS;
  }
}
