// Does the Unity player's part for the game's scripts: the settings (save folder, data folder,
// device and its quality level, screen, server, Facebook user and Google Play sign-in), the levels (scene files in
// data/scenes, built by the commands as a scene would be), prefabs (data/Resources/*.prefab) and
// data tables (data/tables/*.json loaded into the data components' asset fields), the start of
// the game's persistent core, and the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

public class HostSettings
{
    /// <summary>The folder with scenes/, tables/, Resources/ and Localization/.</summary>
    public string dataPath;
    /// <summary>Application.persistentDataPath: the profile, player prefs, caches.</summary>
    public string savePath;
    /// <summary>The game server's URL (the server stand-in on this machine).</summary>
    public string serverUrl = "http://127.0.0.1:5080";
    /// <summary>The Facebook user that Login signs in; none by default.</summary>
    public string facebookUser;
    /// <summary>Whether the player is signed in to Google Play on the device; not by default.</summary>
    public bool googlePlaySignedIn;
    /// <summary>The device the game runs on (Application.platform) and its quality level, set before the boot.</summary>
    public RuntimePlatform platform = RuntimePlatform.Android;
    public int quality;
    public int screenWidth = 1280, screenHeight = 720;
    /// <summary>Print the game's Debug.Log lines (warnings and errors are always printed).</summary>
    public bool verbose;

    /// <summary>The data folder found from the working directory or the program's folder upwards.</summary>
    public static string FindDataPath()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "data", "scenes"))) return Path.Combine(d.FullName, "data");
        return "data";
    }
}

public class GameHost
{
    public readonly HostSettings settings;
    public readonly Commands commands;
    readonly TextWriter m_Out;
    /// <summary>Row counts of the data tables loaded, by file.</summary>
    public readonly SortedDictionary<string, int> tables = new SortedDictionary<string, int>();
    public bool loadingScene;

    public GameHost(HostSettings settings, TextWriter output)
    {
        this.settings = settings;
        m_Out = output;
        commands = new Commands(this, output);
    }

    /// <summary>Sets the player up and loads the first level (the game's persistent core).</summary>
    public void Boot()
    {
        Engine.Reset();
        Application.platform = settings.platform;
        QualitySettings.SetQualityLevel(settings.quality, true);
        Application.persistentDataPath = settings.savePath;
        Application.levels.Clear();
        Application.levels.AddRange(File.ReadAllLines(Path.Combine(settings.dataPath, "scenes", "levels.txt")).Select(l => l.Trim()).Where(l => l.Length > 0));
        Screen.width = settings.screenWidth;
        Screen.height = settings.screenHeight;
        Resources.root = Path.Combine(settings.dataPath, "Resources");
        Resources.prefabLoader = LoadPrefab;
        I2.Loc.LocalizationManager.DataFolder = settings.dataPath;
        Facebook.SocialGraph.LoginUserId = settings.facebookUser;
        GooglePlayConnection.playerSignedIn = settings.googlePlaySignedIn;
        Debug.output = (message, type) =>
        {
            if (type == LogType.Log && !settings.verbose) return;
            m_Out.WriteLine((type == LogType.Log ? "log: " : type.ToString().ToLowerInvariant() + ": ") + message);
            if (type == LogType.Exception && Engine.exceptions.Count > 0)
            {
                // Where in the game's code it was thrown.
                string where = (Engine.exceptions[Engine.exceptions.Count - 1].StackTrace ?? "").Split('\n')
                    .FirstOrDefault(l => l.Contains(" in ") && !l.Contains("/stubs/"));
                if (where != null) m_Out.WriteLine("  " + where.Trim());
            }
        };
        Engine.sceneLoader = LoadScene;
        Application.LoadLevelAsync(1);
        Engine.RunFrames(1);
    }

    // ------------------------------------------------------------------ levels and prefabs

    void LoadScene(string name)
    {
        string file = Path.Combine(settings.dataPath, "scenes", name + ".txt");
        if (!File.Exists(file)) return;
        loadingScene = true;
        Engine.BeginLoading();
        try { commands.RunFile(file); }
        finally
        {
            Engine.EndLoading(true);
            loadingScene = false;
        }
    }

    /// <summary>A prefab file of the Resources folder: commands on paths under the prefab's root.</summary>
    GameObject LoadPrefab(string file)
    {
        Engine.BeginLoading();
        GameObject root = new GameObject(Path.GetFileNameWithoutExtension(file));
        try { commands.RunFile(file, root); }
        finally { Engine.EndLoading(false); }
        return root;
    }

