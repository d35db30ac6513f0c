// Stand-in for the Unity engine (UnityEngine.Texture2D): real pixels kept as Color32[] in Unity's order (row 0 is the
// bottom row); PNG/JPG decoding through StbImageSharp and PNG encoding through StbImageWriteSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// mipChain and linear are ignored here; Unity builds mip levels and treats the data as
        /// linear when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            SetSize(width, height);
        }

        public TextureFormat format { get; private set; }
        public bool isReadable { get; private set; } = true;

        private void SetSize(int w, int h)
        {
            _width = Math.Max(1, w);
            _height = Math.Max(1, h);
            _pixels = new Color32[_width * _height];
        }

        // Decodes a PNG or JPG file (top row first) into this texture, resizing it; false when the data is not an image.
        public bool LoadImage(byte[] data) => LoadImage(data, false);
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (image == null || image.Data == null) return false;
            SetSize(image.Width, image.Height);
            // Every decoded image becomes RGBA32 here, whereas Unity loads PNG files as ARGB32 and
            // JPG files as RGB24.
            format = TextureFormat.RGBA32;
            for (int y = 0; y < _height; y++)
            {
                int src = (_height - 1 - y) * _width * 4;
                for (int x = 0; x < _width; x++, src += 4)
                    _pixels[y * _width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
            }
            isReadable = !markNonReadable;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[_width * _height * 4];
            for (int y = 0; y < _height; y++)
            {
                int dst = (_height - 1 - y) * _width * 4;
                for (int x = 0; x < _width; x++, dst += 4)
                {
                    var p = _pixels[y * _width + x];
                    data[dst] = p.r; data[dst + 1] = p.g; data[dst + 2] = p.b; data[dst + 3] = p.a;
                }
            }
            using (var stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, _width, _height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        private int Wrap(int i, int size)
        {
            switch (wrapMode)
            {
                case TextureWrapMode.Clamp: return Math.Clamp(i, 0, size - 1);
                case TextureWrapMode.Mirror:
                {
                    int period = size * 2, m = ((i % period) + period) % period;
                    return m < size ? m : period - 1 - m;
                }
                case TextureWrapMode.MirrorOnce: return Math.Clamp(i < 0 ? -i - 1 : i, 0, size - 1);
                default: return ((i % size) + size) % size;
            }
        }

        /// <summary>
        /// GetPixel, GetPixelBilinear and GetPixels32 make no readability check here, unlike Unity,
        /// which throws on a texture that is not readable.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels[Wrap(y, _height) * _width + Wrap(x, _width)];

        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * _width - 0.5f, fy = v * _height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color c00 = GetPixel(x0, y0), c10 = GetPixel(x0 + 1, y0), c01 = GetPixel(x0, y0 + 1), c11 = GetPixel(x0 + 1, y0 + 1);
            float Lerp(float a, float b, float c, float d) => (a + (b - a) * tx) * (1 - ty) + (c + (d - c) * tx) * ty;
            return new Color(Lerp(c00.r, c10.r, c01.r, c11.r), Lerp(c00.g, c10.g, c01.g, c11.g),
                Lerp(c00.b, c10.b, c01.b, c11.b), Lerp(c00.a, c10.a, c01.a, c11.a));
        }

        public Color[] GetPixels() => GetPixels(0, 0, _width, _height);
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (!isReadable) throw new InvalidOperationException($"Texture '{name}' is not readable, the texture memory can not be accessed from scripts.");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = _pixels[(y + j) * _width + x + i];
            return result;
        }
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = color;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, _width, _height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    _pixels[(y + j) * _width + x + i] = colors[j * blockWidth + i];
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null || colors.Length < _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, _pixels.Length);
        }

        // Nothing to upload: the pixels above are the texture.
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) isReadable = false; }

        // No renderer: the frame buffer has nothing to read, the texture keeps its pixels.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
    }
}
