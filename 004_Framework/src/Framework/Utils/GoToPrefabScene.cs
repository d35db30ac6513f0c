/*
 * Once the ready observer fires, this starts async creation of the asset source under Main's
 * transform while a loading-spinner entry tracks it. When the asset arrives, this placeholder
 * destroys itself, and OnDestroy stops any pending load and releases its listeners.
 */
using UnityEngine;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;

namespace Framework.Utils
{
    public class GoToPrefabScene : MonoBehaviour
    {
        [SerializeField] private ObserverState _readyObserver;
        [SerializeField] private AssetSource _assetSource;
        
        private AsyncSuccessCallback _loaderCheck;
        private Coroutine _coroutine;
        
        private void Start()
        {
            _readyObserver.AddListener(OnReady);
        }

        private void OnReady()
        {
            _loaderCheck = new AsyncSuccessCallback(OnSuccess);
            Locator.Get<LoadingSpinnerService>().Add(_loaderCheck);
            _coroutine =  Locator.Get<IAssetService>().CreateAssetAsync<GameObject>(_assetSource, OnAssetSourceLoaded, Locator.Get<IMain>().transform);
        }

        private void OnSuccess(bool success)
        {
            // Only a false result stops the load coroutine; a true result does nothing here.
            if(!success)
                StopCoroutine();
        }

        private void StopCoroutine()
        {
            // The null check lets OnDestroy call this after the load has already finished or been
            // stopped.
            if (_coroutine != null)
            {
                Locator.Get<IAssetService>().StopCoroutine(_coroutine);
                _coroutine = null;
            }
        }

        private void OnAssetSourceLoaded(GameObject obj)
        {
            // The spinner callback is released before this object is destroyed, which in turn runs
            // OnDestroy.
            _loaderCheck.Dispose();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            StopCoroutine();
            _loaderCheck.SafeDispose();
            _readyObserver.Dispose();
        }
    }
}
