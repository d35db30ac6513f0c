// Stand-in for the game's asset server (Settings.Environment.AssetsUrl): asset bundles in the Unity stand-in's JSON
// bundle format (stubs/UnityEngine/Data/AssetBundle.cs), the bundle manifest, and the model and map PNGs.
//   AssetBundles/<platform>/<platform>  the manifest bundle (any platform folder name)
//   AssetBundles/<platform>/<bundle>    a bundle: those listed in seed.json "bundles"; "dlc/grounds/<id>" holding the
//                                       Texture2D "<id>_compressed.png"; any other name a bundle with one GameObject
//                                       named after the name's last segment ("<last>.prefab")
//   models/<id>.png, maps/<id>.png      the saved PNG, or a blank 1x1 PNG
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class AssetServer
    {
        public static readonly byte[] BlankPng = Png(1, 1, 0, 0, 0, 0);
        public static readonly byte[] GroundPng = Png(4, 4, 96, 128, 64, 255);
        private readonly Store _store;

        public AssetServer(Store store) { _store = store; }

        // The file at a path below the assets URL (no leading slash, no query), or null (404).
        public byte[] Get(string path, out string contentType)
        {
            contentType = "image/png";
            var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2 && (parts[0] == "models" || parts[0] == "maps") && parts[1].EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                && int.TryParse(parts[1].Substring(0, parts[1].Length - 4), out int id))
            {
                byte[] image;
                lock (_store.Sync) image = parts[0] == "models" ? _store.FindModel(id)?.Image : _store.FindMap(id)?.Image;
                return image ?? BlankPng;
            }
            if (parts.Length >= 3 && parts[0] == "AssetBundles")
            {
                contentType = "application/octet-stream";
                string bundle = string.Join("/", parts.Skip(2));
                return Encoding.UTF8.GetBytes(parts.Length == 3 && string.Equals(bundle, parts[1], StringComparison.OrdinalIgnoreCase) ? Manifest(parts[1]) : Bundle(bundle));
            }
            return null;
        }

        private static JObject Asset(string name)
        {
            string ext = Path.GetExtension(name).ToLowerInvariant();
            var asset = new JObject { ["name"] = name, ["type"] = ext == ".png" ? "Texture2D" : ext == ".txt" || ext == ".json" ? "TextAsset" : "GameObject" };
            if (ext == ".png") asset["png"] = Convert.ToBase64String(GroundPng);
            if (asset["type"].ToString() == "TextAsset") asset["text"] = "";
            return asset;
        }

        // Every bundle the manifest lists: seed.json "bundles", the grounds, and one per model piece.
        public List<string> BundleNames()
        {
            lock (_store.Sync)
                return _store.Bundles.Properties().Select(b => b.Name.ToLowerInvariant())
                    .Concat(_store.Grounds.Select(g => "dlc/grounds/" + g))
                    .Concat(_store.ModelPieces.Select(m => "modelpieces/" + ((string)m["filename"] ?? "").ToLowerInvariant()))
                    .Distinct().ToList();
        }

        public string Bundle(string name)
        {
            name = name.ToLowerInvariant();
            JArray assets;
            lock (_store.Sync)
            {
                var listed = _store.Bundles.Properties().FirstOrDefault(b => b.Name.ToLowerInvariant() == name)?.Value as JArray;
                if (listed != null) assets = new JArray(listed.Select(a => Asset((string)a)));
                else if (name.StartsWith("dlc/grounds/")) assets = new JArray(Asset(name.Substring(12) + "_compressed.png"));
                else assets = new JArray(Asset(name.Substring(name.LastIndexOf('/') + 1) + ".prefab"));
            }
            return new JObject { ["name"] = name, ["assets"] = assets }.ToString(Formatting.None);
        }

        public string Manifest(string platform)
        {
            var bundles = new JObject();
            foreach (var b in BundleNames())
                bundles[b] = new JObject { ["hash"] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(Bundle(b)))), ["dependencies"] = new JArray() };
            return new JObject
            {
                ["name"] = platform,
                ["assets"] = new JArray(new JObject { ["name"] = "AssetBundleManifest", ["type"] = "AssetBundleManifest" }),
                ["manifest"] = new JObject { ["bundles"] = bundles },
            }.ToString(Formatting.None);
        }

        // A solid-colour RGBA PNG.
        public static byte[] Png(int width, int height, byte r, byte g, byte b, byte a)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                for (int y = 0; y < height; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++) z.Write(new[] { r, g, b, a });
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBE(header, 0, (uint)width);
            WriteBE(header, 4, (uint)height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var buf = new byte[12 + data.Length];
            WriteBE(buf, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
            data.CopyTo(buf, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= buf[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteBE(buf, 8 + data.Length, ~crc);
            s.Write(buf);
        }

        private static void WriteBE(byte[] buf, int at, uint v)
        {
            buf[at] = (byte)(v >> 24); buf[at + 1] = (byte)(v >> 16); buf[at + 2] = (byte)(v >> 8); buf[at + 3] = (byte)v;
        }
    }
}
