/*
 * Stands in for the multiplayer server offline. Authentication always succeeds after 0.3 seconds,
 * and joining a room fills, after one second, a message queue with a scripted lobby session. Sent
 * messages are either ignored or answered with a reply computed locally through
 * GameMultiplayerServerLogic; the reply is queued and handed synchronously to the registered
 * handler. Authenticate must run before SendMessage, since it creates the logic object. A
 * completed JoinRoom must come before element or dice messages, since it creates the room, element
 * and dice-roll state they use. ListRooms returns a fixed set of made-up rooms.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Data;
using Framework.Ticker;
using Framework.Utils;
using Game.Common.BinaryData;
using Game.Common.Multiplayer;
using Game.Data;
using PlayerIOClient;

namespace Game.Multiplayer
{
    public class MultiplayerServerMockService : IMultiplayerServerService
    {
        /// <summary>
        /// Shared queue returned by reference from GetQueuedMessages. JoinRoom's script and every
        /// answered SendMessage append to it, and DisconnectRoom, Logout and StopQueueingMessages
        /// clear it.
        /// </summary>
        private List<PlayerIOClient.Message> _messages = new List<PlayerIOClient.Message>();

        /// <summary>
        /// One generator shared by every dice and directional dice roll in this instance.
        /// </summary>
        private System.Random _random = new System.Random();
        private RoomData _roomData;
        /// <summary>
        /// Recreated empty on each join and passed to the add-model paths in SendMessage.
        /// </summary>
        private Dictionary<int, ElementBinaryData> _allElementsOnTable;
        /// <summary>
        /// Handler list managed by SetOnMessageDelegate and invoked for each reply SendMessage
        /// builds.
        /// </summary>
        private MessageReceivedEventHandler _onMessage;
        private GameMultiplayerServerLogic _gameMultiplayerServerLogic;
        private DiceRollsList _diceRolls;

        public void Authenticate(string gameId, Action<bool> successCallback)
        {
            _gameMultiplayerServerLogic
                = new GameMultiplayerServerLogic(Locator.Get<Framework.Common.Data.BinaryDataConverterParser>());
            // The callback runs later from the ticker, never inside this call, and always reports
            // success.
            TickerController.AddTimeout(0.3f,
                () => { successCallback(true); });
        }

        public void JoinRoom(string roomId, string roomType, Dictionary<string, string> roomData,
            Dictionary<string, string> joinData, Action<bool> successCallback)
        {
            TickerController.AddTimeout(1, () =>
            {
                // Clears any queue left from a previous room before the new room state is built.
                DisconnectRoom();
                _diceRolls = new DiceRollsList
                {
                    diceRolls = new List<DiceRollData>()
                };
                _allElementsOnTable = new Dictionary<int, ElementBinaryData>();
                // Each of the four keys must be present in roomData, or the indexer throws;
                // PlayerIOHelper.GetRoomData supplies them all. isLobby is true only for the
                // string "1".
                _roomData = new RoomData
                {
                    name = roomData["name"],
                    password = roomData["password"],
                    roomCreatedBy = roomData["roomCreatedBy"],
                    isLobby = roomData["isLobby"] == "1",
                    players = new List<Game.Common.Data.PlayerBasicData>(),
                    elements = new List<ElementBinaryData>()
                };
                // The date is written into the caller's dictionary after _roomData was built, so
                // it is not part of the RoomCurrentData queued next.
                roomData["date"] = DateTime.Now.ToString("MMMM dd, yyyy - H:mm:ss");
                _messages.Add(PlayerIOClient.Message.Create("RoomCurrentData", _roomData.GetBinaryData()));

                // The local player's entry comes from the current IDataService user data, which
                // LoginService sets before authentication.
                var playerLocalPlayerData = new Game.Common.Data.PlayerBasicData();
                playerLocalPlayerData.id = Locator.Get<IDataService>().UserData.id;
                playerLocalPlayerData.username = Locator.Get<IDataService>().UserData.username;
                playerLocalPlayerData.rank = Locator.Get<IDataService>().UserData.rank;
                var messagePlayerJoined = PlayerIOClient.Message.Create("PlayerJoined", playerLocalPlayerData.GetBinaryData());
                _messages.Add(messagePlayerJoined);
                // From here made-up players join and chat, one leaves and later rejoins, and dice
                // messages are added, all queued in this order.
                _messages.Add(PlayerJoinedMessage(4445, "RedDragon",2));
                _messages.Add(ChatMessage(4445, "Hi everyone!"));
                _messages.Add(PlayerJoinedMessage(4446, "BaldEagle487",0));
                _messages.Add(ChatMessage(4446, "Hey, all good, how about you?"));
                _messages.Add(ChatMessage(4446, "Do you want to play?"));
                _messages.Add(PlayerJoinedMessage(4447, "HungryCaterpillar", 1));
                _messages.Add(ChatMessage(4447, "I am so hungry guys, yesterday I ate an apple, two pears " +
                    "and a bunch of other stuff and I am still starving!"));
                _messages.Add(ChatMessage(4446, "Wow, that's a lot! Now I am hungry too!"));
                _messages.Add(ChatMessage(4446, "Anyway, thinking to start a game, 2000 points, who is in?"));
                _messages.Add(ChatMessage(4445, "I'll join! Give me a second!"));
                _messages.Add(PlayerIOClient.Message.Create("PlayerLeft", 4445));
                _messages.Add(ChatMessage(4446, "ok"));
                _messages.Add(PlayerIOClient.Message.Create("Dice", 4446, 6, 10,
                    "1,1,2,2,3,4,5,6,2,5"));
                _messages.Add(PlayerIOClient.Message.Create("DirectionalDice", 4446, 90, true));
                _messages.Add(PlayerJoinedMessage(4445, "RedDragon",2));



                // A second RoomCurrentData, for a lobby with groundId 1, is queued last, after the
                // first one built from roomData.
                var room = new RoomData
                {
                    groundId = 1,
                    name = "Lobby",
                    isLobby = true
                };
                var messageInitialData = PlayerIOClient.Message.Create("RoomCurrentData", room.GetBinaryData());
                _messages.Add(messageInitialData);

                // Success is reported only after the whole script is queued, so a caller reading
                // GetQueuedMessages from this callback sees all of it.
                successCallback(true);
            });
        }

        private Message PlayerJoinedMessage(int id,string username, int rank)
        {
            var playerData = new Game.Common.Data.PlayerBasicData();
            playerData.id = id;
            playerData.username = username;
            // Fake players get isSpectator true; the local player's entry in JoinRoom does not set
            // it.
            playerData.isSpectator = true;
            playerData.rank = rank;
            return PlayerIOClient.Message.Create("PlayerJoined", playerData.GetBinaryData());
        }

        private Message ChatMessage(int id, string message)
        {
            return PlayerIOClient.Message.Create("Chat", id,
                message);
        }

        /// <summary>
        /// Returns the field's list itself, so later appends and clears show through to the caller.
        /// </summary>
        public List<PlayerIOClient.Message> GetQueuedMessages()
        {
            return _messages;
        }

        public void StopQueueingMessages()
        {
            _messages.Clear();
        }

        public void SetOnMessageDelegate(MessageReceivedEventHandler method, bool add = true)
        {
            // Removing first keeps a handler from being added twice, and with add false the call
            // only unsubscribes. Removing a handler that was never added does nothing.
            _onMessage -= method;
            if (add)
            {
                _onMessage += method;
            }
        }

        public void SendMessage(string type, params object[] parameters)
        {
            // These types get no local reply: nothing is queued and no handler is called.
            if (type == "Chat" || type == "LinkModel" || type == "DeleteModels" || type == "SetGroundSize" ||
                type == "LockMap" || type == "ChangeModelInfo" || type == "ChangeModelExtra" || type == "AlivePing" ||
                type == "MoveElements" || type == "AddElementsListUndo" || type == "UpdateElements" || type == "Cursor")
            {
                return;
            }

            // Parameters are unboxed with exact casts, so each must be boxed as the type it is
            // cast to (int, float or byte[]), or an InvalidCastException is thrown.
            PlayerIOClient.Message message;

            if (type == "Dice")
            {
                // _diceRolls is passed along with the three ints; the DiceRolls branch returns the
                // binary data of that same list.
                message = PlayerIOClient.Message.Create("Dice",
                    _gameMultiplayerServerLogic.GetDiceRoll(_diceRolls, _random, (int)parameters[0], (int)parameters[1],
                        (int)parameters[2]));
            }
            else if (type == "DirectionalDice")
            {
                message = PlayerIOClient.Message.Create("DirectionalDice",
                    _gameMultiplayerServerLogic.GetDirectionalDiceRoll(_random, (int)parameters[0]));
            }
            else if (type == "AddModel")
            {
                // Updates the room and table state, then replies with AddElementsList credited to
                // the local user id. The two branches below send the same reply type.
                var elementsBinaryData = _gameMultiplayerServerLogic.AddModel(_roomData, _allElementsOnTable,
                    (byte[])parameters[0], (int)parameters[1], (int)parameters[2],
                    (float)parameters[3], (float)parameters[4], (byte[])parameters[5]);
                message = PlayerIOClient.Message.Create("AddElementsList", elementsBinaryData.GetBinaryData(), Locator.Get<IDataService>().UserData.id);
            }
            else if (type == "AddNewModelToBase")
            {
                var elementsListBinaryData = _gameMultiplayerServerLogic.AddNewModelToBase(_roomData, _allElementsOnTable,
                     (int)parameters[0], (byte[])parameters[1],
                    (float)parameters[2], (float)parameters[3], (float)parameters[4]);
                message = PlayerIOClient.Message.Create("AddElementsList", elementsListBinaryData.GetBinaryData(), Locator.Get<IDataService>().UserData.id);
            }
            else if (type == "AddElementsList")
            {
                // The incoming bytes are decoded, applied to the room state, then re-encoded for
                // the echoed reply.
                var elementsListBinaryData = ((byte[])parameters[0]).GetObject<ElementsListBinaryData>();
                _gameMultiplayerServerLogic.AddElementsList(_roomData, _allElementsOnTable,
                    elementsListBinaryData);
                message = PlayerIOClient.Message.Create("AddElementsList", elementsListBinaryData.GetBinaryData(), Locator.Get<IDataService>().UserData.id);

            }
            else if (type == "DiceRolls")
            {
                message = PlayerIOClient.Message.Create("DiceRolls", _diceRolls.GetBinaryData());

            }
            else
            {
                // Any other type is echoed back unchanged with its original parameters.
                message = PlayerIOClient.Message.Create(type, parameters);
            }
            // The reply is both queued and delivered to the registered handlers before SendMessage
            // returns.
            _messages.Add(message);
            _onMessage(this, message);
        }

        public void ListRooms(string playerioRoomType,
            Callback<RoomInfo[]> onListSuccessCallback,
            Callback<PlayerIOError> onListErrorCallback)
        {
            // Rooms are rebuilt on every call with freshly generated guest names, so the list
            // differs between calls; the error callback is never invoked. Dates are offsets from
            // the current UTC time, and some rooms get password "1" while others get an empty one.
            var rooms = new List<RoomInfo>();
            rooms.Add(CreateRoom("Play Field", DateTime.UtcNow.AddHours(-2), "!RedFox123,$2SilverHawk,!$1John,$0BadBadger567,!$3HiThere", ""));
            rooms.Add(CreateRoom("The 9th Age", DateTime.UtcNow.AddHours(0), "!$2ProUser,!Sam," + GuestNamesFactory.GenerateGuestName(), "1"));
            rooms.Add(CreateRoom("2000 points", DateTime.UtcNow.AddHours(-1), "!$1" + GuestNamesFactory.GenerateGuestName() + ",!$2" + GuestNamesFactory.GenerateGuestName() + "," +
                                 GuestNamesFactory.GenerateGuestName()+ "," + GuestNamesFactory.GenerateGuestName()
                                 + ",!$1" + GuestNamesFactory.GenerateGuestName() + "," + GuestNamesFactory.GenerateGuestName() + ",$1" + GuestNamesFactory.GenerateGuestName() + "," + GuestNamesFactory.GenerateGuestName(), "1"));
            rooms.Add(CreateRoom("K vs E", DateTime.UtcNow.AddHours(-11), GuestNamesFactory.GenerateGuestName() +
                ",$0" + GuestNamesFactory.GenerateGuestName() + ",$1" + GuestNamesFactory.GenerateGuestName() +
                ",!$0" + GuestNamesFactory.GenerateGuestName() + ",!$1" + GuestNamesFactory.GenerateGuestName() +
                ",$1" + GuestNamesFactory.GenerateGuestName() + ",$2" + GuestNamesFactory.GenerateGuestName(), ""));
            rooms.Add(CreateRoom("Winter", DateTime.UtcNow.AddHours(-30), "!$2" + GuestNamesFactory.GenerateGuestName() + ",!$2" + GuestNamesFactory.GenerateGuestName() + "," +
                      GuestNamesFactory.GenerateGuestName()+ ",$0" + GuestNamesFactory.GenerateGuestName(), ""));
            rooms.Add(CreateRoom("Game now", DateTime.UtcNow.AddHours(-4), "!$0" + GuestNamesFactory.GenerateGuestName() + ",!$2" + GuestNamesFactory.GenerateGuestName() , ""));
            rooms.Add(CreateRoom("KOW", DateTime.UtcNow.AddHours(-8), "!$1" + GuestNamesFactory.GenerateGuestName()+ ",!$0" + GuestNamesFactory.GenerateGuestName() + "," +
                    GuestNamesFactory.GenerateGuestName(),"1"));
            rooms.Add(CreateRoom("Green Pasture", DateTime.UtcNow.AddHours(-3), "!$2" + GuestNamesFactory.GenerateGuestName() + ",!$0" + GuestNamesFactory.GenerateGuestName(),"1"));
            rooms.Add(CreateRoom("Play now", DateTime.UtcNow.AddHours(0), "!$0" + GuestNamesFactory.GenerateGuestName() + 
                ",!$1" + GuestNamesFactory.GenerateGuestName() + ",!$1"+GuestNamesFactory.GenerateGuestName(),""));
            onListSuccessCallback(rooms.ToArray());
        }

        /// <summary>
        /// Builds the RoomInfo by reflection, with a new GUID as id and the number of
        /// comma-separated names as the third constructor argument. For example, "!$2ProUser,!Sam,"
        /// plus one generated name splits into 3. The date uses the same format JoinRoom writes.
        /// </summary>
        private PlayerIOClient.RoomInfo CreateRoom(string name, DateTime date, string players, string password)
        {
            var data = new Dictionary<string, string>();
            data["name"] = name;
            data["date"] = date.ToString("MMMM dd, yyyy - H:mm:ss");
            data["playersNames"] = players;
            data["password"] = password;
            return MiscUtils.CreateInstanceWithReflections<PlayerIOClient.RoomInfo>(Guid.NewGuid().ToString(),
                "", data["playersNames"].Split(',').Length, data);
        }

        public void DisconnectRoom()
        {
            _messages.Clear();
        }

        public void Logout()
        {
            DisconnectRoom();
        }

        /// <summary>
        /// Always reports a connection, whether or not a room was joined.
        /// </summary>
        public bool HasConnection()
        {
            return true;
        }
    }
}
