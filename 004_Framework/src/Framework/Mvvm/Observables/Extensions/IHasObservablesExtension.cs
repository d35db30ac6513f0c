/*
 * Registers named observables on an IHasObservables component and creates each one on demand.
 * Every AddObservable overload takes the caller's backing field by ref and fills it with a new
 * instance when it is null. It then stores the field in the component's Observables dictionary
 * under the given name and returns it. One call therefore both initialises the field and makes it
 * findable by name. The dictionary itself is created lazily on the first registration.
 */
using System.Collections.Generic;


namespace Framework.Mvvm
{
    public static class IHasObservablesExtension
    {
        /// <summary>
        /// The dictionary is created with capacity 1 on first use. The indexer overwrites any
        /// existing entry, so registering the same name twice keeps only the last observable.
        /// </summary>
        private static void AddObservableToDictionary(this IHasObservables component, string observableName, IObservable observable)
        {
            if (component.Observables == null)
            {
                component.Observables = new Dictionary<string, IObservable>(1);
            }
            component.Observables[observableName] = observable;
        }

        // Example: component.AddObservable<int>("Life", ref _life);
        public static Observable<T> AddObservable<T>(this IHasObservables component, string observableName, ref Observable<T> observable)
        {
            // An already assigned field is kept and only registered, so a caller can pass in a
            // preconfigured instance.
            if (observable == null)
            {
                observable = new Observable<T>();
            }
            component.AddObservableToDictionary(observableName, observable);

            return observable;
        }

        public static ObservableList<T> AddObservable<T>(this IHasObservables component, string observableName, ref ObservableList<T> observable)
        {
            if (observable == null)
            {
                observable = new ObservableList<T>();
            }

            component.AddObservableToDictionary(observableName, observable);

            return observable;
        }

        public static ObservableAction<T> AddObservable<T>(this IHasObservables component, string observableName, ref ObservableAction<T> observable)
        {
            if (observable == null)
            {
                observable = new ObservableAction<T>();
            }
            component.AddObservableToDictionary(observableName, observable);

            return observable;
        }

        public static ObservableAction AddObservable(this IHasObservables component, string observableName, ref ObservableAction  observable)
        {
            if (observable == null)
            {
                observable = new ObservableAction();
            }
            component.AddObservableToDictionary(observableName, observable);

            return observable;
        }

        public static ObservableTrigger AddObservable(this IHasObservables component, string observableName, ref ObservableTrigger observable)
        {
            if (observable == null)
            {
                observable = new ObservableTrigger();
            }
            component.AddObservableToDictionary(observableName, observable);

            return observable;
        }


    }
}
