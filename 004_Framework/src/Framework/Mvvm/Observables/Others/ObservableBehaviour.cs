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
            foreach (var fieldInfo in GetType().GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (typeof(IObservable).IsAssignableFrom(fieldInfo.FieldType))
                {
                    object vobservable = fieldInfo.GetValue(this);

                    if (vobservable == null)
                    {
                        vobservable = Activator.CreateInstance(fieldInfo.FieldType);
                        fieldInfo.SetValue(this, vobservable);
                    }

                    Observables[fieldInfo.Name] = vobservable as IObservable;
                }
            }
        }



        /// <summary>
        /// Sets an action. If the observable doesn't exist it will create one.
        /// </summary>
        // Example: component.SetAction("NextLevel", NextLevel);
        public void SetAction(string n, Action a)
        {
            if (!Observables.TryGetValue(n, out IObservable temp))
            {
                temp = new ObservableAction();
                Observables[n] = temp;
            }

            (temp as ObservableAction)?.Set(a);
        }

        /// <summary>
        /// Sets an action. If the observable doesn't exist it will create one.
        /// </summary>
        // Example: component.SetAction<int>("SetLife", SetLife);
        public void SetAction<T>(string n, Action<T> a)
        {
            if (!Observables.TryGetValue(n, out IObservable temp))
            {
                temp = new ObservableAction<T>();
                Observables[n] = temp;
            }

            (temp as ObservableAction<T>)?.Set(a);
        }

        public T Get<T>(string s)
        {
            return (T)Observables[s].GetValueObject();
        }

        /// <summary>
        /// Sets an observable. If the observable doesn't exist it will create one.
        /// </summary>
        // Example: component.Set<int>("Level", 1);
        public void Set<T>(string n, T? v)
            where T : struct
        {
            if (!Observables.TryGetValue(n, out IObservable temp))
            {
                temp = new Observable<T>();
                Observables[n] = temp;
            }

            if (v.HasValue)
            {
                (temp as Observable<T>).Set(v.Value);
            }
        }

        public void Set<T>(string n, T v)
        {
            if (!Observables.TryGetValue(n, out IObservable temp))
            {
                temp = new Observable<T>();
                Observables[n] = temp;
            }

            (temp as Observable<T>).Set(v);
        }

        public void SetList<T>(string n, IList<T> l, bool forceSet = false)
        {
            if (!Observables.TryGetValue(n, out IObservable temp))
            {
                temp = new ObservableList<T>();
                Observables[n] = temp;
            }

            (temp as ObservableList<T>).Set(l as IList, forceSet);

            string keyCount = n + "Count";
            if (!Observables.TryGetValue(keyCount, out IObservable temp2))
            {
                temp2 = new Observable<int>();
                Observables[keyCount] = temp2;
            }

            (temp2 as Observable<int>).Set(l == null ? 0 : l.Count, forceSet);
        }

        /// <summary>
        /// Sets an observable trigger.
        /// </summary>
        // Example: component.SetTrigger("NextLevel", true);
        public void SetTrigger(string n, bool? invoke)
        {
            if (!Observables.TryGetValue(n, out IObservable temp))
            {
                temp = new ObservableTrigger();
                Observables[n] = temp;
            }

            if (invoke != null)
            {
                (temp as ObservableTrigger).Invoke(invoke.Value);
            }
        }


        public void Dispose()
        {
            foreach (var (_, value) in Observables)
            {
                value?.Dispose();
            }
        }
    }
}
