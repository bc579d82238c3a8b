/// <summary>
/// Row types for training PvE data, each keyed by GetKey: stages keyed by INDEX and missions keyed
/// by MISSION_ID. The text format constants build string table keys for these rows.
/// TrainingSignalPvEInfo pairs a stage row with its unlock, progress, completion and star state.
/// </summary>
public class TrainingPvEData : IProperty<int>
{
    public int INDEX;
    public int CHAPTER_ID;
    public int STAGE_ID;
    public int GAME_MODE;
    public int MAP_STAGE_ID;
    public int PVE_MISSION_ID;
    public int ITEM_TYPE;
    public int ITEM_VALUE;
    public int ITEM_COUNT;
    public int OPEN_TIER;
    public int OPEN_CONDITION;

    public int VISIBLE;

    /// <summary>
    /// The key is INDEX, not STAGE_ID, so two rows can share a stage id without clashing.
    /// </summary>
    public int GetKey()
    {
        return INDEX;
    }
}

public class TrainingPvEMissionData : IProperty<int>
{
    public int MISSION_ID;
    public int MISSION_TYPE;
    public int STAR_VALUE_3;
    public int STAR_VALUE_2;
    public int STAR_VALUE_1;

    public int GetKey()
    {
        return MISSION_ID;
    }
}

public class TrainingPvETextFormat
{
    /// <summary>
    /// Keys with {0} or {1} need string.Format before lookup; the plain keys are used as they are.
    /// </summary>
    public const string ChapterFormat = "PVE_CHAPTER_NUMBER";
    /// <summary>
    /// For example, with chapter 3 this becomes "PVE_CHAPTER_3".
    /// </summary>
    public const string ChapterTitleFormat = "PVE_CHAPTER_{0}";
    public const string StageFormat = "PVE_STAGE_NUMBER";
    public const string GameModeFormat = "PVE_STAGE_MODE_{0}";
    public const string DescFormat = "PVE_STAGE_DESC_{0}";
    public const string MissionFormat = "PVE_TACTICAL_MISSION_{0}_{1}";
}

public class TrainingSignalPvEInfo
{
    public int starGradeValue;
    public bool isUnlock;
    public bool isInProgress;
    public bool isComplete;
    public TrainingPvEData pveData;

    /// <summary>
    /// The parameter order differs from the field order: progress and completion come before
    /// unlock, and the star value comes last.
    /// </summary>
    public void Init(TrainingPvEData _pveData, bool _isInProgress, bool _isComplete, bool _isUnlock, int _starGradeValue)
    {
        pveData = _pveData;
        isUnlock = _isUnlock;
        starGradeValue = _starGradeValue;
        isInProgress = _isInProgress;
        isComplete = _isComplete;
    }
}
