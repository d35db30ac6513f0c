/*
 * Holds a single value of type T and notifies listeners when it changes. Assigning through Value
 * notifies only when the new value differs by the default equality comparer, while ForceSet always
 * notifies; both end in Invoke, which calls the enum, typed and object listener chains in that
 * order. Listeners are kept in three delegate fields because AddListener receives an untyped
 * Delegate and sorts it by its runtime type. When T implements IObservableModel, the observable
 * subscribes to the held model's OnChange, so changes inside the model also reach listeners.
 * Observables of plain reference types are entered in ObservableRegistry when a listener is added.
 */
using Framework.Common.Mvvm;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Framework.Mvvm
{
    public class Observable<T> : IObservable, IDisposable
    {
        private Action<T> _listener;

        private Action<object> _listenerObject;

        private Action<System.Enum> _listenerEnum;

        protected T _value;

        public virtual T Value
        {
            get { return _value; }
            set
            {
                // Listeners fire only on a real change: with T = int, setting 5 over 5 does
                // nothing, while setting 6 calls ForceSet.
                if (!EqualityComparer<T>.Default.Equals(value, _value))
                {
                    ForceSet(value);
                }
            }
        }

        public static implicit operator T(Observable<T> observable)
        {
            return observable.Value;
        }

        public void ForceSet(T v)
        {
            // For model types the OnChange subscription must move from the old value to the new
            // one before the old value is overwritten; otherwise the old model would keep
            // triggering this observable.
            if (typeof(IObservableModel).IsAssignableFrom(typeof(T)))
            {
                SetObservableModelListener(_value, v);
            }

            _value = v;
            Invoke();
        }

        void SetObservableModelListener(T currentModel, T newModel)
        {
            {
                if (currentModel is IObservableModel model)
                {
                    model.OnChange -= Invoke;
                }
            }
            {
                if (newModel is IObservableModel model)
                {
                    model.OnChange += Invoke;
                }
            }
        }

        public Observable()
        {
        }

        public Observable(T t)
        {
            _value = t;
        }

        public void AddListener(Action<T> a)
        {
            Delegate listener = a;
            AddListener(listener);
        }

        public void AddListener(Delegate listener)
        {
            // Only reference types other than string and IObservableModel go to the registry, the
            // same filter ObservableRegistry.TryAdd applies, so RaiseChange on a plain class
            // instance can find this observable.
            if (!typeof(T).IsValueType && typeof(T) != typeof(string) && !typeof(IObservableModel).IsAssignableFrom(typeof(T)))
            {
                ObservableRegistry.TryAdd(this);
            }

            if (typeof(T).IsEnum)
            {
                if (listener is Action<System.Enum> enumListener)
                {
                    if (_listenerEnum == null)
                    {
                        _listenerEnum = _ => { };
                    }

                    _listenerEnum += enumListener;
                    // A new enum listener receives the current value at once, boxed as Enum.
                    enumListener(_value as Enum);
                    return;
                }
            }

            // Because delegates are contravariant, an Action<object> also passes this test when T
            // is a reference type; its exact runtime type then routes it to the object chain
            // instead of the typed one. For a value type T an Action<object> fails the test and
            // reaches the error log.
            if (listener is Action<T> typedListener)
            {
                if (typedListener.GetType() == typeof(Action<object>))
                {
                    if (_listenerObject == null)
                    {
                        _listenerObject = _ => { };
                    }
                    _listenerObject += typedListener as Action<object>;
                }
                else
                {
                    if (_listener == null)
                    {
                        _listener = _ => { };
                    }
                    _listener += typedListener;
                }

                // Triggers skip the immediate call, so their listeners run only on an explicit
                // Invoke; other observables call the new listener with the current value right
                // away.
                if (this is ObservableTrigger)
                    return;
                typedListener(_value);
            }
            else
                Debug.LogError("Something went wrong when add a listener!");
        }

        public void RemoveListener(Action<T> a)
        {
            Delegate listener = a;
            RemoveListener(listener);
        }

        public void RemoveListener(Delegate listener)
        {
            if (!typeof(T).IsValueType && typeof(T) != typeof(string) && !typeof(IObservableModel).IsAssignableFrom(typeof(T)))
            {
                ObservableRegistry.Remove(this);
            }

            if (_listenerEnum != null)
            {
                // The as casts yield null for delegates of another kind, and subtracting null
                // leaves a chain unchanged, so a delegate is only removed from the chain matching
                // its type.
                _listenerEnum -= listener as Action<System.Enum>;
            }

            // An Action<object> would also cast to Action<T> through contravariance, so it is kept
            // away from the typed chain it was never added to.
            if (_listener != null && listener.GetType() != typeof(Action<object>))
            {
                _listener -= listener as Action<T>;
            }

            if (_listenerObject != null)
            {
                _listenerObject -= listener as Action<object>;
            }
        }


        public virtual void Invoke()
        {
            if (_listenerEnum != null)
            {
                _listenerEnum.Invoke(_value as Enum);
            }

            if (_listener != null)
            {
                _listener.Invoke(_value);
            }

            if (_listenerObject != null)
            {
                _listenerObject.Invoke(_value);
            }
        }

        /// <summary>
        /// Calls Invoke only when b is true; false does nothing.
        /// </summary>
        public void Invoke(bool b)
        {
            if (b)
            {
                Invoke();
            }
        }

        public object GetValueObject()
        {
            return _value;
        }


        /// <summary>
        /// Goes through Value, so the equality check applies; null becomes default(T), and an
        /// object of another type throws InvalidCastException from the cast.
        /// </summary>
        public void SetValueObject(object obj)
        {
            if (obj != null)
            {
                Value = (T)obj;
            }
            else
            {
                Value = default;
            }

        }

        public T GetValue()
        {
            return _value;
        }


        public Observable<T> Set(T obj)
        {
            Value = obj;

            return this;
        }


        /// <summary>
        /// With forceSet true the listeners are notified even when the value is unchanged.
        /// </summary>
        public Observable<T> Set(T obj, bool forceSet)
        {
            if (forceSet)
            {
                ForceSet(obj);
            }
            else
            {
                Value = obj;
            }


            return this;
        }

        public virtual Type GetValueType()
        {
            return typeof(T);
        }

        /// <summary>
        /// Releases the model subscription and drops every listener chain; the current value is
        /// kept.
        /// </summary>
        public void Dispose()
        {
            if (_value is IObservableModel model)
            {
                model.OnChange -= Invoke;
            }

            _listenerEnum = null;
            _listener = null;
            _listenerObject = null;
        }
    }
}
