// Stand-in for Unity's runtime statics: Time (the engine's simulated clock), Debug (to the
// console), Application (levels, persistentDataPath, platform, log callback), PlayerPrefs (kept in
// a file under persistentDataPath), Screen and SystemInfo (set by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Follows the simulated frame clock, so it stays the same within a frame; Unity's reads
        /// the real clock and moves on between calls in one frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }
        public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
        static float scaledDelta;
        internal static bool inFixed;

        internal static void Advance(float frame)
        {
            frameCount++;
            unscaledDeltaTime = frame;
            scaledDelta = frame * s_TimeScale;
            time += scaledDelta;
            unscaledTime += frame;
        }
        internal static void Reset()
        {
            time = unscaledTime = scaledDelta = unscaledDeltaTime = 0f;
            frameCount = 0; s_TimeScale = 1f; fixedDeltaTime = 0.02f;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Settable here so the host can choose; in Unity it is read-only and reflects whether the
        /// build is a development build.
        /// </summary>
        public static bool isDebugBuild { get; set; } = true;
        /// <summary>Where the log goes; the host writes it to the console.</summary>
        public static Action<string, LogType> output = (m, t) => Console.Error.WriteLine(m);

        static void Write(object message, LogType type, string stack)
        {
            string text = message == null ? "Null" : message.ToString();
            if (output != null) output(text, type);
            Application.RaiseLog(text, stack, type);
        }
        public static void Log(object message) { Write(message, LogType.Log, ""); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
        public static void LogError(object message) { Write(message, LogType.Error, ""); }
        /// <summary>
        /// The context is ignored here; Unity uses it to highlight the object in the editor.
        /// </summary>
        public static void LogError(object message, Object context) { Write(message, LogType.Error, ""); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, LogType.Exception, e.StackTrace ?? ""); }
        /// <summary>Nothing is drawn.</summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        /// <summary>Pauses the editor; there is none here.</summary>
        public static void Break() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, WP8Player = 20
    }

    public static class Application
    {
        static string s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-player");
        /// <summary>The levels of the build, in build order (set by the host).</summary>
        public static readonly List<string> levels = new List<string>();

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        static LogCallback s_LogCallback;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(s_PersistentDataPath); return s_PersistentDataPath; }
            set { s_PersistentDataPath = value; PlayerPrefs.Reload(); }
        }
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get { return platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor; } }
        /// <summary>
        /// Always false here; Unity's is true when running in its web player.
        /// </summary>
        public static bool isWebPlayer { get { return false; } }
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Internal here, where Unity's loadedLevel is public.
        /// </summary>
        internal static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; } = "";
        public static bool isLoadingLevel { get; private set; }
        /// <summary>Every URL the game asked to open (nothing is opened).</summary>
        public static readonly List<string> openedURLs = new List<string>();
        public static bool quitRequested { get; private set; }

        public static void OpenURL(string url) { openedURLs.Add(url); }
        /// <summary>
        /// Only sets the flag; Unity's Quit shuts the player down (and is ignored in the editor).
        /// </summary>
        public static void Quit() { quitRequested = true; }
        public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }
        internal static void RaiseLog(string condition, string stack, LogType type)
        {
            LogCallback cb = s_LogCallback;
            if (cb != null) { s_LogCallback = null; try { cb(condition, stack, type); } finally { s_LogCallback = cb; } }
        }

        public static void LoadLevel(string name) { Request(name, false); }
        public static AsyncOperation LoadLevelAsync(string name) { return Request(name, false); }
        public static AsyncOperation LoadLevelAsync(int index) { return Request(LevelName(index), false); }
        public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Request(name, true); }
        static string LevelName(int index) { return index >= 0 && index < levels.Count ? levels[index] : index.ToString(); }
        static AsyncOperation Request(string name, bool additive)
        {
            var op = new AsyncOperation { m_Level = name, m_Additive = additive };
            isLoadingLevel = true;
            Engine.RequestLoad(op);
            return op;
        }
        /// <summary>An additive load leaves loadedLevel as it was, as in Unity.</summary>
        internal static void LevelLoaded(string name, bool additive, bool morePending)
        {
            if (!additive)
            {
                loadedLevelName = name;
                loadedLevel = levels.IndexOf(name);
            }
            isLoadingLevel = morePending;
        }
    }

    /// <summary>Key/value settings, kept in a file under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_Values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, string> Values
        {
            get
            {
                if (s_Values == null)
                    s_Values = File.Exists(FilePath)
                        ? Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return s_Values;
            }
        }
        internal static void Reload() { s_Values = null; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static string GetString(string key, string defaultValue = "") { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
        /// <summary>
        /// Each set writes the whole file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save or a normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value; Save(); }
        static void Save() { File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values)); }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here for the host; Unity's Screen.width and height are read-only and change
        /// through Screen.SetResolution.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static bool lockCursor { get; set; }
        public static bool showCursor { get; set; } = true;
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = Guid.NewGuid().ToString("N");
        public static string deviceModel { get; set; } = "Stand-in device";
        public static string deviceName { get; set; } = Environment.MachineName;
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return "stand-in"; } }
        public static int systemMemorySize { get; set; } = 2048;
        public static int graphicsMemorySize { get; set; } = 512;
        public static string graphicsDeviceName { get; set; } = "none";
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static int maxTextureSize { get { return 4096; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static bool supports3DTextures { get { return false; } }
        public static int supportedRenderTargetCount { get { return 1; } }
        public static bool supportsAccelerometer { get { return true; } }
        public static bool supportsGyroscope { get { return true; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return true; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsInstancing { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsRenderToCubemap { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsSparseTextures { get { return false; } }
        public static int supportsStencil { get { return 0; } }
        public static bool supportsVertexPrograms { get { return true; } }
    }
    public enum NPOTSupport { None, Restricted, Full }
}
