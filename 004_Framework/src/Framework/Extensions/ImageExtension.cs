using UnityEngine;
using UnityEngine.UI;

namespace Framework.Extensions
{
    public static class ImageExtension
    {
        public static void UseSpritePivot(this Image image)
        {
            Sprite sprite = image.sprite;
            // Sprite.pivot is in pixels, while RectTransform.pivot is normalized to 0..1. For
            // example, pivot (32, 16) on a 64x64 sprite gives (0.5, 0.25).
            image.rectTransform.pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
        }
    }
}
