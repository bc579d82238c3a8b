/*
 * Hides the owning unit while the ability is active. On enter, the minimap entry stays visible
 * only to the unit's own team or in a replay, and a second later the _Fade factor drops to 0.25
 * for those viewers and to 0 for everyone else. On exit it restores _Fade to 1 and the minimap
 * entry. Entering and exiting both call OnEffect again on all of the unit's abilities, passing
 * each one's EffectPlayed.
 */
using System.Collections;

using TordeVia;
public class StealthAbility : Ability
{
    SWCoroutine fade_coroutine;

    public StealthAbility(int targetID, int casterID, int abilityID, int abilityGroupID) : base(targetID, casterID, abilityID, abilityGroupID)
    {
    }

    public override void Refresh()
    {
        Unit unit = UnitManager.GetUnit(OwnerID);
        if (unit != null)
        {
            var battle = MainSystem.ui.Get<SingleModeGame>();

            // A replay counts as the unit's own team, so it sees the stealthed unit.
            bool myTeam = unit.IsSameTeam() || battle is Replay;
            if (battle.minimapHandler != null)
                battle.minimapHandler.VisibleMinimapEntity(unit, myTeam);

            StartFadeCoroutine();

            // 시야은폐의 경우 은폐중 사용한 어빌리티가 있다면 OnEffect를 실행.
            for (int i = 0, imax = unit.abilityContainer.Count; i < imax; ++i)
            {
                if (unit.abilityContainer.GetAt(i) is Ability ability)
                    ability.OnEffect(ability.EffectPlayed);
            }
        }
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        Refresh();
    }

    protected override void OnExit()
    {
        Unit unit = UnitManager.GetUnit(OwnerID);
        if (unit != null)
        {
            unit.actor.materialCtrl.OnFactorSignal("_Fade", 1);

            var battle = MainSystem.ui.Get<SingleModeGame>();
            if (battle.minimapHandler != null)
                battle.minimapHandler.VisibleMinimapEntity(unit, true);

            // 시야은폐의 OnEffect 처리가 끝났다면 EffectPlayed를 false 처리.
            for (int i = 0, imax = unit.abilityContainer.Count; i < imax; ++i)
            {
                if (unit.abilityContainer.GetAt(i) is Ability ability)
                    ability.OnEffect(ability.EffectPlayed);
            }
        }
        base.OnExit();
    }

    public override void Release()
    {
        base.Release();
        // Stopping the fade after release keeps a late coroutine from lowering _Fade again.
        EndFadeCoroutine();
    }

    bool StartFadeCoroutine()
    {
        // Any running fade is killed first, so repeated refreshes keep only one coroutine and
        // restart its one-second delay.
        EndFadeCoroutine();
        fade_coroutine = MainSystem.RunSceneCoroutine(FadeCoroutineImpl());
        return true;
    }

    bool EndFadeCoroutine()
    {
        if (fade_coroutine == null)
            return false;

        MainSystem.KillSceneCoroutine(fade_coroutine);
        fade_coroutine = null;

        return true;
    }

    IEnumerator FadeCoroutineImpl()
    {
        yield return MainSystem.WaitSystemCoroutine(1f);
        
        Unit unit = UnitManager.GetUnit(OwnerID);
        if (unit != null)
        {
            var battle = MainSystem.ui.Get<SingleModeGame>();
            bool myTeam = unit.IsSameTeam() || battle is Replay;
            unit.actor.materialCtrl.OnFactorSignal("_Fade", myTeam ? 0.25f : 0f);
        }

        // Clears the stored handle when the fade completes, so later End calls find nothing to
        // kill.
        EndFadeCoroutine();
    }
}
