/*
 * Filters UI raycasts on an Image by sprite alpha, so clicks on its transparent parts fall through
 * to whatever lies beneath.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Touch
{
    [RequireComponent(typeof(Image))]
    [RequireComponent(typeof(RectTransform))]
    public class TransparentRaycastCheck : MonoBehaviour, ICanvasRaycastFilter
    {
        private Image _image;
        private Sprite _sprite;

        private void Start()
        {
            _image = GetComponent<Image>();
        }

        /// <summary>
        /// Converts the screen point into the rect's local space, shifts it by the pivot so the
        /// origin is the bottom-left corner, and normalizes to 0–1. It then samples that point in
        /// the sprite's region of its texture. Example: a 200x100 rect with a centred pivot and
        /// local (50,-25) gives (0.75,0.25). Alpha above 0.3 counts as a hit.
        /// </summary>
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!_image)
            {
                return true;
            }

            _sprite = _image.sprite;
            var rectTransform = (RectTransform)transform;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, sp, eventCamera,
                out Vector2 localPoint);

            var pivotedPos = new Vector2(localPoint.x + rectTransform.pivot.x * rectTransform.rect.width,
                localPoint.y + rectTransform.pivot.y * rectTransform.rect.height);

            var x = pivotedPos.x / rectTransform.rect.width;
            var y = pivotedPos.y / rectTransform.rect.height;

            try
            {
                return _sprite.texture.GetPixelBilinear((_sprite.textureRect.x + x * _sprite.textureRect.width) / _sprite.texture.width,
                    (_sprite.textureRect.y + y * _sprite.textureRect.height) / _sprite.texture.height).a > 0.3f;
            }
            catch
            {
                // Any failure, such as no sprite or an unreadable texture, removes this filter and
                // counts as a hit, so the image keeps ordinary rectangular hits.
                Destroy(this);
                return true;
            }
        }
    }
}
