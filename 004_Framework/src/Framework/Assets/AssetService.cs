/*
 * Loads, caches and unloads Unity asset bundles, textures and text through loader objects, and
 * turns an AssetSource (a bundle name plus an asset name) into a loaded or instantiated object.
 * LoadManifest is meant to run first. The manifest supplies the bundle list, the content hashes
 * and the dependency lists that later loads consult, though loads still go ahead without it.
 * LoadAsset is the shared path for every loader type: it merges concurrent requests for one name
 * through _downloading and moves successful loaders into CachedAssets. LoadList and
 * LoadAssetBundleAndDependencies batch those loads behind one AsyncSuccessCallback, and both
 * asset-creation paths read bundles from CachedAssets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Data;
using Framework.Data;
using Framework.Extensions;
using Framework.Utils;
using UnityEngine;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

namespace Framework.Assets
{
    public class AssetService : IAssetService
    {
        /// <summary>
        /// All coroutines run on this behaviour, including the ones handed back to callers and
        /// stopped through StopCoroutine, so they stop if its GameObject is deactivated or
        /// destroyed.
        /// </summary>
        private MonoBehaviour _coroutineContainer;
        
        private bool _bypassAssetBundles = false;
        private bool _allInStreamingAssets = false;
        /// <summary>
        /// Names of bundles shipped inside StreamingAssets. A bundle name found here is read from
        /// disk instead of downloaded, and the entry AssetBundleManifest does the same for the
        /// manifest itself.
        /// </summary>
        private List<string> _assetBundlesInStreamingAssets;
        private Vector2 _virtualAssetsSimulatedLatency = Vector2.zero;

        /// <summary>
        /// Remote paths are built by plain concatenation onto this prefix, so it needs its own
        /// trailing slash; a URL ending in /assets/ gives
        /// .../assets/AssetBundles/&lt;platform&gt;/.
        /// </summary>
        private string _assetUrl;
        private AssetBundleManifest _manifest;

        /// <summary>
        /// Bundle names copied from the manifest once it loads; LoadAsset searches this array to
        /// decide whether a bundle gets a manifest hash.
        /// </summary>
        private string[] _allAssetBundlesInManifest;
        /// <summary>
        /// Maps the suffix after the single dot in a bundle name to a replacement suffix; see
        /// GetVariantName.
        /// </summary>
        private Dictionary<string, string> _variants = new Dictionary<string, string>();
        
        /// <summary>
        /// Completed loaders. Keys are stored lowercased by LoadAsset, and lookups ignore case, so
        /// callers may pass mixed-case names.
        /// </summary>
        public Dictionary<string, IAssetLoader> CachedAssets { get; } = new Dictionary<string, IAssetLoader>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Loaders still in flight, keyed like CachedAssets. A name stays here until its loader
        /// fires, so a second request for the same name joins the existing loader instead of
        /// starting another download.
        /// </summary>
        private Dictionary<string, IAssetLoader> _downloading = new Dictionary<string, IAssetLoader>(StringComparer.OrdinalIgnoreCase);

        

        /// <summary>
        /// Reads configuration and the coroutine host from the Locator, so Settings and IMain must
        /// be registered before the service is constructed.
        /// </summary>
        public AssetService()
        {
            Settings settings = Locator.Get<Settings>();
            _allInStreamingAssets = settings.AllInStreamingAssets;
            _assetBundlesInStreamingAssets = settings.AssetBundlesInStreamingAssets;
            _virtualAssetsSimulatedLatency = settings.VirtualAssetsSimulatedLatency;
            _assetUrl = settings.Environment.AssetsUrl;

            IMain main = Locator.Get<IMain>();
            _coroutineContainer = main.Behaviour;
        }
        
        
        
        public bool IsManifestLoaded
        {
            get { return _manifest != null; }
        }
        
        public bool IsAssetCached(string name)
        {
            return CachedAssets.ContainsKey(name);
        }

        

        public void LoadManifest(Action<bool> onComplete)
        {
            if (_bypassAssetBundles == true)
            {
                onComplete.Invoke(true);
                return;
            }
            
            _coroutineContainer.StartCoroutine(LoadManifestCoroutine(onComplete));
        }
        
        /// <summary>
        /// Loads the manifest at most once; later calls only refresh the bundle list and report.
        /// The manifest bundle is named after the platform and sits in that platform's bundle
        /// folder, either locally or remotely. On any failure _manifest stays null and onComplete
        /// receives false, so a later call tries again.
        /// </summary>
        private IEnumerator LoadManifestCoroutine(Action<bool> onComplete)
        {
            if (_manifest == null)
            {
                if (_allInStreamingAssets == true || (_assetBundlesInStreamingAssets != null && _assetBundlesInStreamingAssets.Contains("AssetBundleManifest") == true))
                {
                    string path = GetStreamingAssetsPath(true) + MiscUtils.GetPlatformName();
                    Debug.Log("[Assets] Loading Manifest from Streaming Assets at: " + path);
                    AssetBundleCreateRequest operation = AssetBundle.LoadFromFileAsync(path);
                    yield return operation;
                    if (operation != null && operation.isDone)
                    {
                        AssetBundle assetBundle = operation.assetBundle;
                        if (assetBundle == null)
                        {
                            Debug.LogWarning("[Assets] Error Manifest StreamingAssets");
                        }
                        else
                        {
                            _manifest = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        }
                    }
                }
                else
                {
                    string path = GetRemoteAssetsPath(true) + MiscUtils.GetPlatformName();
                    Debug.Log("[Assets] Loading Manifest Remotely at: " + path);
                    // The version code does two jobs: the ?v= query keeps HTTP caches from serving
                    // a stale manifest, and passing it as the Unity cache version makes a new code
                    // fetch a fresh copy. A CRC of 0 skips the checksum check.
                    uint version = (uint)Locator.Get<Settings>().Version.VersionCode;
                    UnityWebRequest webRequest = UnityWebRequestAssetBundle.GetAssetBundle($"{path}?v={version}", version, 0);
                    yield return webRequest.SendWebRequest();

                    if (webRequest.result == UnityWebRequest.Result.Success)
                    {
                        _manifest = DownloadHandlerAssetBundle.GetContent(webRequest).LoadAsset<AssetBundleManifest>("AssetBundleManifest");
                        webRequest.Dispose();
                    }
                    else
                    {
                        Debug.LogWarning("[Assets] " + webRequest.error + " - " + webRequest.url);
                    }
                }
            }

            if (_manifest != null)
            {
                // Taken once per manifest load so LoadAsset can search a plain array instead of
                // querying the manifest each time.
                _allAssetBundlesInManifest = _manifest.GetAllAssetBundles();
            }

            onComplete.SafeCall(_manifest != null);
        }
        
        public void SetVariant(string key, string value)
        {
            // Overwrites any earlier value for the key. It affects only loads started after this
            // call; a name that is already cached or downloading keeps the bundle it was resolved
            // to.
            _variants[key] = value;
        }

        public void UnloadCachedAsset(string name)
        {
            if (IsAssetCached(name) == true)
            {
                // Unload(true) also unloads every object loaded from the bundle, so instances that
                // reference those assets lose them. Non-bundle loaders are just dropped from the
                // cache.
                if (CachedAssets[name] is AssetBundleLoader bundleLoader)
                {
                    bundleLoader.Asset.Unload(true);
                }

                CachedAssets.Remove(name);
            }
        }

        public void UnloadAllCachedAssetBundles()
        {
            // Keys are collected first because removing entries from a Dictionary while
            // enumerating it throws. Texture and text loaders stay cached.
            List<string> unloadedKeys = new List<string>();
            foreach (KeyValuePair<string, IAssetLoader> pair in CachedAssets)
            {
                if (pair.Value is AssetBundleLoader bundleLoader)
                {
                    bundleLoader.Asset.Unload(true);
                    unloadedKeys.Add(pair.Key);
                }
            }

            foreach (string key in unloadedKeys)
            {
                CachedAssets.Remove(key);
            }
            
            // Raised after the bundles are removed; AssetServiceVM turns this into its unloaded
            // trigger.
            Events.DomainEvents.Raise(new UnloadedAllCachedAssetBundles());
        }

        public Coroutine CreateAssetAsync<T>(AssetSource assetSource, Action<T> callback, Transform parent = null) where T : UnityEngine.Object
        {
            // Returns the Coroutine so a caller can cancel it with StopCoroutine; a load stopped
            // before it finishes never invokes the callback.
            return _coroutineContainer.StartCoroutine(GetAssetFromAssetSourceCoroutine(assetSource, callback, parent));
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if(coroutine != null) _coroutineContainer.StopCoroutine(coroutine);
        }

        /// <summary>
        /// Synchronous counterpart of CreateAssetAsync. It works only when the bundle is already in
        /// CachedAssets, does not check or load dependencies, and returns null otherwise.
        /// GameObject types are instantiated under parent, or returned as the prefab itself when
        /// there is no parent. MonoBehaviour types load the prefab GameObject and take the
        /// component from the instance or the prefab. Any other type is loaded directly.
        /// </summary>
        public T CreateAsset<T>(AssetSource assetSource, Transform parent = null) where T : UnityEngine.Object
        {
            if (IsAssetCached(assetSource.AssetBundleName) == false)
            {
                Debug.LogWarning("[Assets] AssetBundle Key Not Found in Cache (Maybe you need to use CreateAssetAsync?): " + assetSource.AssetBundleName);
                return default;
            }

            T asset;
            bool assetCustomName = false;
            // The cast requires the cached entry to be an AssetBundleLoader; a texture or text
            // loader cached under the same name would throw here.
            AssetBundle bundle = ((AssetBundleLoader) CachedAssets[assetSource.AssetBundleName])?.Asset;
            if (bundle == null)
            {
                Debug.LogWarning("[Assets] AssetBundle Not Found: " + assetSource.AssetBundleName);
                return default;
            }

            
            assetCustomName = false;
            if(typeof(GameObject).IsAssignableFrom(typeof(T)))
            {
                T prefab = bundle.LoadAsset<T>(assetSource.AssetName);
                if (parent != null)
                {
                    asset = Object.Instantiate(prefab, parent, false);
                }
                else
                {
                    asset = prefab;
                }
            }
            else if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
            {
                GameObject prefab = bundle.LoadAsset<GameObject>(assetSource.AssetName);
                if (parent != null)
                {
                    asset = Object.Instantiate(prefab, parent, false).GetComponent<T>();
                }
                else
                {
                    asset = prefab.GetComponent<T>();
                }
            }
            else
            {
                // Only directly loaded assets keep their own name. Prefab and component results
                // are renamed to AssetName below, which replaces Unity's (Clone) suffix on
                // instances and, with no parent, renames the prefab asset itself.
                assetCustomName = true;
                asset = bundle.LoadAsset<T>(assetSource.AssetName);
            }
            
            

            if (asset == null)
            {
                Debug.LogError("[Assets] Loading Asset Failed: " + typeof(T) + ", " + assetSource);
            }
            else if (assetCustomName == false)
            {
                asset.name = assetSource.AssetName;
            }
            return asset;
        }
        
        /// <summary>
        /// Runs the work behind CreateAssetAsync. If the manifest lists any dependency missing from
        /// the cache, or the bundle itself is missing, it loads the whole set and polls once per
        /// frame until that finishes. It then loads the asset asynchronously with the same type
        /// dispatch as CreateAsset. Each failure it detects is reported to the callback as null.
        /// </summary>
        private IEnumerator GetAssetFromAssetSourceCoroutine<T>(AssetSource assetSource, Action<T> callback, Transform parent) where T : UnityEngine.Object
        {
            bool requiresDownloading = false;
            // Unity's Object bool conversion is false while no manifest is loaded, and then only
            // the bundle itself is checked against the cache.
            if (_manifest)
            {
                string[] dependencies = _manifest.GetAllDependencies(assetSource.AssetBundleName);
                for (int i = 0; i < dependencies.Length; i++)
                {
                    if (IsAssetCached(dependencies[i]) == false)
                    {
                        requiresDownloading = true;
                        break;
                    }
                }
            }
            
            
            if (requiresDownloading == true || IsAssetCached(assetSource.AssetBundleName) == false)
            {
                AsyncSuccessCallback bundleLoad = LoadAssetBundleAndDependencies(assetSource.AssetBundleName);
                while (bundleLoad.IsDone == false)
                {
                    yield return null;
                }

                if (bundleLoad.IsSuccess == false)
                {
                    callback.SafeCall(default);
                    yield break;
                }
            }

            
            AssetBundle bundle = ((AssetBundleLoader) CachedAssets[assetSource.AssetBundleName])?.Asset;
            if (bundle == null)
            {
                Debug.LogWarning("[Assets] AssetBundle Not Found: " + assetSource.AssetBundleName);
                callback.SafeCall(default);
            }
            else
            {
                bool extractComponent = false;
                bool isPrefab = false;
                
                AssetBundleRequest request;
                if(typeof(GameObject).IsAssignableFrom(typeof(T)))
                {
                    request = bundle.LoadAssetAsync<T>(assetSource.AssetName);
                    isPrefab = true;
                }
                else if (typeof(MonoBehaviour).IsAssignableFrom(typeof(T)))
                {
                    request = bundle.LoadAssetAsync<GameObject>(assetSource.AssetName);
                    extractComponent = true;
                    isPrefab = true;
                }
                else
                {
                    request = bundle.LoadAssetAsync<T>(assetSource.AssetName);
                }

                yield return request;
                if (request.isDone)
                {
                    if (request.asset != null)
                    {
                        if (isPrefab)
                        {
                            T asset = null;
                            if (extractComponent)
                            {
                                GameObject prefab = request.asset as GameObject;
                                if (prefab != null)
                                {
                                    if (parent != null)
                                    {
                                        asset = Object.Instantiate(prefab, parent, false).GetComponent<T>();
                                    }
                                    else
                                    {
                                        asset = prefab.GetComponent<T>();
                                    }
                                }
                            }
                            else
                            {
                                T prefab = request.asset as T;
                                if (prefab != null)
                                {
                                    if (parent != null)
                                    {
                                        asset = Object.Instantiate(prefab, parent, false);
                                    }
                                    else
                                    {
                                        asset = prefab;
                                    }
                                }
                            }

                            // Unity's null check; a prefab without component T yields null here
                            // and is reported as a failure.
                            if (asset)
                            {
                                asset.name = assetSource.AssetName;
                                callback.SafeCall(asset);
                            }
                            else
                            {
                                Debug.LogWarning("[Assets] " + assetSource + ", Object couldn't be created!");
                                callback.SafeCall(default);
                            }
                        }
                        else
                        {
                            callback.SafeCall(request.asset as T);
                        }
                    }
                    else
                    {
                        Debug.LogWarning("[Assets] " + assetSource + " is Null!");
                        callback.SafeCall(default);
                    }
                }
            }
        }
        
        
        
        
        
        public AssetBundleLoader LoadAssetBundle(string name, Action<IAssetLoader> onComplete = null)
        {
            if (_bypassAssetBundles == true && name.StartsWith("dlc/") == false) 
            {
                Debug.LogWarning("[Assets] AssetService.LoadAssetBundle will always return null when BypassAssetBundles is true!");
                CachedAssets[name] = null;
                onComplete.SafeCall(null);
                return null;
            }
            return LoadAsset<AssetBundleLoader>(name, onComplete);
        }
        
        /// <summary>
        /// The two flags travel through LoadAsset's params array in this order and are applied only
        /// when a new loader is created. A request that joins an in-flight or cached texture gets
        /// the flags it was first requested with.
        /// </summary>
        public Texture2DLoader LoadTexture2D(string name, Action<IAssetLoader> onComplete, bool nonReadable = true, bool mipmaps = false)
        {
            return LoadAsset<Texture2DLoader>(name, onComplete, nonReadable, mipmaps);
        }
        
        public TextLoader LoadText(string name, Action<IAssetLoader> onComplete)
        {
            return LoadAsset<TextLoader>(name, onComplete);
        }

        /// <summary>
        /// A cached loader is returned and reported at once. Otherwise the name is lowercased, and
        /// one pending loader per name is reused or created. A new loader first gets a listener,
        /// registered before any caller's, that removes it from _downloading and caches it on
        /// success. Loading starts only if the loader is not already loading.
        /// </summary>
        private T LoadAsset<T>(string name, Action<IAssetLoader> onComplete, params bool[] args) where  T : IAssetLoader, new()
        {
            if (IsAssetCached(name))
            {
                // The cached entry must be of type T; requesting a name that is cached under a
                // different loader type throws InvalidCastException.
                T assetLoader = (T)CachedAssets[name];
                onComplete.SafeCall(assetLoader);
                return assetLoader;
            }
            
            // Cache checks ignore case, but keys and download paths use the lowercased name;
            // UI/Menu is stored and fetched as ui/menu.
            name = name.ToLowerInvariant();
            
            //APPEND or ADD LOADER DELEGATE INTO _DOWNLOADING
            T pendingLoader;
            if (_downloading.ContainsKey(name))
            {
                pendingLoader = (T) _downloading[name];
            }
            else
            {
                pendingLoader = new T();
                if (typeof(Texture2DLoader).IsAssignableFrom(typeof(T)))
                {
                    Texture2DLoader textureLoader = pendingLoader as Texture2DLoader;
                    if (textureLoader != null)
                    {
                        textureLoader.nonReadable = args[0];
                        textureLoader.mipmaps = args[1];   
                    }   
                }

                _downloading.Add(name, pendingLoader);

                pendingLoader.AddEventListener(loader =>
                {
                    // Removal happens on success and on failure, so a failed name can be requested
                    // again and gets a fresh loader.
                    _downloading.Remove(name);
                    
                    if (loader.Loaded)
                    {
                        CachedAssets.Add(name, pendingLoader);   
                    }
                });
            }
            pendingLoader.AddEventListener(onComplete);


            //LOAD THE LOADER
            if (pendingLoader.IsLoading == false)
            {
                //CHECK IF ASSETLOADER IS AN ASSETBUNDLELOADER & MANIFEST HAS BEEN LOADED
                AssetBundleLoader bundleLoader = pendingLoader as AssetBundleLoader;
                bool isAssetBundle = bundleLoader != null;
                
                //SEE IF VARIANT PATH OR NON VARIANT
                string assetBundleName = GetVariantName(name);
                // Only bundle loaders consult the manifest. The variant name's hash is used first,
                // and if it is the default hash the plain name's hash is used instead.
                // assetBundleName follows whichever name supplied the hash, and bundles absent
                // from the manifest get no hash.
                if (_manifest && isAssetBundle)
                {
                    if (Array.IndexOf(_allAssetBundlesInManifest, assetBundleName) > -1 ||
                        Array.IndexOf(_allAssetBundlesInManifest, name) > -1)
                    {
                        //USE HASH (LOCAL OR REMOTE) TO CACHE
                        bundleLoader.hash128 = _manifest.GetAssetBundleHash(assetBundleName);
                        if (bundleLoader.hash128 == default && name != assetBundleName)
                        {
                            assetBundleName = name;
                            bundleLoader.hash128 = _manifest.GetAssetBundleHash(name);
                        }
                    }
                }
                
                //LOAD LOCAL
                if (isAssetBundle && (_allInStreamingAssets || (_assetBundlesInStreamingAssets != null && _assetBundlesInStreamingAssets.Contains(name))))
                {
                    pendingLoader.LoadLocal(GetStreamingAssetsPath(true), assetBundleName, _coroutineContainer);   
                }
                //LOAD REMOTE
                else
                {
                    // Non-bundle assets such as textures and text load from the bare asset URL
                    // under their own name, with no platform folder and no variant.
                    pendingLoader.LoadRemote(GetRemoteAssetsPath(isAssetBundle), isAssetBundle ? assetBundleName : name, _coroutineContainer);
                }
            }
            
            return pendingLoader;
        }

        
        /// <summary>
        /// Does nothing is name doesn't have variant
        /// otherwise adds variant
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private string GetVariantName(string name)
        {
            // Names like a.b.c split into three parts and stay unchanged, as do suffixes with no
            // mapping.
            if (_variants.Count > 0)
            {
                if (name.Contains("."))
                {
                    string[] parts = name.Split(".");
                    if (parts.Length == 2 && _variants.TryGetValue(parts[1], out string variant))
                    {
                        return parts[0] + "." + variant;
                    }
                }
            }

            return name;
        }

        
        /// <summary>
        /// Definitive loading method, based on an array of asset bundle names
        /// </summary>
        /// <param name="namesArray"></param>
        /// <param name="onComplete"></param>
        /// <returns></returns>
        public AsyncSuccessCallback LoadList<T>(string[] namesArray, Action<bool> onComplete) where T : IAssetLoader, new()
        {
            AsyncSuccessCallback operation = new AsyncSuccessCallback(onComplete);
            bool dlcDependenciesLoading = false;
            // Counts every name not yet cached and decrements on each successful load, and only
            // the load that brings the count to zero finishes the batch. If that last loader's
            // name starts with dlc/, the bundle's Dependencies AssetSourcesList is read and its
            // bundle names are loaded, lowercased, by a nested LoadList whose result settles this
            // one. A failure reports false at once and leaves the count above zero, so the counter
            // path never reports true after that. When nothing needs loading, the operation
            // succeeds before it is returned.
            int assetsToDownload = 0;
            for (int i = 0; i < namesArray.Length; i++)
            {
                if (IsAssetCached(namesArray[i]) == false)
                {
                    assetsToDownload++;
                    LoadAsset<T>(namesArray[i], assetLoader =>
                    {
                        //ASSET BUNDLE LOADED AND CACHED, CHECK IF DEPENDENCIES ARE NEEDED
                        if (assetLoader.Loaded)
                        {
                            if (--assetsToDownload == 0)
                            {
                                //CHECK IF DLC
                                string assetLoaderName = assetLoader.Name;
                                if (assetLoaderName.StartsWith("dlc/"))
                                {
                                    //GET LOADED DLC ASSET BUNLDE
                                    AssetBundle bundle = assetLoader.GetAsset() as AssetBundle;
                                    //LOAD THE DEPENIES FROM DLC ASSET BUNDLE
                                    AssetSourcesList list = bundle?.LoadAsset<AssetSourcesList>("Dependencies");
                                    //CHECK IF THERE ARE DEPENDICES
                                    AssetSource[] dependencies = list?.AssetSources;
                                    if (dependencies != null && dependencies.Length > 0)
                                    {
                                        dlcDependenciesLoading = true;
                                        string[] dependencyNames = new string[dependencies.Length];
                                        for (int j = 0; j < dependencies.Length; j++)
                                        {
                                            dependencyNames[j] = dependencies[j].AssetBundleName.ToLowerInvariant();
                                        }
                                        LoadList<AssetBundleLoader>(dependencyNames, success =>
                                        {
                                            operation.Success(success);
                                            onComplete.SafeCall(success);
                                        });
                                    }
                                }
                                
                                if (dlcDependenciesLoading == false)
                                {
                                    operation.Success(true);
                                }
                            }
                        }
                        else
                        {
                            operation.Success(false);
                        }
                    });
                }
            }

            if (dlcDependenciesLoading == false && assetsToDownload == 0)
            {
                operation.Success(true);
            }
            
            return operation;
        }

        
        /// <summary>
        /// Loads all of the bundle's manifest dependencies together with the bundle itself as one
        /// batch. Without a manifest only the named bundle loads, so its dependencies must already
        /// be cached or loaded separately.
        /// </summary>
        public AsyncSuccessCallback LoadAssetBundleAndDependencies(string name, Action<bool> callback = null)
        {
            string[] bundleNames;
            if (_manifest)
            {
                bundleNames = _manifest.GetAllDependencies(name).AddToArray(name);
            }
            else
            {
                bundleNames = new string[] {name};
            }
            
            return LoadList<AssetBundleLoader>(bundleNames, callback);
        }
        
        // This is only called if the assets are downloaded, they need to be cached to get loaded
        public Object[] LoadAllAssetsFromAssetBundleName(string name)
        {
            // Returns assets only for bundles already in CachedAssets; otherwise it returns null
            // and starts no load.
            if (IsAssetCached(name))
            {
                if (CachedAssets[name] is AssetBundleLoader bundleLoader)
                {
                    return bundleLoader.Asset.LoadAllAssets();
                }
            }
            
            return null;
        }
        
        private string GetRemoteAssetsPath(bool isAssetBundle)
        {
            string path = _assetUrl;
            if (isAssetBundle)
            {
                path += $"AssetBundles/{MiscUtils.GetPlatformName()}/";
            }

            return path;
        }
        
        private string GetStreamingAssetsPath(bool isAssetBundle)
        {
            // Local paths mirror the remote layout, with bundles under
            // StreamingAssets/AssetBundles/<platform>/.
            string prepath = Application.streamingAssetsPath + "/";
            if (isAssetBundle)
            {
                prepath += $"AssetBundles/{MiscUtils.GetPlatformName()}/";
            }
            return prepath;
        }
    }
}
