// The host's typed commands, one a line: they build scenes and prefabs (new, set, add) as Unity's
// scene files would, include another command file of data/scenes, and play the game as the player
// and the inspector would (send, call, key, touch, release, wait, show, quit), and send the app to
// the background and back as the device does (pause, resume). Each command prints what it did; an error names the command.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class CommandError : Exception
{
    public CommandError(string message) : base(message) { }
}

public class Commands
{
    readonly GameHost m_Host;
    readonly TextWriter m_Out;
    /// <summary>While a scene or prefab file runs, paths are looked up among its own objects first.</summary>
    GameObject m_PrefabRoot;
    /// <summary>The folder of the file being run: `include` paths are relative to it.</summary>
    string m_Folder;
    public bool quit;

    public Commands(GameHost host, TextWriter output)
    {
        m_Host = host;
        m_Out = output;
    }

    public void RunFile(string file, GameObject prefabRoot = null)
    {
        GameObject outer = m_PrefabRoot;
        string outerFolder = m_Folder;
        m_PrefabRoot = prefabRoot;
        m_Folder = Path.GetDirectoryName(Path.GetFullPath(file));
        try
        {
            int n = 0;
            foreach (string line in File.ReadAllLines(file))
            {
                n++;
                try { Execute(line); }
                catch (CommandError e) { throw new CommandError(Path.GetFileName(file) + ":" + n + ": " + e.Message); }
            }
        }
        finally { m_PrefabRoot = outer; m_Folder = outerFolder; }
    }

