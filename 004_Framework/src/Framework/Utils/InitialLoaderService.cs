/*
 * Drives the initial load. Load requests the asset manifest, and the callback marks the model done
 * on success or errored otherwise, raising a change each time for bound view models. Subclasses
 * can override Load, the callback and SetIsDone to insert extra steps, reporting progress through
 * SetStepId.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;

namespace Framework.Utils
{
    public class InitialLoaderService : IInitialLoaderService
    {
        public InitialLoaderModel Model { get; set; }
        
        public InitialLoaderService()
        {
            Model = new InitialLoaderModel();
        }
        
        public virtual void Load()
        {
            LoadManifest();
        }

        protected void LoadManifest()
        {
            Locator.Get<IAssetService>().LoadManifest(OnAssetManifestLoaded);
        }

        protected virtual void OnAssetManifestLoaded(bool success)
        {
            if (success)
            {
                SetIsDone();
                return;
            }
            SetIsError();
        }

        protected virtual void SetIsDone()
        {
            Model.IsDone = true;
            Model.RaiseChange();
        }

        protected void SetStepId(int stepId)
        {
            Model.StepId = stepId;
            Model.RaiseChange();
        }


        public void SetIsError()
        {
            // IsDone is cleared so that an error replaces any earlier done state.
            Model.IsDone = false;
            Model.IsError = true;
            Model.RaiseChange();
        }
        
        
    }
}
