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
            foreach (var keyValuePair in values)
            {
                var name = keyValuePair.Name;
                if (string.IsNullOrEmpty(name))
                    continue;

                if (keyValuePair.Type == TypeStringObject.TypeEnum.Bool)
                {
                    Set(name, bool.TrueString.Equals(keyValuePair.Value, StringComparison.OrdinalIgnoreCase));
                    if (keyValuePair.HasSet)
                    {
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
                else if (keyValuePair.Type == TypeStringObject.TypeEnum.Float)
                {
                    if (!float.TryParse(keyValuePair.Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var integer))
                    {
                        integer = 0;
                    }

                    Set(name, integer);
                    if (keyValuePair.HasSet)
                    {
                        SetAction<float>("Set" + name, (v) =>
                        {
                            Set(name, v);
                        });
                    }
                }
                else if (keyValuePair.Type == TypeStringObject.TypeEnum.Int)
                {
                    if (!int.TryParse(keyValuePair.Value, out var integer))
                    {
                        integer = 0;
                    }

                    Set(name, integer);
                    if (keyValuePair.HasSet)
                    {
                        SetAction<int>("Set" + name, (v) =>
                        {
                            Set(name, v);
                        });
                    }
                }
                else
                {
                    Set(name, keyValuePair.Value);
                    if (keyValuePair.HasSet)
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
