// 게임에서 변화 가능한 유닛에 대한 데이터. 인게임 공식 관련 부분 참조.
public class GameEntityProperty
{
    public UnitPropertyPack propertyPack { get; private set; }

    public string Name { get; private set; }
    public GameEntityMajorType UnitType { get; private set; } // Card의 TYPE값. (unit, tower, nexus and etc...)
    public EntityDefType DefType => (EntityDefType)entityProp.DEF_TYPE.Value;            // DEF TYPE
    public EntityDefSubType DefSubType => (EntityDefSubType)entityProp.DEF_TYPE_SUBTYPE.Value;            // DEF SubType
    private CardProperty cardProp;
    private EntityProperty entityProp;

    #region PROPERTY
    private int _UnitLevelId;
    /// <summary>
    /// Setting the id also derives Level from its last two digits: 10512 gives level 12.
    /// </summary>
    public int UnitLevelId {
        get
        {
            return _UnitLevelId;
        }
        set
        {
            _UnitLevelId = value;
            Level = _UnitLevelId % 100;
        }
    }
    public int Level { get; set; }
    public int Grade => cardProp.GRADE.Value;
    public int CardId => entityProp.CARD_ID.Value;
    public int Faction => cardProp.FACTION.Value;

    public float MoveSpeed => entityProp.MOVE_SPEED.Value;
    public float UnitSize { get; private set; } // 유닛 사이즈 ( CardTable에 있음 )
    public float DetectRange { get; set; }
    public int Mass { get; private set; }

    public string PrefabName => entityProp.PREFAB_NAME;
    public float CreateCoolTime => entityProp.CREATE_TIME.Value;    // 생산 시간.(코스트 생산 )
    public EntityLifeTimeType LifeTimeType => (EntityLifeTimeType)entityProp.LIFE_TIME_TYPE.Value;  // 수명 타입
    public float LifeTime { get; set; } // 수명 ( BallistaTrap에서 사용 )

    public int SecondHpType => entityProp.BARRIER_TYPE.Value;

    // !!! 연출의 모든 기준은 MaxHp를 기준으로 한다 !!!
    public float Hp { get; set; }  // 작동하는 체력
    public float MaxHp { get; set; }
    public float SecondHp { get; set; } // 보호막
    public float MaxSecondHp { get; set; }

    public float SkillCoolTime { get; set; }  // 스킬 쿨타임
    #endregion

    #region
    #region 유닛 생산시간 에셋(펫) 관련 ( 원래 영웅 특성 빼고는 펫 관련 뺴려하나 시간이 촉박.. ㅠ )
    //펫 스킬을 통한 유닛 생산량 배수
    public float UnitCreateTimeRatio { get; set; }    // 해당 유닛 생산시간 배수
    /// <summary>
    /// Starts at 1; the ratio2 comment says it is 0 while producing and 1 or -1 once production is
    /// possible.
    /// </summary>
    public float UnitCreateTimeRatio2 { get; set; }   // 해당 유닛 생산시간 배수 ( 전투중 대응 ratio2는 생산중엔 0이고, 생산 가능할땐 1 or -1 )
    #endregion

    public int RangeType => entityProp.RANGETYPE.Value;
    #endregion
    /// <summary>
    /// The unit id encodes card id and level as cardId * 100 + level, e.g. 10512 is card 105 at
    /// level 12.
    /// </summary>
    public GameEntityProperty(int _unitId, int _parentId = -1, long? leaderUsn = null)
    {
        propertyPack = new UnitPropertyPack();
        // Must run before entityProp is read, because entityProp comes from this pack.
        propertyPack.InitPropertyData(_unitId, false, _parentId, leaderUsn);

        UnitLevelId = _unitId;
        // UnitLevelId / 100 strips the level to get the card id used for the card table lookup.
        cardProp = GameBridge.GetCardProperty(UnitLevelId / 100);
        entityProp = this.propertyPack.entityProperty;
        Level = UnitLevelId % 100;
        Name = StringTable.GetCardName(CardId);
        // Hp values start at zero and are not filled from the tables here.
        MaxHp = 0;
        MaxSecondHp = 0;
        DetectRange = entityProp.SIGHT.Value;
        SkillCoolTime = 0;

        UnitType = (GameEntityMajorType)cardProp.TYPE.Value;
        UnitSize = cardProp.UNIT_SIZE.Value;
        Mass = entityProp.MASS.Value;

        // LifeTime grows with Level, so Level has to be set before this line.
        LifeTime = (float)MathUtil.GetStat1(entityProp.LIFE_TIME.Value, entityProp.LIFE_TIME_GROWTH.Value, Level);

        // Both ratios start at 1 so creation time is unchanged until something changes them.
        UnitCreateTimeRatio = 1.0f;
        UnitCreateTimeRatio2 = 1.0f;
    }
}
