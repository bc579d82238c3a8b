/*
 * Defines the serializable layout of a map's JSON data and reads it with Unity's JsonUtility.
 * RootData holds an array of PartyData entries plus lists of way points and smart-area points.
 * Each PartyData groups tower positions and settings, spawn slots, summon spots, fixed and
 * multi-position props, and leader AI entries. Import(int) finds a stage's data asset and passes
 * it to Import(TextAsset), which parses it. GetMapPrefabName picks the terrain prefab path for a
 * level based on asset quality.
 */
using System;
using UnityEngine;

public class MapInfo
{
    [Serializable]
    public struct TowerData
    {
        public enum LinkPolicy
        {
            OR,
            AND,
        };

        public string name;
        public int id;
        public int unit_id;

        public bool unit_apply_level;

        /// <summary>
        /// Stored as an int; the LinkPolicy enum gives OR the value 0 and AND the value 1.
        /// </summary>
        public int link_policy;
        public int[] linked_tower;
        public Vector3 sight_size;
        public Vector3 sight_offset;
    };

    [Serializable]
    public struct LeaderAiData
    {
        public int ai_id;
        public int[] decks;
    };

    [Serializable]
    public struct PartyData
    {
        public Vector3[] towers;
        public TowerData[] towers_data;
        public SlotSpawnData[] slot_spawns;
        public SummonData[] summons;
        public PropData[] props;
        public RDPropData[] rdprops;
        public LeaderAiData[] leader_ai;
    };

    [Serializable]
    public struct PropData
    {
        public Vector3 prop_pos;
        public int unit_id;
        public float create_time;
        public float regen_period;
    };

    [Serializable]
    public struct RDPropData
    {
        /// <summary>
        /// Holds several candidate positions, unlike PropData, which has a single prop_pos.
        /// </summary>
        public Vector3[] pos_list;
        public int unit_id;
        public float create_time;
        public float regen_period;
    };

    [Serializable]
    public struct RootData
    {
        public PartyData[] data;
        public WayData[] ways;
        public SmartAreaData[] smartareas;
    };

    [Serializable]
    public struct SlotSpawnData
    {
        public SpawnData[] spawns;
    };

    [Serializable]
    public struct SmartAreaData
    {
        public Vector3[] points;
    };

    [Serializable]
    public struct SpawnData
    {
        public Vector3 position;
        public float duration;
    };

    [Serializable]
    public struct SummonData
    {
        public Vector3 summon_spot;
        public int[] summon_list;
    };

    [Serializable]
    public struct WayData
    {
        public Vector3[] points;
    };

    /// <summary>
    /// Returns the Terrain or Low_Terrain prefab path for the same level, depending on the
    /// HighQualityAssets flag; the team argument does not affect the result.
    /// </summary>
    public static string GetMapPrefabName(int level, TeamType team)
    {
        if (SWFA.Port.PortConfig.HighQualityAssets)
            return Map.GetPrefabPath(level, "Terrain.prefab");
        return Map.GetPrefabPath(level, "Low_Terrain.prefab");
    }
	
    /// <summary>
    /// JsonUtility matches fields by name, so keys missing from the JSON keep their default values.
    /// A null asset returns an empty RootData whose arrays are all null.
    /// </summary>
    public static RootData Import(TextAsset _json)
    {
        if (_json != null)
        {
            return JsonUtility.FromJson<RootData>(_json.text);
        }

        return new RootData();
    }

    /// <summary>
    /// Loads the stage's ResourceProbs data as a TextAsset and parses it through the overload
    /// above.
    /// </summary>
    public static RootData Import(int _stageId)
    {
        return Import(ResourceManager.Load<TextAsset>(Map.GetDataPathByStageId(_stageId, LevelResourceType.ResourceProbs), true));
    }
}
