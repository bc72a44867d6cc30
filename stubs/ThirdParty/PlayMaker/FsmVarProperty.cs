// Stand-in for PlayMaker's (HutongGames.PlayMaker) FsmVar and FsmProperty (not PlayMaker): a variable slot of any kind, and an object's property reached by reflection.
using System;
using System.Reflection;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// A slot of any kind: either a reference to an Fsm variable (useVariable + variableName, bound when the
    /// Fsm starts; or given directly to the constructor) or a literal value of RealType.
    /// </summary>
    [Serializable]
    public class FsmVar
    {
        public string variableName = "";
        public bool useVariable;
        [SerializeField] string typeName = "";
        public float floatValue;
        public int intValue;
        public bool boolValue;
        public string stringValue = "";
        public Vector3 vector3Value;
        public Color colorValue;
        public UnityEngine.Object objectReference;

        [NonSerialized] NamedVariable variable;

        public FsmVar() { }

        /// <summary>A literal slot of the given type.</summary>
        public FsmVar(Type type) { RealType = type; }

        /// <summary>A slot bound to the given variable.</summary>
        public FsmVar(NamedVariable variable)
        {
            this.variable = variable;
            variableName = variable.Name;
            useVariable = true;
            typeName = NamedVariable.NameOfType(variable.ValueType);
        }

        /// <summary>The variable this slot is bound to (null for a literal).</summary>
        public NamedVariable NamedVar { get { return variable; } }

        public bool IsNone { get { return useVariable && string.IsNullOrEmpty(variableName); } }

        public Type RealType
        {
            get { return variable != null ? variable.ValueType : NamedVariable.TypeByName(typeName); }
            set { typeName = NamedVariable.NameOfType(value); }
        }

        public object GetValue()
        {
            if (variable != null) return variable.RawValue;
            Type t = RealType;
            if (t == null) return null;
            if (t == typeof(float)) return floatValue;
            if (t == typeof(int)) return intValue;
            if (t == typeof(bool)) return boolValue;
            if (t == typeof(string)) return stringValue;
            if (t == typeof(Vector2)) return (Vector2)vector3Value;
            if (t == typeof(Vector3)) return vector3Value;
            if (t == typeof(Color)) return colorValue;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t)) return objectReference;
            return null;
        }

        public void SetValue(object value)
        {
            if (variable != null)
            {
                variable.RawValue = value;
                return;
            }
            Type t = RealType ?? (value == null ? null : value.GetType());
            if (t == null) return;
            if (string.IsNullOrEmpty(typeName)) RealType = t;
            if (t == typeof(float)) floatValue = Convert.ToSingle(value);
            else if (t == typeof(int)) intValue = Convert.ToInt32(value);
            else if (t == typeof(bool)) boolValue = Convert.ToBoolean(value);
            else if (t == typeof(string)) stringValue = value == null ? "" : value.ToString();
            else if (t == typeof(Vector2)) vector3Value = (Vector2)value;
            else if (t == typeof(Vector3)) vector3Value = (Vector3)value;
            else if (t == typeof(Color)) colorValue = (Color)value;
            else if (typeof(UnityEngine.Object).IsAssignableFrom(t)) objectReference = value as UnityEngine.Object;
        }

        internal void Bind(Fsm fsm)
        {
            if (!useVariable || string.IsNullOrEmpty(variableName)) return;
            NamedVariable found = fsm.Variables.Find(variableName);
            if (found != null) variable = found;
        }
    }

    /// <summary>
    /// A property (or field) of the object held by TargetObject, named by PropertyName (a dotted path such
    /// as "transform.localPosition" is allowed). GetValue reads it into the variable GetVariable returns;
    /// SetValue writes that variable's value back.
    /// </summary>
    [Serializable]
    public class FsmProperty
    {
        public FsmObject TargetObject = new FsmObject();
        public string PropertyName = "";
        public bool setProperty;

        [NonSerialized] PropertyValue holder;

        public Type PropertyType
        {
            get
            {
                object target = TargetObject == null ? null : TargetObject.Value;
                Type t = (object)target != null ? target.GetType() : (TargetObject == null ? null : TargetObject.ObjectType);
                if (t == null || string.IsNullOrEmpty(PropertyName)) return null;
                foreach (string part in PropertyName.Split('.'))
                {
                    MemberInfo m = FindMember(t, part);
                    if (m == null) return null;
                    t = m is PropertyInfo p ? p.PropertyType : ((FieldInfo)m).FieldType;
                }
                return t;
            }
        }

        public NamedVariable GetVariable()
        {
            return holder ?? (holder = new PropertyValue());
        }

        /// <summary>Reads the property into the variable.</summary>
        public void GetValue()
        {
            object o = TargetObject == null ? null : TargetObject.Value;
            if (o == null || string.IsNullOrEmpty(PropertyName)) return;
            foreach (string part in PropertyName.Split('.'))
            {
                if (o == null) return;
                o = ReadMember(o, part);
            }
            GetVariable().RawValue = o;
        }

        /// <summary>Writes the variable's value into the property.</summary>
        public void SetValue()
        {
            object o = TargetObject == null ? null : TargetObject.Value;
            if (o == null || string.IsNullOrEmpty(PropertyName)) return;
            WritePath(o, PropertyName.Split('.'), 0, GetVariable().RawValue);
        }

        // Writes value at parts[i..] under o; a struct met on the way is written back into its parent.
        static void WritePath(object o, string[] parts, int i, object value)
        {
            if (i == parts.Length - 1)
            {
                WriteMember(o, parts[i], value);
                return;
            }
            object child = ReadMember(o, parts[i]);
            if (child == null) return;
            WritePath(child, parts, i + 1, value);
            if (child.GetType().IsValueType) WriteMember(o, parts[i], child);
        }

        static MemberInfo FindMember(Type t, string memberName)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            return (MemberInfo)t.GetProperty(memberName, flags) ?? t.GetField(memberName, flags);
        }

        static object ReadMember(object o, string memberName)
        {
            MemberInfo m = FindMember(o.GetType(), memberName);
            if (m is PropertyInfo p) return p.GetValue(o);
            if (m is FieldInfo f) return f.GetValue(o);
            throw new MissingMemberException(o.GetType().FullName, memberName);
        }

        static void WriteMember(object o, string memberName, object value)
        {
            MemberInfo m = FindMember(o.GetType(), memberName);
            if (m is PropertyInfo p) p.SetValue(o, value);
            else if (m is FieldInfo f) f.SetValue(o, value);
            else throw new MissingMemberException(o.GetType().FullName, memberName);
        }

        // The value carried between GetValue and SetValue.
        sealed class PropertyValue : NamedVariable
        {
            object value;
            public override object RawValue { get { return value; } set { this.value = value; } }
            internal override Type ValueType { get { return value == null ? typeof(object) : value.GetType(); } }
        }
    }
}
