// Stand-in for UnityEngine: Material, Shader, textures, fonts and compute holders (values kept, nothing drawn)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly List<string> propertyNames = new List<string>();
        internal static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        /// <summary>
        /// Always true in this stub, whereas Unity reports whether the shader can run on the
        /// current hardware.
        /// </summary>
        public bool isSupported { get { return true; } }

        public static Shader Find(string name)
        {
            // Any name gives a shader here, created on first request and kept for later calls;
            // Unity's Shader.Find returns null for a shader it cannot find.
            if (!found.TryGetValue(name, out Shader s)) found[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            int i = propertyNames.IndexOf(name);
            if (i < 0) { propertyNames.Add(name); i = propertyNames.Count - 1; }
            return i;
        }

        internal static string NameOf(int id) { return propertyNames[id]; }

        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        internal Renderer owner;

        Material() : this((Shader)null) { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
            keywords = new HashSet<string>(source.keywords);
        }

        public string[] shaderKeywords
        {
            get { return new List<string>(keywords).ToArray(); }
            set { keywords.Clear(); keywords.UnionWith(value); }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string name, T fallback) { return values.TryGetValue(name, out object v) && v is T t ? t : fallback; }

        /// <summary>
        /// True here only once a value has been set under that name, whereas Unity answers from the
        /// properties the material's shader declares.
        /// </summary>
        public bool HasProperty(string name) { return values.ContainsKey(name); }
        public bool HasProperty(int id) { return HasProperty(Shader.NameOf(id)); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetColor(int id, Color value) { SetColor(Shader.NameOf(id), value); }
        public Color GetColor(string name) { return Get(name, Color.white); }
        public Color GetColor(int id) { return GetColor(Shader.NameOf(id)); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public void SetFloat(int id, float value) { SetFloat(Shader.NameOf(id), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int id) { return GetFloat(Shader.NameOf(id)); }
        public void SetInt(string name, int value) { values[name] = (float)value; }
        public void SetInt(int id, int value) { SetInt(Shader.NameOf(id), value); }
        public void SetVector(string name, Vector4 value) { values[name] = value; }
        public void SetVector(int id, Vector4 value) { SetVector(Shader.NameOf(id), value); }
        public void SetTexture(string name, Texture value) { values[name] = value; }
        public void SetTexture(int id, Texture value) { SetTexture(Shader.NameOf(id), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_ST.offset"] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Texture3D : Texture
    {
        Color[] pixels;
        public int depth { get; }

        public Texture3D(int width, int height, int depth, TextureFormat format, bool mipChain)
        {
            this.width = width; this.height = height; this.depth = depth;
            pixels = new Color[width * height * depth];
        }

        public void SetPixels(Color[] colors) { pixels = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class MovieTexture : Texture
    {
        bool playing;
        float started, pausedAt = -1f;
        public bool loop;
        public float duration { get; internal set; }
        public bool isReadyToPlay { get { return true; } }
        public AudioClip audioClip { get; } = new AudioClip();
        public bool isPlaying { get { return playing && (loop || Time.time - started < duration); } }

        public void Play()
        {
            started = pausedAt >= 0f ? Time.time - pausedAt : Time.time;
            pausedAt = -1f;
            playing = true;
        }

        public void Pause()
        {
            if (playing) pausedAt = Time.time - started;
            playing = false;
        }

        public void Stop() { playing = false; pausedAt = -1f; }
    }

    public class AudioClip : Object { }

    public class Font : Object { }

    public class ComputeBuffer : IDisposable
    {
        Array data;
        public int count { get; }
        public ComputeBuffer(int count, int stride) { this.count = count; }
        public void SetData(Array data) { this.data = (Array)data.Clone(); }
        public void Dispose() { data = null; }
    }

    public class ComputeShader : Object
    {
        public void SetInt(string name, int value) { }
        public void SetInts(string name, params int[] values) { }
        public void SetTexture(int kernel, string name, Texture texture) { }
        public void SetBuffer(int kernel, string name, ComputeBuffer buffer) { }
        /// <summary>
        /// This and the other ComputeShader methods do nothing in this stub, so no kernel runs;
        /// Unity dispatches the kernel on the GPU.
        /// </summary>
        public void Dispatch(int kernel, int x, int y, int z) { }
    }
}
