/*
 * Applies a state's color through the ColorMultiplier on this object, so the color spreads to
 * children. RandomColor is written after Color, so it wins when both are exposed. Reset exposes
 * Color by default.
 */
using Framework.Extensions;
using Framework.Mvvm;
using System;
using UnityEngine;

using UnityEngine.UI;

namespace Framework.Display
{
    [RequireComponent(typeof(ColorMultiplier))]
    public class ColorMultiplierStatesBinder : StatesBinder<ColorMultiplierStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField] public Color Color;
            [SerializeField] public Gradient RandomColor;
        }


        ColorMultiplier _cm;
        protected override void Start()
        {
            base.Start();
            // The multiplier is cached in Start, and OnProperties looks it up again if it runs
            // first.
            _cm = GetComponent<ColorMultiplier>();
        }

        protected override void OnProperties(Properties properties)
        {
            if (_cm == null)
            {
                _cm = GetComponent<ColorMultiplier>();
            }
            if (_cm != null)
            {
                if (ExposedProperties.Contains(nameof(Properties.Color)))
                {
                    _cm.color = properties.Color;
                }
                
                if (ExposedProperties.Contains(nameof(Properties.RandomColor)))
                {
                    // The gradient is sampled at a uniform random point in [0,1], so each
                    // application can pick a different color.
                    _cm.color = properties.RandomColor.Evaluate(UnityEngine.Random.Range(0f, 1f));
                }
            }
        }
        
        void Reset()
        {
            ExposedProperties.AddUnique(nameof(Properties.Color));
        }
    }
}
