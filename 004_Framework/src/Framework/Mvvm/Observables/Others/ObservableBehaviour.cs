/*
 * Gives a component a dictionary of observables keyed by name, which observers and binders look
 * up. Observables can be registered explicitly through the AddObservable overloads, found by
 * reflection over fields, or created on demand by the Set, SetList, SetAction and SetTrigger
 * helpers the first time a name is used. Later calls with the same name reuse the stored instance,
 * so its listeners survive value changes. Dispose disposes every stored observable.
 */
using Framework.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Framework.Mvvm
{
    public abstract class ObservableBehaviour : ObservableBehaviourBase, IHasObservables, IDisposable
    {
        public Dictionary<string, IObservable> Observables { get; set; } = new Dictionary<string, IObservable>(1);

        /// <summary>
        /// The ref field is created from the default only if still null, then stored under the
        /// name, replacing any earlier entry with that name; each overload below follows the same
        /// pattern.
        /// </summary>
        public Observable<T> AddObservable<T>(string observableName, ref Observable<T> observable, T defaultValue = default(T))
        {
            if (observable == null)
            {
                observable = new Observable<T>(defaultValue);
            }
            Observables[observableName] = observable;

            return observable;
        }

        public ObservableList<T> AddObservable<T>(string observableName, ref ObservableList<T> observable, IList defaultValue = null)
        {
            if (observable == null)
            {
                observable = new ObservableList<T>(defaultValue);
            }

            Observables[observableName] = observable;

            return observable;
        }

        public ObservableAction<T> AddObservable<T>(string observableName, ref ObservableAction<T> observable)
        {
            if (observable == null)
            {
                observable = new ObservableAction<T>();
            }
            Observables[observableName] = observable;

            return observable;
        }

        public ObservableAction AddObservable(string observableName, ref ObservableAction observable)
        {
            if (observable == null)
            {
                observable = new ObservableAction();
            }
            Observables[observableName] = observable;

            return observable;
        }

        public ObservableTrigger AddObservable(string observableName, ref ObservableTrigger observable)
        {
            if (observable == null)
            {
                observable = new ObservableTrigger();
            }
            Observables[observableName] = observable;

            return observable;
        }

        public void AddObservablesWithReflections()
        {
            // DeclaredOnly limits the scan to fields declared by the runtime class itself, so
            // observable fields inherited from a base class are not registered here. Each null
            // field is filled with a new instance from its parameterless constructor and
            // registered under the field name.
            foreach (var fieldInfo in GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(IObservable).IsAssignableFrom(fieldInfo.FieldType))
                {
                    object observable = fieldInfo.GetValue(this);

                    if (observable == null)
                    {
                        observable = Activator.CreateInstance(fieldInfo.FieldType);
                        fieldInfo.SetValue(this, observable);
                    }

                    Observables[fieldInfo.Name] = observable as IObservable;
                }
            }
        }



        /// <summary>
        /// Sets an action. If the observable doesn't exist it will create one.
        /// </summary>
        // Example: component.SetAction("NextLevel", NextLevel);
        public void SetAction(string observableName, Action a)
        {
            // If the name already holds a different kind of observable, the as cast yields null
            // and the action is not set.
            if (!Observables.TryGetValue(observableName, out IObservable observable))
            {
                observable = new ObservableAction();
                Observables[observableName] = observable;
            }

            (observable as ObservableAction)?.Set(a);
        }

        /// <summary>
        /// Sets an action. If the observable doesn't exist it will create one.
        /// </summary>
        // Example: component.SetAction<int>("SetLife", SetLife);
        public void SetAction<T>(string observableName, Action<T> a)
        {
            if (!Observables.TryGetValue(observableName, out IObservable observable))
            {
                observable = new ObservableAction<T>();
                Observables[observableName] = observable;
            }

            (observable as ObservableAction<T>)?.Set(a);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name and InvalidCastException if the stored
        /// value is not a T.
        /// </summary>
        public T Get<T>(string observableName)
        {
            return (T)Observables[observableName].GetValueObject();
        }

        /// <summary>
        /// Sets an observable. If the observable doesn't exist it will create one.
        /// </summary>
        // Example: component.Set<int>("Level", 1);
        public void Set<T>(string observableName, T? value)
            where T : struct
        {
            // A null value still creates the observable under the name but leaves its value
            // untouched.
            if (!Observables.TryGetValue(observableName, out IObservable observable))
            {
                observable = new Observable<T>();
                Observables[observableName] = observable;
            }

            if (value.HasValue)
            {
                (observable as Observable<T>).Set(value.Value);
            }
        }

        public void Set<T>(string observableName, T value)
        {
            // Setting goes through Value, so an unchanged value sends no notification. If the name
            // already holds an observable of another type, the cast below gives null and the call
            // throws NullReferenceException.
            if (!Observables.TryGetValue(observableName, out IObservable observable))
            {
                observable = new Observable<T>();
                Observables[observableName] = observable;
            }

            (observable as Observable<T>).Set(value);
        }

        public void SetList<T>(string observableName, IList<T> list, bool forceSet = false)
        {
            if (!Observables.TryGetValue(observableName, out IObservable observable))
            {
                observable = new ObservableList<T>();
                Observables[observableName] = observable;
            }

            (observable as ObservableList<T>).Set(list as IList, forceSet);

            // A companion int observable with a Count suffix tracks the length: SetList("Items", a
            // three-item list) also sets "ItemsCount" to 3, and a null list gives 0. forceSet
            // applies to both.
            string keyCount = observableName + "Count";
            if (!Observables.TryGetValue(keyCount, out IObservable countObservable))
            {
                countObservable = new Observable<int>();
                Observables[keyCount] = countObservable;
            }

            (countObservable as Observable<int>).Set(list == null ? 0 : list.Count, forceSet);
        }

        /// <summary>
        /// Sets an observable trigger.
        /// </summary>
        // Example: component.SetTrigger("NextLevel", true);
        public void SetTrigger(string observableName, bool? invoke)
        {
            if (!Observables.TryGetValue(observableName, out IObservable observable))
            {
                observable = new ObservableTrigger();
                Observables[observableName] = observable;
            }

            // A null invoke only makes sure the trigger exists; true fires it and false does
            // nothing.
            if (invoke != null)
            {
                (observable as ObservableTrigger).Invoke(invoke.Value);
            }
        }


        public void Dispose()
        {
            // Null entries are skipped; the dictionary itself is not cleared.
            foreach (var (_, value) in Observables)
            {
                value?.Dispose();
            }
        }
    }
}
