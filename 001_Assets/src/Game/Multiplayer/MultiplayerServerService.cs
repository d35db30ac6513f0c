/*
 * Wraps the PlayerIO client for authentication, room joins, room listing and messaging.
 * Authenticate must succeed first, because it stores the Client that JoinRoom and ListRooms
 * require. A successful JoinRoom stores the Connection that sending and handler registration
 * require. Messages received on the connection are buffered in a queue until StopQueueingMessages
 * detaches that buffer, and further handlers are attached with SetOnMessageDelegate. PlayerIO
 * errors from authentication and joining are logged and shown as error prompts before the callback
 * gets false.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.Popups.Message;
using Game.Data;
using PlayerIOClient;
using UnityEngine;

namespace Game.Multiplayer
{
    public class MultiplayerServerService : IMultiplayerServerService
    {
        private List<PlayerIOClient.Message> _messages = new List<PlayerIOClient.Message>();

        private Client _client;

        private Connection _connection;

        public void Authenticate(string gameId, Action<bool> successCallback)
        {
            PlayerIO.UseSecureApiRequests = true;

            var dataService = Locator.Get<IDataService>();

            // The current user's id and username, which must already be set, are sent as the
            // authentication arguments.
            var parameters = new Dictionary<string, string>
                {
                    { "userId", dataService.UserData.id.ToString() },
                    { "username", dataService.UserData.username }
                }
            ;

            // Logs in with connection id "public". On success, the client is kept for later calls
            // and switched to secure connections.
            PlayerIO.Authenticate(gameId, "public", parameters, null,
                delegate (Client client)
                {
                    Debug.Log("[PlayerIO] Authenticated!!!");
                    _client = client;
                    _client.Multiplayer.UseSecureConnections = true;
                    successCallback(true);
                },
                delegate (PlayerIOError error)
                {
                    Debug.LogError("[PlayerIO] Authentication Error " + error);
                    Locator.Get<MessagePromptDeliveryService>().Deliver("Error", string.Format("Authentication Error: {0}", error));
                    successCallback(false);
                });
        }

        public void JoinRoom(string roomId, string roomType, Dictionary<string, string> roomData,
            Dictionary<string, string> joinData, Action<bool> successCallback)
        {
            // Without an authenticated client, the join fails at once and shows no prompt.
            if (_client != null)
            {
                _client.Multiplayer.UseSecureConnections = true;
                Debug.Log("[PlayerIO] CreateJoinRoom: " + roomId);
                _client.Multiplayer.CreateJoinRoom(roomId, roomType, true, roomData, joinData, connection =>
                    {
                        // Any earlier connection is dropped and the queue cleared before the new
                        // one is stored, so queued messages belong only to this room. The queue
                        // handler is attached right away, so messages that arrive before a screen
                        // registers its own handler are kept.
                        DisconnectRoom();

                        Debug.Log("[PlayerIO] Joined Room " + roomId);
                        _connection = connection;
                        _connection.OnMessage += HandleMessagesForQueue;
                        _connection.OnDisconnect += OnDisconnect;
                        successCallback(true);
                    }, error =>
                    {
                        Debug.LogError("[PlayerIO] Error Joining Room: " + error);
                        Locator.Get<MessagePromptDeliveryService>().Deliver("Error", string.Format("Error Joining Room: {0}", error));
                        successCallback(false);
                    });
            }
            else
            {
                successCallback(false);
            }
        }

        /// <summary>
        /// Runs when the connection drops. DisconnectRoom unsubscribes it first, so leaving a room
        /// on purpose shows no prompt.
        /// </summary>
        private void OnDisconnect(object sender, string message)
        {
            Locator.Get<MessagePromptDeliveryService>().Deliver("Error", "Disconnected: " + message);
        }

        private void HandleMessagesForQueue(object sender, PlayerIOClient.Message message)
        {
            _messages.Add(message);
        }

        public List<PlayerIOClient.Message> GetQueuedMessages()
        {
            return _messages;
        }

        /// <summary>
        /// Detaches only the queue handler; handlers added through SetOnMessageDelegate keep
        /// receiving messages.
        /// </summary>
        public void StopQueueingMessages()
        {
            if (_connection != null)
            {
                _connection.OnMessage -= HandleMessagesForQueue;
            }

            _messages.Clear();
        }

        /// <summary>
        /// Does nothing before a room is joined. Removing first keeps the handler from being
        /// attached twice, and add false just detaches it.
        /// </summary>
        public void SetOnMessageDelegate(MessageReceivedEventHandler method, bool add = true)
        {
            if (_connection != null)
            {
                _connection.OnMessage -= method;
                if (add)
                {
                    _connection.OnMessage += method;
                }
            }
        }

        public void SendMessage(string type, params object[] parameters)
        {
            // With no connection, the message is dropped without any error.
            if (_connection != null)
            {
                Debug.Log(string.Format("[PlayerIO] Sending PIO message: {0}, {1}", type, parameters));
                _connection.Send(type, parameters);
            }
        }

        public void ListRooms(string playerioRoomType, Callback<RoomInfo[]> onListSuccessCallback, Callback<PlayerIOError> onListErrorCallback)
        {
            if (_client != null)
            {
                _client.Multiplayer.UseSecureConnections = true;
                // Lists up to 99 rooms of the given type from offset 0, with no search criteria.
                // Without a client, neither callback runs.
                _client.Multiplayer.ListRooms(playerioRoomType, null, 99, 0, onListSuccessCallback, onListErrorCallback);
            }
        }

        public void DisconnectRoom()
        {
            // With no connection this does nothing, so the queue is not cleared either.
            if (_connection != null)
            {
                Debug.Log("[PlayerIO] DisconnectRoom");
                _connection.OnDisconnect -= OnDisconnect;
                _connection.Disconnect();
                _connection = null;
                _messages.Clear();
            }
        }

        public void Logout()
        {
            // Leaves the room before logging out the client. Exceptions are logged as warnings and
            // not rethrown, so _client stays set if its Logout throws.
            try
            {
                DisconnectRoom();

                if (_client != null)
                {
                    _client.Logout();
                    _client = null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning(string.Format("[PlayerIO] {0}", ex));
            }

        }

        public bool HasConnection()
        {
            // True only between a successful join and the next DisconnectRoom or Logout.
            return _connection != null;
        }
    }
}
