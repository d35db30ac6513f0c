/*
 * Concrete, non-generic repository and pair types for AudioClip assets, creatable from the
 * Game/Asset Repo menu.
 */
using UnityEngine;

namespace Framework.Assets {
    [CreateAssetMenu(fileName = "AssetRepo_AudioClip", menuName = "Game/Asset Repo/AudioClip")]
    public class AssetRepo_AudioClip_SO : AssetRepoSO<AssetPairAudioClip, AudioClip> {
    }

    [System.Serializable]
    public class AssetPairAudioClip : AssetPair<AudioClip> {
    }
}
