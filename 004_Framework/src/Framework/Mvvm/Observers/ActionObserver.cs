/*
 * Serializable reference to an observable action plus the argument to pass it. Invoke reads the
 * bound delegate's type to pick the parameter value from the dropdown state or the second
 * observer. It stores that value on the observable before invoking it.
 */
using System;
using Framework.Extensions;
using UnityEngine;

namespace Framework.Mvvm
{
    [Serializable]
    public class ActionObserver
    {
        [Observes(typeof(Action),typeof(Action<Enum>),typeof(Action<bool>),typeof(Action<object>))]
        [SerializeField]
        Observer _action;
        [ObserverDropDown("_action")]
        [SerializeField]
        int _actionState;
        [SerializeField]
        Observer _objectToSend;

        public bool HasAction()
        {
            // Being set is not enough: the bound observable must also currently hold a non-null
            // delegate.
            return IsSet() && _action.GetValue<object>() != null;
        }

        public bool IsSet()
        {
            return _action != null && _action.IsSet();
        }

        public bool HasComponent()
        {
            return _action != null && _action.HasComponent();
        }

        public string GetObservableName()
        {
            return _action.ObservableName;
        }
        

        public void Invoke()
        {
            if (IsSet())
            {
                // A plain non-generic Action takes no parameter, so the branch below is skipped
                // and the action is invoked directly.
                var type = _action.GetValueType();
                if (type.IsGenericType)
                {
                    // For a bool action, dropdown state 1 sends true and any other state sends
                    // false. Because && binds tighter than ||, Action<Enum> always receives
                    // _actionState, while Action<int> receives it only when _objectToSend is not
                    // set. All other generic actions receive the object observer's value, or null
                    // when it is unset.
                    if (type == typeof(Action<bool>))
                    {
                        ((IObservableAction)_action.Observable).ParamValue = _actionState == 1;
                    }
                    else if (type == typeof(Action<Enum>) || type == typeof(Action<int>) && !_objectToSend.IsSet())
                    {
                        ((IObservableAction)_action.Observable).ParamValue = _actionState; 
                    } 
                    else if (_objectToSend.IsSet())
                    {
                        ((IObservableAction)_action.Observable).ParamValue = _objectToSend.GetValue<object>();
                    }
                    else
                    {
                        ((IObservableAction)_action.Observable).ParamValue = null;
                    }
                }

                _action.Invoke();
            }
        }
    }
}
