/*
 * Contract for objects that expose an asset name and a bundle name.
 */
namespace Framework.Common.Data
{
    public interface IAssetSource
    {
        string AssetName { get; set; }
        string AssetBundleName { get; set; }
    }
}
