/*
 * Applies a state's position, rotation and scale values to the transform, one axis at a time,
 * whenever the StatesBinder base delivers properties. An axis is written only if its field name
 * appears in ExposedProperties. Unlisted axes keep their current values, even though every field
 * holds a serialized value.
 */
using System;
using UnityEngine;

namespace Framework.Display
{
    using Mvvm;
    using Extensions;

    public class TransformStatesBinder : StatesBinder<TransformStatesBinder.Properties>
    {
        #region Types
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField]
            public float PositionX;

            [SerializeField]
            public float PositionY;

            [SerializeField]
            public float PositionZ;

            [SerializeField]
            public float RotationX;

            [SerializeField]
            public float RotationY;

            [SerializeField]
            public float RotationZ;

            [SerializeField]
            public float ScaleX;

            [SerializeField]
            public float ScaleY;

            [SerializeField]
            public float ScaleZ;
        }
        #endregion

        protected override void OnProperties(Properties properties)
        {
            // The strings must match the field names exactly for an axis to be applied.
            if (ExposedProperties.Contains("PositionX"))
            {
                transform.SetX(properties.PositionX);
            }

            if (ExposedProperties.Contains("PositionY"))
            {
                transform.SetY(properties.PositionY);
            }

            if (ExposedProperties.Contains("PositionZ"))
            {
                transform.SetZ(properties.PositionZ);
            }

            if (ExposedProperties.Contains("RotationX"))
            {
                // Rotation axes are set one at a time through extension methods, so unexposed axes
                // stay as they were.
                transform.SetRotationX(properties.RotationX);
            }

            if (ExposedProperties.Contains("RotationY"))
            {
                transform.SetRotationY(properties.RotationY);
            }

            if (ExposedProperties.Contains("RotationZ"))
            {
                transform.SetRotationZ(properties.RotationZ);
            }

            if (ExposedProperties.Contains("ScaleX"))
            {
                transform.SetScaleX(properties.ScaleX);
            }

            if (ExposedProperties.Contains("ScaleY"))
            {
                transform.SetScaleY(properties.ScaleY);
            }

            if (ExposedProperties.Contains("ScaleZ"))
            {
                transform.SetScaleZ(properties.ScaleZ);
            }
        }
    }
}
