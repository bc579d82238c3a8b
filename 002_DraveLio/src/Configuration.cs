using System;
using UnityEngine;
using GraphicsUtil;
using iOS = UnityEngine.iOS;

public class Configuration : ScriptableObject
{
    [Serializable]
    public struct AndroidSpec
    {
        // iOS의 DeviceGeneration에 대응되는 Android Spec
        public int CpuCount; // 플랫폼 자체의 갯수
        public int Memory;   // GB
    }

    [Serializable]
    public struct iOSSpec
    {
        // iOS는 게시 후 변경되지 않기 때문에 가능한 코드
        public iOS.DeviceGeneration[] DeviceTypes;
    }

    [Serializable]
    public struct GraphicQuality
    {
        public GraphicAndroid[] Android;
        public GraphicIOS[] IOS;
    }

    [Serializable]
    public struct GraphicAndroid
    {
        public QualityUtil.Graphic Type;
        public int CpuCount;
        public int Memory;
    }

    [Serializable]
    public struct GraphicIOS
    {
        // iOS는 게시 후 변경되지 않기 때문에 가능한 코드
        public QualityUtil.Graphic Type;
        public iOS.DeviceGeneration[] DeviceTypes;
    }

    [Serializable]
    public struct GradeColorList
    {
        public Color Basic;
        public Color GradientTop;
        public Color GradientBottom;
        public Color Alt0;
    }

    [Serializable]
    public struct TierColorList
    {
        public Color GradientTop;
        public Color GradientBottom;
    }

    [Serializable]
    public struct TierBannerColorList
    {
        [Header( "Line" )]
        public Color LineTop;
        public Color LineBottom;
        [Header( "background" )]
        public Color background_Top;
        public Color background_Bottom;
        public Color background_Gradient;
    }

    [Serializable]
    public struct TargetFrameRate
    {
        public AndroidSpec Android;
        public iOSSpec iOS;
    }

    [Serializable]
    public struct AiConfig
    {
        public bool UseLocalPathFinding;
        public bool VisualDebug;
        public bool UseTbb;
        public bool UseStandAlone;

        public int WorldCount;
        public int LevelDataCount;

        public bool PlayerAutoCounterAttack;

        public float AvoidanceCollectorRadius;
        public int AvoidanceType;
        public bool EnableCollision;

        public int SlotCount;

        public float PlayerSkillDistance;


        public float MinimumJumpDistance;
        public float MaximumJumpDistance;
        public float PassCollisionCheckDistance;
        public float PassCollisionCheckDistance2;
        
        public AiDamageRatio DamageRatio;

        public float SnapGrid;

        public int[] LeaderSpawnAbility;

        public AiKnockBackDie NormalDiePush;
        public AiKnockBackDie KnockBackDiePush;

        public float MoveSpeedAbilMin;
        public float MoveSpeedAbilMax;
        public float AtkSpeedAbilMin;
        public float AtkSpeedAbilMax;
        public float CoolSpeedAbilMin;
        public float CoolSpeedAbilMax;
        public float AtkAbilMin;

        public float LatestAtkTime;
        public float KillBonusDelayTime;
        public float AvgVisualSyncTime;

        public int IngameStatus;

        public float AbilityStaminaDefaultDuration;
    }

    [Serializable]
    public struct AiDamageRatio
    {
        /// <summary>
        /// 리더 유닛이 리더 유닛을 공격하는 대상의 데미지 비율
        /// </summary>
        public float LeaderToLeader;
        /// <summary> 리더 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float LeaderToSquad;
        /// <summary> 리더 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float LeaderToUniqueSquad;
        /// <summary> 리더 유닛이 건축물을 공격하는 대상의 데미지 비율 </summary>
        public float LeaderToStructure;
        /// <summary> 리더 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float LeaderToTower;
        /// <summary> 리더 유닛이 넥서스를 공격하는 대상의 데미지 비율 </summary>
        public float LeaderToNexus;

        /// <summary> 스쿼드 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float SquadToLeader;
        /// <summary> 스쿼드 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float SquadToSquad;
        /// <summary> 스쿼드 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float SquadToUniqueSquad;
        /// <summary> 스쿼드 유닛이 건축물을 공격하는 대상의 데미지 비율 </summary>
        public float SquadToStructure;
        /// <summary> 스쿼드 유닛이 타워을 공격하는 대상의 데미지 비율 </summary>
        public float SquadToTower;
        /// <summary> 스쿼드 유닛이 넥서스을 공격하는 대상의 데미지 비율 </summary>
        public float SquadToNexus;

