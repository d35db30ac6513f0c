// Stand-in for the Unity engine (UnityEngine.Material, Shader): shader properties and keywords kept by property id; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private static readonly int _colorId = Shader.PropertyToID("_Color");
        private static readonly int _mainTexId = Shader.PropertyToID("_MainTex");

        private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }
        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            mainTextureScale = source.mainTextureScale;
            foreach (var p in source._properties) _properties[p.Key] = p.Value;
            _keywords.UnionWith(source._keywords);
        }

        public Shader shader { get; set; }
        public Color color { get => Get(_colorId, default(Color)); set => _properties[_colorId] = value; }
        public Texture mainTexture { get => Get<Texture>(_mainTexId, null); set => _properties[_mainTexId] = value; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// True only once a value was set on this material; Unity's HasProperty asks whether the
        /// shader declares the property, set or not.
        /// </summary>
        public bool HasProperty(int nameID) => _properties.ContainsKey(nameID);

        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get(nameID, 0f);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => _properties[nameID] = value;

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);

        private T Get<T>(int nameID, T fallback) => _properties.TryGetValue(nameID, out var v) && v is T t ? t : fallback;
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        private Shader() { }

        // No shader files here: every name finds a shader object of that name (the same one each time).
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (_shaders)
            {
                if (!_shaders.TryGetValue(name, out var shader)) _shaders[name] = shader = new Shader { name = name };
                return shader;
            }
        }

        public static int PropertyToID(string name)
        {
            name ??= "";
            lock (_ids)
            {
                if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1;
                return id;
            }
        }
    }
}
