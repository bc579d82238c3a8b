// Stand-in for PlayMaker (HutongGames.PlayMaker): the FSM variables an action reads and writes, and an FSM's named variables.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name { get; set; }
        public bool UseVariable { get; set; }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }
        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    /// <summary>
    /// Unlike PlayMaker's FsmInt, this one has no implicit conversion from int.
    /// </summary>
    public class FsmInt : NamedVariable { public int Value { get; set; } }
    public class FsmString : NamedVariable
    {
        public string Value { get; set; }
        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmVector2 : NamedVariable { public Vector2 Value { get; set; } }
    public class FsmVector3 : NamedVariable { public Vector3 Value { get; set; } }
    public class FsmColor : NamedVariable { public Color Value { get; set; } }
    public class FsmGameObject : NamedVariable { public GameObject Value { get; set; } }
    public class FsmEnum : NamedVariable { public Enum Value { get; set; } }
    public class FsmArray : NamedVariable { public object[] Values { get; set; } }
    public class FsmAnimationCurve { public AnimationCurve curve = new AnimationCurve(); }

    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; }
    }

    /// <summary>
    /// Holds and looks up only int and GameObject variables, whereas PlayMaker's FsmVariables also
    /// holds the other variable types, such as floats, bools and strings.
    /// </summary>
    public class FsmVariables
    {
        public FsmInt[] IntVariables { get; set; } = new FsmInt[0];
        public FsmGameObject[] GameObjectVariables { get; set; } = new FsmGameObject[0];

        public FsmInt GetFsmInt(string name) => Array.Find(IntVariables, v => v.Name == name);
        public FsmGameObject GetFsmGameObject(string name) => Array.Find(GameObjectVariables, v => v.Name == name);
    }
}
