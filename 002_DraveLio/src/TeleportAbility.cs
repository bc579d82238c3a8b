/// <summary>
/// Teleport ability that puts the caster back on its navigation position when it ends.
/// </summary>
public class TeleportAbility : Ability
{
    public TeleportAbility(int targetID, int casterID, int abilityID, int abilityGroupID) 
    : base(targetID, casterID, abilityID, abilityGroupID)
    {

    }

    protected override void OnExit()
    {

        // 유닛 죽일 때 텔레포트 후 혼란스럽게 죽는 문제 수정
        Unit _unit = UnitManager.GetUnit(this.CasterID);
        if (_unit != null)
        {
            // Snaps the caster to its nav position so a unit killed mid-teleport dies where
            // navigation places it.
            _unit.SetPosition(_unit.naviPosition, true);
        }



        base.OnExit();
    }
}
