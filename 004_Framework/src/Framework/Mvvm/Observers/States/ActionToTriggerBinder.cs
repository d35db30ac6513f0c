/*
 * Bridges a bindable action to a trigger, so invoking the action fires the trigger once per call
 * after Awake.
 */
using Framework.Common;
using Framework.Display;
using UnityEngine;

namespace Framework.Mvvm
{
    public class ActionToTriggerBinder : ObservableBehaviour
    {
        private ObservableAction _action;
        private ObservableTrigger _trigger;
        
        public ActionToTriggerBinder()
        {
            AddObservable("_action", ref _action);
            AddObservable("_trigger", ref _trigger);
        }

        private void Awake()
        {
            _action.Value = _trigger.Invoke;
        }
    }
}
