// Stand-in for the Player.IO client SDK (PlayerIOClient.Connection): a player's connection to a room of the
// in-process RoomServer. Messages arrive through RoomServer's delivery queue, on the caller's thread.
using Game.Common.Data;

namespace PlayerIOClient
{
    public class Connection
    {
        internal readonly Room Room;
        internal readonly PlayerBasicData Player;
        internal bool Connected = true;

        internal Connection(Room room, PlayerBasicData player)
        {
            Room = room;
            Player = player;
        }

        public event MessageReceivedEventHandler OnMessage;
        public event DisconnectEventHandler OnDisconnect;

        public void Send(string type, params object[] parameters)
        {
            if (!Connected)
                return;
            var message = Message.Create(type, parameters);
            RoomServer.Received.Add(message);
            Room.Handle(this, message);
            RoomServer.Flush();
        }

        public void Disconnect()
        {
            if (!Connected)
                return;
            Connected = false;
            RoomServer.Leave(this);
            RoomServer.Enqueue(() => OnDisconnect?.Invoke(this, "Disconnected"));
            RoomServer.Flush();
        }

        internal void Deliver(Message message)
        {
            RoomServer.Enqueue(() =>
            {
                if (Connected)
                    OnMessage?.Invoke(this, message);
            });
        }
    }
}
