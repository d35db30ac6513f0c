// Stand-in for the Unity engine (UnityEngine.AssetBundle). A bundle file here is plain UTF-8 JSON:
//   {"name": "<bundle name>",
//    "assets": [{"name": "assets/x/foo.prefab", "type": "GameObject"|"Texture2D"|"Sprite"|"TextAsset"|"AssetBundleManifest"|
//                "<ScriptableObject class name>", "png": "<base64 PNG, optional>", "text": "<optional>"}],
//    "manifest": {"bundles": {"<bundle name>": {"hash": "<hex>", "dependencies": ["<bundle name>", ...]}}}}
// "manifest" is present only in the manifest bundle, whose single asset is named "AssetBundleManifest" (type
// AssetBundleManifest). A GameObject asset loads as an empty prefab GameObject named after the asset; a Texture2D as the
// PNG (or a blank 2x2 texture); a Sprite as the whole texture; a TextAsset as the text; a ScriptableObject class as a new
// instance filled from "text" (JSON) when given. Asset names match case-insensitively by path, file name, or file name
// without extension, as Unity does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private sealed class Entry
        {
            public string Path;
            public string Type;
            public string Png;
            public string Text;
            public Object Main;
            public Sprite Sprite;
        }

        private readonly List<Entry> _entries = new List<Entry>();
        private AssetBundleManifest _manifest;
        private bool _unloaded;

        private AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary) => Load(binary, "");
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) => Load(binary, "");

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Load(File.ReadAllBytes(path), NameFromPath(path));
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));

        internal static string NameFromPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return "";
            int query = path.IndexOf('?');
            return System.IO.Path.GetFileName(query >= 0 ? path.Substring(0, query) : path);
        }

        internal static AssetBundle Load(byte[] binary, string fallbackName)
        {
            JObject json;
            try { json = JObject.Parse(Encoding.UTF8.GetString(binary ?? Array.Empty<byte>())); }
            catch (Exception)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + fallbackName + "'.");
                return null;
            }
            var bundle = new AssetBundle { name = (string)json["name"] ?? fallbackName };
            if (json["assets"] is JArray assets)
                foreach (var a in assets.OfType<JObject>())
                    bundle._entries.Add(new Entry { Path = (string)a["name"] ?? "", Type = (string)a["type"] ?? "", Png = (string)a["png"], Text = (string)a["text"] });
            if (json["manifest"]?["bundles"] is JObject bundles)
                bundle._manifest = new AssetBundleManifest(bundles.Properties().ToDictionary(
                    p => p.Name,
                    p => ((string)p.Value["hash"], (p.Value["dependencies"] as JArray)?.Select(d => (string)d).ToArray() ?? Array.Empty<string>())));
            return bundle;
        }

        private static bool NameMatches(Entry e, string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            var c = StringComparison.OrdinalIgnoreCase;
            return string.Equals(e.Path, name, c) || string.Equals(System.IO.Path.GetFileName(e.Path), name, c)
                || string.Equals(System.IO.Path.GetFileNameWithoutExtension(e.Path), name, c);
        }

        private static string AssetName(Entry e) => System.IO.Path.GetFileNameWithoutExtension(e.Path);

        private static Texture2D TextureOf(Entry e)
        {
            if (e.Main is Texture2D t) return t;
            t = new Texture2D(2, 2) { name = AssetName(e) };
            if (!string.IsNullOrEmpty(e.Png)) t.LoadImage(Convert.FromBase64String(e.Png));
            e.Main = t;
            return t;
        }

        private static Sprite SpriteOf(Entry e)
        {
            if (e.Sprite != null) return e.Sprite;
            var t = TextureOf(e);
            e.Sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f), 100f);
            e.Sprite.name = AssetName(e);
            return e.Sprite;
        }

        // The object of the entry seen as the given type (created once per bundle and asset), or null.
        private Object Resolve(Entry e, Type type)
        {
            switch (e.Type)
            {
                case "GameObject":
                    if (!(e.Main is GameObject))
                    {
                        var prefab = new GameObject(AssetName(e));
                        prefab.IsAsset = true;
                        e.Main = prefab;
                    }
                    if (typeof(Component).IsAssignableFrom(type)) return ((GameObject)e.Main).GetComponent(type);
                    break;
                case "Texture2D":
                case "Texture":
                case "Sprite":
                    TextureOf(e);
                    if (type.IsAssignableFrom(typeof(Sprite)) && (e.Type == "Sprite" || type == typeof(Sprite))) return SpriteOf(e);
                    break;
                case "TextAsset":
                    e.Main = e.Main ?? new TextAsset(e.Text ?? "") { name = AssetName(e) };
                    break;
                case "AssetBundleManifest":
                    e.Main = e.Main ?? _manifest ?? new AssetBundleManifest(new Dictionary<string, (string, string[])>());
                    break;
                default:
                    e.Main = e.Main ?? CreateOther(e);
                    break;
            }
            return type.IsInstanceOfType(e.Main) ? e.Main : null;
        }

        // Any other asset type named by its class: a new instance (a ScriptableObject through CreateInstance), filled
        // from "text" as JSON when given.
        private static Object CreateOther(Entry e)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(SafeTypes).FirstOrDefault(t =>
                typeof(Object).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
                && (t.Name == e.Type || t.FullName == e.Type) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null);
            if (type == null) return null;
            var o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            o.name = AssetName(e);
            if (!string.IsNullOrEmpty(e.Text)) JsonConvert.PopulateObject(e.Text, o);
            return o;
        }

        private static IEnumerable<Type> SafeTypes(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { return ex.Types.Where(t => t != null); }
        }

        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public Object LoadAsset(string name, Type type)
        {
            if (_unloaded) return null;
            foreach (var e in _entries.Where(e => NameMatches(e, name)))
            {
                var o = Resolve(e, type);
                if (o != null) return o;
            }
            return null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(() => new[] { LoadAsset(name, type) });

        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type)
            => _unloaded ? Array.Empty<Object>() : _entries.Select(e => Resolve(e, type)).Where(o => o != null).ToArray();

        public string[] GetAllAssetNames() => _entries.Select(e => e.Path.ToLowerInvariant()).ToArray();
        public bool Contains(string name) => !_unloaded && _entries.Any(e => NameMatches(e, name));

        // Unloads the bundle (it reads as destroyed afterwards); with true, the objects loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (_unloaded) return;
            _unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (var e in _entries)
                {
                    if (e.Sprite != null) DestroyImmediate(e.Sprite, true);
                    if (e.Main != null) DestroyImmediate(e.Main, true);
                }
            DestroyNow();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; }

        public AssetBundle assetBundle { get; }

        protected internal override void Poll() => Complete();
    }

    // Completes on the next frame; the asset is looked up then.
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Func<Object[]> _load;
        private Object[] _assets;

        internal AssetBundleRequest(Func<Object[]> load) { _load = load; }

        // Read before the request is done, the asset loads at once, as in Unity.
        public Object asset => allAssets.FirstOrDefault();
        public Object[] allAssets { get { Poll(); return _assets; } }

        protected internal override void Poll()
        {
            if (_assets == null) _assets = _load();
            Complete();
        }
    }
}
