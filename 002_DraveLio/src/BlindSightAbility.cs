/*
 * Drives a blind-sight effect for the locally playable unit: entering the ability calls Refresh,
 * which can switch on a full-screen blind effect and the minimap's blind-sight mode, and exiting
 * switches both off. The effect component is held in one static field, so every instance of the
 * ability shares a single pooled effect object that is loaded lazily on first need. Replay and
 * observer modes, and owners that are missing or not playable, skip all visual changes.
 */
using UnityEngine;

public class BlindSightAbility : Ability
{
    /// <summary>
    /// Static, so it outlives any single ability instance and is reused by later ones.
    /// </summary>
    private static BlindEffect blindFx;

    public BlindSightAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
        : base(targetID, casterID, abilityID, abilityGroupID)
    {
    }

    /// <summary>
    /// Loads the effect at most once; Unity's implicit bool check also treats a destroyed component
    /// as missing, so a destroyed effect is reloaded.
    /// </summary>
    public void LoadBlindFx()
    {
        if (blindFx)
        {
            return;
        }

        GameObject prefab = ResourceManager.Load("FX/FxPrefabs/All_Common_Fx/BlindEffect.prefab", false);
        if (prefab != null)
        {
            GameObject fxObject = GameObjectPool.New(prefab, null, false);
            if (fxObject != null)
            {
                blindFx = fxObject.GetComponent<BlindEffect>();
                blindFx.Init();
            }
        }
    }

    public override void Refresh()
    {
        if (MainSystem.level.mode == BattleEnum.Replay || MainSystem.level.mode == BattleEnum.Observer)
        {
            return;
        }

        Unit owner = UnitManager.GetUnit(OwnerID);
        if (owner == null || !owner.isPlayableEntity())
        {
            return;
        }

        AbilityProperty ability = GameBridge.GetAbility(GROUP_ID);
        // The blind overlay only appears when the group's second parameter is exactly 1; the
        // minimap mode below is switched on regardless.
        if (ability != null && ability.ABIL_PARAM2.Value == 1f)
        {
            if (blindFx == null)
            {
                LoadBlindFx();
            }

            if (blindFx != null)
            {
                blindFx.SetBlind(true);
            }

            Debug.LogWarning("BlindSightAbility::Refresh", null, LogFilter.SYSTEM);
        }

        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        if (game && game.minimapHandler != null)
        {
            game.minimapHandler.ActiveBlindSight(true);
        }
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        Refresh();
    }

    /// <summary>
    /// Mirrors Refresh with the same mode and owner checks, so the effect is turned off only under
    /// the same conditions it could have been turned on.
    /// </summary>
    protected override void OnExit()
    {
        base.OnExit();

        if (MainSystem.level.mode == BattleEnum.Replay || MainSystem.level.mode == BattleEnum.Observer)
        {
            return;
        }

        Unit owner = UnitManager.GetUnit(OwnerID);
        if (owner == null || !owner.isPlayableEntity())
        {
            return;
        }

        AbilityProperty ability = GameBridge.GetAbility(GROUP_ID);
        if (ability != null && ability.ABIL_PARAM2.Value == 1f && blindFx != null)
        {
            blindFx.SetBlind(false);
            Debug.LogWarning("BlindSightAbility::Release", null, LogFilter.SYSTEM);
        }

        SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
        if (game && game.minimapHandler != null)
        {
            game.minimapHandler.ActiveBlindSight(false);
        }
    }

    public override void Release()
    {
        base.Release();
    }

    /// <summary>
    /// Turns the shared effect off with no mode, owner or parameter checks.
    /// </summary>
    public void ForceClearBlindFx()
    {
        if (blindFx)
        {
            blindFx.SetBlind(false);
        }
    }
}
