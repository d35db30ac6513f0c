/*
 * Shows an element's wound count, clamped to 0–99. The counter is placed 2 units in from a corner
 * of the element and given the negated element rotation, and it is hidden when the count is zero.
 */
using Framework.Extensions;
using Framework.Mvvm;
using Game.Common.BinaryData;
using UnityEngine;

namespace Game.Table
{
    public class WoundsCounter : ViewModel<ElementBinaryData>
    {
        protected override void SetObservables()
        {
            // With no model, the value shown is 0.
            Set("wounds", M ? Mathf.Min(99, Mathf.Max(0, M.wounds)) : 0);
        }

        protected override void OnModelChange()
        {
            transform.SetPositionAndRotation2D(M.width * 0.5f - 2f, -M.length * 0.5f + 2f, -M.rotation);
            // Active state is changed only when it differs, showing the counter for a positive
            // count and hiding it at zero.
            if (Model.wounds > 0 && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            else if (Model.wounds == 0 && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
