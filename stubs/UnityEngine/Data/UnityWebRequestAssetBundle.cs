// Stand-in for the Unity engine (UnityEngine.Networking.UnityWebRequestAssetBundle): a GET whose body is loaded as an
// AssetBundle (the JSON format described in AssetBundle.cs). Nothing is cached: the version/hash is only carried along.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, version, crc), null);
        public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, hash, crc), null);
    }
}
