// Stand-in for the Player.IO client SDK (PlayerIOClient.Multiplayer): rooms are those of the in-process RoomServer.
using System.Collections.Generic;

namespace PlayerIOClient
{
    public class Multiplayer
    {
        public bool UseSecureConnections { get; set; }

        public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData,
            Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback)
        {
            RoomServer.CreateJoinRoom(roomId, roomType, roomData, joinData, successCallback);
        }

        public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset,
            Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback)
        {
            // Ignores searchCriteria and errorCallback; Player.IO filters rooms by the criteria
            // and reports failures there.
            var rooms = RoomServer.ListRooms(roomType, resultLimit, resultOffset);
            RoomServer.Enqueue(() => successCallback(rooms));
            RoomServer.Flush();
        }
    }
}
