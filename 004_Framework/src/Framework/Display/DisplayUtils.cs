/*
 * Color packing and format helpers plus texture capture. ColorToUInt and UIntToColor convert
 * between Color and 0xAARRGGBB integers, and ConvertFrom3To6CharacterColorCode expands short hex
 * codes. RenderCameraToTexture2D renders a camera into a temporary render texture, copies it into
 * a new Texture2D and, when alpha is kept, crops it to the bounds found by TextureAlphaBounds.
 */
using UnityEngine;

namespace Framework.Display
{
    public static class DisplayUtils
    {
        public struct RenderedTexture
        {
            public Texture2D texture;
            public Rect trimmedRect;
        }

        public static uint ColorToUInt(Color color)
        {
            Color32 c = color;
            // Alpha lands in the top byte; opaque red becomes 0xFFFF0000.
            return (uint)(c.a << 24 | c.r << 16 | c.g << 8 | c.b);
        }

        public static Color UIntToColor(uint color)
        {
            // Each byte cast keeps the low byte of its shift, reversing ColorToUInt.
            return new Color32((byte)(color >> 16), (byte)(color >> 8), (byte)color, (byte)(color >> 24));
        }

        public static string ColorToHex(Color color)
        {
            return ColorUtility.ToHtmlStringRGBA(color);
        }

        public static string ConvertFrom3To6CharacterColorCode(string color)
        {
            // Only "#" plus three characters is expanded, "#abc" to "#aabbcc"; "abc", "#abcd" and
            // six-digit codes come back unchanged.
            if (color.Length != 4 || color[0] != '#')
            {
                return color;
            }

            return "#" + color[1] + color[1] + color[2] + color[2] + color[3] + color[3];
        }

        public static Rect TextureAlphaBounds(Texture2D texture)
        {
            Color32[] pixels = texture.GetPixels32();
            int minX = texture.width, minY = texture.height, maxX = -1, maxY = -1;
            for (int y = 0; y < texture.height; y++)
            {
                for (int x = 0; x < texture.width; x++)
                {
                    // Pixels are row-major from index 0 and any alpha above zero counts; visible
                    // pixels at (1,1) and (2,3) give Rect(1,1,2,3).
                    if (pixels[y * texture.width + x].a > 0)
                    {
                        minX = Mathf.Min(minX, x);
                        minY = Mathf.Min(minY, y);
                        maxX = Mathf.Max(maxX, x);
                        maxY = Mathf.Max(maxY, y);
                    }
                }
            }

            // With no visible pixel maxX stays -1, and the full texture rectangle is returned
            // instead.
            if (maxX < 0)
            {
                return new Rect(0, 0, texture.width, texture.height);
            }

            return new Rect(minX, minY, maxX - minX + 1, maxY - minY + 1);
        }

        public static RenderedTexture RenderCameraToTexture2D(Camera camera, int width, int height, bool keepAlpha = false)
        {
            RenderTexture renderTexture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
            // Saves the active target so it can be restored after ReadPixels.
            RenderTexture previous = RenderTexture.active;
            camera.targetTexture = renderTexture;
            camera.Render();
            // ReadPixels copies from RenderTexture.active, so the render must be made active
            // first.
            RenderTexture.active = renderTexture;

            var texture = new Texture2D(width, height, keepAlpha ? TextureFormat.RGBA32 : TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();

            camera.targetTexture = null;
            RenderTexture.active = previous;
            RenderTexture.ReleaseTemporary(renderTexture);

            var rect = new Rect(0, 0, width, height);
            if (keepAlpha)
            {
                rect = TextureAlphaBounds(texture);
                // The new texture is sized to the visible bounds, and trimmedRect keeps their
                // offset within the full render.
                var trimmed = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
                trimmed.SetPixels(texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height));
                trimmed.Apply();
                Object.Destroy(texture);
                texture = trimmed;
            }

            return new RenderedTexture { texture = texture, trimmedRect = rect };
        }
    }
}
