using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The actors' action codes. Each code is the animator hash of the action's animation name, so
/// a code can also be made from a name (Animator.StringToHash), and ToString turns a code back
/// into the name of the animation to play.
/// </summary>
public static class Parameter
{
    private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

    private static int Action(string name)
    {
        int code = Animator.StringToHash(name);
        names[code] = name;
        return code;
    }

    public static readonly int wait = Action("wait");
    public static readonly int walk = Action("walk");
    public static readonly int attack = Action("attack");
    public static readonly int skill = Action("skill");
    public static readonly int reflect = Action("reflect");
    public static readonly int defence = Action("defence");
    public static readonly int entry = Action("entry");
    public static readonly int die = Action("die");
    public static readonly int jump = Action("jump");
    public static readonly int hit = Action("hit");
    public static readonly int dash = Action("dash");
    public static readonly int stun = Action("stun");
    public static readonly int airborne = Action("airborne");
    public static readonly int freeze = Action("freeze");

    /// <summary>The animation name of an action code; null for a code that is no action.</summary>
    public static string ToString(int actionCode)
    {
        string name;
        return names.TryGetValue(actionCode, out name) ? name : null;
    }
}
