/*
 * Contract for the PlayerIO connection: authenticate, join or list rooms, send typed messages with
 * parameters and receive them from a queue or through a delegate. ChatService sets its delegate
 * and then drains GetQueuedMessages, so no message is lost between joining and registering.
 */
using PlayerIOClient;
using System;
using System.Collections.Generic;

namespace Game.Multiplayer
{
    public interface IMultiplayerServerService
    {
        void Authenticate(string gameId, Action<bool> successCallback);
        void JoinRoom(string roomId, string roomType, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Action<bool> successCallback);
        List<Message> GetQueuedMessages();
        void StopQueueingMessages();
        void SetOnMessageDelegate(MessageReceivedEventHandler method, bool add = true);
        void SendMessage(string type, params object[] parameters);
        void ListRooms(string playerioRoomType, Callback<RoomInfo[]> onListSuccessCallback, Callback<PlayerIOError> onListErrorCallback);
        void Logout();
        bool HasConnection();
    }
}
