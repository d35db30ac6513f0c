/*
 * Test view model with no real model. When located, it subscribes to its _testModel observable and
 * then assigns a new Test_MyModel, so OnTestModelChange logs that change. The _integer, _action
 * and _trigger observables are only registered.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Tests
{
    public class Test_OtherVM : ViewModel<object>
    {
        private Observable<int> _integer;
        private Observable<Test_MyModel> _testModel;
        private ObservableAction _action;
        private ObservableTrigger _trigger;

        public Test_OtherVM()
        {
            AddObservable("_integer", ref _integer);
            AddObservable("_testModel", ref _testModel);
            AddObservable("_action", ref _action);
            AddObservable("_trigger", ref _trigger);
        }

        protected override void LocateServiceModel()
        {
            Debug.Log("Start: " + this);
            // The listener is added before the assignment so the first value is observed.
            _testModel.AddListener(OnTestModelChange);
            _testModel.Value = new Test_MyModel();
        }

        protected override void OnModelChange()
        {
            
        }

        private void OnTestModelChange(Test_MyModel obj)
        {
            Debug.Log("Changed: " + obj);
        }
    }
}