    /// <summary>Runs one command line; a bad command throws CommandError naming it.</summary>
    public void Execute(string line)
    {
        line = m_Host.Expand(line.Trim());
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] w = Split(line);
        try
        {
            switch (w[0])
            {
                case "new": New(w); break;
                case "set": Set(w, false); break;
                case "add": Set(w, true); break;
                case "send": Send(w); break;
                case "call": Call(w); break;
                case "key": Key(w); break;
                case "touch": Touch(w); break;
                case "release": Input.ReleaseTouch(); Engine.RunFrames(1); Say("release"); break;
                case "wait": Wait(w); break;
                case "show": Show(w); break;
                case "pause": Background(true); break;
                case "resume": Background(false); break;
                case "quit": quit = true; Say("quit"); break;
                case "include": Need(w, 2, "include FILE"); RunFile(Path.Combine(m_Folder ?? Path.Combine(m_Host.settings.dataPath, "scenes"), w[1]), m_PrefabRoot); break;
                default: throw new CommandError("unknown command");
            }
        }
        catch (CommandError e) { throw new CommandError(line + ": " + e.Message); }
        catch (TargetInvocationException e) { throw new CommandError(line + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
        catch (Exception e) when (!(e is CommandError)) { throw new CommandError(line + ": " + e.GetType().Name + ": " + e.Message); }
    }

    void Say(string s) { if (m_PrefabRoot == null && !m_Host.loadingScene) m_Out.WriteLine(s); }

    static string[] Split(string line)
    {
        var words = new List<string>();
        int i = 0;
        while (i < line.Length)
        {
            if (char.IsWhiteSpace(line[i])) { i++; continue; }
            if (line[i] == '"')
            {
                int end = line.IndexOf('"', i + 1);
                if (end < 0) end = line.Length;
                words.Add(line.Substring(i + 1, end - i - 1));
                i = end + 1;
                continue;
            }
            int start = i;
            while (i < line.Length && !char.IsWhiteSpace(line[i])) i++;
            words.Add(line.Substring(start, i - start));
        }
        return words.ToArray();
    }

    static void Need(string[] w, int count, string usage)
    {
        if (w.Length < count) throw new CommandError("usage: " + usage);
    }

    // ------------------------------------------------------------------ objects

    /// <summary>new PATH [Component ...]: makes the object (and missing parents), adds the components.</summary>
    void New(string[] w)
    {
        Need(w, 2, "new PATH [Component ...]");
        GameObject go = Find(w[1], true);
        var added = new List<string>();
        for (int i = 2; i < w.Length; i++)
        {
            Type t = GameHost.FindType(w[i], typeof(Component));
            if (t == null) throw new CommandError("no component type " + w[i]);
            if (go.GetComponent(t) == null || t == typeof(Transform)) go.AddComponent(t);
            added.Add(t.Name);
        }
        Say("new " + w[1] + (added.Count > 0 ? " (" + string.Join(", ", added) + ")" : ""));
    }

    public GameObject Find(string path, bool create)
    {
        path = path.Trim('/');
        if (m_PrefabRoot != null)
        {
            if (path == ".") return m_PrefabRoot;
            Transform t = m_PrefabRoot.transform.Find(path);
            if (t != null) return t.gameObject;
            if (!create) throw new CommandError("no object " + path);
            return MakePath(m_PrefabRoot.transform, path);
        }
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = m_Host.FindRoot(parts[0]);
        if (root == null)
        {
            if (!create) throw new CommandError("no object " + path);
            root = new GameObject(parts[0]);
        }
        if (parts.Length == 1) return root;
        Transform found = root.transform.Find(parts[1]);
        if (found != null) return found.gameObject;
        if (!create) throw new CommandError("no object " + path);
        return MakePath(root.transform, parts[1]);
    }

    static GameObject MakePath(Transform parent, string path)
    {
        foreach (string name in path.Split('/'))
        {
            Transform next = parent.Find(name);
            if (next == null)
            {
                next = new GameObject(name).transform;
                next.parent = parent;
                next.localPosition = Vector3.zero;
                next.localRotation = Quaternion.identity;
                next.localScale = Vector3.one;
            }
            parent = next;
        }
        return parent.gameObject;
    }

    /// <summary>The object itself ("GameObject") or its component of that type.</summary>
    object Target(string path, string component)
    {
        GameObject go = Find(path, false);
        if (component == "GameObject") return go;
        Type t = GameHost.FindType(component, typeof(Component));
        if (t == null) throw new CommandError("no component type " + component);
        Component c = go.GetComponent(t);
        if (c == null) throw new CommandError(path + " has no " + component);
        return c;
    }

    // ------------------------------------------------------------------ fields

    /// <summary>set PATH Component member.path VALUE; add appends VALUE to a list or array. set CLASS
    /// member.path VALUE: through a static member of a class (Facebook.SocialGraph LoginUserId,
    /// Input gyro.attitude).</summary>
    void Set(string[] w, bool add)
    {
        Type st = w.Length < 3 ? null : StaticClass(w[1], w[2]);
        int at = st != null ? 2 : 3;
        Need(w, at + 2, (add ? "add" : "set") + " PATH Component member VALUE | " + (add ? "add" : "set") + " CLASS member VALUE");
        object target = st != null ? null : Target(w[1], w[2]);
        string value = string.Join(" ", w.Skip(at + 1));
        string[] members = w[at].Split('.');
        target = Walk(target, st, members, members.Length - 1);
        string last = members[members.Length - 1];
        Type type = MemberType(target, last, st);
        if (add)
        {
            object list = GetMember(target, last, st);
            Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            object item = m_Host.Parse(value, element, this);
            if (type.IsArray)
            {
                var a = (Array)list;
                Array grown = Array.CreateInstance(element, a == null ? 1 : a.Length + 1);
                if (a != null) Array.Copy(a, grown, a.Length);
                grown.SetValue(item, grown.Length - 1);
                SetMember(target, last, grown, st);
            }
            else
            {
                if (list == null) { list = Activator.CreateInstance(type); SetMember(target, last, list, st); }
                ((IList)list).Add(item);
            }
        }
        else SetMember(target, last, m_Host.Parse(value, type, this), st);
        Say((add ? "add " : "set ") + string.Join(" ", w.Skip(1).Take(at)) + " " + value);
    }

    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

    /// <summary>The instance's member, or the class's static member where the target is null.</summary>
    static BindingFlags Scope(object target) { return Members | (target == null ? BindingFlags.Static : BindingFlags.Instance); }

    static object GetMember(object target, string name, Type statics = null)
    {
        int index = -1;
        int open = name.IndexOf('[');
        if (open > 0)
        {
            index = int.Parse(name.Substring(open + 1, name.Length - open - 2), CultureInfo.InvariantCulture);
            name = name.Substring(0, open);
        }
        MemberInfo m = FindMember(target, name, statics);
        object value = m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);
        if (index < 0) return value;
        if (value is IList list) return list[index];
        if (value is IDictionary dict)
            foreach (DictionaryEntry e in dict) if (index-- == 0) return e.Value;
        throw new CommandError(name + " is not a list");
    }

