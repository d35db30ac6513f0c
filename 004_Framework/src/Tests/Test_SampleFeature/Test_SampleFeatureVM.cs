/*
 * Sample view model that takes the model and the IncrementInt action from the located
 * Test_SampleFeatureService. On each model change it copies MyBool, MyInt and MyEnum into its
 * observables.
 */
using Framework.Common;
using Framework.Mvvm;

namespace Tests.Test_SampleFeature
{
    public class Test_SampleFeatureVM : ViewModel<Test_SampleFeatureModel>
    {
        private Observable<bool> _myBool;
        private Observable<int> _myInt;
        private Observable<Test_SampleFeatureModel.MyTestEnum> _myEnum;
        private ObservableAction _incrementInt;

        public Test_SampleFeatureVM()
        {
            AddObservable("_myBool", ref _myBool, false);
            // These defaults match a fresh model (false, 0 and None) until the first change
            // arrives.
            AddObservable("_myInt", ref _myInt, 0);
            AddObservable("_myEnum", ref _myEnum, Test_SampleFeatureModel.MyTestEnum.None);
            AddObservable("_incrementInt", ref _incrementInt);
        }
        
        
        protected override void LocateServiceModel()
        {
            Model = Locator.Get<Test_SampleFeatureService>().Model;
            // Binding the service's method means that invoking the action increments the shared
            // model and raises its change.
            _incrementInt.Value = Locator.Get<Test_SampleFeatureService>().IncrementInt;
        }

        protected override void OnModelChange()
        {
            _myBool.Value = Model.MyBool;
            _myInt.Value = Model.MyInt;
            _myEnum.Value = Model.MyEnum;
        }
    }

}
