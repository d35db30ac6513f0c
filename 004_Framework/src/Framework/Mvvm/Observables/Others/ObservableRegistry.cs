/*
 * Indexes observables by the type of value they hold, so code holding a plain model object can
 * make every observable that holds that same instance notify its listeners. Observables join
 * through TryAdd and leave through Remove; RaiseChange is an extension method usable on any class
 * instance.
 */
using Framework.Common.Mvvm;
using Framework.Extensions;
using System;
using System.Collections.Generic;


namespace Framework.Mvvm
{
    public static class ObservableRegistry
    {
        static Dictionary<Type, List<IObservable>> _observablesByType = new Dictionary<Type, List<IObservable>>();


        public static void TryAdd(IObservable o)
        {
            var type = o.GetValueType();
            if (!type.IsValueType && type != typeof(string) && !typeof(IObservableModel).IsAssignableFrom(type))
            {
                if (!_observablesByType.ContainsKey(type))
                {
                    _observablesByType[type] = new List<IObservable>();
                }
                _observablesByType[type].AddUnique(o);
            }
        }

        public static void Remove(IObservable o)
        {
            var type = o.GetValueType();
            if (_observablesByType.ContainsKey(type))
            {
                _observablesByType[type].Remove(o);
            }
        }

        public static void RaiseChange<T>(this T model, Type type = null)
            where T : class
        {
            // The type argument lets the caller pick the registry key when the variable's static
            // type differs from the type the observable was registered under, such as a base-class
            // variable holding a derived model.
            if (type == null)
            {
                type = typeof(T);
            }

            if (_observablesByType.ContainsKey(type) && _observablesByType[type].Count > 0)
            {
                foreach (var observable in _observablesByType[type])
                {
                    // Matches by reference, not by equality, so only observables holding this
                    // exact instance fire.
                    if (model == observable.GetValueObject())
                    {
                        observable.Invoke();
                    }
                }
            }
            else
            {
                // With no registered observables for the type, a model implementing
                // IObservableModel raises its own change event instead.
                if (model is IObservableModel om)
                {
                    om.RaiseChange();
                }
            }
        }
    }
}
