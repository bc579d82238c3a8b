/*
 * An ability that, once Start is called, moves its owner unit around a focus point at a fixed
 * radius on every update. Stop places the unit at a given position and clears the orbit state
 * through Init. OnUpdate returns false once the owner unit is gone, and true otherwise, even while
 * the orbit is inactive.
 */
using UnityEngine;

public class OribitAbility : DynamicAbility
{
    private bool activated = false;
    private Vector3 focus = Vector3.zero;
    private Vector3 direction = Vector3.zero;
    private float radius = 0;
    private float velocity = 0;

    public OribitAbility(int targetID, int casterID, int abilityID, int abilityGroupID)
        : base(targetID, casterID, abilityID, abilityGroupID) { }

    protected override void OnEnter()
    {
        base.OnEnter();

        if (UnitManager.GetUnit(OwnerID) == null) return;

        Init();
    }

    protected override void OnExit()
    {
        base.OnExit();
    }

    protected override bool OnUpdate()
    {
        var unit = UnitManager.GetUnit(OwnerID);
        if (unit == null) return false;

        if (!activated) return true;

        // The angle is velocity times deltaTime, negated, about world up. For example, velocity 90
        // with deltaTime 0.5 turns the stored direction by 45 degrees this frame.
        var rot = Quaternion.AngleAxis(this.velocity * TimerManager.deltaTime * -1, Vector3.up);
        var rotDir = rot * direction;
        var position = focus + rotDir * radius;

        unit.SetPosition(position, true);
        direction = rotDir;

        return true;
    }

    public void Start(Vector3 focus, float velocity)
    {
        var unit = UnitManager.GetUnit(OwnerID);
        if (unit == null) return;

        activated = true;
        this.velocity = velocity;
        this.focus = focus;

        // The radius is fixed at the unit's distance from focus when Start runs. A unit standing
        // exactly on focus gets radius 0 and a zero direction, so it stays put.
        direction = unit.position - focus;
        radius = direction.magnitude;

        direction.Normalize();
    }

    public void Stop(Vector3 position)
    {
        var unit = UnitManager.GetUnit(OwnerID);
        if (unit == null) return;

        unit.SetPosition(position, true);

        Init();
    }

    private void Init()
    {
        activated = false;
        focus = Vector3.zero;
        direction = Vector3.zero;
        radius = 0;
        velocity = 0;
    }
}
