/*
 * Drives one asynchronous asset load, from a remote URL or a local path, on a coroutine hosted by
 * a caller-supplied MonoBehaviour, while subclasses build the request and extract the asset.
 * LoadRemote or LoadLocal sets IsLoading and Name and starts the coroutine. The coroutine stores
 * Asset and calls Finalize, which sets Loaded, notifies listeners, disposes any web request and
 * clears IsLoading. Listeners must be added before the load finishes, because Finalize drops them
 * afterward.
 */
using System;
using System.Collections;
using Framework.Extensions;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework.Assets {
    public abstract class AssetLoader <T> : IAssetLoader {
        public bool IsLoading { get; private set; }
        public bool Loaded { get; private set; }
        public T Asset { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Starts with an empty handler so the event is not null before the first Finalize.
        /// </summary>
        private event Action<IAssetLoader> Callback = a => { };
        private UnityWebRequest _webRequest;


        protected abstract UnityWebRequest GetWebRequest(string url);
        protected abstract T GetContentFromWebRequest(UnityWebRequest webRequest);

        protected abstract AsyncOperation InitializeLocalDownload(string url);
        protected abstract T GetLocalDownload(AsyncOperation asyncOperation, string url);

        public object GetAsset() {
            return Asset;
        }

        public void AddEventListener(Action<IAssetLoader> e) {
            Callback += e;
        }

        public void RemoveEventListener(Action<IAssetLoader> e) {
            Callback -= e;
        }

        public void LoadRemote(string basePath, string name, MonoBehaviour coroutineContainer) {
            IsLoading = true;
            Name = name;
            // Plain concatenation, so basePath must carry its own trailing separator: "bundles/" +
            // "ui" gives "bundles/ui".
            var url = basePath + name;
            coroutineContainer.StartCoroutine(LoadRemoteCoroutine(url));
        }

        private IEnumerator LoadRemoteCoroutine(string url) {
            Debug.Log($"[Assets] Loading Remote Asset: {url}");
            _webRequest = GetWebRequest(url);
            var asyncOp = _webRequest.SendWebRequest();
            while (_webRequest != null && !asyncOp.isDone) yield return null;


            if (_webRequest == null || _webRequest.result != UnityWebRequest.Result.Success) {
                Debug.LogWarning($"[Assets] WebRequest Error: {url}, {(_webRequest == null ? "WebRequest is NULL!!!" : _webRequest.error)}");
                Finalize(false);
            }
            else {
                Asset = GetContentFromWebRequest(_webRequest);
                Finalize(true);
            }
        }

        public void LoadLocal(string basePath, string name, MonoBehaviour coroutineContainer) {
            IsLoading = true;
            Name = name;
            var url = basePath + name;
            coroutineContainer.StartCoroutine(LoadLocalCoroutine(url));
        }

        private IEnumerator LoadLocalCoroutine(string url) {
            Debug.Log($"[Assets] Loading Local Asset: {url}");
            var asyncOperation = InitializeLocalDownload(url);
            // Waits only when the subclass returned an operation; GetLocalDownload still runs and
            // receives null otherwise.
            if (asyncOperation != null) yield return asyncOperation;
            Asset = GetLocalDownload(asyncOperation, url);

            if (Asset == null) {
                Debug.LogWarning($"[Assets] Error Loading Local Asset: {url}");
                Finalize(false);
            }
            else {
                Finalize(true);
            }
        }

        private void Finalize(bool success) {
            Loaded = success;
            // Listeners run before the request is disposed and while IsLoading is still true, so
            // they can read Asset and Loaded but still see the loader as loading.
            Callback.SafeCall(this);
            if (_webRequest != null) {
                _webRequest.Dispose();
                _webRequest = null;
            }

            IsLoading = false;
            // Clearing the event means listeners hear one completion only; anyone added afterward
            // is notified by a later load.
            Callback = null;
        }
    }
}
