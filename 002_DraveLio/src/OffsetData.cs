using UnityEngine;

/// <summary>
/// An effect's placement relative to where it is attached: a position and Euler angles.
/// </summary>
[System.Serializable]
public struct OffsetData
{
    public Vector3 position;
    public Vector3 rotation;
}