        /// <summary> 특화 스쿼드 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSquadToLeader;
        /// <summary> 특화 스쿼드 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSquadToSquad;
        /// <summary> 특화 스쿼드 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSquadToUniqueSquad;
        /// <summary> 특화 스쿼드 유닛이 건축물을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSquadToStructure;
        /// <summary> 특화 스쿼드 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSquadToTower;
        /// <summary> 특화 스쿼드 유닛이 넥서스를 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSquadToNexus;

        /// <summary> 지원 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float SupportToLeader;
        /// <summary> 지원 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float SupportToSquad;
        /// <summary> 지원 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float SupportToUniqueSquad;
        /// <summary> 지원 유닛이 건축물을 공격하는 대상의 데미지 비율 </summary>
        public float SupportToStructure;
        /// <summary> 지원 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float SupportToTower;
        /// <summary> 지원 유닛이 넥서스을 공격하는 대상의 데미지 비율 </summary>
        public float SupportToNexus;

        /// <summary> 지원 특화 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSupportToLeader;
        /// <summary> 지원 특화 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSupportToSquad;
        /// <summary> 지원 특화 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSupportToUniqueSquad;
        /// <summary> 지원 특화 유닛이 건축물을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSupportToStructure;
        /// <summary> 지원 특화 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSupportToTower;
        /// <summary> 지원 특화 유닛이 넥서스을 공격하는 대상의 데미지 비율 </summary>
        public float UniqueSupportToNexus;

        /// <summary> 건축물 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float StructureToLeader;
        /// <summary> 건축물 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float StructureToSquad;
        /// <summary> 건축물 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float StructureToUniqueSquad;
        /// <summary> 건축물 유닛이 건축물 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float StructureToStructure;
        /// <summary> 건축물 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float StructureToTower;
        /// <summary> 건축물 유닛이 넥서스을 공격하는 대상의 데미지 비율 </summary>
        public float StructureToNexus;

        /// <summary> 타워 건축물 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float TowerToLeader;
        /// <summary> 타워 건축물 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float TowerToSquad;
        /// <summary> 타워 건축물 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float TowerToUniqueSquad;
        /// <summary> 타워 건축물 유닛이 건축물 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float TowerToStructure;
        /// <summary> 타워 건축물 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float TowerToTower;
        /// <summary> 타워 건축물 유닛이 넥서스을 공격하는 대상의 데미지 비율 </summary>
        public float TowerToNexus;

        /// <summary> 넥서스 건축물 유닛이 리더 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float NexusToLeader;
        /// <summary> 넥서스 건축물 유닛이 일반 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float NexusToSquad;
        /// <summary> 넥서스 건축물 유닛이 특화 스쿼드 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float NexusToUniqueSquad;
        /// <summary> 넥서스 건축물 유닛이 건축물 유닛을 공격하는 대상의 데미지 비율 </summary>
        public float NexusToStructure;
        /// <summary> 넥서스 건축물 유닛이 타워를 공격하는 대상의 데미지 비율 </summary>
        public float NexusToTower;
        /// <summary> 넥서스 건축물 유닛이 넥서스을 공격하는 대상의 데미지 비율 </summary>
        public float NexusToNexus;
    }

    [Serializable]
    public struct AiGameTime
    {
        /// <summary>
        /// 부스트 시간
        /// </summary>
        public int GameBoostTime;

        /// <summary>
        /// 서든 데스 시작시간.
        /// </summary>
        public int GameSuddenDeathTime;

        /// <summary>
        /// 게임 제한시간 
        /// </summary>
        public int GameDurationTime;

        /// <summary>
        /// SuddenDeath끝나는 시간
        /// </summary>
        public int SuddenDeathTime
        {
            get
            {                
                return GameDurationTime - GameSuddenDeathTime;
            }
        }
    }

    [Serializable]
    public struct AiRevive
    {
        ///<summary>
        /// 쿨타임 카운트 다운 시작시간
        ///</summary>
        public double StartReviveCoolTime;

        /// <summary>
        /// 이후 증가 쿨타임
        /// </summary>
        public double ReviveCoolTimeIncrease;

