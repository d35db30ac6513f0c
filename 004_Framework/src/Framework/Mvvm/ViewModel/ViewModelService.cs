/*
 * View model that gets its model from a service located through Locator, registering the service
 * type on first access if it is absent. During Start the model is copied from the service when the
 * service implements IModelService<Mo>.
 */
using Framework.Common;


namespace Framework.Mvvm
{
    public abstract class ViewModelService<Mo, Se> : ViewModel<Mo>
        where Mo : new()
        where Se : class
    {
        protected abstract void OnServiceInitialized();

        protected static Se S
        {
            get
            {
                if (!Locator.Exists<Se>())
                {
                    Locator.Register<Se>(typeof(Se), false);
                }

                return Locator.Get<Se>();
            }
        }



        protected ViewModelService()
        {
            // Runs after the base constructor has already called SetObservables.
            OnServiceInitialized();
        }

        protected override void LocateServiceModel()
        {
            if (S is IModelService<Mo> modelService)
            {
                Model = modelService.Model;
            }
        }
    }
}
