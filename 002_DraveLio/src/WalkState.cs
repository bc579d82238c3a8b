/// <summary>
/// Walking state: the constructor resolves "walk" through SetOverrideAnim, OnEnter plays that name
/// with "walk" as the second name, and OnUpdate runs the shared update.
/// </summary>
public class WalkState : FSMManager
{
    public WalkState(Actor _actor, StateManager[] _curStateManager, int actionCode) : base(_actor, _curStateManager,
        actionCode)
    {
        defaultAnimName = "walk";
        defaultAnimName = SetOverrideAnim(actor.animationCtrl, defaultAnimName);
    }

    public override void OnEnter(int _atkCode)
    {
        _OnEnter(_atkCode, defaultAnimName, "walk");
    }

    public override void OnUpdate()
    {
        _OnUpdate(false);
    }
}
