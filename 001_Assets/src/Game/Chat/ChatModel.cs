/*
 * Holds the chat state that ChatService mutates and ChatVM republishes: messages, players, muted
 * ids, room name and password, the selected category and three display toggles. The constructor
 * seeds each toggle from player prefs, where only a stored 1 means on. It reads the cursor
 * interval from game config and leaves it at 0 when any link in that chain is null or the text is
 * not an integer.
 */
using Framework.Common.Mvvm;
using Framework.Data;
using Framework.Extensions;
using Game.Common.Data;
using Game.Data;
using System;
using System.Collections.Generic;


namespace Game.Chat
{
    [Serializable]
    public class ChatModel : ObservableModel
    {
        public Category Category;
        
        public ChatMessageInfo.ChatMessageType LastMessageType;

        public string RoomName;
        public bool HasPassword { get { return RoomPassword.IsNotEmpty(); } }

        public bool LogMovements;
        public bool UseCentimeters;
        public bool HideCursors;

        public ChatModel()
        {
            ChatMessages = new List<ChatMessageInfo>();
            Players = new List<PlayerBasicData>();
            MutedPlayers = new List<int>();

            LogMovements = PlayerPrefsProxy.GetInt(LocalConstants.CHAT_LOG_MOVEMENT) == 1;
            UseCentimeters = PlayerPrefsProxy.GetInt(LocalConstants.USE_CENTIMETERS) == 1;
            HideCursors = PlayerPrefsProxy.GetInt(LocalConstants.HIDE_CURSORS) == 1;

            if (int.TryParse(Framework.Common.Locator.Get<IDataService>()?.GameData?.game_configs?.cursor_interval_milliseconds, out int cursor))
            {
                CursorIntervalMilliseconds = cursor;
            }

        }

        public List<ChatMessageInfo> ChatMessages { get; set; }
        public List<PlayerBasicData> Players { get; set; }
        /// <summary>
        /// Player ids whose messages ChatService.InsertChatMessage drops before they reach
        /// ChatMessages.
        /// </summary>
        public List<int> MutedPlayers { get; set; }
        public string RoomPassword { get; set; }
        public int CursorIntervalMilliseconds { get; set; }
    }
}
