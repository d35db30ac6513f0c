/*
 * Editor gizmo that outlines the object's RectTransform in red, using its world-space rect centre
 * and size at z = 0.
 */
using Framework.Extensions;
using UnityEngine;

namespace Framework.Utils
{
    public class DrawRectTransformGizmo : MonoBehaviour
    {

        private void OnDrawGizmos()
        {
            Rect worldRect = (transform as RectTransform).GetWorldPositionedRect();
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(new Vector3 (worldRect.center.x, worldRect.center.y), new Vector3(worldRect.width, worldRect.height));
        }
    }
}
