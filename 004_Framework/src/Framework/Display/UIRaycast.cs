/*
 * A Graphic whose geometry and material updates do nothing, so it draws nothing yet can still be
 * hit by UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Display
{
    [RequireComponent(typeof(CanvasRenderer))]
    public class UIRaycast : Graphic
    {
        protected override void UpdateGeometry()
        {
        }

        protected override void UpdateMaterial()
        {
        }
    }
}
