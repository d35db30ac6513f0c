/*
 * Menu-creatable repository of AssetSource pairs; GetIdByName returns the id of the first pair
 * whose AssetName equals the given name, or an empty string when none matches.
 */
using UnityEngine;

namespace Framework.Assets {
    [CreateAssetMenu(fileName = "AssetRepo_AssetSource", menuName = "Game/Asset Repo/AssetSource")]
    public class AssetRepo_AssetSource_SO : AssetRepoSO<AssetPairAssetSource, AssetSource> {
        public string GetIdByName(string assetName) {
            for (var i = 0; i < _assets.Length; i++) {
                if (_assets[i].Object.AssetName == assetName)
                    return _assets[i].GetId();
            }

            return "";
        }
    }

    [System.Serializable]
    public class AssetPairAssetSource : AssetPair<AssetSource> {
    }
}
