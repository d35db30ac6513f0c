/*
 * Contract for loading and caching assets. CreateAsset returns the object directly, while
 * CreateAssetAsync passes it to a callback and returns a Coroutine that StopCoroutine can cancel.
 * Bundles and textures load through loaders that report to IAssetLoader callbacks, the manifest
 * load reports success as a bool, and cached entries are checked or unloaded by name.
 */
using System;
using Framework.Data;
using UnityEngine;

namespace Framework.Assets
{
    public interface IAssetService
    {
        bool IsAssetCached(string name);
        void LoadManifest(Action<bool> onComplete);
        void SetVariant(string key, string value);
        void UnloadCachedAsset(string name);
        void UnloadAllCachedAssetBundles();
        Coroutine CreateAssetAsync<T>(AssetSource assetSource, Action<T> callback, Transform parent = null) where T : UnityEngine.Object;
        void StopCoroutine(Coroutine coroutine);
        T CreateAsset<T>(AssetSource assetSource, Transform parent = null) where T : UnityEngine.Object;
        AssetBundleLoader LoadAssetBundle(string name, Action<IAssetLoader> onComplete = null);
        Texture2DLoader LoadTexture2D(string name, Action<IAssetLoader> onComplete, bool nonReadable = true, bool mipmaps = false);
        AsyncSuccessCallback LoadAssetBundleAndDependencies(string name, Action<bool> callback = null);
    }
}
