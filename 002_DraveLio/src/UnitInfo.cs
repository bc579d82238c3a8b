/*
 * Serializable record pairing a unit ID with TutorialUnitFace data.
 */
using System;

[Serializable]
public class UnitInfo
{
    public int unitID;
    public TutorialUnitFace faceInfo;
}
