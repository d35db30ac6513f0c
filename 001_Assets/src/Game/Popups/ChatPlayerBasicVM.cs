/*
 * Backs the chat popup for one player. OnModelChange copies the player's name, id, spectator flag
 * and mute state into bindable observables, along with whether the local user is a spectator. The
 * actions either send the multiplayer server a command naming this player (grant play permission,
 * kick, private message) or flip the player's entry in the chat service's shared muted list, which
 * OnModelChange reads back the next time the popup is bound.
 */
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Mvvm;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Chat;
using Game.Common.Data;
using Game.Data;
using Game.Multiplayer;
using UnityEngine;

namespace Game.Popups
{
    public class ChatPlayerBasicVM : ViewModel<PlayerBasicData>
    {
        /// <summary>
        /// Reflects the local user's own spectator flag, not the shown player's.
        /// </summary>
        private Observable<bool> _isSelfSpectator;
        private Observable<bool> _isUserSpectator;
        private Observable<string> _message;
        private Observable<string> _username;
        private Observable<int> _userId;
        private Observable<bool> _isUserMuted;
        private ObservableAction _kickUserOut;
        private ObservableAction _allowUserToPlay;
        private ObservableAction _toggleMuteUser;
        private ObservableAction _sendPrivateMessage;

        /// <summary>
        /// Each observable is registered under its field name as its binding key, and each action
        /// observable is given its handler here so the bound view can call it.
        /// </summary>
        public ChatPlayerBasicVM()
        {
            AddObservable("_isSelfSpectator", ref _isSelfSpectator);
            AddObservable("_isUserSpectator", ref _isUserSpectator);
            AddObservable("_isUserMuted", ref _isUserMuted);
            AddObservable("_message", ref _message);
            AddObservable("_username", ref _username);
            AddObservable("_userId", ref _userId);

            AddObservable("_kickUserOut", ref _kickUserOut).Value = KickUserOut;
            AddObservable("_allowUserToPlay", ref _allowUserToPlay).Value = AllowUserToPlay;
            AddObservable("_toggleMuteUser", ref _toggleMuteUser).Value = ToggleMuteUser;
            AddObservable("_sendPrivateMessage", ref _sendPrivateMessage).Value = SendPrivateMessage;
        }

        protected override void OnModelChange()
        {
            // Mute state comes from the chat service's shared list, so a player muted through any
            // popup shows as muted here.
            _isUserMuted.Value = Locator.Get<ChatService>().Model.MutedPlayers.Contains(Model.id);
            _isSelfSpectator.Value = Locator.Get<IDataService>().PlayerBasicData.isSpectator;
            _isUserSpectator.Value = Model.isSpectator;
            _username.Value = Model.username;
            _userId.Value = Model.id;
        }

        private void AllowUserToPlay()
        {
            Locator.Get<IMultiplayerServerService>().SendMessage("GrantPermissionToPlay",
                Locator.Get<IDataService>().PlayerBasicData.id, Model.id);
        }

        private void KickUserOut()
        {
            Locator.Get<IMultiplayerServerService>().SendMessage("KickUser", Model.id);
        }

        /// <summary>
        /// A null or empty message is not sent; otherwise the server gets the sender's id, the
        /// target's id and the text, in that order.
        /// </summary>
        private void SendPrivateMessage()
        {
            if (!string.IsNullOrEmpty(_message.Value))
            {
                Locator.Get<IMultiplayerServerService>().SendMessage("PrivateChat",
                    Locator.Get<IDataService>().PlayerBasicData.id, Model.id, _message.Value);
            }
        }

        /// <summary>
        /// Flips the bound flag and mirrors it into the chat service's muted list, so OnModelChange
        /// reads the same state on a later bind.
        /// </summary>
        private void ToggleMuteUser()
        {
            if (_isUserMuted.Value)
            {
                _isUserMuted.Value = false;
                Locator.Get<ChatService>().Model.MutedPlayers.Remove(Model.id);
            }
            else
            {
                _isUserMuted.Value = true;
                Locator.Get<ChatService>().Model.MutedPlayers.AddUnique(Model.id);
            }
        }
    }
}
