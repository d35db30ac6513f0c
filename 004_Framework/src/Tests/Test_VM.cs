/*
 * Test view model that registers an enum, a bool and three typed actions. When located, it logs
 * itself and sets the model-typed action to OnTestModelChange, so invoking that action with a
 * Test_MyModel logs the model. The bool and enum actions have no handlers assigned.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Tests
{
    public class Test_VM : ViewModel<object>
    {
        /// <summary>
        /// Private enum used only as the type of _enum and _actionEnum, with None as the default.
        /// </summary>
        private enum TestEnum {None, One, Two, Three, Four, Five}

        private Observable<TestEnum> _enum;
        private Observable<bool> _bool;
        private ObservableAction<bool> _actionBool;
        private ObservableAction<TestEnum> _actionEnum;
        private ObservableAction<Test_MyModel> _actionModel;

        public Test_VM()
        {
            AddObservable("_enum", ref _enum, TestEnum.None);
            AddObservable("_bool", ref _bool, false);
            AddObservable("_actionBool", ref _actionBool);
            AddObservable("_actionEnum", ref _actionEnum);
            AddObservable("_actionModel", ref _actionModel);
        }

        protected override void LocateServiceModel()
        {
            Debug.Log("Start: " + this);
            _actionModel.Value = OnTestModelChange;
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
