/*
 * Concrete, non-generic repository and pair types for string values, creatable from the asset
 * menu.
 */
using UnityEngine;

namespace Framework.Assets {
    [CreateAssetMenu(fileName = "AssetRepo_String", menuName = "Game/Asset Repo/String")]
    public class AssetRepo_String_SO : AssetRepoSO<AssetPairString, string> {
    }

    [System.Serializable]
    public class AssetPairString : AssetPair<string> {
    }
}
