// Stand-in for PlayMaker's (HutongGames.PlayMaker) action attributes and their enums (not PlayMaker): inspector hints, kept only as metadata.
using System;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Only seven categories exist here, while PlayMaker's ActionCategory has many more, so the
    /// numbers behind these names need not match PlayMaker's.
    /// </summary>
    public enum ActionCategory
    {
        EventControl,
        UnityObject,
        QuickActions,
        TransformRotation,
        Math,
        Graphics,
        RectTransform
    }

    /// <summary>
    /// Only None and Variable exist here; PlayMaker's UIHint has many more hints.
    /// </summary>
    public enum UIHint
    {
        None,
        Variable
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ActionCategoryAttribute : Attribute
    {
        public ActionCategoryAttribute(string category) { Category = category; }
        public ActionCategoryAttribute(ActionCategory category) { Category = category.ToString(); }
        public string Category { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint) { Hint = hint; }
        public UIHint Hint { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class RequiredFieldAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TitleAttribute : Attribute
    {
        public TitleAttribute(string text) { Text = text; }
        public string Text { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType) { ObjectType = objectType; }
        public Type ObjectType { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HasFloatSliderAttribute : Attribute
    {
        public HasFloatSliderAttribute(float minValue, float maxValue) { MinValue = minValue; MaxValue = maxValue; }
        public float MinValue { get; }
        public float MaxValue { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class CheckForComponentAttribute : Attribute
    {
        /// <summary>
        /// This takes one type, while PlayMaker's attribute also accepts a second and a third
        /// (Type1, Type2).
        /// </summary>
        public CheckForComponentAttribute(Type type) { Type0 = type; }
        public Type Type0 { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ArrayEditorAttribute : Attribute
    {
        public ArrayEditorAttribute(Type objectType) { ObjectType = objectType; }
        public Type ObjectType { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string text) { Text = text; }
        public string Text { get; }
    }
}
