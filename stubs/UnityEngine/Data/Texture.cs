// Stand-in for the Unity engine (UnityEngine.Texture): size and sampling settings of a texture; nothing is uploaded to a GPU.
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int _width;
        protected int _height;

        protected Texture() { }

        public int width => _width;
        public int height => _height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
}
