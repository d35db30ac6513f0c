/*
 * Fans one bindable action out to a serialized list of ActionObservers, invoking each in array
 * order.
 */
using Framework.Extensions;
using UnityEngine;
using UnityEngine.Events;

namespace Framework.Mvvm
{
    public class ActionToActionsBinder : ObservableBehaviour
    {
        [SerializeField] private ActionObserver[] _actions;
        
        private ObservableAction _action;

        public ActionToActionsBinder()
        {
            AddObservable("_action", ref _action);
        }

        private void Awake()
        {
            // The delegate is assigned in Awake, so invoking the bound action before Awake finds
            // no handler from this component.
            _action.Value = OnAction;
        }

        private void OnAction()
        {
            if (_actions != null && _actions.Length > 0)
            {
                for (int i = 0; i < _actions.Length; i++)
                {
                    _actions[i].Invoke();
                }
            }
        }
    }
}
