// Stand-in for PlayMaker (HutongGames.PlayMaker): the attributes and enums its actions are marked and set up with.
using System;

namespace HutongGames.PlayMaker
{
    public enum ActionCategory { Application, Character, Debug, GameObject, GUI, Math, Physics, Physics2D, StateMachine, Vector2, Vector3 }
    public enum UIHint { Variable, Comment }
    public enum VariableType { GameObject }
    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        /// <summary>
        /// These constructors drop their arguments, whereas PlayMaker's attributes keep them so the
        /// editor can read them back.
        /// </summary>
        public ActionCategoryAttribute(string category) { }
        public ActionCategoryAttribute(ActionCategory category) { }
    }

    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }
    public sealed class NoteAttribute : Attribute { public NoteAttribute(string text) { } }
    public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
    public sealed class RequiredFieldAttribute : Attribute { }
    public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }
    public sealed class HasFloatSliderAttribute : Attribute { public HasFloatSliderAttribute(float min, float max) { } }
    public sealed class ArrayEditorAttribute : Attribute { public ArrayEditorAttribute(VariableType type) { } }
    public sealed class ObjectTypeAttribute : Attribute { public ObjectTypeAttribute(Type type) { } }
}
