/*
 * Tests whether a touch lands on a nearly transparent pixel of this object's sprite. If it does,
 * it looks for another TouchManager underneath to take the touch instead. The hit test reads
 * texture pixels, and the search casts a 2D ray from the main camera through the mouse position.
 */
using UnityEngine;


namespace Framework.Touch
{
    public class SpriteRendererTouchAlphaCheck : MonoBehaviour
    {
        private SpriteRenderer _spriteRenderer;

        private void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Converts a local position to texture pixels: local units times pixelsPerUnit, plus the
        /// pivot in pixels, offset by the sprite's rect within its texture. Example: 100 ppu, pivot
        /// (50,50) and local (0.2,-0.1) give pixel (70,40) inside the rect. Alpha below 0.2 counts
        /// as transparent; a missing renderer, sprite or texture counts as opaque.
        /// </summary>
        public bool IsAlphaPixel(Vector3 currentLocalTouchPosition)
        {
            if (_spriteRenderer != null)
            {
                var sprite = _spriteRenderer.sprite;
                if (sprite == null || sprite.texture == null)
                {
                    return false;
                }

                var xPixelOffset = currentLocalTouchPosition.x*sprite.pixelsPerUnit + sprite.pivot.x;
                var yPixelOffset = currentLocalTouchPosition.y*sprite.pixelsPerUnit + sprite.pivot.y;
                var alpha = sprite.texture.GetPixel((int) (sprite.textureRect.x + xPixelOffset), (int) (sprite.textureRect.y + yPixelOffset)).a;

                return alpha < 0.2f;
            }

            return false;
        }

        /// <summary>
        /// Returns the given manager when its touched pixel is opaque. Otherwise it walks every 2D
        /// hit under the pointer, skipping this object, and returns the first TouchManager found on
        /// the hit or its parents that either has no alpha check or is opaque at the touch point.
        /// It returns null if none qualifies.
        /// </summary>
        public TouchManager GetHitTouchManager(TouchManager touchManager)
        {
            if (IsAlphaPixel(touchManager.currentLocalTouchPosition))
            {
                var hits = Physics2D.GetRayIntersectionAll(
                    Camera.main.ScreenPointToRay(Input.mousePosition), Mathf.Infinity);
                for (var i = 0; i < hits.Length; i++)
                {
                    if (transform != hits[i].transform)
                    {
                        var tm = hits[i].transform.GetComponent<TouchManager>();
                        if (tm == null)
                        {
                            tm = hits[i].transform.GetComponentInParent<TouchManager>();
                        }
                        if (tm != null)
                        {
                            var spriteRendererTouchAlphaCheck = tm.transform.GetComponent<SpriteRendererTouchAlphaCheck>();
                            if (spriteRendererTouchAlphaCheck != null)
                            {
                                var alphaPixelHit = spriteRendererTouchAlphaCheck.IsAlphaPixel(
                                    tm.transform.InverseTransformPoint(touchManager.currentWorldTouchPosition));
                                if (!alphaPixelHit)
                                {
                                    return tm;
                                }
                            }
                            else
                            {
                                // hit a non-alpha-checked touch manager...
                                return tm;
                            }
                        }
                    }
                }
            }
            else
            {
                return touchManager;
            }
            return null;
        }
    }
}
