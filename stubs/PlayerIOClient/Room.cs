// Stand-in for the Player.IO client SDK: a room of the in-process stand-in of the game's Player.IO room server. It keeps
// the table (RoomData: players, elements, ground, lock, dice rolls) and relays messages as ../../shared/endpoints.md
// lists; the answers it computes come from the game's own GameMultiplayerServerLogic (002). In a match room the player
// named by roomCreatedBy plays; everyone else (everyone in the lobby) spectates until granted permission to play.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Game.Common.BinaryData;
using Game.Common.Data;

namespace PlayerIOClient
{
    internal class Room
    {
        private readonly Dictionary<string, string> _data;
        private readonly RoomData _roomData;
        private readonly Dictionary<int, ElementBinaryData> _allElementsOnTable = new Dictionary<int, ElementBinaryData>();
        private readonly DiceRollsList _diceRolls = new DiceRollsList { diceRolls = new List<DiceRollData>() };
        private readonly Random _random = new Random();
        private readonly List<Connection> _connections = new List<Connection>();

        public Room(string id, string roomType, Dictionary<string, string> roomData)
        {
            Id = id;
            RoomType = roomType;
            _data = roomData == null ? new Dictionary<string, string>() : new Dictionary<string, string>(roomData);
            _data["date"] = DateTime.Now.ToString("MMMM dd, yyyy - H:mm:ss", CultureInfo.InvariantCulture);
            _roomData = new RoomData
            {
                name = _data.GetValueOrDefault("name"),
                password = _data.GetValueOrDefault("password"),
                roomCreatedBy = _data.GetValueOrDefault("roomCreatedBy"),
                isLobby = _data.GetValueOrDefault("isLobby") == "1",
                players = new List<PlayerBasicData>(),
                elements = new List<ElementBinaryData>()
            };
        }

        public string Id { get; }
        public string RoomType { get; }
        public bool IsEmpty => _connections.Count == 0;

        public RoomInfo Info()
        {
            var data = new Dictionary<string, string>(_data);
            data["playersNames"] = string.Join(",",
                _roomData.players.Select(p => (p.isSpectator ? "" : "!") + "$" + p.rank + p.username));
            return new RoomInfo(Id, RoomType, _connections.Count, data);
        }

        public void Join(Connection connection)
        {
            var player = connection.Player;
            player.isSpectator = _roomData.isLobby || player.username != _roomData.roomCreatedBy;
            connection.Deliver(Message.Create("RoomCurrentData", RoomServer.Parser.GetBinaryData(_roomData)));
            var joined = PlayerJoined(player);
            connection.Deliver(joined);
            foreach (var other in _connections)
            {
                connection.Deliver(PlayerJoined(other.Player));
                other.Deliver(joined);
            }
            _connections.Add(connection);
            _roomData.players.Add(player);
        }

        public void Leave(Connection connection)
        {
            _connections.Remove(connection);
            _roomData.players.Remove(connection.Player);
            All(Message.Create("PlayerLeft", connection.Player.id));
        }

