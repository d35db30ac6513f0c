/*
 * Loads a Texture2D either over the web or from a local file path, optionally rebuilds it with
 * mipmaps, and can wrap the result in a cached Sprite.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework.Assets
{
    public class Texture2DLoader : AssetLoader<Texture2D>
    {
        public bool nonReadable;
        public bool mipmaps;
        private Sprite _sprite;

        protected override UnityWebRequest GetWebRequest(string url) =>
            UnityWebRequestTexture.GetTexture(url + "?t=" + Random.value.ToString(), nonReadable && !mipmaps);

        protected override Texture2D GetContentFromWebRequest(UnityWebRequest webRequest) =>
            AdjustMipMaps(DownloadHandlerTexture.GetContent(webRequest));

        protected override AsyncOperation InitializeLocalDownload(string url) => null;

        protected override Texture2D GetLocalDownload(AsyncOperation asyncOperation, string url)
        {
            Texture2D result = null;
            if (File.Exists(url))
            {
                byte[] fileData = File.ReadAllBytes(url);
                // LoadImage replaces the 2x2 size with the decoded image's dimensions; a missing
                // file yields null.
                result = new Texture2D(2, 2);
                result.LoadImage(fileData, nonReadable && !mipmaps);
            }

            return AdjustMipMaps(result);
        }

        /// <summary>
        /// Adjust format R8G8B8A8_SRGB so Mip Map Bias it's properly represented
        /// </summary>
        private Texture2D AdjustMipMaps(Texture2D texture)
        {
            if (mipmaps && texture != null)
            {
                Texture2D mipMappedTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, true);
                mipMappedTexture.SetPixels(texture.GetPixels());
                // Apply(true, ...) generates the mip chain, and the pixel data is released
                // afterwards only when nonReadable is set.
                mipMappedTexture.Apply(true, nonReadable);
                texture = mipMappedTexture;
                texture.filterMode = FilterMode.Trilinear;
            }
            return texture;
        }

        public Sprite GetSprite(float ppu = 1.0f, float pivotX = 0.5f, float pivotY = 0.5f)
        {
            // The sprite is cached on the first call, so later calls return the same sprite
            // regardless of their arguments.
            if (_sprite == null && Asset != null)
                _sprite = Sprite.Create(Asset, new Rect(0.0f, 0.0f, Asset.width, Asset.height), new Vector2(pivotX, pivotY), ppu);
            return _sprite;
        }
    }
}
