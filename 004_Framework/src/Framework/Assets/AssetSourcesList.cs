/*
 * ScriptableObject holding an array of AssetSources; LoadList reads one named Dependencies from a
 * dlc/ bundle to load that bundle's further bundles.
 */
using System;
using Framework.Common.Data;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Framework.Assets
{
    [CreateAssetMenu(fileName="AssetSourcesList", menuName = "Game/Simple/Asset Sources List")]
    public class AssetSourcesList : ScriptableObject
    {
        [SerializeField] public AssetSource[] AssetSources;
    }
}
