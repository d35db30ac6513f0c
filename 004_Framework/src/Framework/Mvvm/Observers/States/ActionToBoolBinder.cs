/*
 * Turns a bindable bool action into a bool observable: each call stores its argument as the new
 * value, which starts false.
 */
using Framework.Common;
using Framework.Display;
using UnityEngine;

namespace Framework.Mvvm
{
    public class ActionToBoolBinder : ObservableBehaviour
    {
        private ObservableAction<bool> _actionBool;
        private Observable<bool> _bool;
        
        public ActionToBoolBinder()
        {
            AddObservable("_actionBool", ref _actionBool);
            AddObservable("_bool", ref _bool, false);
        }

        private void Awake()
        {
            _actionBool.Value = OnActionBool;
        }

        private void OnActionBool(bool b)
        {
            _bool.Value = b;
        }
    }
}
