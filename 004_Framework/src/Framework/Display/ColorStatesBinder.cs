/*
 * Sets a state's color straight onto this object's visual component, which is chosen once and
 * cached: a Graphic, else a Renderer, else a ColorMultiplier that is fetched or added. The color
 * comes from Color or from a random sample of the RandomColor gradient, whichever exposed field is
 * checked last.
 */
using System;
using Framework.Extensions;
using Framework.Mvvm;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Framework.Display
{
    public class ColorStatesBinder : StatesBinder<ColorStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField] public Color Color;
            [SerializeField] public Gradient RandomColor;
        }

        private Component _visualComponent;

        protected override void OnProperties(Properties properties)
        {
            // Black is applied when neither field is exposed; when both are, RandomColor
            // overwrites Color.
            Color color = Color.black;
            
            if (ExposedProperties.Contains(nameof(Properties.Color)))
            {
                color = properties.Color;
            }
                
            if (ExposedProperties.Contains(nameof(Properties.RandomColor)))
            {
                color = properties.RandomColor.Evaluate(Random.Range(0f, 1f));
            }
            
            if (!_visualComponent)
            {
                _visualComponent = GetComponent<Graphic>();
                if (!_visualComponent)
                {
                    _visualComponent = GetComponent<Renderer>();
                    if (!_visualComponent)
                    {
                        _visualComponent = gameObject.GetOrAddComponent<ColorMultiplier>();
                    }
                }
            }
            // TMP_SubMeshUI is a Graphic, so it is checked first, and it is colored through its
            // material only when the shared material has _Color.
            if (_visualComponent is TMP_SubMeshUI tmpSubMesh)
            {
                if (tmpSubMesh.sharedMaterial != null && tmpSubMesh.sharedMaterial.HasProperty("_Color"))
                {
                    tmpSubMesh.material.color = color;
                }
            }
            else if (_visualComponent is Graphic graphic)
            {
                graphic.color = color;
            }
            else if(_visualComponent is TMP_Text tmp)
            {
                tmp.color = color;
            }
            else if (_visualComponent is SpriteRenderer spriteRenderer)
            {
                spriteRenderer.color = color;
            }
            else if(_visualComponent is ColorMultiplier cm)
            {
                // With a ColorMultiplier, the color becomes its multiplier and spreads to its
                // children.
                cm.color = color;
            }
            else if (_visualComponent is Renderer renderer)
            {
                // The write is skipped when the shared material already has this color, since
                // reading material makes a per-renderer copy.
                if (renderer.sharedMaterial != null && renderer.sharedMaterial.HasProperty("_Color") && color != renderer.sharedMaterial.color)
                {
                    renderer.material.color = color;
                }
            }
        }
        

        /// <summary>
        /// A newly added or reset component exposes Color by default.
        /// </summary>
        void Reset()
        {
            ExposedProperties.AddUnique(nameof(Properties.Color));
        }
    }
}
