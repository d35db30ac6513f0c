/*
 * Binds the load-counter model to the view. The SetDone action calls the service, and the
 * observables mirror TimesLoaded and Done, passing null while no model is set.
 */
using Framework.Mvvm;
using Framework.Data;

namespace Framework.Utils
{
    public class GameLoadsCounterVM : ViewModelService<GameLoadsCounterModel, GameLoadsCounterService>
    {
        protected override void OnServiceInitialized()
        {
            SetAction("SetDone", () => S.SetDone());
        }

        protected override void SetObservables()
        {
            Set("TimesLoaded", M?.TimesLoaded);
            Set("Done", M?.Done);
        }
    }
}
