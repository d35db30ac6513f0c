// Stand-in for the Unity engine (UnityEngine.RenderTexture): a render target that keeps its size; nothing is drawn into it.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            _width = width;
            _height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        private bool _created;

        /// <summary>
        /// Only marks the texture created; Unity allocates it on the GPU.
        /// </summary>
        public bool Create() { _created = true; return true; }
        public bool IsCreated() => _created;
        public void Release() { _created = false; }
        public void DiscardContents() { }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
            => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
        /// <summary>
        /// Always makes a new texture; Unity reuses pooled ones.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
            => new RenderTexture(width, height, depthBuffer, format);
        public static void ReleaseTemporary(RenderTexture temp) { temp?.Release(); }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11 }
}
