// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: Resources.Load reads the
// project's data/Resources folder where a file of that path exists (text as a TextAsset, images
// read by Texture2D.LoadImage (an empty placeholder file gives a blank texture), sounds as blank
// clips, prefabs built by the host, or a component on a prefab's root when a component type is
// asked for), else answers null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            InitSerializedFields(so);
            Engine.Call(so, "Awake", new object[0]);
            Engine.Call(so, "OnEnable", new object[0]);
            return so;
        }
    }

    public static class Resources
    {
        /// <summary>The folder Resources.Load reads (set by the host).</summary>
        public static string root = Path.Combine("data", "Resources");
        /// <summary>Builds a prefab asset from a file of the Resources folder (set by the host).</summary>
        public static Func<string, GameObject> prefabLoader;
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            string key = type.Name + ":" + path;
            Object o;
            if (s_Loaded.TryGetValue(key, out o) && o) return o;
            string file = FindFile(path);
            if (file == null) return null;
            string ext = Path.GetExtension(file).ToLowerInvariant();
            if (ext == ".prefab" && type.IsAssignableFrom(typeof(GameObject))) o = prefabLoader != null ? prefabLoader(file) : null;
            else if (ext == ".prefab" && typeof(Component).IsAssignableFrom(type))
            {
                // A component type asks for that component on the prefab's root object.
                var root = Load(path, typeof(GameObject)) as GameObject;
                return root != null ? root.GetComponent(type) : null;
            }
            else if ((ext == ".png" || ext == ".jpg") && type.IsAssignableFrom(typeof(Texture2D)))
            {
                var texture = new Texture2D(8, 8);
                texture.LoadImage(File.ReadAllBytes(file));
                o = texture;
            }
            else if ((ext == ".wav" || ext == ".ogg") && type.IsAssignableFrom(typeof(AudioClip))) o = new AudioClip();
            else if (type.IsAssignableFrom(typeof(TextAsset)) && ext != ".prefab") o = new TextAsset(File.ReadAllText(file));
            if (o == null) return null;
            o.name = Path.GetFileName(path);
            s_Loaded[key] = o;
            return o;
        }
        static string FindFile(string path)
        {
            string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*")) return f;
            return null;
        }

        /// <summary>Inactive objects too; the array's element type is the type asked for.</summary>
        public static Object[] FindObjectsOfTypeAll(Type type) { return Object.FindObjectsOfType(type, true); }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
    }
}
