/*
 * An observer that resolves its observable by name from the Observables dictionary it reaches
 * through its base class.
 */
using System;


namespace Framework.Mvvm
{
    [Serializable]
    public class Observer : ObserverBase
    {
        protected override IObservable observable
        {
            get
            {
                // When a name is set but there is no component, returns null and keeps the name.
                if (!_component && !string.IsNullOrEmpty(_observableName))
                {
                    return null;
                }

                if (Observables?.Observables == null || string.IsNullOrEmpty(_observableName))
                {
                    return null;
                }

                if (Observables.Observables.TryGetValue(_observableName, out var value))
                {
                    return value;
                }

                // An unknown name is cleared, so later reads stop at the empty-name check instead
                // of looking the name up again.
                _observableName = string.Empty;

                return null;
            }
        }
    }
}
