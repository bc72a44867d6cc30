// Stand-in for PlayMaker's (HutongGames.PlayMaker) FSM variables (not PlayMaker): NamedVariable, FsmBool ... FsmObject, FsmArray, FsmEvent, FsmOwnerDefault, FsmVariables.
// A variable is "none" when UseVariable is set but no name is given. A field of an action that holds a
// variable with UseVariable and a Name is bound, when its Fsm starts, to the Fsm's variable of that name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    [Serializable]
    public abstract class NamedVariable
    {
        [SerializeField] protected string name = "";
        [SerializeField] protected bool useVariable;

        protected NamedVariable() { }

        protected NamedVariable(string name)
        {
            this.name = name ?? "";
            useVariable = !string.IsNullOrEmpty(name);
        }

        public string Name
        {
            get { return name ?? ""; }
            set { name = value ?? ""; }
        }

        public bool UseVariable
        {
            get { return useVariable; }
            set { useVariable = value; }
        }

        public bool IsNone
        {
            get { return useVariable && string.IsNullOrEmpty(name); }
        }

        /// <summary>The value as an object (boxed for value types).</summary>
        public abstract object RawValue { get; set; }

        /// <summary>The type of the value this variable holds.</summary>
        internal abstract Type ValueType { get; }

        public override string ToString()
        {
            object v = RawValue;
            return v == null ? "None" : v.ToString();
        }

        internal static Type TypeByName(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return null;
            return TypeNames.GetOrAdd(typeName, n =>
            {
                Type t = Type.GetType(n, false);
                if (t != null) return t;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    string plain = n.Split(',')[0].Trim();
                    t = asm.GetType(plain, false);
                    if (t != null) return t;
                }
                return null;
            });
        }

        internal static string NameOfType(Type t)
        {
            return t == null ? "" : t.FullName + ", " + t.Assembly.GetName().Name;
        }

        static readonly ConcurrentDictionary<string, Type> TypeNames = new ConcurrentDictionary<string, Type>();
    }

    [Serializable]
    public class FsmBool : NamedVariable
    {
        [SerializeField] bool value;

        public FsmBool() { }
        public FsmBool(string name) : base(name) { }

        public bool Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = Convert.ToBoolean(value); } }
        internal override Type ValueType { get { return typeof(bool); } }

        public static implicit operator FsmBool(bool value) { return new FsmBool { value = value }; }
    }

    [Serializable]
    public class FsmFloat : NamedVariable
    {
        [SerializeField] float value;

        public FsmFloat() { }
        public FsmFloat(string name) : base(name) { }

        public float Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = Convert.ToSingle(value); } }
        internal override Type ValueType { get { return typeof(float); } }

        public static implicit operator FsmFloat(float value) { return new FsmFloat { value = value }; }
    }

    [Serializable]
    public class FsmInt : NamedVariable
    {
        [SerializeField] int value;

        public FsmInt() { }
        public FsmInt(string name) : base(name) { }

        public int Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = Convert.ToInt32(value); } }
        internal override Type ValueType { get { return typeof(int); } }

        public static implicit operator FsmInt(int value) { return new FsmInt { value = value }; }
    }

    [Serializable]
    public class FsmString : NamedVariable
    {
        [SerializeField] string value = "";

        public FsmString() { }
        public FsmString(string name) : base(name) { }

        public string Value { get { return value ?? ""; } set { this.value = value ?? ""; } }
        public override object RawValue { get { return Value; } set { this.value = value == null ? "" : value.ToString(); } }
        internal override Type ValueType { get { return typeof(string); } }

        public static implicit operator FsmString(string value) { return new FsmString { value = value ?? "" }; }
    }

    [Serializable]
    public class FsmVector2 : NamedVariable
    {
        [SerializeField] Vector2 value;

        public FsmVector2() { }
        public FsmVector2(string name) : base(name) { }

        public Vector2 Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = value is Vector3 v3 ? (Vector2)v3 : (Vector2)value; } }
        internal override Type ValueType { get { return typeof(Vector2); } }

        public static implicit operator FsmVector2(Vector2 value) { return new FsmVector2 { value = value }; }
    }

    [Serializable]
    public class FsmVector3 : NamedVariable
    {
        [SerializeField] Vector3 value;

        public FsmVector3() { }
        public FsmVector3(string name) : base(name) { }

        public Vector3 Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = value is Vector2 v2 ? (Vector3)v2 : (Vector3)value; } }
        internal override Type ValueType { get { return typeof(Vector3); } }

        public static implicit operator FsmVector3(Vector3 value) { return new FsmVector3 { value = value }; }
    }

    [Serializable]
    public class FsmColor : NamedVariable
    {
        [SerializeField] Color value;

        public FsmColor() { }
        public FsmColor(string name) : base(name) { }

        public Color Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = (Color)value; } }
        internal override Type ValueType { get { return typeof(Color); } }

        public static implicit operator FsmColor(Color value) { return new FsmColor { value = value }; }
    }

    [Serializable]
    public class FsmGameObject : NamedVariable
    {
        [SerializeField] GameObject value;

        public FsmGameObject() { }
        public FsmGameObject(string name) : base(name) { }

        public GameObject Value { get { return value; } set { this.value = value; } }
        public override object RawValue { get { return value; } set { this.value = value as GameObject; } }
        internal override Type ValueType { get { return typeof(GameObject); } }

        public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { value = value }; }
    }

    [Serializable]
    public class FsmObject : NamedVariable
    {
        [SerializeField] UnityEngine.Object value;
        [SerializeField] string objectTypeName = "";

        public FsmObject() { }
        public FsmObject(string name) : base(name) { }

        public UnityEngine.Object Value { get { return value; } set { this.value = value; } }

        /// <summary>The declared type of the object held (UnityEngine.Object when not set).</summary>
        public Type ObjectType
        {
            get { return TypeByName(objectTypeName) ?? typeof(UnityEngine.Object); }
            set { objectTypeName = NameOfType(value); }
        }

        public override object RawValue { get { return value; } set { this.value = value as UnityEngine.Object; } }
        internal override Type ValueType { get { return ObjectType; } }

        public static explicit operator FsmObject(UnityEngine.Object value)
        {
            var v = new FsmObject { value = value };
            v.ObjectType = (object)value == null ? typeof(UnityEngine.Object) : value.GetType();
            return v;
        }
    }

    /// <summary>An array variable; elements are UnityEngine.Object (any subclass), float, int, bool or string.</summary>
    [Serializable]
    public class FsmArray : NamedVariable
    {
        [SerializeField] string elementTypeName = "";
        [SerializeField] UnityEngine.Object[] objectValues = new UnityEngine.Object[0];
        [SerializeField] float[] floatValues = new float[0];
        [SerializeField] int[] intValues = new int[0];
        [SerializeField] bool[] boolValues = new bool[0];
        [SerializeField] string[] stringValues = new string[0];

        public FsmArray() { }
        public FsmArray(string name) : base(name) { }

        public FsmArray(string name, Type elementType, int length) : base(name)
        {
            ElementType = elementType;
            Resize(length);
        }

        /// <summary>The element type (UnityEngine.Object when not set).</summary>
        public Type ElementType
        {
            get { return TypeByName(elementTypeName) ?? typeof(UnityEngine.Object); }
            set
            {
                // This stub accepts only these element kinds. PlayMaker's FsmArray also holds
                // kinds such as Vector2, Vector3, Color, Rect, Quaternion and enums, which throw
                // NotSupportedException here.
                if (value != null && !typeof(UnityEngine.Object).IsAssignableFrom(value) && value != typeof(float)
                    && value != typeof(int) && value != typeof(bool) && value != typeof(string))
                    throw new NotSupportedException("FsmArray stand-in holds UnityEngine.Object, float, int, bool or string elements, not " + value);
                elementTypeName = NameOfType(value);
            }
        }

        /// <summary>The array type, e.g. GameObject[].</summary>
        public Type RealType()
        {
            return ElementType.MakeArrayType();
        }

        public int Length
        {
            get
            {
                Type t = ElementType;
                if (t == typeof(float)) return (floatValues ?? new float[0]).Length;
                if (t == typeof(int)) return (intValues ?? new int[0]).Length;
                if (t == typeof(bool)) return (boolValues ?? new bool[0]).Length;
                if (t == typeof(string)) return (stringValues ?? new string[0]).Length;
                return (objectValues ?? new UnityEngine.Object[0]).Length;
            }
        }

        public void Resize(int length)
        {
            Type t = ElementType;
            if (t == typeof(float)) Array.Resize(ref floatValues, length);
            else if (t == typeof(int)) Array.Resize(ref intValues, length);
            else if (t == typeof(bool)) Array.Resize(ref boolValues, length);
            else if (t == typeof(string)) Array.Resize(ref stringValues, length);
            else Array.Resize(ref objectValues, length);
        }

        public object Get(int index)
        {
            Type t = ElementType;
            if (t == typeof(float)) return floatValues[index];
            if (t == typeof(int)) return intValues[index];
            if (t == typeof(bool)) return boolValues[index];
            if (t == typeof(string)) return stringValues[index];
            return objectValues[index];
        }

        public void Set(int index, object value)
        {
            Type t = ElementType;
            if (t == typeof(float)) floatValues[index] = Convert.ToSingle(value);
            else if (t == typeof(int)) intValues[index] = Convert.ToInt32(value);
            else if (t == typeof(bool)) boolValues[index] = Convert.ToBoolean(value);
            else if (t == typeof(string)) stringValues[index] = value == null ? null : value.ToString();
            else objectValues[index] = value as UnityEngine.Object;
        }

        public override object RawValue
        {
            get
            {
                int n = Length;
                Array a = Array.CreateInstance(ElementType, n);
                for (int i = 0; i < n; i++) a.SetValue(Get(i), i);
                return a;
            }
            set
            {
                var a = value as Array;
                Resize(a == null ? 0 : a.Length);
                if (a == null) return;
                for (int i = 0; i < a.Length; i++) Set(i, a.GetValue(i));
            }
        }

        internal override Type ValueType { get { return RealType(); } }
    }

    /// <summary>An event named in an action's field; Fsm.Event(FsmEvent) sends it by name.</summary>
    [Serializable]
    public class FsmEvent
    {
        /// <summary>
        /// Only a name is kept in this stub. PlayMaker's FsmEvent also belongs to a shared list of
        /// events, looked up with FsmEvent.GetFsmEvent, and carries flags such as IsGlobal. None of
        /// that exists here.
        /// </summary>
        [SerializeField] string name = "";

        public FsmEvent() { }
        public FsmEvent(string name) { this.name = name ?? ""; }

        public string Name { get { return name ?? ""; } set { name = value ?? ""; } }

        public override string ToString() { return Name; }
    }

    public enum OwnerDefaultOption
    {
        UseOwner,
        SpecifyGameObject
    }

    /// <summary>The FSM's own GameObject, or a chosen one.</summary>
    [Serializable]
    public class FsmOwnerDefault
    {
        [SerializeField] OwnerDefaultOption ownerOption;
        [SerializeField] FsmGameObject gameObject = new FsmGameObject();

        public FsmOwnerDefault() { }

        public FsmOwnerDefault(GameObject target)
        {
            ownerOption = OwnerDefaultOption.SpecifyGameObject;
            gameObject = new FsmGameObject { Value = target };
        }

        public OwnerDefaultOption OwnerOption { get { return ownerOption; } set { ownerOption = value; } }
        public FsmGameObject GameObject { get { return gameObject; } set { gameObject = value; } }
    }

    /// <summary>The variables of one Fsm, kept in one array per kind.</summary>
    [Serializable]
    public class FsmVariables
    {
        /// <summary>
        /// This stub keeps ten kinds of variable. PlayMaker's FsmVariables also has arrays for
        /// rect, quaternion, material, texture and enum variables, which have no place here.
        /// </summary>
        [SerializeField] FsmFloat[] floatVariables = new FsmFloat[0];
        [SerializeField] FsmInt[] intVariables = new FsmInt[0];
        [SerializeField] FsmBool[] boolVariables = new FsmBool[0];
        [SerializeField] FsmString[] stringVariables = new FsmString[0];
        [SerializeField] FsmVector2[] vector2Variables = new FsmVector2[0];
        [SerializeField] FsmVector3[] vector3Variables = new FsmVector3[0];
        [SerializeField] FsmColor[] colorVariables = new FsmColor[0];
        [SerializeField] FsmGameObject[] gameObjectVariables = new FsmGameObject[0];
        [SerializeField] FsmObject[] objectVariables = new FsmObject[0];
        [SerializeField] FsmArray[] arrayVariables = new FsmArray[0];

        public FsmFloat[] FloatVariables { get { return floatVariables ?? (floatVariables = new FsmFloat[0]); } set { floatVariables = value; } }
        public FsmInt[] IntVariables { get { return intVariables ?? (intVariables = new FsmInt[0]); } set { intVariables = value; } }
        public FsmBool[] BoolVariables { get { return boolVariables ?? (boolVariables = new FsmBool[0]); } set { boolVariables = value; } }
        public FsmString[] StringVariables { get { return stringVariables ?? (stringVariables = new FsmString[0]); } set { stringVariables = value; } }
        public FsmVector2[] Vector2Variables { get { return vector2Variables ?? (vector2Variables = new FsmVector2[0]); } set { vector2Variables = value; } }
        public FsmVector3[] Vector3Variables { get { return vector3Variables ?? (vector3Variables = new FsmVector3[0]); } set { vector3Variables = value; } }
        public FsmColor[] ColorVariables { get { return colorVariables ?? (colorVariables = new FsmColor[0]); } set { colorVariables = value; } }
        public FsmGameObject[] GameObjectVariables { get { return gameObjectVariables ?? (gameObjectVariables = new FsmGameObject[0]); } set { gameObjectVariables = value; } }
        public FsmObject[] ObjectVariables { get { return objectVariables ?? (objectVariables = new FsmObject[0]); } set { objectVariables = value; } }
        public FsmArray[] ArrayVariables { get { return arrayVariables ?? (arrayVariables = new FsmArray[0]); } set { arrayVariables = value; } }

        /// <summary>Adds a variable (builders); returns it.</summary>
        public T Add<T>(T variable) where T : NamedVariable
        {
            NamedVariable v = variable;
            switch (v)
            {
                case FsmFloat f: floatVariables = Append(FloatVariables, f); break;
                case FsmInt i: intVariables = Append(IntVariables, i); break;
                case FsmBool b: boolVariables = Append(BoolVariables, b); break;
                case FsmString s: stringVariables = Append(StringVariables, s); break;
                case FsmVector2 v2: vector2Variables = Append(Vector2Variables, v2); break;
                case FsmVector3 v3: vector3Variables = Append(Vector3Variables, v3); break;
                case FsmColor c: colorVariables = Append(ColorVariables, c); break;
                case FsmGameObject g: gameObjectVariables = Append(GameObjectVariables, g); break;
                case FsmObject o: objectVariables = Append(ObjectVariables, o); break;
                case FsmArray a: arrayVariables = Append(ArrayVariables, a); break;
                default: throw new NotSupportedException("Unknown FSM variable kind " + variable);
            }
            return variable;
        }

        /// <summary>The variable of that name and kind (or null).</summary>
        public T Get<T>(string variableName) where T : NamedVariable
        {
            return Find(variableName, typeof(T)) as T;
        }

        /// <summary>The first variable of that name, of any kind (or null).</summary>
        public NamedVariable Find(string variableName)
        {
            return Find(variableName, typeof(NamedVariable));
        }

        internal NamedVariable Find(string variableName, Type kind)
        {
            if (string.IsNullOrEmpty(variableName)) return null;
            foreach (NamedVariable v in All())
            {
                if (v != null && v.Name == variableName && kind.IsInstanceOfType(v)) return v;
            }
            return null;
        }

        internal IEnumerable<NamedVariable> All()
        {
            foreach (var v in FloatVariables) yield return v;
            foreach (var v in IntVariables) yield return v;
            foreach (var v in BoolVariables) yield return v;
            foreach (var v in StringVariables) yield return v;
            foreach (var v in Vector2Variables) yield return v;
            foreach (var v in Vector3Variables) yield return v;
            foreach (var v in ColorVariables) yield return v;
            foreach (var v in GameObjectVariables) yield return v;
            foreach (var v in ObjectVariables) yield return v;
            foreach (var v in ArrayVariables) yield return v;
        }

        static T[] Append<T>(T[] array, T item)
        {
            var list = new List<T>(array);
            list.Add(item);
            return list.ToArray();
        }
    }
}
