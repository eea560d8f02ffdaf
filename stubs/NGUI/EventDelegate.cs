// Stand-in for NGUI's EventDelegate: a serialisable reference to a method on a MonoBehaviour,
// by name, with optional parameters; Execute calls it (private methods too, as the inspector
// bindings do). Lists of them are the onClick/onPress/onFinished hooks of the widgets.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    /// <summary>One argument of the call: a fixed value, or a member of an object read at call time.</summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
        public string field;
        [NonSerialized] object mValue;

        public Parameter() { }
        public Parameter(UnityEngine.Object obj, string field) { this.obj = obj; this.field = field; }
        public Parameter(object val) { mValue = val; }

        /// <summary>The fixed value if one was given; else obj's field or property named field;
        /// else obj itself.</summary>
        public object value
        {
            get
            {
                if (mValue != null) return mValue;
                if (obj == null) return null;
                if (!string.IsNullOrEmpty(this.field))
                {
                    Type t = obj.GetType();
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    PropertyInfo p = t.GetProperty(this.field, flags);
                    if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(obj, null);
                    FieldInfo f = t.GetField(this.field, flags);
                    if (f != null) return f.GetValue(obj);
                }
                return obj;
            }
            set { mValue = value; }
        }
    }

    MonoBehaviour mTarget;
    string mMethodName;
    Parameter[] mParameters;

    public EventDelegate() { }
    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        MethodInfo m = FindMethod(null);
        int count = m != null ? m.GetParameters().Length : 0;
        mParameters = new Parameter[count];
        for (int i = 0; i < count; i++) mParameters[i] = new Parameter();
    }

    public MonoBehaviour target { get { return mTarget; } }
    public string methodName { get { return mMethodName; } }
    /// <summary>One entry per parameter of the target method, made when the delegate is made.</summary>
    public Parameter[] parameters { get { return mParameters; } }

    /// <summary>The method named methodName on the target's type or its bases: with a parameter
    /// list, the overload that takes those values; else the first found, most derived first.</summary>
    MethodInfo FindMethod(object[] args)
    {
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return null;
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        MethodInfo first = null;
        for (Type t = mTarget.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(flags))
            {
                if (m.Name != mMethodName || m.ContainsGenericParameters) continue;
                if (first == null) first = m;
                if (args != null && Accepts(m, args)) return m;
            }
        return first;
    }

    static bool Accepts(MethodInfo m, object[] args)
    {
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length != args.Length) return false;
        for (int i = 0; i < ps.Length; i++)
        {
            Type pt = ps[i].ParameterType;
            if (args[i] == null ? pt.IsValueType : !pt.IsInstanceOfType(args[i])) return false;
        }
        return true;
    }

    /// <summary>Calls the method; false when there is no live target or no such method.</summary>
    public bool Execute()
    {
        if (mTarget == null) return false;
        int count = mParameters != null ? mParameters.Length : 0;
        var args = new object[count];
        for (int i = 0; i < count; i++) args[i] = mParameters[i] != null ? mParameters[i].value : null;
        MethodInfo m = FindMethod(args);
        if (m == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length != count)
        {
            Debug.LogError("Failed to call " + mTarget.GetType() + "." + mMethodName + ": expected " + ps.Length + " parameters, have " + count);
            return false;
        }
        try
        {
            object r = m.Invoke(mTarget, args);
            if (r is System.Collections.IEnumerator routine && mTarget.gameObject.activeInHierarchy) mTarget.StartCoroutine(routine);
        }
        catch (TargetInvocationException e) { Engine.LogException(e.InnerException); }
        catch (ArgumentException e) { Engine.LogException(e); }
        return true;
    }

    /// <summary>Calls each delegate of the list in order (the list may change while it runs).</summary>
    internal static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
            if (d != null) d.Execute();
    }

    public override string ToString()
    {
        return mTarget != null ? mTarget.GetType().Name + "/" + mMethodName : "[delegate]";
    }
}
