/*
 * View model for one popup in the stack. On every model change it copies size, title, close flag,
 * state and hidden flag from its PopupModel into observables. State requests from the view go to
 * IPopupsStackService, which decides visibility and removal. Code in the same assembly can reach
 * the serialized container transform.
 */
using Framework.Common;
using Framework.Mvvm;
using Framework.Text;
using UnityEngine;

namespace Framework.Popups
{
    /// <summary>
    /// Handles passing Popup model to the Popup individual instances
    /// Decides when they should be destroyed and removed from the model
    /// </summary>
    public class PopupVM : ViewModel<PopupModel>
    {
        private Observable<bool> _disableDefaultClose;
        private Observable<bool> _hasTitle;
        private Observable<bool> _hidden;
        private Observable<LocalizableString> _title;
        private Observable<PopupModel.States> _state;
        private Observable<float> _width;
        private Observable<float> _height;
        private ObservableAction<PopupModel.States> _setState;
        
        [SerializeField]
        private Transform _container;

        public PopupVM()
        {
            AddObservable(nameof(_disableDefaultClose), out _disableDefaultClose);
            AddObservable(nameof(_hasTitle), out _hasTitle);
            AddObservable(nameof(_hidden), out _hidden);
            AddObservable(nameof(_title), out _title);
            AddObservable(nameof(_state), out _state);
            AddObservable(nameof(_width), out _width);
            AddObservable(nameof(_height), out _height);
            AddObservable(nameof(_setState), out _setState);
            _setState.Value = SetState;
        }

        /// <summary>
        /// Routed through the stack service, so Disposed popups are removed and the hidden flags of
        /// the other popups are recomputed.
        /// </summary>
        private void SetState(PopupModel.States state)
        {
            Locator.Get<IPopupsStackService>().SetState(Model, state);
        }

        protected override void OnModelChange()
        {
            _width.Value = Model.Width;
            _height.Value = Model.Height;
            // True when Title exists and has either a key or a default. A Title with an empty key
            // and default "Hi" gives true; a null Title gives false.
            _hasTitle.Value = Model.Title != null && (!string.IsNullOrEmpty(Model.Title.LocalizationKey) ||
                                                      !string.IsNullOrEmpty(Model.Title.DefaultString));
            _title.Value = Model.Title;
            _disableDefaultClose.Value = Model.DisableDefaultClose;
            _state.Value = Model.State;
            _hidden.Value = Model.Hidden;
        }

        internal Transform GetContainer()
        {
            return _container;
        }
    }
}
