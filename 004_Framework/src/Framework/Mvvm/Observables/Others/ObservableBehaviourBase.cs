/*
 * MonoBehaviour base whose AddObservable overloads each create one kind of observable, store it
 * under a name in the IHasObservables dictionary, and hand it back both through the out parameter
 * and as the return value. The subclass must implement IHasObservables and have its Observables
 * dictionary set before any AddObservable call, or the cast or the dictionary write throws.
 */
using System.Collections;
using UnityEngine;

namespace Framework.Mvvm
{
    public abstract class ObservableBehaviourBase : MonoBehaviour
    {
        public Observable<T> AddObservable<T>(string observableName, out Observable<T> observable, T defaultValue = default(T))
        {
            observable = new Observable<T>(defaultValue);
            Register(observableName, observable);

            return observable;
        }

        public ObservableList<T> AddObservable<T>(string observableName, out ObservableList<T> observable, IList defaultValue = null)
        {
            observable = new ObservableList<T>(defaultValue);
            Register(observableName, observable);

            return observable;
        }

        public ObservableAction<T> AddObservable<T>(string observableName, out ObservableAction<T> observable)
        {
            observable = new ObservableAction<T>();
            Register(observableName, observable);

            return observable;
        }

        public ObservableAction AddObservable(string observableName, out ObservableAction observable)
        {
            observable = new ObservableAction();
            Register(observableName, observable);

            return observable;
        }

        public ObservableTrigger AddObservable(string observableName, out ObservableTrigger observable)
        {
            observable = new ObservableTrigger();
            Register(observableName, observable);

            return observable;
        }

        /// <summary>
        /// This is an indexer assignment, so registering a second observable under an existing name
        /// silently replaces the first one.
        /// </summary>
        private void Register(string observableName, IObservable observable)
        {
            ((IHasObservables)this).Observables[observableName] = observable;
        }
    }
}
