using Game.Common.Data;
using System.Collections.Generic;
namespace Game.Common.BinaryData
{
    public class RoomData
    {
        public string name;
        public string password;
        public string roomCreatedBy;
        public bool isLobby;
        public int autoincrementModelId;

        public int groundId = 1;
        public int groundWidth = 72;
        public int groundHeight = 48;

        public List<PlayerBasicData> players;
        public List<ElementBinaryData> elements;
        public bool mapLocked = false;
    }
}
