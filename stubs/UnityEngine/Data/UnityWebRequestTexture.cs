// Stand-in for the Unity engine (UnityEngine.Networking.UnityWebRequestTexture): a GET whose body is decoded as an image.
namespace UnityEngine.Networking
{
    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable)
            => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(!nonReadable), null);
    }
}
