/*
 * Concrete, non-generic repository and pair types for Color values, creatable from the asset menu.
 */
using UnityEngine;

namespace Framework.Assets {
    [CreateAssetMenu(fileName = "AssetRepo_Color", menuName = "Game/Asset Repo/Color")]
    public class AssetRepo_Color_SO : AssetRepoSO<AssetPairColor, Color> {
    }

    [System.Serializable]
    public class AssetPairColor : AssetPair<Color> {
    }
}