        /// <summary>
        /// 쿨타임 고정시간 도달시 쿨타임 증가량 저장을 중지. 
        /// </summary>
        public double MaxReviveCoolTime;

        /// <summary>
        /// 리더 인슈어런스 보험 적용 리스폰 카운트 다운 체크 시점
        /// </summary>
        public double InsuranceReviveCheckTime;
    }
    
    [Serializable]
    public struct AiBattlePoint
    {
        /// <summary>
        /// 게임 시작시 배틀포인트
        /// </summary>
        public int StartBattlePoint;

        /// <summary>
        /// 배틀포인트가 1 재생성되는 시간
        /// </summary>
        public double RegenBattlePointPeriod;

        /// <summary>
        /// 배틀포인트가 1 재생성되는 시간(패널티)
        /// </summary>
        public double PenaltyRegenBattlePointPeriod;

        /// <summary>
        /// 부스트 구간 배틀포인트 생성속도 배율
        /// </summary>
        public double BoostMultiply;

        /// <summary>
        /// 캡슐 라인 기본 값 
        /// </summary>
        public int MaxBattlePointCapacity;

        /// <summary>
        /// 리더 킬 보너스 배틀포인트값.
        /// </summary>
        public int BonusRemoveLeader;

        /// <summary>
        /// 타워 킬 보너스 배틀포인트값.
        /// </summary>
        public int BonusRemoveTower;
    }

    [Serializable]
    public struct AiCameraMode
    {
        public int Mode;
        public int FollowMode;
    }

    [Serializable]
    public struct AiCameraData
    {
        public double BoundX;
        public double BoundY;
        public double BoundZ;
        public double BoundW;

        public double Distance;
        public double Height;
        public double FOV;
        
        public double PosX;
        public double PosY;
        public double PosZ;

        public double RotAngle;
    }

