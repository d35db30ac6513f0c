/*
 * Applies a state's sorting settings to the Canvas on this object. Only fields named in
 * ExposedProperties are written, and the others keep the Canvas's current values.
 */
using Framework.Mvvm;
using System;
using UnityEngine;

using UnityEngine.UI;

namespace Framework.Display
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasStatesBinder : StatesBinder<CanvasStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField] public bool OverrideSorting;
            [SerializeField] public string SortingLayerName;
            [SerializeField] public int SortingOrder;
        }

        Canvas _target;
        protected override void OnProperties(Properties properties)
        {
            // The Canvas is looked up on the first OnProperties call and cached for later calls.
            // RequireComponent adds one when this binder is added in the editor.
            if (_target == null)
            {
                _target = GetComponent<Canvas>();
            }

            if (_target != null)
            {
                if (ExposedProperties.Contains(nameof(Properties.OverrideSorting)))
                {
                    _target.overrideSorting = properties.OverrideSorting;
                }

                if (ExposedProperties.Contains(nameof(Properties.SortingLayerName)))
                {
                    _target.sortingLayerName = properties.SortingLayerName;
                }

                if (ExposedProperties.Contains(nameof(Properties.SortingOrder)))
                {
                    _target.sortingOrder = properties.SortingOrder;
                }
            }
        }
    }
}
