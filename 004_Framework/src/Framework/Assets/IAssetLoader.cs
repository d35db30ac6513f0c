/*
 * Contract for one asset load: state flags, the result as object, completion listeners receiving
 * the loader, and remote or local loading run as coroutines on a supplied MonoBehaviour.
 */
using System;
using UnityEngine;

namespace Framework.Assets {
    public interface IAssetLoader {
        bool IsLoading { get; }
        bool Loaded { get; }
        string Name { get; }

        object GetAsset();
        void AddEventListener(Action<IAssetLoader> e);
        void LoadRemote(string basePath, string name, MonoBehaviour coroutineContainer);
        void LoadLocal(string basePath, string name, MonoBehaviour coroutineContainer);
    }
}
