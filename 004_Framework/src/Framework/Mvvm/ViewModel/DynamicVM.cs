/*
 * View model whose observables come from a list of name, type and string value entries, taken from
 * the model when one is set and from the serialized list otherwise. Each entry becomes an
 * observable of the parsed type under its name, and entries with HasSet also get a Set action,
 * plus a Toggle action for booleans. SetObservables runs again on each model change, reusing the
 * observables already stored under the same names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Framework.Mvvm
{
    public class DynamicVM : ViewModel<List<DynamicVM.TypeStringObject>>
    {
        [Serializable]
        public class TypeStringObject
        {
            public bool HasSet;
            public TypeEnum Type;
            public string Name;
            public string Value;

            public enum TypeEnum : int
            {
                Int = 0,
                Bool = 1,
                String = 2,
                Float = 3,
            }
        }

        [SerializeField]
        private List<TypeStringObject> _values;


        protected override void SetObservables()
        {
            if (M != null)
            {
                SetValues(M);
            }
            else if (_values != null)
            {
                SetValues(_values);
            }
        }

        private void SetValues( List<TypeStringObject> values)
        {
            foreach (var entry in values)
            {
                var name = entry.Name;
                // Entries without a name are skipped.
                if (string.IsNullOrEmpty(name))
                    continue;

                if (entry.Type == TypeStringObject.TypeEnum.Bool)
                {
                    // Only a case-insensitive "true" yields true; any other text, including null,
                    // yields false.
                    Set(name, bool.TrueString.Equals(entry.Value, StringComparison.OrdinalIgnoreCase));
                    if (entry.HasSet)
                    {
                        // The lambdas capture name, declared inside the loop, so each action
                        // targets its own entry; a Toggle call reads the current bool and writes
                        // its negation.
                        SetAction<bool>("Set" + name, (v) =>
                        {
                            Set(name, v);
                        });

                        SetAction("Toggle" + name, () =>
                        {
                            Set(name, !Get<bool>(name));
                        });
                    }
                }
                else if (entry.Type == TypeStringObject.TypeEnum.Float)
                {
                    // Parsed with the invariant culture and thousands separators allowed, so
                    // "1,234.5" gives 1234.5; text that fails to parse becomes 0.
                    if (!float.TryParse(entry.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var floatValue))
                    {
                        floatValue = 0;
                    }

                    Set(name, floatValue);
                    if (entry.HasSet)
                    {
                        SetAction<float>("Set" + name, (v) =>
                        {
                            Set(name, v);
                        });
                    }
                }
                else if (entry.Type == TypeStringObject.TypeEnum.Int)
                {
                    // This overload parses with the current culture; text that fails to parse
                    // becomes 0.
                    if (!int.TryParse(entry.Value, out var integer))
                    {
                        integer = 0;
                    }

                    Set(name, integer);
                    if (entry.HasSet)
                    {
                        SetAction<int>("Set" + name, (v) =>
                        {
                            Set(name, v);
                        });
                    }
                }
                else
                {
                    // String entries, and any other type value, store the text unchanged.
                    Set(name, entry.Value);
                    if (entry.HasSet)
                    {
                        SetAction<string>("Set" + name, (v) =>
                        {
                            Set(name, v);
                        });
                    }
                }
            }
        }
    }
}
