/*
 * Holds a rectangle in sprite units, drawn as a blue wire box while the object is selected; Reset
 * fills it from the attached Image sprite's texture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Display
{
    public class BoundsOverride : MonoBehaviour
    {
        public Rect rect; 
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(rect.center, rect.size);
        }

        void Reset()
        {
           Image image = GetComponent<Image>();
            if (image != null && image.sprite != null)
            {
                // The pixel rect is divided by pixelsPerUnit and then shifted by the pivot, so at
                // 100 ppu with pivot (50,50) an x of 10 becomes 0.1 - 0.5 = -0.4.
                rect = DisplayUtils.TextureAlphaBounds(image.sprite.texture);
                rect.x /= image.sprite.pixelsPerUnit;
                rect.y /= image.sprite.pixelsPerUnit;
                rect.width /= image.sprite.pixelsPerUnit;
                rect.height /= image.sprite.pixelsPerUnit;
                rect.x -= image.sprite.pivot.x / image.sprite.pixelsPerUnit;
                rect.y -= image.sprite.pivot.y / image.sprite.pixelsPerUnit;

            }
        }
    }
}