    /// <summary>What the first count members of the path lead to, from the target (from the class's
    /// static member where the target is null).</summary>
    static object Walk(object target, Type statics, string[] members, int count)
    {
        for (int i = 0; i < count; i++)
        {
            target = GetMember(target, members[i], statics);
            if (target == null) throw new CommandError(members[i] + " is null");
        }
        return target;
    }

    /// <summary>The field (of the type or a base type, private ones too) or property of that name:
    /// the instance's, or the class's static one where the target is null.</summary>
    static MemberInfo FindMember(object target, string name, Type statics)
    {
        Type type = target != null ? target.GetType() : statics;
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Scope(target) | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        PropertyInfo p = type.GetProperty(name, Scope(target));
        if (p == null) throw new CommandError(type.Name + " has no member " + name);
        return p;
    }

    static Type MemberType(object target, string name, Type statics)
    {
        MemberInfo m = FindMember(target, name, statics);
        return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
    }

    static void SetMember(object target, string name, object value, Type statics)
    {
        MemberInfo m = FindMember(target, name, statics);
        if (m is FieldInfo f) { f.SetValue(target, value); return; }
        var p = (PropertyInfo)m;
        if (!p.CanWrite) throw new CommandError((target != null ? target.GetType() : statics).Name + " has no settable member " + name);
        p.SetValue(target, value);
    }

    // ------------------------------------------------------------------ playing

    /// <summary>send PATH Message [arg]: a tap or NGUI event (SendMessage), then one frame.</summary>
    void Send(string[] w)
    {
        Need(w, 3, "send PATH Message [arg]");
        GameObject go = Find(w[1], false);
        object arg = w.Length > 3 ? GameHost.ParseLiteral(w[3]) : null;
        go.SendMessage(w[2], arg, SendMessageOptions.DontRequireReceiver);
        Engine.RunFrames(1);
        Say("send " + w[1] + " " + w[2] + (arg != null ? " " + w[3] : ""));
    }

    /// <summary>call PATH Component [member.path.]Method [args]: an inspector binding, arguments by
    /// parameter type; a member path calls the method on the object it leads to. call CLASS
    /// [member.path.]Method [args]: through the class's static members (Facebook.SocialGraph AddUser,
    /// SimplePoolManager Spawn).</summary>
    void Call(string[] w)
    {
        Need(w, 3, "call PATH Component [member.path.]Method [args] | call CLASS [member.path.]Method [args]");
        Type st = StaticClass(w[1], w[2]);
        int at = st != null ? 2 : 3;
        Need(w, at + 1, "call PATH Component [member.path.]Method [args]");
        string[] members = w[at].Split('.');
        object target = Walk(st != null ? null : Target(w[1], w[2]), st, members, members.Length - 1);
        Invoke(target, target != null ? target.GetType() : st, members[members.Length - 1], w.Skip(at + 1).ToArray(), w);
    }

    /// <summary>The class named, where no root object has that name, when the command goes through
    /// its static members: a static class, a class that is no engine object (Facebook.SocialGraph,
    /// AndroidRateUsPopUp), or a game's or stand-in's class with a static member of that name
    /// (AdvancedTime globalScaleDebug, SimplePoolManager Spawn); else null.</summary>
    Type StaticClass(string name, string member)
    {
        if (name.IndexOf('/') >= 0 || m_PrefabRoot != null || m_Host.FindRoot(name) != null) return null;
        Type t = GameHost.FindType(name, typeof(object));
        if (t == null) return null;
        return t.IsAbstract && t.IsSealed || !typeof(Object).IsAssignableFrom(t)
            || t.GetMember(member.Split('.', '[')[0], BindingFlags.Static | Members).Length > 0 ? t : null;
    }

