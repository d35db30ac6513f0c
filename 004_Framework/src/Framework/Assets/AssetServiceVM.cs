/*
 * Exposes two asset-service operations to observable bindings: setting a variant under the
 * serialized _variantKey, and unloading all cached bundles. It also fires
 * _unloadedAllCachedAssetBundles whenever the service raises its unload event, so bindings hear
 * about unloads started from anywhere. IAssetService must be registered before Start, and the
 * event subscription lasts until OnDestroy.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets
{
    /// <summary>
    /// Empty marker event raised by UnloadAllCachedAssetBundles.
    /// </summary>
    public class UnloadedAllCachedAssetBundles {}
    
    public class AssetServiceVM : ObservableBehaviour
    {
        [SerializeField] 
        private string _variantKey;

        private ObservableAction<string> _setVariant;
        private ObservableAction _unloadAllCachedAssetBundles;
        private ObservableTrigger _unloadedAllCachedAssetBundles;

        public AssetServiceVM()
        {
            this.AddObservable("_setVariant", ref _setVariant);
            AddObservable("_unloadAllCachedAssetBundles", ref _unloadAllCachedAssetBundles);
            AddObservable("_unloadedAllCachedAssetBundles", ref _unloadedAllCachedAssetBundles);
        }

        private void Start()
        {
            _unloadAllCachedAssetBundles.Value = Locator.Get<IAssetService>().UnloadAllCachedAssetBundles;
            _setVariant.Value = SetVariant;
            Events.DomainEvents.Register<UnloadedAllCachedAssetBundles>(OnUnloadCache);
        }

        private void SetVariant(string v)
        {
            Locator.Get<IAssetService>().SetVariant(_variantKey, v);
        }
        
        private void OnUnloadCache(UnloadedAllCachedAssetBundles obj)
        {
            _unloadedAllCachedAssetBundles.Invoke();
        }

        private void OnDestroy()
        {
            Events.DomainEvents.Unregister<UnloadedAllCachedAssetBundles>(OnUnloadCache);
        }
    }
}
