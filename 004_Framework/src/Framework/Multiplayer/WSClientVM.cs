/*
 * Base view model that takes the WSClientService and its model from the locator, and copies the
 * connection status and message list into observables on every model change.
 */
using Framework.Common;
using Framework.Mvvm;

namespace Framework.Multiplayer
{
    public class WSClientVM : ViewModel<WSClientModel>
    {
        private Observable<WSClientModel.ConnectionStatuses> _connectionStatus;
        private ObservableList<string> _messages;
        
        protected WSClientService _service;

        protected WSClientVM()
        {
            // Status reads None until the first model change copies the real value.
            AddObservable(nameof(_connectionStatus), out _connectionStatus, WSClientModel.ConnectionStatuses.None);
            AddObservable(nameof(_messages), out _messages);
        }

        protected override void LocateServiceModel()
        {
            // Subclasses send through this service instance, and its model becomes this view
            // model's model.
            _service = Locator.Get<WSClientService>();
            Model = _service.Model;
        }

        protected override void OnModelChange()
        {
            _connectionStatus.Value = Model.ConnectionStatus;
            _messages.Value = Model.Messages;
        }
    }
}
