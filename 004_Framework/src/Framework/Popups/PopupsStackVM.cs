/*
 * Binds to the stack service's model and exposes the ready flag, the popups list and a close-top
 * action. Observables are refreshed on every model change.
 */
using Framework.Common;
using Framework.Mvvm;

namespace Framework.Popups
{
    /// <summary>
    /// ViewModel for PopupsStackService.
    /// Allows Changing the state of the top Popup and accessing the popups stack.
    /// </summary>
    public class PopupsStackVM : ViewModel<PopupsStackModel>
    {
        private Observable<bool> _isAnyPopupReady;
        private ObservableList<PopupModel> _popups;
        private ObservableAction _tryCloseLastPopup;

        public PopupsStackVM()
        {
            AddObservable(nameof(_isAnyPopupReady), out _isAnyPopupReady);
            AddObservable(nameof(_popups), out _popups);
            AddObservable(nameof(_tryCloseLastPopup), out _tryCloseLastPopup);
        }

        protected override void LocateServiceModel()
        {
            // The close action is bound to the service method before the model is assigned.
            _tryCloseLastPopup.Value = Locator.Get<IPopupsStackService>().TryCloseLastPopup;
            Model = Locator.Get<IPopupsStackService>().Model;
        }

        protected override void OnModelChange()
        {
            _isAnyPopupReady.Value = Model.IsAnyPopupReady;
            // The same list instance is assigned each time, because the service edits it in place.
            _popups.Value = Model.Popups;
            // The service raises the Popups name after adding or removing entries. An explicit
            // Invoke then notifies list bindings of those in-place edits.
            if (Model.GetChangedName() == nameof(PopupsStackModel.Popups))
                _popups.Invoke();
        }
    }
}
