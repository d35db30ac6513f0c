/*
 * Serializable reference to one asset by its name inside a named asset bundle, plus a stored GUID
 * exposed read-only. Equality and hashing both ignore case on the two names, so sources that
 * differ only in case are equal and hash alike, which keeps them consistent as dictionary or set
 * keys.
 */
using Framework.Common.Data;
using Framework.Mvvm;
using UnityEngine;
using UnityEngine.Serialization;

namespace Framework.Assets
{
    [System.Serializable]
    public class AssetSource : IAssetSource
    {
        public interface IImplement
        {
            void UpdateAssetSources();
        }

        /// <summary>
        /// FormerlySerializedAs lets values saved under the older field names load into these
        /// fields.
        /// </summary>
        [SerializeField, FormerlySerializedAs("assetName")] private string _assetName;
        [SerializeField, FormerlySerializedAs("assetBundleName")] private string _assetBundleName;
        [SerializeField, FormerlySerializedAs("assetGuid")] private string _assetGuid;

        public AssetSource(string assetName, string assetBundleName)
        {
            AssetName = assetName;
            AssetBundleName = assetBundleName;
        }
        
        public AssetSource() { }

        public override string ToString() => $"Name: {AssetName},  BundleName: {AssetBundleName}";
        public override bool Equals(object obj) => obj is AssetSource other && other.AssetName.Equals(AssetName, System.StringComparison.OrdinalIgnoreCase) && other.AssetBundleName.Equals(AssetBundleName, System.StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => System.StringComparer.OrdinalIgnoreCase.GetHashCode(AssetName ?? "") ^ System.StringComparer.OrdinalIgnoreCase.GetHashCode(AssetBundleName ?? "");

        public void UpdateAsset() { }

        public string AssetName { get => _assetName; set => _assetName = value; }
        public string AssetBundleName { get => _assetBundleName; set => _assetBundleName = value; }
        public string AssetGUID => _assetGuid;
    }
}