    void Invoke(object target, Type type, string name, string[] args, string[] w)
    {
        MethodInfo m = type.GetMethods(Scope(target))
            .FirstOrDefault(x => x.Name == name && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && x.GetParameters().Length >= args.Length);
        if (m == null) throw new CommandError(type.Name + " has no method " + name + " taking " + args.Length + " arguments");
        ParameterInfo[] ps = m.GetParameters();
        var values = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            values[i] = i < args.Length ? m_Host.Parse(args[i], ps[i].ParameterType, this) : ps[i].DefaultValue;
        object result = m.Invoke(target, values);
        if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        // A scene or prefab file being read (perhaps in the middle of a frame) runs no frames.
        if (m_PrefabRoot == null && !m_Host.loadingScene) Engine.RunFrames(1);
        Say("call " + string.Join(" ", w.Skip(1)) + (m.ReturnType != typeof(void) && !(result is IEnumerator) ? " -> " + GameHost.Format(result) : ""));
    }

    /// <summary>key KEYCODE: pressed for one frame, released on the next.</summary>
    void Key(string[] w)
    {
        Need(w, 2, "key KEYCODE");
        KeyCode k;
        if (!Enum.TryParse(w[1], true, out k)) throw new CommandError("no key " + w[1]);
        Input.Press(k);
        Engine.RunFrames(1);
        Input.Release(k);
        Engine.RunFrames(1);
        Say("key " + k);
    }

    /// <summary>touch [X Y]: a finger goes down (at the screen's centre unless given) and stays.</summary>
    void Touch(string[] w)
    {
        var p = new Vector2(Screen.width / 2f, Screen.height / 2f);
        if (w.Length >= 3) p = new Vector2(GameHost.ParseFloat(w[1]), GameHost.ParseFloat(w[2]));
        Input.Touch(p);
        Engine.RunFrames(1);
        Say("touch " + p.x + " " + p.y);
    }

    /// <summary>pause / resume: the app goes to the background (OnApplicationFocus(false), then
    /// OnApplicationPause(true) to every active script; no frame runs while it is away) and comes
    /// back (OnApplicationPause(false), OnApplicationFocus(true), then a frame).</summary>
    void Background(bool away)
    {
        if (away)
        {
            Engine.SendToAll("OnApplicationFocus", false);
            Engine.SendToAll("OnApplicationPause", true);
        }
        else
        {
            Engine.SendToAll("OnApplicationPause", false);
            Engine.SendToAll("OnApplicationFocus", true);
            Engine.RunFrames(1);
        }
        Say(away ? "pause" : "resume");
    }

    void Wait(string[] w)
    {
        Need(w, 2, "wait SECONDS");
        int frames = Engine.RunSeconds(GameHost.ParseFloat(w[1]));
        Say("wait " + w[1] + "s (" + frames + " frames)");
    }

    /// <summary>show PATH Component member.path, or show CLASS member.path (from a static member): prints a value.</summary>
    void Show(string[] w)
    {
        Need(w, 3, "show PATH Component [member.path] | show CLASS member.path");
        Type st = StaticClass(w[1], w[2]);
        string[] path = st != null ? w[2].Split('.') : w.Length > 3 ? w[3].Split('.') : new string[0];
        object value = st != null ? null : Target(w[1], w[2]);
        for (int i = 0; i < path.Length; i++)
        {
            if (value == null && i > 0) throw new CommandError("null before " + path[i]);
            value = GetMember(value, path[i], st);
        }
        m_Out.WriteLine("show " + string.Join(" ", w.Skip(1)) + " = " + GameHost.Format(value));
    }
}
