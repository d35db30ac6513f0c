// Stand-in for the Unity engine (UnityEngine.AssetBundleManifest): bundle names, hashes and dependencies, read from the
// "manifest" object of the manifest bundle (see AssetBundle.cs).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, (string hash, string[] dependencies)> _bundles;

        internal AssetBundleManifest(Dictionary<string, (string hash, string[] dependencies)> bundles)
        {
            _bundles = new Dictionary<string, (string, string[])>(bundles, StringComparer.OrdinalIgnoreCase);
            name = "AssetBundleManifest";
        }

        public string[] GetAllAssetBundles() => _bundles.Keys.ToArray();

        public Hash128 GetAssetBundleHash(string assetBundleName)
            => _bundles.TryGetValue(assetBundleName, out var b) && !string.IsNullOrEmpty(b.hash) ? Hash128.Parse(b.hash) : default;

        public string[] GetDirectDependencies(string assetBundleName)
            => _bundles.TryGetValue(assetBundleName, out var b) ? b.dependencies.ToArray() : Array.Empty<string>();

        // Every bundle the given one needs, directly or through others.
        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var pending = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (pending.Count > 0)
            {
                var d = pending.Dequeue();
                if (string.Equals(d, assetBundleName, StringComparison.OrdinalIgnoreCase) || all.Contains(d, StringComparer.OrdinalIgnoreCase)) continue;
                all.Add(d);
                foreach (var next in GetDirectDependencies(d)) pending.Enqueue(next);
            }
            return all.ToArray();
        }
    }
}
