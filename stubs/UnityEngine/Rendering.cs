// Stand-in for Unity's rendering types: renderers, materials, textures, cameras, lights, text
// meshes, particle systems and the render/quality settings. Nothing is drawn; they keep state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
        public Shader shader;
        public int renderQueue = 2000;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;
        readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name; color = source.color; mainTexture = source.mainTexture; shader = source.shader;
            renderQueue = source.renderQueue; mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
            foreach (var p in source.m_Properties) m_Properties[p.Key] = p.Value;
        }
        Material() { }
        public void SetColor(string property, Color c) { if (property == "_Color") color = c; else m_Properties[property] = c; }
        public Color GetColor(string property) { object v; return property == "_Color" ? color : m_Properties.TryGetValue(property, out v) ? (Color)v : Color.clear; }
        public void SetFloat(string property, float f) { m_Properties[property] = f; }
        public float GetFloat(string property) { object v; return m_Properties.TryGetValue(property, out v) ? (float)v : 0f; }
        public void SetTexture(string property, Texture t) { if (property == "_MainTex") mainTexture = t; else m_Properties[property] = t; }
        public void SetTextureOffset(string property, Vector2 offset) { if (property == "_MainTex") mainTextureOffset = offset; else m_Properties[property + "_ST"] = offset; }
        public bool HasProperty(string property) { return property == "_Color" || property == "_MainTex" || m_Properties.ContainsKey(property); }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    /// <summary>A blank image: size and pixels kept, nothing drawn.</summary>
    public class Texture2D : Texture
    {
        Color[] m_Pixels;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }
        public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
        /// <summary>The screen is blank here, so the read pixels are black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.black);
        }
        public void Apply() { }
        public void Resize(int w, int h) { width = w; height = h; m_Pixels = new Color[w * h]; }
        /// <summary>Not a real PNG: the size and the pixels' bytes, enough to save and read back.</summary>
        public byte[] EncodeToPNG()
        {
            var bytes = new List<byte>(BitConverter.GetBytes(width));
            bytes.AddRange(BitConverter.GetBytes(height));
            foreach (Color c in m_Pixels) { Color32 p = c; bytes.Add(p.r); bytes.Add(p.g); bytes.Add(p.b); bytes.Add(p.a); }
            return bytes.ToArray();
        }
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 8) return false;
            int w = BitConverter.ToInt32(data, 0), h = BitConverter.ToInt32(data, 4);
            if (w <= 0 || h <= 0 || data.Length != 8 + w * h * 4) { Resize(8, 8); return true; }
            Resize(w, h);
            for (int i = 0; i < w * h; i++) m_Pixels[i] = new Color32(data[8 + i * 4], data[9 + i * 4], data[10 + i * 4], data[11 + i * 4]);
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public bool m_Enabled = true;
        public Material[] m_Materials = { new Material((Shader)null) };
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public int sortingOrder { get; set; }
        public Material material { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return m_Materials; } set { m_Materials = value; } }
        public Material[] sharedMaterials { get { return m_Materials; } set { m_Materials = value; } }
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();
        public void SetBlendShapeWeight(int index, float value) { m_Weights[index] = value; }
        public float GetBlendShapeWeight(int index) { float v; return m_Weights.TryGetValue(index, out v) ? v : 0f; }
    }
    public class LineRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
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
        public static Camera current { get { return main; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>Perspective projection onto the screen, z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = transform.InverseTransformPoint(p);
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Mathf.Max(v.z, 1e-4f);
            float sx = v.x / (h * aspect), sy = v.y / h;
            return new Vector3((sx + 1f) * 0.5f * Screen.width, (sy + 1f) * 0.5f * Screen.height, v.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 s = WorldToScreenPoint(p);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * s.z;
            float x = (s.x / Screen.width * 2f - 1f) * h * aspect, y = (s.y / Screen.height * 2f - 1f) * h;
            return transform.TransformPoint(new Vector3(x, y, s.z));
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
        public void Render() { }
    }

    public enum LightShadows { None, Hard, Soft }
    public enum LightType { Spot, Directional, Point }
    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public LightShadows shadows;
        public LightType type = LightType.Directional;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool m_Playing;
        public float emissionRate = 10f;
        public bool enableEmission = true;
        public bool loop = true;
        public float duration = 1f;
        public float startSize = 1f;
        public Color startColor = Color.white;
        public float playbackSpeed = 1f;
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) { Each(withChildren, p => p.m_Playing = true); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Each(withChildren, p => p.m_Playing = false); }
        public void Clear() { }
        public void Emit(int count) { }
        public bool IsAlive() { return m_Playing; }
        void Each(bool withChildren, Action<ParticleSystem> a)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
            else a(this);
        }
    }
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
        public static FogMode fogMode = FogMode.Linear;
        public static Color ambientLight;
        public static Material skybox;
    }

    public static class QualitySettings
    {
        static int s_Level;
        public static readonly string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int vSyncCount { get; set; }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { SetQualityLevel(index); }
        public static void DecreaseLevel() { SetQualityLevel(s_Level - 1); }
        public static void IncreaseLevel() { SetQualityLevel(s_Level + 1); }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class GUIStyle { }
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
