/*
 * Asks for a match password before joining. The typed text is compared with the expected password
 * held in the model. A match fires the success trigger and joins the room with the model's id,
 * name and password; a mismatch fires only the failure trigger.
 */
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Languages;
using Game.Lobby;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Popups
{
    public class MatchPasswordPopup : ViewModel<MatchPasswordModel>
    {
        private ObservableAction _continue;
        private Observable<string> _password;
        private ObservableTrigger _wrongPasswordTrigger;
        private ObservableTrigger _correctPasswordTrigger;

        public MatchPasswordPopup()
        {
            AddObservable("_continue", ref _continue).Value = Continue;
            AddObservable("_password", ref _password);
            AddObservable("_wrongPasswordTrigger", ref _wrongPasswordTrigger);
            AddObservable("_correctPasswordTrigger", ref _correctPasswordTrigger);
        }

        private void Continue()
        {
            if (Model.Password == _password.Value)
            {
                _correctPasswordTrigger.Invoke();
                Connect();
            }
            else
            {
                _wrongPasswordTrigger.Invoke();
            }
        }

        private void Connect()
        {
            // The model's password is sent, and at this point it equals the typed one.
            PlayerIOHelper.JoinRoom(Model.RoomId, Model.RoomName, Model.Password, OnJoined);
        }

        private void OnJoined(bool success)
        {
            // A failed join does nothing here.
            if (success)
            {
                Locator.Get<LobbyService>().GoToTable();
            }
        }

    }
}
