/*
 * Concrete, non-generic repository and pair types for Sprite assets, creatable from the asset
 * menu.
 */
using UnityEngine;

namespace Framework.Assets {
    [CreateAssetMenu(fileName = "AssetRepo_Sprite", menuName = "Game/Asset Repo/Sprite")]
    public class AssetRepo_Sprite_SO : AssetRepoSO<AssetPairSprite, Sprite> {
    }

    [System.Serializable]
    public class AssetPairSprite : AssetPair<Sprite> {
    }
}
