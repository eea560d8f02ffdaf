// Stand-in for Unity's rendering types: renderers, materials, shaders, textures, meshes, cameras,
// lights, text meshes, particle systems and the render/quality settings. Nothing is drawn; they
// keep state (a renderer's material is copied on first use of .material, as in Unity). Textures
// encode PNG and JPEG through StbImageWriteSharp and decode them through StbImageSharp.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly List<string> s_PropertyNames = new List<string>();

        /// <summary>The queue a material with this shader draws in: 2000 (geometry) unless the
        /// shader's name says it is transparent or a particle shader (3000).</summary>
        public int renderQueue
        {
            get { return name.Contains("Transparent") || name.StartsWith("Particles/") ? 3000 : 2000; }
        }

        public static Shader Find(string name) { return new Shader { name = name }; }
        /// <summary>One id per property name, the same for every call.</summary>
        public static int PropertyToID(string name)
        {
            int i = s_PropertyNames.IndexOf(name);
            if (i < 0) { s_PropertyNames.Add(name); i = s_PropertyNames.Count - 1; }
            return i;
        }
        internal static string PropertyName(int id) { return id >= 0 && id < s_PropertyNames.Count ? s_PropertyNames[id] : ""; }
        /// <summary>No shaders are compiled here, so there is nothing to warm up.</summary>
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        public Shader shader;
        Color m_Color = Color.white;
        Texture m_MainTexture;
        int m_RenderQueue = -1;
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; m_Color = source.m_Color; m_MainTexture = source.m_MainTexture;
            m_RenderQueue = source.m_RenderQueue;
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return m_MainTexture; } set { m_MainTexture = value; } }
        public Vector2 mainTextureOffset
        {
            get { object v; return m_Properties.TryGetValue("_MainTex_Offset", out v) ? (Vector2)v : Vector2.zero; }
            set { m_Properties["_MainTex_Offset"] = value; }
        }
        /// <summary>The shader's queue until one is set.</summary>
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        public void SetColor(string property, Color c) { if (property == "_Color") m_Color = c; else m_Properties[property] = c; }
        public void SetColor(int nameID, Color c) { SetColor(Shader.PropertyName(nameID), c); }
        public Color GetColor(string property)
        {
            object v;
            return property == "_Color" ? m_Color : m_Properties.TryGetValue(property, out v) ? (Color)v : Color.clear;
        }
        public void SetTextureScale(string property, Vector2 scale) { m_Properties[property + "_Scale"] = scale; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>An image in memory: size and pixels kept, nothing drawn.</summary>
    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { Resize(width, height); }

        void Resize(int w, int h) { width = Math.Max(0, w); height = Math.Max(0, h); m_Pixels = new Color[width * height]; }
        /// <summary>Coordinates outside the image repeat it (Unity's default wrap mode).</summary>
        Color Texel(int x, int y)
        {
            x %= width; if (x < 0) x += width;
            y %= height; if (y < 0) y += height;
            return m_Pixels[y * width + x];
        }
        void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = c; }

        /// <summary>The colour at normalised coordinates (u, v), interpolated between the four
        /// nearest texels.</summary>
        public Color GetPixelBilinear(float u, float v)
        {
            if (width == 0 || height == 0) return Color.clear;
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
            float tx = fx - x0, ty = fy - y0;
            Color bottom = Color.Lerp(Texel(x0, y0), Texel(x0 + 1, y0), tx);
            Color top = Color.Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(bottom, top, ty);
        }
        /// <summary>Nothing is drawn, so the screen (or RenderTexture.active) reads back black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
        public void Apply() { }
        /// <summary>A PNG of the pixels (StbImageWriteSharp), top row first.</summary>
        public byte[] EncodeToPNG() { return Encode((w, data, s) => w.WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s)); }
        /// <summary>A JPEG of the pixels at Unity's default quality, 75 (alpha is dropped).</summary>
        public byte[] EncodeToJPG() { return Encode((w, data, s) => w.WriteJpg(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, s, 75)); }
        byte[] Encode(Action<StbImageWriteSharp.ImageWriter, byte[], System.IO.Stream> write)
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Texture rows run bottom up, an image file's top down.
                    Color32 p = m_Pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = p.r; data[i + 1] = p.g; data[i + 2] = p.b; data[i + 3] = p.a;
                }
            var stream = new System.IO.MemoryStream();
            write(new StbImageWriteSharp.ImageWriter(), data, stream);
            return stream.ToArray();
        }
        /// <summary>Reads PNG or JPEG bytes (StbImageSharp) into the texture's size and pixels;
        /// other bytes leave a blank 8x8 image and answer false.</summary>
        internal bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult image;
            try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { Resize(8, 8); return false; }
            Resize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * 4;
                    m_Pixels[(height - 1 - y) * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        [NonSerialized] bool m_Created;
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        /// <summary>Makes the texture's (memory-only) surface; false for a size of zero.</summary>
        public bool Create() { m_Created = width > 0 && height > 0; return m_Created; }
        public bool IsCreated() { return m_Created; }
    }

    /// <summary>The mesh asset of a model: only its blend shape names (the model files are not
    /// here, so a mesh has the names that were put in m_BlendShapeNames).</summary>
    public class Mesh : Object
    {
        public readonly List<string> m_BlendShapeNames = new List<string>();
        public int GetBlendShapeIndex(string blendShapeName) { return m_BlendShapeNames.IndexOf(blendShapeName); }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material = new Material(Shader.Find("Diffuse"));
        [NonSerialized] bool m_Instanced;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>This renderer's own copy of its material, made on first use (Unity's
        /// material instancing), so changing it leaves other renderers alone.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null) return null;
                if (!m_Instanced)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Instanced = true; }
        }
        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; m_Instanced = false; }
        }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) { m_Weights[index] = value; }
    }
    public class ParticleSystemRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }
        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return (float)pixelWidth / Mathf.Max(1, pixelHeight); } }

        /// <summary>Half the view's height at a depth in front of the camera.</summary>
        float HalfHeight(float z) { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; }

        /// <summary>The view is placed by the camera's position and rotation only (its scale does
        /// not project): x and y from -1 to 1 across the view, z the depth in front of the camera.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = HalfHeight(orthographic ? 1f : Mathf.Max(v.z, 1e-4f));
            return new Vector3((v.x / (h * aspect) + 1f) * 0.5f, (v.y / h + 1f) * 0.5f, v.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = HalfHeight(s.z);
            float x = (s.x / pixelWidth * 2f - 1f) * h * aspect, y = (s.y / pixelHeight * 2f - 1f) * h;
            return transform.position + transform.rotation * new Vector3(x, y, s.z);
        }
        /// <summary>Nothing is drawn.</summary>
        public void Render() { }
    }

    public enum LightShadows { None, Hard, Soft }
    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public LightType type = LightType.Directional;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public LightShadows shadows;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>Unity 4's screen-space text (a debug overlay here: text and colour kept).</summary>
    public class GUIText : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
    }

    /// <summary>Keeps whether it plays, is paused or stopped, on the engine's clock scaled by
    /// playbackSpeed: a looping system plays until stopped, another for its duration. With
    /// playOnAwake it starts when its object becomes active, and it stops when the object goes
    /// inactive.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 5f;
        public float playbackSpeed = 1f;
        public bool enableEmission = true;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_StartedAt, m_PausedAt;

        float time { get { return ((m_Paused ? m_PausedAt : Time.time) - m_StartedAt) * playbackSpeed; } }
        public bool isPlaying { get { return m_Playing && !m_Paused && (loop || time < duration); } }
        public bool isPaused { get { return m_Playing && m_Paused; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            Each(withChildren, p =>
            {
                if (p.m_Paused) { p.m_StartedAt += Time.time - p.m_PausedAt; p.m_Paused = false; }
                else if (!p.isPlaying) { p.m_StartedAt = Time.time; p.m_Playing = true; }
            });
        }
        public void Pause() { Each(true, p => { if (p.m_Playing && !p.m_Paused) { p.m_Paused = true; p.m_PausedAt = Time.time; } }); }
        public void Stop() { Each(true, p => { p.m_Playing = false; p.m_Paused = false; }); }
        /// <summary>Removes the particles in the air; whether it plays is unchanged.</summary>
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }
        /// <summary>True while it emits or is paused mid-play.</summary>
        public bool IsAlive() { return m_Playing && (m_Paused || loop || time < duration); }
        void Each(bool withChildren, Action<ParticleSystem> a)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
            else a(this);
        }
        internal override void OnEngineEnable() { if (playOnAwake) Play(false); }
        internal override void OnEngineDisable() { m_Playing = false; m_Paused = false; }
    }

    /// <summary>The legacy particle emitter: whether it emits.</summary>
    public class ParticleEmitter : Component
    {
        public bool emit = true;
    }

    public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor;
        public static float fogDensity, fogStartDistance, fogEndDistance;
        public static FogMode fogMode = FogMode.ExponentialSquared;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        public static Material skybox;
    }

    public static class QualitySettings
    {
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_Level;
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1); }
        public static void DecreaseLevel() { SetQualityLevel(s_Level - 1, false); }
    }

    /// <summary>Editor drawing: nothing is drawn (OnDrawGizmos is an editor call); the colour is kept.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }
    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
    }
    /// <summary>The immediate-mode GUI: OnGUI is not called here (nothing is drawn), so labels draw nothing.</summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