    public GameObject FindRoot(string name)
    {
        foreach (GameObject go in Engine.LoadingObjects()) if (go.transform.parent == null && go.name == name) return go;
        foreach (GameObject go in (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject)))
            if (go.transform.parent == null && go.name == name) return go;
        return null;
    }

    /// <summary>$SERVER_URL, $DATA and $FACEBOOK_USER in command lines.</summary>
    public string Expand(string line)
    {
        return line.Replace("$SERVER_URL", settings.serverUrl).Replace("$DATA", settings.dataPath)
                   .Replace("$FACEBOOK_USER", settings.facebookUser ?? "");
    }

    // ------------------------------------------------------------------ values

    /// <summary>The game's and the stand-ins' types, read once (every component of a scene file is looked up here).</summary>
    static readonly Type[] s_Types = typeof(GameManager).Assembly.GetTypes().Concat(typeof(GameObject).Assembly.GetTypes()).ToArray();

    public static Type FindType(string name, Type baseType)
    {
        foreach (Type t in s_Types)
            if ((t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t)) return t;
        return null;
    }

    public static float ParseFloat(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static object ParseLiteral(string s)
    {
        int i; float f; bool b;
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        if (float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        if (bool.TryParse(s, out b)) return b;
        return s;
    }

    /// <summary>A value of the given type: null, @PATH (an object, or its component of that type),
    /// data:FILE (a table or prefab from data/), asset:NAME (a blank placeholder asset), numbers, true/false, enum names, "x,y,z" vectors,
    /// rotations as "x,y,z" angles or "x,y,z,w", "r,g,b,a" colours, "@PATH Component Method [arg]" handlers, or text.</summary>
    public object Parse(string s, Type type, Commands context)
    {
        if (s == "null") return null;
        if (type == typeof(EventDelegate))
        {
            // "@PATH Component Method [arg...]": a handler as the inspector sets one; an @PATH
            // argument is that object or its component of the parameter's type.
            string[] w = s.Split(' ');
            if (w.Length < 3 || !w[0].StartsWith("@")) throw new CommandError("a handler is @PATH Component Method [arg...]");
            var target = (MonoBehaviour)Parse(w[0], FindType(w[1], typeof(MonoBehaviour)) ?? typeof(MonoBehaviour), context);
            var handler = new EventDelegate(target, w[2]);
            MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(m => m.Name == w[2] && m.GetParameters().Length == handler.parameters.Length);
            for (int i = 3; i < w.Length; i++)
                handler.parameters[i - 3] = w[i].StartsWith("@") && method != null
                    ? new EventDelegate.Parameter((Object)Parse(w[i], method.GetParameters()[i - 3].ParameterType, context), null)
                    : new EventDelegate.Parameter(ParseLiteral(w[i]));
            return handler;
        }
        if (s.StartsWith("@"))
        {
            GameObject go = context.Find(s.Substring(1), false);
            if (type.IsAssignableFrom(typeof(GameObject))) return go;
            Component c = go.GetComponent(type);
            if (c == null) throw new CommandError(s + " has no " + type.Name);
            return c;
        }
        if (s.StartsWith("data:")) return LoadData(s.Substring(5), type);
        if (s.StartsWith("asset:") && typeof(Object).IsAssignableFrom(type))
        {
            // A placeholder for missing art: an empty asset of the field's type with that name.
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = s.Substring(6);
            return asset;
        }
        if (type == typeof(string)) return s;
        if (type.IsEnum) return Enum.Parse(type, s, true);
        if (type == typeof(bool)) return bool.Parse(s);
        if (type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Color) || type == typeof(Quaternion))
        {
            float[] v = s.Trim('(', ')').Split(',').Select(ParseFloat).ToArray();
            if (type == typeof(Vector3)) return new Vector3(v[0], v[1], v.Length > 2 ? v[2] : 0);
            if (type == typeof(Vector2)) return new Vector2(v[0], v[1]);
            if (type == typeof(Quaternion)) return v.Length > 3 ? new Quaternion(v[0], v[1], v[2], v[3]) : Quaternion.Euler(v[0], v[1], v[2]);
            return new Color(v[0], v[1], v[2], v.Length > 3 ? v[3] : 1f);
        }
        if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        if (type == typeof(object)) return ParseLiteral(s);
        // A type that reads itself from text (a JSON object of the game's JSON library).
        MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
        if (parse != null && parse.ReturnType == type) return parse.Invoke(null, new object[] { s });
        return JsonConvert.DeserializeObject(s, type);
    }

    /// <summary>data:tables/NAME (a JSON table loaded into an asset of the field's type) or a
    /// Resources path (a prefab, texture, text...).</summary>
    object LoadData(string path, Type type)
    {
        string json = Path.Combine(settings.dataPath, path + ".json");
        if (File.Exists(json) && typeof(ScriptableObject).IsAssignableFrom(type))
        {
            var asset = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(File.ReadAllText(json), asset);
            asset.name = Path.GetFileName(path);
            tables[path] = CountRows(asset);
            return asset;
        }
        Object o = Resources.Load(path, type);
        if (o == null) throw new CommandError("no data " + path + " for " + type.Name);
        return o;
    }

    /// <summary>Elements of the lists in a table (one level into sheets).</summary>
    static int CountRows(object table)
    {
        int rows = 0;
        foreach (FieldInfo f in table.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
        {
            if (!(f.GetValue(table) is IList list)) continue;
            foreach (object item in list)
            {
                IList[] inner = item == null ? new IList[0] : item.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                    .Select(x => x.GetValue(item) as IList).Where(x => x != null && !(x is Array)).ToArray();
                rows += inner.Length > 0 ? inner.Sum(x => x.Count) : 1;
            }
        }
        return rows;
    }

    public static string Format(object value)
    {
        if (value == null) return "null";
        if (value is string s) return "\"" + s + "\"";
        if (value is float f) return f.ToString("0.###", CultureInfo.InvariantCulture);
        if (value is double d) return d.ToString("0.###", CultureInfo.InvariantCulture);
        if (value is Object o) return o ? o.name + " (" + o.GetType().Name + ")" : "null (destroyed)";
        if (value is IDictionary dict) return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => Format(k) + ": " + Format(dict[k]))) + "}";
        if (value is IEnumerable e && !(value is string)) return "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]";
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
