// Stand-in for the Player.IO client SDK: the in-process stand-in of the game's Player.IO room server, one per process.
// Rooms by id (a null id creates one with a fresh id; an empty room closes). What the server sends (callbacks and
// messages) is queued and delivered in order on the calling thread, never inside an earlier delivery: a join's callback
// comes before the room's messages. Reset() starts afresh (between tests); Received holds what clients sent.
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common.Data;
using Game.Common.BinaryData.Generated;
using Game.Common.Data;
using Game.Common.Multiplayer;

namespace PlayerIOClient
{
    public static class RoomServer
    {
        private static readonly Dictionary<string, Room> _rooms = new Dictionary<string, Room>();
        private static readonly Queue<Action> _deliveries = new Queue<Action>();
        private static bool _delivering;

        internal static readonly BinaryDataConverterParser Parser = new BinaryDataConverterParser(new GameBinaryDataConverterGeneratedParsers());
        internal static readonly GameMultiplayerServerLogic Logic = new GameMultiplayerServerLogic(Parser);

        public static List<Message> Received { get; } = new List<Message>();

        public static void Reset()
        {
            _rooms.Clear();
            _deliveries.Clear();
            _delivering = false;
            Received.Clear();
        }

        internal static void CreateJoinRoom(string roomId, string roomType, Dictionary<string, string> roomData,
            Dictionary<string, string> joinData, Callback<Connection> successCallback)
        {
            roomId ??= Guid.NewGuid().ToString("N");
            if (!_rooms.TryGetValue(roomId, out var room))
                _rooms[roomId] = room = new Room(roomId, roomType, roomData);
            var player = new PlayerBasicData
            {
                id = int.Parse(joinData["userId"]),
                username = joinData["username"],
                rank = int.Parse(joinData["rank"])
            };
            var connection = new Connection(room, player);
            Enqueue(() => successCallback(connection));
            room.Join(connection);
            Flush();
        }

        internal static RoomInfo[] ListRooms(string roomType, int resultLimit, int resultOffset)
        {
            return _rooms.Values.Where(r => r.RoomType == roomType).Skip(resultOffset).Take(resultLimit)
                .Select(r => r.Info()).ToArray();
        }

        internal static void Leave(Connection connection)
        {
            var room = connection.Room;
            room.Leave(connection);
            if (room.IsEmpty && _rooms.TryGetValue(room.Id, out var listed) && listed == room)
                _rooms.Remove(room.Id);
        }

        internal static void Enqueue(Action delivery)
        {
            _deliveries.Enqueue(delivery);
        }

        internal static void Flush()
        {
            if (_delivering)
                return;
            _delivering = true;
            try
            {
                while (_deliveries.Count > 0)
                    _deliveries.Dequeue()();
            }
            finally
            {
                _delivering = false;
            }
        }
    }
}
