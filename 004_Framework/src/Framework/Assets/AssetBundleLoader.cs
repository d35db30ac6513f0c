/*
 * Specializes the generic loader for asset bundles: remote loads use a cached, versioned bundle
 * request keyed by hash128, and local loads read the bundle file asynchronously.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Framework.Assets {
    public class AssetBundleLoader : AssetLoader<AssetBundle> {
        public Hash128 hash128;

        protected override UnityWebRequest GetWebRequest(string url) {
            // The hash is appended as a query parameter and also passed as the cache version, so a
            // changed hash forces a fresh download; the CRC argument is 0.
            return UnityWebRequestAssetBundle.GetAssetBundle($"{url}?v={hash128}", hash128, 0u);
        }

        protected override AssetBundle GetContentFromWebRequest(UnityWebRequest webRequest) {
            var assetBundle = DownloadHandlerAssetBundle.GetContent(webRequest);
            Debug.Log($"[Assets] Getting asset bundle {assetBundle?.name}, with hash128 {hash128}");
            return assetBundle;
        }

        protected override AsyncOperation InitializeLocalDownload(string url) {
            return AssetBundle.LoadFromFileAsync(url);
        }

        protected override AssetBundle GetLocalDownload(AsyncOperation asyncOperation, string url) {
            // Zero progress is treated as a failed load and returns null, which the base class
            // reports as an error.
            if (asyncOperation.progress == 0) return null;
            return ((AssetBundleCreateRequest) asyncOperation).assetBundle;
        }
    }
}
