/*
 * Looks up effect data by ability ID or by status type from a serialized array. Ability lookups go
 * through a ListMap built lazily on the first call. That build also registers hit-effect paths for
 * FX caching when the server feature flag is on. Status lookups scan the array each time and
 * return the first match.
 */
using UnityEngine;

public class CommonEffectAsset : ScriptableObject
{
    [SerializeField]
    public CommonEffectData[] commonEffects;

    private ListMap<int, CommonEffectData> abilityEffects;

    public CommonEffectData GetDataByAbilityID( int abilityID )
    {
        if( commonEffects == null || commonEffects.Length == 0 )
        {
            return null;
        }

        if( abilityEffects == null )
        {
            MakeAbilityEffects();
        }

        if( abilityEffects.ContainsKey( abilityID ) )
        {
            return abilityEffects[ abilityID ];
        }

        return null;
    }

    /// <summary>
    /// The map is built only once, so later edits to commonEffects are not picked up.
    /// </summary>
    public void MakeAbilityEffects()
    {
        if( abilityEffects != null )
        {
            return;
        }

        abilityEffects = new ListMap<int, CommonEffectData>();

        for( int i = 0, count = commonEffects.Length; i < count; i++ )
        {
            // The && chain reads effect only when the caching flag is set, so effect must be
            // non-null whenever the flag is on.
            if( MainSystem.server.feature.fxcaching_yn && commonEffects[ i ].effect.pathHitEffect != null  && commonEffects[ i ].effect.pathHitEffect.pathObject != null && commonEffects[ i ].effect.pathHitEffect.pathObject != string.Empty )
            {
                Debug.LogWarning( "CommonFX:" + commonEffects[ i ].effect.name, null, LogFilter.SYSTEM );
                FxCachingManager.RegisterFxCaching( commonEffects[ i ].effect.pathHitEffect.pathObject );
            }

            // IDs of zero or below are never indexed, so GetDataByAbilityID returns null for them.
            // When IDs are duplicated, the first entry wins.
            if( commonEffects[ i ].abilityID > 0 && !abilityEffects.ContainsKey( commonEffects[ i ].abilityID ) )
            {
                abilityEffects.Add( commonEffects[ i ].abilityID, commonEffects[ i ] );
            }
        }
    }
    
    public CommonEffectData GetDataByStatusType( int statusType )
    {
        if( commonEffects == null || commonEffects.Length == 0 )
        {
            return null;
        }

        for( int i = 0, count = commonEffects.Length; i < count; i++ )
        {
            if( commonEffects[ i ].statusType == statusType )
            {
                return commonEffects[ i ];
            }
        }

        return null;
    }
}
