/*
 * Binds a localizable string to states. When a state's properties are applied, the string they
 * carry is pushed into an observable that other code can find by name.
 */
using System.Collections.Generic;
using UnityEngine;
using Framework.Text;

namespace Framework.Mvvm
{
    public class LocalizableStringStatesBinder : StatesBinder<LocalizableStringStatesBinder.Properties>, IHasObservables
    {
        private Observable<LocalizableString> _localizableString = null;

        public Dictionary<string, IObservable> Observables { get; set; }


        public LocalizableStringStatesBinder()
        {
            // The field starts as null, so this call creates the observable and registers it under
            // the field's own name.
            this.AddObservable("_localizableString", ref _localizableString);
        }

        protected override void OnProperties(Properties properties)
        {
            _localizableString.Value = properties.LocalizableString;
        }

        [System.Serializable]
        new public class Properties : StatesBinderBase.PropertiesBase
        {
            [SerializeField, StatesBinderBase.Required]
            public LocalizableString LocalizableString;
        }
    }
}
