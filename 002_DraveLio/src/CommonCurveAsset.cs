/*
 * Maps material event types and ability IDs to animation curves stored in one serialized asset.
 * Each lookup finds the first event entry matching the key, takes its curveID, and resolves that
 * ID through GetAinimationCurve's linear scan of commonCurves. A null or empty array, or a key
 * with no match, yields null.
 */
using UnityEngine;

public class CommonCurveAsset : ScriptableObject
{
    [SerializeField]
    public CommonCurveData[] commonCurves;

    [SerializeField]
    public AbilityEventData[] abilityEvent;

    [SerializeField]
    public MaterialEventData[] materialEvent;

    /// <summary>
    /// Undefine takes the implicit value 3. Lookups compare these values against the event's int
    /// materialType.
    /// </summary>
    public enum MaterialCurveType
    {
        Revive = 1,
        die = 2,
        Undefine,
    }


    public AnimationCurve GetDataByMaterialType( MaterialCurveType materialType )
    {
        if( materialEvent == null || materialEvent.Length == 0 )
        {
            return null;
        }

        // Only the first matching event is used. If its curveID has no curve, null is returned
        // even when a later event of the same type would resolve.
        for( int i = 0, count = materialEvent.Length; i < count; i++ )
        {
            if( materialEvent[ i ].materialType == (int)materialType )
            {
                int id = materialEvent[ i ].curveID;
                return GetAinimationCurve( id );
            }
        }

        return null;
    }


    public AnimationCurve GetDataByAbilityID( int abilityID )
    {
        if( abilityEvent == null || abilityEvent.Length == 0 )
        {
            return null;
        }

        for( int i = 0, count = abilityEvent.Length; i < count; i++ )
        {
            if( abilityEvent[ i ].abilityID == abilityID )
            {
                int id = abilityEvent[ i ].curveID;
                return GetAinimationCurve( id );
            }
        }

        return null;
    }

    public AnimationCurve GetDataByAbilityGroupID( int abilityGroupID )
    {
        if( abilityEvent == null || abilityEvent.Length == 0 )
        {
            return null;
        }

        for( int i = 0; i < abilityEvent.Length; i++ )
        {
            if( abilityEvent[ i ].abilityGroupID == abilityGroupID )
            {
                return GetAinimationCurve( abilityEvent[ i ].curveID );
            }

        }

        return null;
    }

    /// <summary>
    /// Example: curveID 12 returns the curve of the first commonCurves entry whose curveID is 12,
    /// and any later entries with the same ID are never reached.
    /// </summary>
    public AnimationCurve GetAinimationCurve( int curveID )
    {
        if( commonCurves == null || commonCurves.Length == 0 )
        {
            return null;
        }

        for( int i = 0; i < commonCurves.Length; i++ )
        {
            if( commonCurves[ i ].curveID == curveID )
            {
                return commonCurves[ i ].curve;
            }
        }

        return null;
    }



}
