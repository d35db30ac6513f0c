/*
 * Creates a multiplayer match from a name and an optional password. Toggling the password row
 * animates the hosting popup's height through a tweener driven by the ticker. Create joins a room
 * by name and shows a spinner until the join callback either moves to the table or shows an error.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups.Message;
using Framework.Tweens;
using Framework.Ticker;
using Game.Lobby;
using Game.Popups;
using Game.Server;
using Game.Languages;
using Game.Multiplayer;
using UnityEngine;
using Framework.Popups;

namespace Game.Popups
{
    public class MatchNameCreatorVM : ObservableBehaviour
    {
        /// <summary>
        /// Observer of the hosting popup's PopupModel; OnSizeChange rewrites its Height.
        /// </summary>
        [SerializeField, Observes(typeof(PopupModel))] private Observer _popupModel;
        private Observable<bool> _hasPassword;
        private Observable<string> _name;
        private Observable<string> _password;
        private ObservableAction _togglePassword;
        private ObservableAction _create;
        private TweenerManager _passwordTweener;

        public MatchNameCreatorVM()
        {
            AddObservable("_hasPassword", ref _hasPassword);
            AddObservable("_name", ref _name);
            AddObservable("_password", ref _password);
            AddObservable("_togglePassword", ref _togglePassword).Value = TogglePassword;
            AddObservable("_create", ref _create).Value = Create;
        }

        private void Start()
        {
            // The default match name is the localized play-field word.
            _name.Value = Words.playField.Localize();
        }
        
        private void TogglePassword()
        {
            _hasPassword.Value = !_hasPassword.Value;
            if (!_hasPassword.Value)
            {
                // The password is cleared when the row is hidden, so showing the row again starts
                // empty.
                _password.Value = "";
            }
            // The tweener is built and registered with the ticker once, on the first toggle, and
            // reused after that; OnDestroy unregisters it.
            if (_passwordTweener == null)
            {
                _passwordTweener = new TweenerManager().SetEquation(TweenEquation.EquationEnum.QuadEaseOut);
                TickerController.AddUpdateable(_passwordTweener);
            }
            _passwordTweener.Tween(0.2f, 0).SetUpdateDelegate(OnSizeChange, true);
        }

        private void OnSizeChange()
        {
            PopupModel popupModel = _popupModel.GetValue<PopupModel>();
            float reducedHeight;
            // With Percentage p, a shown password gives a height of 380 - 130(1 - p) and a hidden
            // one 380 - 130p. At p = 1 the popup is 380 tall with the password row and 250
            // without, and at p = 0.5 both give 315.
            if (_hasPassword)
            {
                reducedHeight = 130 * (1 - _passwordTweener.Percentage);
            }
            else
            {
                reducedHeight = 130 * _passwordTweener.Percentage;
            }
            popupModel.Height = 380 - reducedHeight;
            popupModel.RaiseChange();
        }

        private void Create()
        {
            if (!string.IsNullOrEmpty(_name.Value))
            {
                // No room id is passed, only the name, and the password is sent only while the row
                // is shown. The returned callback goes to the loading spinner service.
                AsyncSuccessCallback asyncSuccessCallback = PlayerIOHelper.JoinRoom(null, _name.Value, _hasPassword.Value ? _password.Value : "", OnJoin);
                Locator.Get<LoadingSpinnerService>().Add(asyncSuccessCallback);
            }
            else
            {
                MessagePromptModel messagePromptModel = new MessagePromptModel(Words.error, Words.pleaseEnterAName);
                Locator.Get<MessagePromptDeliveryService>().Deliver(messagePromptModel);
            }
        }
        
        private void OnJoin(bool success)
        {
            if (success)
            {
                Locator.Get<LobbyService>().GoToTable();
            }
            else
            {
                MessagePromptModel messagePromptModel = new MessagePromptModel(Words.error, Words.MULTIPLAYER_ERROR_JOIN);
                Locator.Get<MessagePromptDeliveryService>().Deliver(messagePromptModel);
            }
        }

        private void OnDestroy()
        {
            TickerController.RemoveUpdateable(_passwordTweener);
        }
    }
}
