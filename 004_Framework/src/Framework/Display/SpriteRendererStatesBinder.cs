/*
 * Applies a state's Sprite and Material to the SpriteRenderer whenever the StatesBinder base
 * delivers properties. It touches only the fields whose names are listed in ExposedProperties.
 */
using UnityEngine;
using System;

namespace Framework.Display
{
    using Mvvm;
    using Extensions;

    [RequireComponent(typeof(SpriteRenderer))]
    public class SpriteRendererStatesBinder : StatesBinder<SpriteRendererStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField]
            public Sprite Sprite;

            [SerializeField]
            public Material Material;
        }

        #region Variables
        private SpriteRenderer _spriteRenderer;
        #endregion

        #region API
        protected override void Start()
        {
            base.Start();

            _spriteRenderer = GetComponent<SpriteRenderer>();
        }

        protected override void OnProperties(Properties properties)
        {
            // Looked up again here in case properties arrive before Start has cached the renderer.
            if (_spriteRenderer == null)
            {
                _spriteRenderer = GetComponent<SpriteRenderer>();
            }

            if (_spriteRenderer != null)
            {
                if (ExposedProperties.Contains("Sprite"))
                {
                    // A null sprite disables the renderer.
                    _spriteRenderer.enabled = properties.Sprite != null;
                    _spriteRenderer.sprite = properties.Sprite;
                }

                if (ExposedProperties.Contains("Material"))
                {
                    // Skips the assignment when the renderer already uses that material.
                    if (_spriteRenderer.sharedMaterial != properties.Material)
                    {
                        _spriteRenderer.material = properties.Material;
                    }
                }
            }
        }

        void Reset()
        {
            // New components expose only Sprite by default.
            ExposedProperties.AddUnique("Sprite");
        }
        #endregion
    }
}
