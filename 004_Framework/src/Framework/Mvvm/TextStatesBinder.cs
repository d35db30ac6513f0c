/*
 * Applies a state's text settings to the TMP_Text on this object: colors, font size, the localized
 * string, font material and alignment. Each setting is applied only when its name is in
 * ExposedProperties. Color and BottomColor together become a vertical gradient, while Color alone
 * goes through a ColorMultiplier when one is present. For TextFormatParams, listeners are added to
 * each observer, and when one fires the localized template is written again and formatted with the
 * current values of all parameters. Listeners from the previously applied state are removed before
 * new ones are added, and again in OnDestroy.
 */
using System;
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Framework.Mvvm
{
    public class TextStatesBinder : StatesBinder<TextStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField] public LocalizableString LocalizableString;
            /// <summary>
            /// Each observer fills the {n} placeholder at its own index in the array, and may carry
            /// a string, int, float or LocalizableString.
            /// </summary>
            [SerializeField] [Observes(typeof(string), typeof(int), typeof(float), typeof(LocalizableString))] public Observer[] TextFormatParams;
            /// <summary>
            /// When not None, int and float parameters are formatted with NumberToString.Parse;
            /// with None they go into string.Format as raw values. Strings never use this format.
            /// </summary>
            [SerializeField] public NumberToString.Format NumberFormat;
            [SerializeField] public Color Color;
            [SerializeField] public Color BottomColor;
            [SerializeField] public int FontSize;
            [SerializeField] public Material MaterialPreset;
            [SerializeField] public TextAlignmentOptions Alignment;
        }

        protected override void OnProperties(Properties properties)
        {
            if (_target == null)
            {
                _target = GetComponent<TMP_Text>();
            }

            if (_target != null)
            {
                // VertexGradient takes top-left, top-right, bottom-left and bottom-right, so Color
                // becomes the top edge and BottomColor the bottom. BottomColor without Color has
                // no effect.
                if (ExposedProperties.Contains(nameof(Properties.BottomColor)) && ExposedProperties.Contains(nameof(Properties.Color)))
                {
                    Color c1 = properties.Color;
                    Color c2 = properties.BottomColor;
                    _target.colorGradient = new VertexGradient(c1,c1,c2,c2);
                }
                else if(ExposedProperties.Contains(nameof(Properties.Color)))
                {
                    // With a ColorMultiplier on the object, the color goes through it, so parent
                    // multipliers still apply and children follow.
                    ColorMultiplier cm = gameObject.GetComponent<ColorMultiplier>();
                    if (cm == null)
                    {
                        _target.color = properties.Color;    
                    }
                    else
                    {
                        cm.color = properties.Color;
                    }
                }

                if (ExposedProperties.Contains(nameof(Properties.FontSize)))
                {
                    _target.fontSize = properties.FontSize;
                }

                // This writes the unformatted template; placeholders are filled only inside the
                // parameter listeners added below.
                if (ExposedProperties.Contains(nameof(Properties.LocalizableString)))
                {
                    SetLocalizableString(properties);
                }

                if (ExposedProperties.Contains(nameof(Properties.TextFormatParams)))
                {
                    // Listeners from the last applied state are removed first, so their closures
                    // stop rewriting the text.
                    RemoveParamsListeners();

                    _previousTextFormatParams = properties.TextFormatParams;
                    // There is one slot per parameter, shared by all listeners of this state. The
                    // slots are filled on each listener run, and a new array replaces this one
                    // whenever TextFormatParams is applied.
                    _args = new object[properties.TextFormatParams.Length];
                    foreach (var param in properties.TextFormatParams)
                    {
                        // One listener is added per type the observer may carry, and the four
                        // bodies are identical, so a change to one must be made to all. The
                        // delivered value is ignored, and every parameter is read again from its
                        // observer.
                        param.AddListener<string>(o =>
                        {
                            // The template is written back first because string.Format below
                            // replaces _target.text; formatting text that was already formatted
                            // would find no placeholders left.
                            SetLocalizableString(properties);
                            for (int i = 0; i < properties.TextFormatParams.Length; i++)
                            {
                                // Numbers are converted only when NumberFormat is not None, and
                                // LocalizableString values are always localized. Everything else,
                                // including strings and unformatted numbers, is passed as an
                                // object, so an int 1500 with format None is printed by
                                // string.Format as 1500.
                                if (properties.TextFormatParams[i].GetValueType() != typeof(string) && (properties.NumberFormat != NumberToString.Format.None || properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString)))
                                {
                                    if (properties.TextFormatParams[i].GetValueType() == typeof(int))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<int>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(float))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<float>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString))
                                    {
                                        // A null value gives a null argument, which string.Format
                                        // prints as an empty string.
                                        _args[i] = properties.TextFormatParams[i].GetValue<LocalizableString>()?.Localize();
                                    }
                                }
                                else
                                {
                                    _args[i] = properties.TextFormatParams[i].GetValue<object>();
                                }
                            }

                            // The text just written serves as the format string; a placeholder
                            // index at or past the parameter count makes string.Format throw a
                            // FormatException.
                            _target.text = string.Format(_target.text, _args);
                        });
                        // The same recomputation runs when an int observer fires.
                        param.AddListener<int>(o =>
                        {
                            SetLocalizableString(properties);
                            for (int i = 0; i < properties.TextFormatParams.Length; i++)
                            {
                                if (properties.TextFormatParams[i].GetValueType() != typeof(string) && (properties.NumberFormat != NumberToString.Format.None || properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString)))
                                {
                                    if (properties.TextFormatParams[i].GetValueType() == typeof(int))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<int>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(float))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<float>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString))
                                    {
                                        _args[i] = properties.TextFormatParams[i].GetValue<LocalizableString>()?.Localize();
                                    }
                                }
                                else
                                {
                                    _args[i] = properties.TextFormatParams[i].GetValue<object>();
                                }
                            }

                            _target.text = string.Format(_target.text, _args);
                        });
                        // The same recomputation runs when a float observer fires.
                        param.AddListener<float>(o =>
                        {
                            SetLocalizableString(properties);
                            for (int i = 0; i < properties.TextFormatParams.Length; i++)
                            {
                                if (properties.TextFormatParams[i].GetValueType() != typeof(string) && (properties.NumberFormat != NumberToString.Format.None || properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString)))
                                {
                                    if (properties.TextFormatParams[i].GetValueType() == typeof(int))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<int>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(float))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<float>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString))
                                    {
                                        _args[i] = properties.TextFormatParams[i].GetValue<LocalizableString>()?.Localize();
                                    }
                                }
                                else
                                {
                                    _args[i] = properties.TextFormatParams[i].GetValue<object>();
                                }
                            }

                            _target.text = string.Format(_target.text, _args);
                        });
                        // The same recomputation runs when a LocalizableString observer fires.
                        param.AddListener<LocalizableString>(o =>
                        {
                            SetLocalizableString(properties);
                            for (int i = 0; i < properties.TextFormatParams.Length; i++)
                            {
                                if (properties.TextFormatParams[i].GetValueType() != typeof(string) && (properties.NumberFormat != NumberToString.Format.None || properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString)))
                                {
                                    if (properties.TextFormatParams[i].GetValueType() == typeof(int))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<int>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(float))
                                    {
                                        _args[i] = NumberToString.Parse(properties.TextFormatParams[i].GetValue<float>(), properties.NumberFormat);
                                    }
                                    else if (properties.TextFormatParams[i].GetValueType() == typeof(LocalizableString))
                                    {
                                        _args[i] = properties.TextFormatParams[i].GetValue<LocalizableString>()?.Localize();
                                    }
                                }
                                else
                                {
                                    _args[i] = properties.TextFormatParams[i].GetValue<object>();
                                }
                            }

                            _target.text = string.Format(_target.text, _args);
                        });
                        
                        
                    }
                }

                if (ExposedProperties.Contains(nameof(Properties.MaterialPreset)))
                {
                    // The preset replaces the font material used for this text.
                    _target.fontMaterial = properties.MaterialPreset;
                }

                if (ExposedProperties.Contains(nameof(Properties.Alignment)))
                {
                    _target.alignment = properties.Alignment;
                }
            }
        }

        /// <summary>
        /// Uses the registered ILocalizationService with the key and default string when Locator
        /// has one; otherwise the default string is shown directly. properties.LocalizableString
        /// must be non-null.
        /// </summary>
        void SetLocalizableString(Properties properties)
        {
            if (Locator.Exists<ILocalizationService>())
                _target.text = Locator.Get<ILocalizationService>().Localize(properties.LocalizableString.LocalizationKey, properties.LocalizableString.DefaultString);
            else _target.text = properties.LocalizableString.DefaultString;
        }
        
        private Observer[] _previousTextFormatParams;

        /// <summary>
        /// Calls RemoveListener on every observer of the last applied parameter array; before the
        /// first application, nothing happens.
        /// </summary>
        private void RemoveParamsListeners()
        {
            if (_previousTextFormatParams != null)
            {
                foreach (var param in _previousTextFormatParams)
                {
                    param.RemoveListener();
                }
            }
        }

        /// <summary>
        /// Base cleanup runs first, then the parameter listeners are detached.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveParamsListeners();
        }

        /// <summary>
        /// A newly added or reset component exposes LocalizableString by default.
        /// </summary>
        void Reset()
        {
            ExposedProperties.AddUnique(nameof(Properties.LocalizableString));
        }


        /// <summary>
        /// The text component is found on the first OnProperties call and cached.
        /// </summary>
        TMP_Text _target;
        private object[] _args;
    }
}
