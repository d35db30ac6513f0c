// Stand-in for the Unity engine (UnityEngine.Resources, TextAsset): Resources.Load reads the "Resources" folder beside
// the running program (text files as TextAsset, PNG files as Texture2D).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static string Find(string path, params string[] extensions)
        {
            var baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            return extensions.Select(e => baseName + e).FirstOrDefault(File.Exists);
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (type == typeof(TextAsset))
            {
                var file = Find(path, ".txt", ".json", ".csv", ".bytes", "");
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            if (type == typeof(Texture2D))
            {
                var file = Find(path, ".png", ".jpg");
                if (file == null) return null;
                var texture = new Texture2D(2, 2) { name = Path.GetFileName(path) };
                texture.LoadImage(File.ReadAllBytes(file));
                return texture;
            }
            // Other types give null in this stub; Unity loads any asset type, prefabs included.
            return null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;
        public TextAsset() : this("") { }
        /// <summary>
        /// bytes re-encodes the text as UTF-8; Unity gives the file's raw bytes.
        /// </summary>
        public TextAsset(string text) { this.text = text; _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        public string text { get; }
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }
}
