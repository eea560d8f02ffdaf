// Stand-in for UnityEngine.Object: names, Unity's null semantics for destroyed objects, Destroy,
// DontDestroyOnLoad, Instantiate (copying an object tree and the fields of its components that
// Unity serialises, re-pointing references inside the copy) and the FindObjectOfType lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal readonly int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o)
        {
            if (o == null) return IsNull(this);
            return ReferenceEquals(this, o);
        }
        public override int GetHashCode() { return m_InstanceID; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
        /// <summary>Objects of active GameObjects in the loaded scene only (disabled components
        /// count), as in Unity; the array is of the type asked for, so it casts to T[].</summary>
        public static Object[] FindObjectsOfType(Type type) { return FindObjectsOfType(type, false); }
        /// <summary>With includeInactive, the objects of inactive GameObjects too (Resources.FindObjectsOfTypeAll).</summary>
        internal static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsAssignableFrom(typeof(GameObject))) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) found.Add(c);
            }
            var typed = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(typed);
            return typed;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation); }

        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            Engine.AddToScene(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag; go.layer = src.layer; go.m_ActiveSelf = src.m_ActiveSelf;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                go.AttachComponent(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
                if (!child.m_Destroyed) CopyTree(child.gameObject, map).transform.SetParentInternal(go.transform);
            return go;
        }

        /// <summary>An asset (material, texture, ...): through its copy constructor where it has
        /// one, else a new one with its serialised fields copied.</summary>
        static Object CloneAsset(Object original)
        {
            Type t = original.GetType();
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            ConstructorInfo copier = t.GetConstructor(any, null, new[] { t }, null);
            Object copy;
            if (copier != null) copy = (Object)copier.Invoke(new object[] { original });
            else
            {
                copy = (Object)(t.GetConstructor(any, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t));
                CopyFields(original, copy, new Dictionary<Object, Object>());
            }
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity would serialise: public, not [NonSerialized], of a type Unity
        /// serialises; the stand-ins' own state counts too. Other fields keep the copy's own value.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (s_Fields.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
                 && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !Serializable(f.FieldType)) continue;
                    if (f.IsPublic || t.Assembly == typeof(Object).Assembly) list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        /// <summary>Primitives, enums, strings, object references, the engine's own types,
        /// [Serializable] types, and one-dimensional arrays and lists of those.</summary>
        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            Type e = Element(t);
            if (e != null) return t.IsArray && t.GetArrayRank() != 1 ? false : Element(e) == null && Serializable(e);
            if (t.IsGenericType) return false;
            return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
        }
        static Type Element(Type t)
        {
            if (t.IsArray) return t.GetElementType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        /// <summary>A new component or asset as Unity's serialiser leaves it: null strings, arrays,
        /// lists and [Serializable] objects in its serialised fields become empty ones.</summary>
        internal static void InitSerializedFields(Object o)
        {
            CopyFields(o, o, new Dictionary<Object, Object>());
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        /// <summary>A copy as Unity's serialiser makes it: references into the copied tree are
        /// re-pointed, others kept; arrays, lists and [Serializable] objects are copied, and where
        /// they (or a string) are null the copy gets an empty one (made without a constructor when
        /// the class has no parameterless one), down to Unity's depth limit.</summary>
        static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = v as Object, c;
                return o != null && map.TryGetValue(o, out c) ? c : v;
            }
            if (type.IsPrimitive || type.IsEnum) return v;
            if (type == typeof(string)) return v ?? "";
            if (depth > 7) return v;
            Type e = Element(type);
            if (type.IsArray)
            {
                var a = (Array)v;
                Array n = Array.CreateInstance(e, a != null ? a.Length : 0);
                for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), e, map, depth + 1), i);
                return n;
            }
            if (e != null)
            {
                var n = (IList)Activator.CreateInstance(type);
                if (v != null) foreach (object x in (IList)v) n.Add(CopyValue(x, e, map, depth + 1));
                return n;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly) return v;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            object copy;
            if (type.IsValueType) copy = v ?? Activator.CreateInstance(type);
            else if (ctor != null) copy = ctor.Invoke(null);
            else copy = RuntimeHelpers.GetUninitializedObject(type);
            object from = v ?? copy;
            foreach (FieldInfo f in SerializedFields(type)) f.SetValue(copy, CopyValue(f.GetValue(from), f.FieldType, map, depth + 1));
            return copy;
        }
    }
}
