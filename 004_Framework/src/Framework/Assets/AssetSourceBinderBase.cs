/*
 * Base for components that load one object from an AssetSource through IAssetService and expose
 * _isLoaded and _didError as observables. Each accepted Load first unloads the previous object and
 * cancels any pending request. So at most one request and one loaded object belong to the
 * component at a time.
 */
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Assets
{
    public abstract class AssetSourceBinderBase<T> : ObservableBehaviour where T: Object
    {
        Coroutine _coroutine;
        
        protected T _obj;
        
        public Observable<bool> _isLoaded;
        public Observable<bool> _didError;

        
        protected AssetSourceBinderBase()
        {
            this.AddObservable("_isLoaded", ref _isLoaded, false);
            this.AddObservable("_didError", ref _didError, false);
        }
        
        protected void Load(AssetSource assetSource)
        {
            // Sources missing either name are ignored, which leaves the current object and flags
            // untouched.
            if (assetSource != null && string.IsNullOrEmpty(assetSource.AssetBundleName) == false && string.IsNullOrEmpty(assetSource.AssetName) == false)
            {
                Unload();
                _coroutine = Locator.Get<IAssetService>().CreateAssetAsync<T>(assetSource, OnLoaded, GetParentTransform());
            }
        }

        /// <summary>
        /// If asset source need to have a parent
        /// </summary>
        /// <returns></returns>
        protected virtual Transform GetParentTransform()
        {
            // By default results are instantiated under this component, so prefab-based assets
            // become child instances that Unload can destroy.
            return transform;
        }
        
        protected virtual void OnLoaded(T obj)
        {
            _obj = obj;
            // Exactly one flag is true after a load finishes: _isLoaded for an object, _didError
            // for null.
            _isLoaded.Value = obj != null;
            _didError.Value = obj == null;
        }
        
        protected virtual void Unload()
        {
            ResetLoader();
                
            // Only GameObjects and components have their GameObject destroyed; other asset types,
            // such as textures, are released by dropping the reference.
            if (_obj)
            {
                if ((_obj as Component) is {} component)
                {
                    Destroy(component.gameObject);
                }
                else if((_obj as GameObject) is {} go)
                {
                    Destroy(go);
                }
            }

            _obj = null;
        }

        void ResetLoader()
        {
            StopCoroutine();
            _isLoaded.Value = false;
            _didError.Value = false;
        }

        protected virtual void OnDestroy()
        {
            StopCoroutine();
        }

        private void StopCoroutine()
        {
            if (_coroutine != null)
            {
                Locator.Get<IAssetService>().StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }
    }
}
