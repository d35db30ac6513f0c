/*
 * SetDone reads the persisted load count, adds one, publishes it on the model and saves it back.
 * It then registers the count with StateRulerService under TIMES_LOADED. On a first run the
 * missing key reads as 0, so 0 + 1 = 1 is stored.
 */
using Framework.Common;
using Framework.Mvvm;
using Framework.Data;
using Framework.Events;

namespace Framework.Utils
{
    public class GameLoadsCounterService : ModelService<GameLoadsCounterModel>
    {
        private const string TIMES_LOADED = "TIMES_LOADED";

        public void SetDone()
        {
            Model.TimesLoaded = PlayerPrefsProxy.GetInt(TIMES_LOADED, 0) + 1;
            Model.Done = true;
            Model.RaiseChange();
            
            PlayerPrefsProxy.SetInt(TIMES_LOADED, Model.TimesLoaded);
            Locator.Get<StateRulerService>().AddEvaluation(TIMES_LOADED, () => Model.TimesLoaded);
        }
    }
}
