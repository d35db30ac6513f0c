/*
 * Concrete, non-generic repository and pair types for GameObject assets, creatable from the
 * Game/Asset Repo menu.
 */
using UnityEngine;

namespace Framework.Assets {
    [CreateAssetMenu(fileName = "AssetRepo_GameObject", menuName = "Game/Asset Repo/GameObject")]
    public class AssetRepo_GameObject_SO : AssetRepoSO<AssetPairGameObject, GameObject> {
    }

    [System.Serializable]
    public class AssetPairGameObject : AssetPair<GameObject> {
    }
}
