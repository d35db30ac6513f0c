/*
 * Static AssetSource entries for three popup prefabs, each a prefab file name paired with the
 * "popups" second argument.
 */
using Framework.Assets;

namespace Game.Data
{
    public static class DefaultAssetRepoNames
    {
        public static readonly AssetSource DeprecationPopup = new AssetSource("DeprecationPopup.prefab", "popups");
        public static readonly AssetSource RegisterPopup = new AssetSource("RegisterPopup.prefab", "popups");
        public static readonly AssetSource PurchasePopup = new AssetSource("PurchasePopup.prefab", "popups");
    }
}
