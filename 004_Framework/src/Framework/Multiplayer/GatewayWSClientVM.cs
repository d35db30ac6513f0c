/*
 * Speaks a JSON room protocol over the WebSocket service that WSClientVM locates, with subclasses
 * supplying Connect and ParseMessage. The constructor exposes connect, join-room and send-message
 * as bindable actions. JoinRoom and SendMessage build a message body through Send, which
 * serializes it and passes it to the service without waiting. On each model change, only the
 * messages received since the last pass are parsed. User triples in join messages are recorded in
 * _roomUsers, and then every parsed message goes to ParseMessage. Subclasses must set _roomId, and
 * _messageToSend where used, before triggering these actions.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Multiplayer
{
    /// <summary>
    /// Handles the WSLambdaGateway message protocol
    /// </summary>
    public abstract class GatewayWSClientVM : WSClientVM
    {
        private Observable<bool> _inRoom;
        private ObservableAction _connect;
        private ObservableAction _joinRoom;
        private ObservableAction _sendMessage;

        private string _connectionId;
        private int _messagesParsed;

        protected Dictionary<string, WSLambdaGateway.User> _roomUsers = new Dictionary<string, WSLambdaGateway.User>();
        protected string _roomId;
        protected string[] _messageToSend;

        protected GatewayWSClientVM()
        {
            AddObservable(nameof(_inRoom), out _inRoom);
            AddObservable(nameof(_connect), out _connect).Value = Connect;
            AddObservable(nameof(_joinRoom), out _joinRoom).Value = JoinRoom;
            AddObservable(nameof(_sendMessage), out _sendMessage).Value = SendMessage;
        }

        protected abstract void Connect();

        protected virtual void JoinRoom()
        {
            // Join is emitted to everyone in the room with an empty data payload.
            Send(WSLambdaGateway.EMIT_ALL, WSLambdaGateway.TYPE_JOIN, _roomId, _emptyStringArray);
        }

        protected virtual void SendMessage()
        {
            // Chat messages are emitted to everyone except the sender.
            Send(WSLambdaGateway.EMIT_ALL_NO_SELF, WSLambdaGateway.TYPE_MESSAGE, _roomId, _messageToSend);
        }

        protected virtual void Send(string emit, string type, string room, string[] data)
        {
            var message = new WSLambdaGateway.Message()
            {
                cid = _connectionId,
                body = new WSLambdaGateway.Message.Body()
                {
                    action = WSLambdaGateway.ACTION_ONMESSAGE,
                    emit = emit,
                    type = type,
                    room = room,
                    data = data
                }
            };
            // Only the body is serialized and sent.
            InternalSend(JSONParser.ToJsonString(message.body));
        }

        /// <summary>
        /// Returns void, so callers carry on before the send completes.
        /// </summary>
        private async void InternalSend(string s)
        {
            await _service.Send(s);
        }

        protected override void OnModelChange()
        {
            base.OnModelChange();
            // Resumes from the count saved on the previous pass. For example, with 3 already
            // parsed and Count now 5, only indices 3 and 4 are read.
            for (int i = _messagesParsed; i < Model.Messages.Count; i++)
            {
                WSLambdaGateway.Message message = JSONParser.FromJsonString<WSLambdaGateway.Message>(Model.Messages[i]);
                // Strings that do not deserialize to a message with a body are skipped and never
                // reach ParseMessage.
                if (message?.body == null)
                    continue;

                if (message.body.type == WSLambdaGateway.TYPE_JOIN && message.body.data != null)
                {
                    // Join data is read in triples of connection id, user id and user name. The j
                    // + 2 bound drops a trailing partial triple, so a length of 7 reads the
                    // triples at 0 and 3 and ignores index 6.
                    for (int j = 0; j + 2 < message.body.data.Length; j += 3)
                    {
                        // A connection id already in the room keeps its first record and is not
                        // overwritten.
                        if (message.body.data[j] != null && !_roomUsers.ContainsKey(message.body.data[j]))
                        {
                            WSLambdaGateway.User user = new WSLambdaGateway.User()
                            {
                                ConnectionId = message.body.data[j],
                                UserId = message.body.data[j + 1],
                                UserName = message.body.data[j + 2],
                                Connected = true,
                            };
                            _roomUsers[user.ConnectionId] = user;
                        }
                    }
                }

                ParseMessage(message);
            }

            // Marks all current messages as handled, so the next change starts after them.
            _messagesParsed = Model.Messages.Count;
        }

        protected abstract void ParseMessage(WSLambdaGateway.Message message);

        protected override void OnDestroy()
        {
            // Disconnects the shared service before base teardown.
            _service.Disconnect();
            base.OnDestroy();
        }

        /// <summary>
        /// Shared zero-length payload, so each join does not allocate a new array.
        /// </summary>
        static readonly string[] _emptyStringArray = new string[0];
    }
}
