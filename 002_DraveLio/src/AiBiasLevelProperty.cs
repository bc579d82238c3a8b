/*
 * Table row holding per-rarity level offsets for AI opponents, keyed by function type, tier and
 * difficulty. GetBiasedLevel picks the min and max offset for a rarity and draws a random integer
 * level around an average value.
 */
using System;
using Debug = UnityEngine.Debug;
using UnityEngine;

public class AiBiasLevelProperty : IProperty<int>
{
    public int FUNCTION_TYPE;
    public int TIER;
    public int DIFFICULTY;
    public float AI_ACCOUNT_LEVEL_MIN;
    public float AI_ACCOUNT_LEVEL_MAX;
    public float AI_LEADER_LEVEL_MIN;
    public float AI_LEADER_LEVEL_MAX;
    public float AI_UNIQUE_LEVEL_MIN;
    public float AI_UNIQUE_LEVEL_MAX;
    public float AI_EPIC_LEVEL_MIN;
    public float AI_EPIC_LEVEL_MAX;
    public float AI_RARE_LEVEL_MIN;
    public float AI_RARE_LEVEL_MAX;
    public float AI_COMMON_LEVEL_MIN;
    public float AI_COMMON_LEVEL_MAX;

    /// <summary>
    /// For example, function type 2, tier 5 and difficulty 3 give 20503. Keys stay distinct only
    /// while TIER and DIFFICULTY are below 100.
    /// </summary>
    public int GetKey() => FUNCTION_TYPE * 10000 + TIER * 100 + DIFFICULTY;

    public int GetBiasedLevel(enumLevelBiasRarity rarity, AiFunctionType aiFunc, float aveValue)
    {
        // A rarity that matches no case keeps both offsets at zero, so the result is just the
        // rounded average.
        float minBias = 0f;
        float maxBias = 0f;
        switch(rarity)
        {
            case enumLevelBiasRarity.LevelBiasAccount:
                minBias = AI_ACCOUNT_LEVEL_MIN;
                maxBias = AI_ACCOUNT_LEVEL_MAX;
                break;
            case enumLevelBiasRarity.LevelBiasLeader:
                minBias = AI_LEADER_LEVEL_MIN;
                maxBias = AI_LEADER_LEVEL_MAX;
                break;
            case enumLevelBiasRarity.LevelBiasUnique:
                minBias = AI_UNIQUE_LEVEL_MIN;
                maxBias = AI_UNIQUE_LEVEL_MAX;
                break;
            case enumLevelBiasRarity.LevelBiasEpic:
                minBias = AI_EPIC_LEVEL_MIN;
                maxBias = AI_EPIC_LEVEL_MAX;
                break;
            case enumLevelBiasRarity.LevelBiasRare:
                minBias = AI_RARE_LEVEL_MIN;
                maxBias = AI_RARE_LEVEL_MAX;
                break;
            case enumLevelBiasRarity.LevelBiasCommon:
                minBias = AI_COMMON_LEVEL_MIN;
                maxBias = AI_COMMON_LEVEL_MAX;
                break;
        }

        // With aveValue 10.4, a min bias of 2 and a max bias of 3, minDest is round(8.4) = 8 and
        // maxDest is round(13.4) = 13.
        int minDest = Mathf.RoundToInt(aveValue - minBias);
        int maxDest = Mathf.RoundToInt(aveValue + maxBias);

        // The integer overload of Random.Range excludes its upper bound, so the +1 makes maxDest
        // reachable; 8 to 13 gives one of six values.
        return UnityEngine.Random.Range(minDest, maxDest + 1);
    }
}
