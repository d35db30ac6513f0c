/*
 * View model for the initial loader. It locates IInitialLoaderService, exposes the service's Load
 * as the _load action and takes the service's model. On each model change it copies IsDone,
 * IsError and StepId into its observables.
 */
using Framework.Common;
using Framework.Mvvm;

namespace Framework.Utils
{
    public class InitialLoaderVM : ViewModel<InitialLoaderModel>
    {
        private ObservableAction _load;
        private Observable<bool> _isDone;
        private Observable<bool> _isError;
        private Observable<int> _stepId;

        public InitialLoaderVM()
        {
            AddObservable("_load", ref _load);
            AddObservable("_isDone", ref _isDone, false);
            AddObservable("_isError", ref _isError, false);
            AddObservable("_stepId", ref _stepId, 0);
        }

        protected override void LocateServiceModel()
        {
            var service = Locator.Get<IInitialLoaderService>();
            _load.Value = service.Load;
            // This shares the service's own model instance, the same one the service mutates and
            // raises changes on.
            Model = service.Model;
        }

        protected override void OnModelChange()
        {
            _isDone.Value = Model.IsDone;
            _isError.Value = Model.IsError;
            _stepId.Value = Model.StepId;
        }
    }
}
