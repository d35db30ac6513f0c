/*
 * Serializable link from a Unity component to one named observable it exposes; derived classes
 * resolve the observable itself. It reads the value in the type the caller asks for and holds at
 * most one listener, which RemoveListener or Dispose detach again.
 */
using System;
using System.Collections;
using UnityEngine;


namespace Framework.Mvvm
{
    [Serializable]
    public abstract class ObserverBase : IDisposable
    {
        [SerializeField]
        protected MonoBehaviour _component;
        [SerializeField]
        protected string _observableName;

        protected IHasObservables Observables => _component as IHasObservables;


        private Delegate _listener;

        public string ObservableName => _observableName;
        public MonoBehaviour Component => _component;
        public IObservable Observable => observable;
        protected abstract IObservable observable { get; }

        public Type PreferredObservedType { get; set; }

        /// <summary>
        /// A null observable or value gives default(T). Actions, observables of another generic
        /// type, Observable&lt;object&gt; and enum-valued ones are read through GetValueObject and
        /// cast, so a mismatched T throws InvalidCastException; only an exact Observable&lt;T&gt;
        /// is read directly.
        /// </summary>
        public T GetValue<T>()
        {


            if (Observable == null || Observable.GetValueObject() == null)
                return default(T);

            if (Observable is IObservableAction)
            {
                return (T)Observable.GetValueObject();
            }
            else if (!(Observable is Observable<T>) || Observable is Observable<object> || Observable.GetValueType().IsEnum)
            {
                return (T)Observable.GetValueObject();
            }
            else
            {
                return (Observable as Observable<T>).GetValue();
            }
        }

        public IList GetValueList<T>()
        {
            // Returns null when there is no observable or no value; otherwise the observable is
            // read as ObservableList<T>.
            return Observable?.GetValueObject() != null ? (Observable as ObservableList<T>).GetValue() : default;
        }

        public Type GetValueType()
        {
            return Observable?.GetValueType();
        }

        public bool IsSet()
        {
            return HasComponent() && Observable != null;
        }

        public bool HasComponent()
        {
            // Uses Unity's object-to-bool conversion, so a destroyed component counts as missing.
            return _component;
        }

        public bool ListenerIsSet()
        {
            return IsSet() && _listener != null;
        }

        public void AddListener<T>(Action<T> listener)
        {
            // A second listener is ignored until the first is removed, as is one whose T cannot
            // take the observable's value type; for example AddListener<int> on a string
            // observable does nothing.
            if (Observable == null || _listener != null || !typeof(T).IsAssignableFrom(GetValueType()))
            {
                return;
            }

            _listener = listener;
            Observable.AddListener(_listener);
        }

        public void RemoveListener()
        {
            if (Observable == null || _listener == null)
            {
                return;
            }

            Observable.RemoveListener(_listener);
            _listener = null;
        }

        public void Invoke()
        {
            if (IsSet())
            {
                Observable.Invoke();
            }
        }

        public void Dispose()
        {
            RemoveListener();
        }
    }
}