    [Serializable]
    public struct AiTargetBound
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public bool IsEmptyData
        {
            get
            {
                return X == 0.0f && Y == 0.0f && Z == 0.0f && W == 0.0f;
            }
        }
    }

    [Serializable]
    public struct AiEtc
    {
        /// <summary> 게임 시작시 유닛 배치시간 </summary>
        public double UnitDepployTime;

        /// <summary>
        /// 배틀포인트가 1 재생성되는 시간
        /// </summary>
        public double RegenBattlePointPeriod2;

        /// <summary>
        /// 부스트 구간 배틀포인트 생성속도 배율
        /// </summary>
        public double BoostMultiply2;

        /// <summary>
        /// 게임 시작시 배틀포인트
        /// </summary>
        public int StartBattlePoint2;

        /// <summary>
        /// 넥서스의 기본형 체력 비율 Config : BaseHPRate : 200.0
        /// </summary>
        public double BaseHPRate;

        /// <summary>
        /// 게임 기본 플레이 속도 배율 ( 1.0 )
        /// </summary>
        public double PlaySpeedRate;
    }

    [Serializable]
    public class AiStageConfig
    {
        public AiRevive Revive;
        public AiGameTime GameTime;
        public AiBattlePoint BattlePoint;

        public AiCameraMode CameraMode;
        public AiCameraData CameraData_1;
        public AiCameraData CameraData_2;
        public AiCameraData CameraData_3;

        public AiTargetBound TargetBound;
        public AiEtc Etc;

        public float PlayerSkillCooltimeInitRatio;

        public AiStageSkill StageSkill;

        // 버추어튜터얼 아이디 
        public int ATAT_Id;

    }

    [Serializable]
    public struct AiKnockBackDie
    {
        public float TimeMin;
        public float TimeMax;
        public float SpeedMin;
        public float SpeedMax;
        public AnimationCurve curve;
    }

    [Serializable]
    public struct AiStageSkill
    {
        public int[] AllTeam;
        public int[] BlueTeam;
        public int[] RedTeam;
    }

    /// <summary>
    /// 네트워크 응답 속도 등급 Config
    /// </summary>
    [Serializable]
    public struct NetworkLatency
    {
        /// <summary>
        /// 응답 속도 등급표
        /// </summary>
        public float[] LatencyGrade;                

        /// <summary>
        /// 느림 현상 본격적인 경보 시작시간 ( Sec 단위 값 )
        /// </summary>
        public int BadLatencyAlarmStartTime;

        /// <summary>
        /// 서버응답이 너무 느린 최대 허용시간, 이후 접속종료. ( Sec 단위 값 )
        /// </summary>
        public int BadLatencyDisconnectTime;

        /// <summary>
        /// 백그라운드에서 머무르는 시간 Sec 
        /// </summary>
        public float BackgroundDisconnectTime;

        /// <summary> 가장 느린 지연등급 </summary>
        public float BadSpeedLatency
        {
            get
            {
                if( LatencyGrade == null || LatencyGrade.Length == 0 )
                {
                    return 0.0f;
                }

                return LatencyGrade[ LatencyGrade.Length - 1 ];
            }
        }

        ///<summary> 가장 빠른 지연등급 </summary>
        public float GoodSpeedLatency
        {
            get
            {
                if( LatencyGrade == null || LatencyGrade.Length == 0 )
                {
                    return 0.0f;
                }

                return LatencyGrade[ 0 ];
            }
        }
    }

    /// <summary>
    /// 서버 오브젝트 업데이트 주기 조정 Config
    /// </summary>
    [Serializable]
    public struct PerformanceUpdateServer
    {
        /// <summary>
        /// 클러스터의 업데이트 박스 수치가 증가한(오브젝트가 줄어든) 시간 임계값. 이 수치보다 낮으면 주기 증가.
        /// ( 1. ProudNetUtil.cs = IncreaseSampleRate, DecreaseSampleRate 변수) 오브젝트 주기 증가, 감소 서버 Config
        /// </summary>      
        public float IncreaseUpdateSampleRateTime;
        
        /// <summary>
        /// 클러스터 업데이트 박스 수치가 감소한(오브젝트가 늘어난) 시간 임계값. 이 수치보다 높으면 주기 감소.
        /// ( 1. ProudNetUtil.cs = IncreaseSampleRate, DecreaseSampleRate 변수) 오브젝트 주기 증가, 감소 서버 Config
        /// </summary>       
        public float DecreaseUpdateSampleRateTime;
    }       

    public AiStageConfig StageConfig = new AiStageConfig()
    {
        Revive = new AiRevive()
        {
            StartReviveCoolTime = 7.0,
            ReviveCoolTimeIncrease = 1.0,
            MaxReviveCoolTime = 10.0,
            InsuranceReviveCheckTime = 3.0
        },
        GameTime = new AiGameTime()
        {                        
            GameBoostTime = 180,             
            GameSuddenDeathTime=240,             
            GameDurationTime=300,
        },
        BattlePoint = new AiBattlePoint()
        {
            StartBattlePoint = 5,
            RegenBattlePointPeriod = 3.0,
            PenaltyRegenBattlePointPeriod = 3.0,
            BoostMultiply = 1.5,
            MaxBattlePointCapacity = 10,
            BonusRemoveLeader = 0,
            BonusRemoveTower = 0,
        },

        Etc = new AiEtc()
        {
            UnitDepployTime = 0.0f,             
            RegenBattlePointPeriod2 = 1.0,           
            BoostMultiply2 = 0.0,            
            StartBattlePoint2 = 0,          
            BaseHPRate = 0.0,            
        },

        PlayerSkillCooltimeInitRatio = 0.0f,
    };

    public AiConfig Ai = new AiConfig()
    {
        // Version #0
        UseLocalPathFinding = false,
        VisualDebug = false,
        UseTbb = true,
        UseStandAlone = false,
        WorldCount = 1,
        LevelDataCount = 5,
        AvoidanceType = 0,
        EnableCollision = false,
        // Version #1
        PlayerAutoCounterAttack = true,
        // Version #2
        AvoidanceCollectorRadius = 5.0f,
        SlotCount = 5,
        // Version #3
        PlayerSkillDistance = 10.0f,
        // Version #4
        MinimumJumpDistance = 3.5f,
        MaximumJumpDistance = 20.0f,
        PassCollisionCheckDistance = 0.0f,
        PassCollisionCheckDistance2 = 0.0f,
        SnapGrid = 0.5f,
        // Version #5
        MoveSpeedAbilMin = 0.0f,
        MoveSpeedAbilMax = 0.0f,
        AtkSpeedAbilMin = 0.0f,
        AtkSpeedAbilMax = 0.0f,
        CoolSpeedAbilMin = 0.0f,
        CoolSpeedAbilMax = 0.0f,
        AtkAbilMin = 0.0f,

        LatestAtkTime = 0.0f,
        KillBonusDelayTime = 0.0f,
        AvgVisualSyncTime = 2.0f,
        AbilityStaminaDefaultDuration = 0.5f,
    };

    public NetworkLatency LantencySetting = new NetworkLatency() {
        LatencyGrade = new float[] { 0.1f, 0.2f, 0.3f, 0.4f, 1.0f },                // 등급은 직접 입력이 되어야함. 5등급 정도.

        BadLatencyAlarmStartTime = 4,
        BadLatencyDisconnectTime = 10,
        BackgroundDisconnectTime = 300.0f,
    };

    /// <summary>
    /// 서버 업데이트 주기 조정 Config
    /// </summary>
    public PerformanceUpdateServer PerformanceUpdateServerBoundary = new PerformanceUpdateServer()
    {
         IncreaseUpdateSampleRateTime = 0.01f,
         DecreaseUpdateSampleRateTime = 0.04f,
    };
    
    [NonSerialized]
    private bool _isSingleMode;

    public GraphicQuality CheckGraphicQuality;
    public TargetFrameRate CheckTargetFrameRate;

    public GradeColorList[] GradeColor;
    public TierColorList[] TierColor;
    public Color[] TierEffectColor;
    public TierBannerColorList[] TierBannerColor;

    public long ClanUpdateTerm = 500;
    public long GameRoomDestroyCoolTime = 60;   // 단위는 초
    public int ClanCreatePrice = 100000;

    public int ClanChatBufferSize = 100;
    
    [Range( 0f, 1f )]
    public float DragAreaWidth;
    [Range( 0f, 1f )]
    public float DragAreaHeight;
    [Range( 0f, 1f )]
    public float DragAreaInHandWidth;
    [Range( 0f, 1f )]
    public float DragAreaInHandHeight;
    
    [Header( "Ingame Camera Acceleration Value" )]
    public float accelerationDistX = 10.0f;
    public float accelerationDistZ = 5.0f;
    public AnimationCurve accelerationCurve;

    public float TweenTime = 0.25f;
    public float CorrectRadius = 0.05f;
    public float DoubleTapRadius = 1.5f;
    public float DoubleClickInterval = 0.2f;


    public float DragInterval = 0.2f;
    public int DragAddedFrame = 5;
    public float DragCheckRange = 20f;
    public float DragCardScale = 1.3f;

    public float DragTermOutBound = 0.3f;
    public float DragTermStartDrag = 0.5f;

    public float ScreenAlertStartPercent = 0.25f;
    public float ScreenAlertDurationMin = 0.25f;

    public float TabCardUseDistanceMin = 5.0f;
    public float TabCardUseDistanceMax = 7.0f;

    [Header( "TextColor" )]
    public Color balanceTextColor = Color.blue; //상대팀의 빠른 카드사용시 카드코스트 색상

    public int CREDIT_PACK_REWARD_MAX = 10000;
    public int CREDIT_PACK_REWARD_MIN = 1000;

    [Header( "Event Big Head" )]
    public bool eventBigHead = false;  // 이벤트 모드 일때 켜면 유닛 움직임이 느려지게   공중 뛰어서 캐릭터 Delay
    public float eventBigHeadFactor = 1f;

    [Header( "Enable iPhone X SafeArea" )]
    public bool enableSafeArea;

    [Header( "Auto Play Prototype" )]
    public bool useAutoPlay;

    public DebugLogSetting Log = new DebugLogSetting() {
        ViewStringKeyValue = false,
        ViewBackButtonLock = false,
        ViewCameraEventLock = false,
    };

    [Serializable]
    public struct DebugLogSetting
    {
        public bool ViewStringKeyValue;
        public bool ViewBackButtonLock;
        public bool ViewCameraEventLock;
    }


    #region Clan Promotion
    [Header("Clan Setting")]
    public int[] ClanEntrancePromotion;
    private readonly string SAVED_CLAN_JOIN_PROMOTION_TIME = "ClanJoinPromotionTime";
    private readonly string SAVED_CLAN_JOIN_PROMOTION_ID = "ClanJoinPromotionID";
    private readonly string SAVED_CLAN_JOIN_PROMOTION_END = "ClanJoinPromotionEnd";

    DateTime _19700101 = new DateTime( 1970, 1, 1 );   // 1970-Jan-1 (UTC)

    private long GetNextSavedTime()
    {
        int index = DraveLioDK.GetInt( SAVED_CLAN_JOIN_PROMOTION_ID, -1 );
        index++;

        if( index >= ClanEntrancePromotion.Length )
        {
            DraveLioDK.SetBool( SAVED_CLAN_JOIN_PROMOTION_END, true );
            return 0;
        }
        DraveLioDK.SetInt( SAVED_CLAN_JOIN_PROMOTION_ID, index );

        int minute = ClanEntrancePromotion[ index ]; //   Time

        return Convert.ToInt64( ( _19700101.AddSeconds( TimerManager.currServerTime ).AddMinutes( minute ) - _19700101 ).TotalSeconds );
    }

    private void SetClanJoinPromotion()
    {
    }

    public bool IsShowClanJoinPromotion()
    {
        if( MainSystem.user.ClanId != 0 )
        {
            //클랜에 가입되어있음
            return false;
        }

        if( !MainSystem.user.IsCanJoinClan() )
        {
            //현재 가입가능한 상태가 아님
            return false;
        }

        Mission.MissionWrapper wrapper = MainSystem.mission.CurrentGuildJoinMission;
        MissionInfoData missionInfaData = wrapper.CurMissionInfo;
        if ( wrapper.CurGroupMissionInfo == missionInfaData )
        {
            return false;
        }

        if( wrapper.CurrentMissionState == Mission.MissionState.Receive || wrapper.CurrentMissionState == Mission.MissionState.Complete )
        {
            //현재 미션의 보상이 남아있음
            return false;
        }

        if( DraveLioDK.GetBool( SAVED_CLAN_JOIN_PROMOTION_END, false ) )
        {
            //프로모션 정보 전부 표시함
            return false;
        }

        long nextSavedTime = DraveLioDK.GetLong( SAVED_CLAN_JOIN_PROMOTION_TIME, 0 );
        if( nextSavedTime <= 0 )
        {
            DraveLioDK.SetLong( SAVED_CLAN_JOIN_PROMOTION_TIME , GetNextSavedTime() );            
            return false;
        }
        else
        {
            if( TimerManager.currServerTime < nextSavedTime )
            {
                //시간이 아직 안됨
                return false;
            }

            DraveLioDK.SetLong( SAVED_CLAN_JOIN_PROMOTION_TIME , GetNextSavedTime() );     
            return true;
        }
    }
    #endregion

    public bool isSingleMode
    {
        get
        {
            return _isSingleMode;
        }
    }
    public bool isSaveAndPlayReplay
    {
        get
        {
            return false;
        }
    }
    public bool IsBundleEnabled
    {
        get
        {
            return true;
        }
    }

    public bool IsMenuGuideEnabled
    {
        get
        {
            return true;
        }
    }

    public bool IsSkipInGameTutorial
    {
        get
        {
            #if PATCH_DEBUG_BUILD
            return true;
            #else
            return true;
            #endif
        }
    }

    public bool ForceGiveUpArcade
    {
        get
        {
            return false;
        }
    }

    public bool IsRuneGameScene
    {
        get
        {
            return false;
        }
    }

    public void SetSingleMode( bool b )
    {
        _isSingleMode = b;
    }

    public GradeColorList GetGradeColor( int _grade )
    {
        return GradeColor[ _grade - 1 ];
    }

    public TierColorList GetTierColor( int _tier )
    {
        return TierColor[ _tier - 1 ];
    }

    public Color GetTierEffectColor( int _tier )
    {
        int _index = _tier - 1;
        if( _index < 0 || _index >= TierEffectColor.Length )
        {
            return new Color( 1.0f, 1.0f, 1.0f, 1.0f );
        }
        return TierEffectColor[_index];
    }

    public TierBannerColorList GetTierBannerColor( int _tier )
    {
        return TierBannerColor[ _tier - 1 ];
    }

    public void ReadFromString( string _text )
    {
        Ai = JsonUtility.FromJson<AiConfig>( _text );
    }

    public string WriteToString()
    {
        return JsonUtility.ToJson( Ai );
    }

    
    public string WriteToString_StageConfig()
    {
        return JsonUtility.ToJson( StageConfig );
    }


}