        public void Handle(Connection from, Message m)
        {
            switch (m.Type)
            {
                case "Chat":
                case "Cursor":
                    Others(from, m);
                    break;
                case "PrivateChat":
                    from.Deliver(m);
                    To(m.GetInt(1), m);
                    break;
                case "KickUser":
                    To(m.GetInt(0), m);
                    break;
                case "GrantPermissionToPlay":
                    foreach (var player in _roomData.players.Where(p => p.id == m.GetInt(1)))
                        player.isSpectator = false;
                    All(m);
                    break;
                case "Dice":
                    All(Message.Create("Dice", RoomServer.Logic.GetDiceRoll(_diceRolls, _random, m.GetInt(0), m.GetInt(1), m.GetInt(2))));
                    break;
                case "DirectionalDice":
                    All(Message.Create("DirectionalDice", RoomServer.Logic.GetDirectionalDiceRoll(_random, m.GetInt(0))));
                    break;
                case "DiceRolls":
                    from.Deliver(Message.Create("DiceRolls", RoomServer.Parser.GetBinaryData(_diceRolls)));
                    break;
                case "AddModel":
                    Added(from, RoomServer.Logic.AddModel(_roomData, _allElementsOnTable, m.GetByteArray(0), m.GetInt(1),
                        m.GetInt(2), m.GetFloat(3), m.GetFloat(4), m.GetByteArray(5)));
                    break;
                case "AddNewModelToBase":
                    Added(from, RoomServer.Logic.AddNewModelToBase(_roomData, _allElementsOnTable, m.GetInt(0),
                        m.GetByteArray(1), m.GetFloat(2), m.GetFloat(3), m.GetFloat(4)));
                    break;
                case "AddElementsList":
                    var list = Elements(m);
                    RoomServer.Logic.AddElementsList(_roomData, _allElementsOnTable, list);
                    Added(from, list);
                    break;
                case "AddElementsListUndo":
                    foreach (var element in Elements(m).elements)
                        Put(element);
                    Others(from, m);
                    break;
                case "UpdateElements":
                    foreach (var element in Elements(m).elements.Where(e => _allElementsOnTable.ContainsKey(e.uniqueId)))
                        Put(element);
                    Others(from, m);
                    break;
                case "DeleteModels":
                    foreach (var id in RoomServer.Parser.GetObject<ListIntBinaryData>(m.GetByteArray(0)).ints)
                    {
                        _roomData.elements.RemoveAll(e => e.uniqueId == id);
                        _allElementsOnTable.Remove(id);
                    }
                    Others(from, m);
                    break;
                case "MoveElements":
                    Move(m.GetByteArray(1));
                    Others(from, m);
                    break;
                case "LinkModel":
                    if (_allElementsOnTable.TryGetValue(m.GetInt(0), out var linked))
                        linked.containerUniqueId = m.GetBoolean(2) ? m.GetInt(1) : 0;
                    Others(from, m);
                    break;
                case "ChangeModelInfo":
                    if (_allElementsOnTable.TryGetValue(m.GetInt(0), out var changed))
                    {
                        changed.name = m.GetString(1);
                        changed.info = m.GetString(2);
                    }
                    Others(from, m);
                    break;
                case "SetGroundSize":
                    _roomData.groundId = m.GetInt(0);
                    _roomData.groundWidth = m.GetInt(1);
                    _roomData.groundHeight = m.GetInt(2);
                    Others(from, m);
                    break;
                case "LockMap":
                    _roomData.mapLocked = m.GetBoolean(0);
                    Others(from, m);
                    break;
                case "ResizeBase":
                    if (_allElementsOnTable.TryGetValue(m.GetInt(0), out var container))
                    {
                        container.width = m.GetFloat(1);
                        container.length = m.GetFloat(2);
                        container.containerColumns = m.GetInt(3);
                        container.containerRows = m.GetInt(4);
                        container.containerFormationSpace = m.GetFloat(5);
                    }
                    Move(m.GetByteArray(6));
                    All(m);
                    break;
                case "Drawing":
                case "ModelsActivation":
                    All(m);
                    break;
            }
        }

        private static Message PlayerJoined(PlayerBasicData player)
        {
            return Message.Create("PlayerJoined", RoomServer.Parser.GetBinaryData(player));
        }

        private static ElementsListBinaryData Elements(Message m)
        {
            return RoomServer.Parser.GetObject<ElementsListBinaryData>(m.GetByteArray(0));
        }

        private void Added(Connection from, ElementsListBinaryData list)
        {
            All(Message.Create("AddElementsList", RoomServer.Parser.GetBinaryData(list), from.Player.id));
        }

        private void Put(ElementBinaryData element)
        {
            var index = _roomData.elements.FindIndex(e => e.uniqueId == element.uniqueId);
            if (index >= 0)
                _roomData.elements[index] = element;
            else
                _roomData.elements.Add(element);
            _allElementsOnTable[element.uniqueId] = element;
        }

        private void Move(byte[] positions)
        {
            foreach (var p in RoomServer.Parser.GetObject<ElementsPositionsListBinaryData>(positions).elements)
            {
                if (_allElementsOnTable.TryGetValue(p.uniqueId, out var element))
                {
                    element.x = p.x;
                    element.y = p.y;
                    element.rotation = p.rotation;
                }
            }
        }

        private void All(Message m)
        {
            foreach (var connection in _connections)
                connection.Deliver(m);
        }

        private void Others(Connection from, Message m)
        {
            foreach (var connection in _connections.Where(c => c != from))
                connection.Deliver(m);
        }

        private void To(int userId, Message m)
        {
            foreach (var connection in _connections.Where(c => c.Player.id == userId))
                connection.Deliver(m);
        }
    }
}
