/*
 * Publishes only the Rotated flag of the shared table map model and binds no actions.
 */
using Framework.Mvvm;

namespace Game.Table
{
    public class TableMapVM_Rotated : ViewModelService<TableMapModel, TableMapService>
    {
        protected override void SetObservables()
        {
            Set("Rotated", M?.Rotated);
        }

        protected override void OnServiceInitialized()
        {
        }
    }
}
