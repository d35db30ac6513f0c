/*
 * Holder for the AssetTypes enum: Source, SourceObserver and Extended.
 */
namespace Framework.Assets
{
    public static class AssetSourceBinderEnums
    {
        public enum AssetTypes
        {
            Source,
            SourceObserver,
            Extended
        }
    }
}
