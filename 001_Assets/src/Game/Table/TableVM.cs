/*
 * Exposes TableService to the view. It registers the service before the base lookup, offers a
 * GoToLobbyRoom action, and publishes IsSpectator plus a trigger that fires when the model's last
 * change was GO_TO_LOBBY.
 */
using Framework.Mvvm;

namespace Game.Table
{
    public class TableVM : ViewModelService<TableModel, TableService>
    {
        protected override void LocateServiceModel()
        {
            S.Register();

            base.LocateServiceModel();
        }

        protected override void OnServiceInitialized()
        {
            SetAction("GoToLobbyRoom", () => S.GoToLobbyRoom());
        }

        protected override void SetObservables()
        {
            Set("IsSpectator", M?.IsSpectator);
            SetTrigger("GoToLobbyTrigger", M?.GetChangedName() == TableService.GO_TO_LOBBY);
        }
    }
}
