/*
 * Holds a serialized array of id/asset pairs in a ScriptableObject and offers linear lookups
 * between ids, indices and assets. The non-generic base lets editor tools enumerate any repository
 * and fill or clear ids through context-menu commands. The generic subclass adds typed queries and
 * appends. Pairs derive from AssetPair, and the generic argument of that base is read by
 * reflection to report the asset type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Extensions;
using Framework.Utils;
using UnityEngine;

namespace Framework.Assets {
    public abstract class AssetRepoSO<TPair, TAsset> : AssetRepoSO where TPair : IAssetPair<TAsset>, new() {
        /// <summary>
        /// GetSize treats a null array as empty, while the lookup loops and AddAsset need it to be
        /// set.
        /// </summary>
        [SerializeField] protected TPair[] _assets;

        public TPair[] Assets => _assets;

        private Type _assetType = null;

        public void AddAsset(TAsset asset) {
            TPair toAdd = new TPair();
            toAdd.SetAsset(asset);
            // The array is replaced by AddToArray's result; the new pair's id stays unset until
            // assigned, for example by the context menu commands.
            _assets = _assets.AddToArray(toAdd);
        }

        public TAsset GetAssetById(int id) {
            // Integer ids are compared as decimal text, so id 3 matches the stored string "3" that
            // AutoSetIds produces.
            return GetAssetById(id.ToString());
        }

        public TAsset GetAssetById(string id) {
            for (var i = 0; i < _assets.Length; i++) {
                // The first matching pair wins when ids repeat, and default is returned when none
                // match.
                if (_assets[i].GetId() == id)
                    return _assets[i].GetAsset();
            }

            return default;
        }

        public int GetIndexById(string id) {
            for (var i = 0; i < _assets.Length; i++) {
                if (_assets[i].GetId() == id)
                    return i;
            }

            return -1;
        }

        public string GetIdByAsset(TAsset asset) {
            for (var i = 0; i < _assets.Length; i++) {
                var currAsset = _assets[i].GetAsset();
                // Default equality works for both reference and value asset types; the first pair
                // holding the asset decides which id is returned.
                if (EqualityComparer<TAsset>.Default.Equals(currAsset, asset))
                    return _assets[i].GetId();
            }

            return null;
        }

        public override IEnumerable GetEnumerableAssets() {
            return _assets;
        }

        public override int GetSize() {
            return _assets?.Length ?? 0;
        }

        public override Type GetAssetType() {
            if (_assetType == null)
                _assetType = typeof(TPair).BaseType.GenericTypeArguments[0];
            return _assetType;
        }

        public bool ContainsAsset(TAsset asset) {
            for (var i = 0; i < _assets.Length; i++) {
                var currAsset = _assets[i].GetAsset();

                if (EqualityComparer<TAsset>.Default.Equals(currAsset, asset))
                    return true;
            }

            return false;
        }
    }

    public abstract class AssetRepoSO : ScriptableObject {
        public abstract IEnumerable GetEnumerableAssets();
        public abstract int GetSize();
        public abstract Type GetAssetType();

        [ContextMenu("Auto Set Ids")]
        private void AutoSetIds() {
            // The counter advances only for pairs that receive an id, so filling [a, "", ""]
            // assigns "0" and "1". Ids that are already set are left alone and are not checked
            // against the new ones.
            var j = 0;
            foreach (var currAsset in GetEnumerableAssets()) {
                // The as cast yields null for elements that are not IAssetPair, so every element
                // must implement it.
                if (string.IsNullOrEmpty((currAsset as IAssetPair).GetId())) (currAsset as IAssetPair).SetId(j++.ToString());
            }
        }

        [ContextMenu("Auto Set ShortGuid ID")]
        private void AutoSetShortGuid() {
            foreach (var currAsset in GetEnumerableAssets()) {
                // Only blank ids receive a fresh ShortGuid, so running this again keeps ids that
                // are already assigned.
                if (string.IsNullOrEmpty((currAsset as IAssetPair).GetId()))
                    (currAsset as IAssetPair).SetId(ShortGuid.NewGuid().ToString());
            }
        }

        [ContextMenu("Clear IDs")]
        private void ClearIDs() {
            foreach (var currAsset in GetEnumerableAssets()) {
                (currAsset as IAssetPair).SetId("");
            }
        }
    }

    /// <summary>
    /// Serializable pairing of a string id with an asset, exposed through the typed interface and
    /// through the object-returning IAssetPair view that the repository's editor commands use.
    /// </summary>
    [Serializable]
    public abstract class AssetPair<T> : IAssetPair<T>, IAssetPair {
        [SerializeField] public string Id;
        [SerializeField] public T Object;

        public T GetAsset() {
            return Object;
        }

        public void SetAsset(T asset) {
            Object = asset;
        }

        public string GetId() {
            return Id;
        }

        public void SetId(string id) {
            Id = id;
        }

        public object GetAsObject() {
            return Object;
        }
    }
}
