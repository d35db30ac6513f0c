/*
 * Binds a PopupModel to views: its state and content model become observables, and a close action
 * asks the popups stack service to move the model to Close.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Popups
{
    [DisallowMultipleComponent]
    public abstract class PopupContentVM : ViewModel<PopupModel>
    {
        private Observable<PopupModel.States> _state;
        private Observable<object> _contentModel;
        private ObservableAction _close;

        protected PopupContentVM()
        {
            // The state starts at NotSet until a model is assigned.
            AddObservable(nameof(_state), ref _state, PopupModel.States.NotSet);
            AddObservable(nameof(_contentModel), ref _contentModel);
            AddObservable(nameof(_close), ref _close);
            // The action is assigned after AddObservable, because the field is created through the
            // ref parameter.
            _close.Value = Close;
        }

        protected override void OnModelChange()
        {
            // This guard skips the copy when no observables exist yet.
            if (_state != null && _contentModel != null)
            {
                _contentModel.Value = Model.ContentModel;
                _state.Value = Model.State;
            }
        }

        private void Close()
        {
            Locator.Get<IPopupsStackService>().SetState(Model, PopupModel.States.Close);
        }
    }
}
