/*
 * Acts as a boolean state source: selecting any case sets the _state observable to true and fires
 * _trigger, while having no case sets _state to false without firing anything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Framework.Mvvm
{
    public class AndOrLogicalStatesBinder : StatesBinder<StatesBinderBase.PropertiesBase>, IHasObservables
    {
        #region Observables

        public Dictionary<string, IObservable> Observables { get; set; }

        private Observable<bool> _state;

        private ObservableTrigger _trigger;

        #endregion



        protected AndOrLogicalStatesBinder()
        {
			this.AddObservable(nameof(_state), ref _state);
			this.AddObservable(nameof(_trigger), ref _trigger);
		}


        protected override void OnProperties(PropertiesBase properties)
        {
            // The value is set before the trigger fires, so listeners of _trigger already read
            // true.
            _state.Value = true;
            _trigger.Invoke();
        }


        protected override void OnPropertiesNull()
        {
            _state.Value = false;
        }
    }
}
