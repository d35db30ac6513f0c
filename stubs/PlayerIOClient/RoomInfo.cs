// Stand-in for the Player.IO client SDK (PlayerIOClient.RoomInfo): a listed room.
using System.Collections.Generic;

namespace PlayerIOClient
{
    public class RoomInfo
    {
        internal RoomInfo(string id, string roomType, int onlineUsers, Dictionary<string, string> roomData)
        {
            Id = id;
            RoomType = roomType;
            OnlineUsers = onlineUsers;
            RoomData = roomData;
        }

        public string Id { get; }
        public string RoomType { get; }
        public int OnlineUsers { get; }
        public Dictionary<string, string> RoomData { get; }
    }
}
