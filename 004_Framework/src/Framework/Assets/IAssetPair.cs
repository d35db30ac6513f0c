/*
 * Id-and-asset pair contracts; the generic form adds typed access on top of the object view.
 */
namespace Framework.Assets {
    public interface IAssetPair {
        string GetId();
        void SetId(string id);
        object GetAsObject();
    }

    public interface IAssetPair<T> : IAssetPair {
        T GetAsset();
        void SetAsset(T asset);
    }
}
