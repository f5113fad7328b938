// Stand-in for Unity's Shader, Material properties and MaterialPropertyBlock (Unity's engine is not available here): shader property values stored per name, read back as set. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader() { }

        /// <summary>The stand-in has every shader: one holder per name.</summary>
        public static Shader Find(string name)
        {
            // This never gives null: an unknown name gets a new holder on the first call and the
            // same holder after that. Unity's Shader.Find returns null for a shader it cannot
            // find.
            if (!shaders.TryGetValue(name, out Shader shader) || shader == null) shaders[name] = shader = new Shader { name = name };
            return shader;
        }

        /// <summary>One id per property name, the same for the whole run.</summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

    }

    /// <summary>Shader property values by id, as a material or a property block holds them.</summary>
    internal sealed class ShaderProperties
    {
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();

        internal int Count { get { return values.Count; } }
        internal void Set(int id, object value) { values[id] = value; }
        internal bool Has(int id) { return values.ContainsKey(id); }
        internal T Get<T>(int id, T otherwise = default) { return values.TryGetValue(id, out object v) && v is T t ? t : otherwise; }
        internal void Clear() { values.Clear(); }
        internal void CopyFrom(ShaderProperties other)
        {
            values.Clear();
            if (other != null) foreach (var pair in other.values) values[pair.Key] = pair.Value;
        }
    }

    public partial class Material
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color"), MainTexId = Shader.PropertyToID("_MainTex");
        private readonly ShaderProperties m_Values = new ShaderProperties();
        private readonly HashSet<string> m_Keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        private void CopyProperties(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            m_Values.CopyFrom(source.m_Values);
            m_Keywords.UnionWith(source.m_Keywords);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        /// <summary>"_Color" is the color property and "_MainTex" the mainTexture property.</summary>
        public void SetColor(int nameID, Color value) { if (nameID == ColorId) color = value; else m_Values.Set(nameID, value); }
        public Color GetColor(int nameID) { return nameID == ColorId ? color : m_Values.Get(nameID, Color.clear); }
        public void SetTexture(int nameID, Texture value) { if (nameID == MainTexId) mainTexture = value; else m_Values.Set(nameID, value); }
        public Texture GetTexture(int nameID) { return nameID == MainTexId ? mainTexture : m_Values.Get<Texture>(nameID); }
        public void SetFloat(int nameID, float value) { m_Values.Set(nameID, value); }
        public float GetFloat(int nameID) { return m_Values.Get<float>(nameID); }
        public void SetVector(int nameID, Vector4 value) { m_Values.Set(nameID, value); }
        public Vector4 GetVector(int nameID) { return m_Values.Get<Vector4>(nameID); }
        /// <summary>Whether the property has a value (the stand-in's shaders declare what is set on them).</summary>
        public bool HasProperty(int nameID) { return nameID == ColorId || nameID == MainTexId || m_Values.Has(nameID); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
        public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }

        /// <summary>
        /// Keywords are only recorded and reported back here. In Unity they also choose the shader
        /// variant that the material draws with.
        /// </summary>
        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    /// <summary>Per-renderer property overrides; Renderer.SetPropertyBlock copies them.</summary>
    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderProperties Values = new ShaderProperties();

        public bool isEmpty { get { return Values.Count == 0; } }
        public void Clear() { Values.Clear(); }

        public void SetColor(int nameID, Color value) { Values.Set(nameID, value); }
        public Color GetColor(int nameID) { return Values.Get(nameID, Color.clear); }
        public void SetTexture(int nameID, Texture value) { Values.Set(nameID, value); }
        public Texture GetTexture(int nameID) { return Values.Get<Texture>(nameID); }
        public void SetFloat(int nameID, float value) { Values.Set(nameID, value); }
        public float GetFloat(int nameID) { return Values.Get<float>(nameID); }
        public void SetVector(int nameID, Vector4 value) { Values.Set(nameID, value); }
        public Vector4 GetVector(int nameID) { return Values.Get<Vector4>(nameID); }

        public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
        public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
        public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
        public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
        public void SetVector(string name, Vector4 value) { SetVector(Shader.PropertyToID(name), value); }
        public Vector4 GetVector(string name) { return GetVector(Shader.PropertyToID(name)); }
    }
}
