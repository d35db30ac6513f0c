/*
 * Runs a room's chat by turning multiplayer server messages into ChatMessageInfo entries and
 * player list changes on ChatModel, sending the local user's chat and ping replies back, and
 * storing three display toggles in player prefs. RegisterToMultiplayer must run before messages
 * can arrive. OnMultiplayerMessage dispatches by message type to the Log methods, which resolve
 * user ids against Model.Players and send their output through InsertChatMessage.
 * InsertChatMessage drops muted senders, appends the message and raises named changes that ChatVM
 * maps to list refreshes and triggers.
 */
using Framework.Common;
using Framework.Common.Data;
using Framework.Console;
using Framework.Data;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using Game.Languages;
using Game.Login;
using Game.Multiplayer;
using PlayerIOClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ChatMessageInfo;
using static UnityEngine.Mathf;

namespace Game.Chat
{
    public class ChatService : ModelService<ChatModel>
    {
        /// <summary>
        /// Change names passed to RaiseChange; ChatVM compares the model's changed name against
        /// them to fire its one-shot triggers.
        /// </summary>
        internal const string MessageSent = "MessageSent";
        internal const string ReceivedNewMessage = "ReceivedNewMessage";
        private IMultiplayerServerService _multiplayer;
        private IDataService _dataService;



        public ChatService()
        {
            _multiplayer = Locator.Get<IMultiplayerServerService>();
            _dataService = Locator.Get<IDataService>();
            // Registers the console command Chat AddRandomMessage, which takes a count as text.
            GameConsole.AddCallback("Chat", "AddRandomMessage", AddRandomConsoleMessage, "Add console messages");
        }

        private void AddRandomConsoleMessage(string amountText)
        {
            // Non-numeric input logs an error and falls back to one message; a zero or negative
            // count inserts nothing because the loop never runs.
            if (!int.TryParse(amountText, out int amount))
            {
                Debug.LogError("[Chat] Amount must be a number!");
                amount = 1;
            }

            for (int i = 0; i < amount; i++)
            {
                // Added locally only and never sent to the server; with no local PlayerBasicData
                // yet, the entry is still added with a null sender.
                InsertChatMessage(ChatMessageType.Chat, _dataService.PlayerBasicData, "Test test test test test test test test te ste st");
            }
        }
        public void RegisterToMultiplayer()
        {

            // Clearing first lets a rejoin start from an empty room before the room data is
            // replayed.
            Model.Players.Clear();
            Model.ChatMessages.Clear();
            Model.LastMessageType = ChatMessageType.Default;

            // Installing the handler and then replaying the queued messages in list order through
            // it means room data received before registration still fills the player list and log.
            _multiplayer.SetOnMessageDelegate(OnMultiplayerMessage);
            foreach (var message in _multiplayer.GetQueuedMessages())
            {
                OnMultiplayerMessage(this, message);
            }
        }

        public void ToggleLogMovements()
        {
            // A stored 1 flips to 0 and anything else flips to 1; the pref is written back and
            // mirrored on the model so both agree, then an unnamed change is raised.
            int logMovements = PlayerPrefsProxy.GetInt(LocalConstants.CHAT_LOG_MOVEMENT) == 1 ? 0 : 1;
            PlayerPrefsProxy.SetInt(LocalConstants.CHAT_LOG_MOVEMENT, logMovements);

            Model.LogMovements = logMovements == 1;
            Model.RaiseChange();
        }

        public void ToggleUseCentimeters()
        {

            // Same flip, store and mirror as ToggleLogMovements, for the centimeter display
            // setting.
            int useCentimeters = PlayerPrefsProxy.GetInt(LocalConstants.USE_CENTIMETERS) == 1 ? 0 : 1;
            PlayerPrefsProxy.SetInt(LocalConstants.USE_CENTIMETERS, useCentimeters);

            Model.UseCentimeters = useCentimeters == 1;
            Model.RaiseChange();
        }

        public void ToggleHideCursors()
        {

            // Same flip, store and mirror as ToggleLogMovements, for the cursor hiding setting.
            int hideCursors = PlayerPrefsProxy.GetInt(LocalConstants.HIDE_CURSORS) == 1 ? 0 : 1;
            PlayerPrefsProxy.SetInt(LocalConstants.HIDE_CURSORS, hideCursors);

            Model.HideCursors = hideCursors == 1;
            Model.RaiseChange();
        }

        /// <summary>
        /// Linear search of the room's player list; returns the first id match, or null when the
        /// player is not in the room.
        /// </summary>
        public PlayerBasicData GetPlayerBasicDataById(int playerId)
        {
            foreach (var playerBasicData in Model.Players)
            {
                if (playerBasicData.id == playerId)
                {
                    return playerBasicData;
                }
            }
            return null;
        }

        /// <summary>
        /// Logs a moved table element as a chat line when movement logging is on and the mover is
        /// in the room, using a negative distance to mean undo.
        /// </summary>
        public void LogMovingElement(int userId, float distance, float rotation, string elementName)
        {
            if (!Model.LogMovements)
            {
                return;
            }


            PlayerBasicData user = GetPlayerBasicDataById(userId);
            // Rotation counts only when |rotation × 2.54|, rounded to two places and truncated,
            // reaches 1: a rotation of 0.4 gives 1.016 and counts, while 0.3 gives 0.762 and is
            // ignored.
            int rotationInCentimeters = (int)Abs((float)Math.Round(rotation * 2.54f, 2));
            if (user != null)
            {

                // A zero distance with a rotation below that threshold logs nothing.
                if (distance != 0 || rotationInCentimeters >= 1)
                {
                    string line = "";

                    // With distance 2 and centimeters on, the line reads "name -> Move 2'' (5.1
                    // cm)", because 2 × 2.54 = 5.08 rounds to 5.1; a distance of 0 with enough
                    // rotation gives only the rotation part.
                    if (distance >= 0)
                    {
                        line = elementName + " ->";

                        if (distance > 0)
                        {
                            line += " " + Words.MOVE.Localize() + " " + distance + "''";

                            if (Model.UseCentimeters)
                            {
                                line += " (" + Math.Round(distance * 2.54f, 1) + " cm)";
                            }
                        }

                        if (rotationInCentimeters >= 1)
                        {
                            // The degrees shown are the rotation cast to int, so 45.7 shows as
                            // 45°.
                            line += " " + Words.ROTATION.Localize() + " " + (int)rotation + "°";
                        }

                    }
                    else if (distance < 0)
                    {
                        // An undo line carries only the element name and the Undo text, and any
                        // rotation is ignored.
                        line = elementName + ", " + Words.UNDO.Localize() + "!";
                    }

                    InsertChatMessage(ChatMessageType.ElementMoved, user, line);
                }
            }
        }

        private void LogRoomCurrentData(Message message)
        {
            // The first parameter is a byte array decoded into RoomData; name and password are
            // applied before the players so the change goes out first.
            var roomData = message.GetByteArray(0).GetObject<RoomData>();

            Model.RoomName = roomData.name;
            Model.RoomPassword = roomData.password;
            Model.RaiseChange();

            foreach (var playerBasicData in roomData.players)
            {
                // Existing room members are added without join announcements, and InsertUser skips
                // ids already in the list.
                InsertUser(playerBasicData, false);
            }
        }

        private void LogPlayerJoined(Message message)
        {
            var playerBasicData = message.GetByteArray(0).GetObject<PlayerBasicData>();
            // When the joiner is the local user, the server's record replaces the stored local
            // PlayerBasicData before InsertUser reads its spectator flag.
            if (playerBasicData.id == _dataService.UserData.id)
            {
                _dataService.PlayerBasicData = playerBasicData;
            }
            InsertUser(playerBasicData);
        }

        private void LogRemoveUser(Message message)
        {
            int userId = message.GetInt(0);
            // Removes only the first player with the id, and leaving players who are not in the
            // list are ignored.
            foreach (var playerBasicData in Model.Players)
            {
                if (playerBasicData.id == userId)
                {
                    Model.Players.Remove(playerBasicData);
                    Model.RaiseChange();
                    InsertChatMessage(ChatMessageType.UserLeft, playerBasicData, Words.left.Localize());
                    // The break is required because removing from a List<T> and then continuing
                    // its foreach throws on the next step.
                    break;
                }
            }
        }

        /// <summary>
        /// Unknown message types are ignored; KickUser sends the table back to the lobby,
        /// InactivityDisconnect shows an error prompt and then signs out, and AlivePing is answered
        /// at once.
        /// </summary>
        private void OnMultiplayerMessage(object sender, Message message)
        {
            if (message.Type == "RoomCurrentData")
            {
                LogRoomCurrentData(message);
            }
            else if (message.Type == "PlayerJoined")
            {
                LogPlayerJoined(message);
            }
            else if (message.Type == "PlayerLeft")
            {
                LogRemoveUser(message);
            }
            else if (message.Type == "Chat")
            {
                LogChat(message);
            }
            else if (message.Type == "PrivateChat")
            {
                LogPrivateChat(message);
            }
            else if (message.Type == "Dice")
            {
                LogDice(message);
            }
            else if (message.Type == "DirectionalDice")
            {
                LogDirectionalDice(message);
            }
            else if (message.Type == "KickUser")
            {
                Locator.Get<Table.TableService>().GoToLobbyRoom();
            }
            else if (message.Type == "GrantPermissionToPlay")
            {
                LogGrantPermissionToPlay(message);
            }
            else if (message.Type == "InactivityDisconnect")
            {
                Locator.Get<MessagePromptDeliveryService>().Deliver(Words.unexpectedServerError.Localize());
                Locator.Get<LoginService>().SignOut();
            }
            else if (message.Type == "AlivePing")
            {
                SendAlivePing();
            }
        }

        private void SendAlivePing()
        {
            _multiplayer.SendMessage("AlivePing");
        }

        private void LogGrantPermissionToPlay(Message message)
        {
            // Switches the view to the Chat category before the player ids are looked up.
            SelectCategory(Category.Chat);

            int fromUserId = message.GetInt(0);
            int toUserId = message.GetInt(1);

            PlayerBasicData fromUser = null;
            PlayerBasicData toUser = null;

            // The else-if means a grant where both ids are the same leaves toUser null, so nothing
            // is logged or changed.
            foreach (var playerBasicData in Model.Players)
            {
                if (playerBasicData.id == fromUserId)
                {
                    fromUser = playerBasicData;
                }
                else if (playerBasicData.id == toUserId)
                {
                    toUser = playerBasicData;
                }
            }
            if (fromUser != null && toUser != null)
            {
                InsertChatMessage(ChatMessageType.GrantPermissionToPlay, fromUser, Words.gaveFullPermissionsToPlay.Localize(), toUser);
                // Clears the spectator flag on the receiver's entry in the room list after the
                // message is logged.
                toUser.isSpectator = false;
            }
        }

        private void LogDirectionalDice(Message message)
        {
            // Parameters are the user id, a direction in degrees and a hit flag; for example 135
            // with a hit reads "<random direction> 135° <and hit>".
            int userId = message.GetInt(0);
            int direction = message.GetInt(1);
            bool hit = message.GetBoolean(2);

            string line = Words.randomDirectionIs.Localize() + " " + direction + "°";
            if (hit)
            {
                line += " " + Words.andHit.Localize();
            }

            PlayerBasicData user = GetPlayerBasicDataById(userId);
            if (user != null)
            {
                InsertChatMessage(ChatMessageType.Dice, user, line);
            }
        }

        private void LogDice(Message message)
        {
            int userId = message.GetInt(0);
            int sideCount = message.GetInt(1);
            int diceValue = message.GetInt(2);
            // The fourth parameter is the comma-separated list of individual rolls, shown raw in
            // the final line and parsed here for the tallies.
            string allResultsStr = message.GetString(3);

            string[] allResultsArray = allResultsStr.Split(',');

            List<int> allResults = new List<int>();

            int i;
            foreach (var result in allResultsArray)
            {
                allResults.Add(result.ToInt());
            }

            string resultLine = "";

            Framework.Display.HSVColor initialColor = Framework.Display.HSVColor.FromColor(Color.red);
            Framework.Display.HSVColor finalColor = Framework.Display.HSVColor.FromColor(Color.green);

            bool firstEntry = false;
            // Tallies are built only for multiple dice, and each one is switched on or off in the
            // dice stats model.
            if (allResults.Count > 1)
            {
                if (Locator.Get<Table.DiceStatsService>().Model.TallyUpDiceResults)
                {
                    // Tally up: for each threshold from 2 to sideCount, the number of rolls at or
                    // above it. For a d6 with rolls 1,4,6 this gives 2+: 2, 3+: 2, 4+: 2, 5+: 1,
                    // 6+: 1, and thresholds with a count of 0 are skipped.
                    for (i = 2; i <= sideCount; i++)
                    {
                        // The lambda reads the shared i, which is safe because Count runs
                        // immediately within the same iteration.
                        int count = allResults.Count((s) => s >= i);
                        if (count > 0)
                        {
                            if (firstEntry)
                            {
                                resultLine += ", ";
                            }

                            firstEntry = true;

                            // The colour is a red-to-green HSV lerp placed by where i sits between
                            // 2 and sideCount.
                            float range = Framework.Utils.MiscUtils.DistanceFromStartInPercentage(2, sideCount, i);
                            Framework.Display.HSVColor hsvColor = Framework.Display.HSVColor.Lerp(initialColor, finalColor, range);
                            Color color = hsvColor.ToColor();
                            resultLine += "<#" + Framework.Display.DisplayUtils.ColorToHex(color) + ">";

                            // The link id is sideCount_count_rest, so 5+ in the d6 example links
                            // "6_1_2", meaning one roll matched and two did not.
                            resultLine += string.Format("<link={0}_{1}_{2}><u>{3}+</u>: {4}</link>", sideCount, count, allResults.Count - count, i, count);
                        }
                    }
                }

                if (Locator.Get<Table.DiceStatsService>().Model.TallyDownDiceResults)
                {
                    if (Locator.Get<Table.DiceStatsService>().Model.TallyUpDiceResults)
                    {
                        // "<br>" separates the two tallies only when both are on, and resetting
                        // firstEntry keeps the second tally from starting with a comma.
                        resultLine += "<br>";
                    }

                    firstEntry = false;
                    // Tally down: for each threshold from 1 to sideCount − 1, the number of rolls
                    // at or below it; the d6 example gives 1-: 1, 2-: 1, 3-: 1, 4-: 2, 5-: 2.
                    for (i = 1; i < sideCount; i++)
                    {
                        int count = allResults.Count((s) => s <= i);

                        if (count > 0)
                        {
                            if (firstEntry)
                            {
                                resultLine += ", ";
                            }

                            firstEntry = true;

                            // The colour position is sideCount − i over the range 1 to sideCount −
                            // 1, reversing the order used by the tally-up colours.
                            float range = Framework.Utils.MiscUtils.DistanceFromStartInPercentage(1, sideCount - 1, sideCount - i);
                            Framework.Display.HSVColor hsvColor = Framework.Display.HSVColor.Lerp(initialColor, finalColor, range);
                            Color color = hsvColor.ToColor();
                            resultLine += "<#" + Framework.Display.DisplayUtils.ColorToHex(color) + ">";

                            resultLine += string.Format("<link={0}_{1}_{2}><u>{3}-</u>: {4}</link>", sideCount, count, allResults.Count - count, i, count);
                        }
                    }
                }
            }

            PlayerBasicData user = GetPlayerBasicDataById(userId);

            // The tally is built even when the roller is not in the room, but only a known
            // roller's message is inserted.
            if (user != null)
            {
                string line = Words.rolled.Localize() + " <b><color=#44CCDD>" + diceValue + "</color></b><size=90%><color=#888888><i>d" + sideCount + "</i></color></size>: <#AAAAAA>(" + allResultsStr + ")\n" + resultLine;
                InsertChatMessage(ChatMessageType.Dice, user, line);
            }
        }

        private void LogPrivateChat(Message message)
        {
            // Like a permission grant, this switches to the Chat category and needs both the
            // sender and the receiver in the room; the same id on both ends logs nothing.
            SelectCategory(Category.Chat);

            int fromUserId = message.GetInt(0);
            int toUserId = message.GetInt(1);

            PlayerBasicData fromUser = null;
            PlayerBasicData toUser = null;

            foreach (var playerBasicData in Model.Players)
            {
                if (playerBasicData.id == fromUserId)
                {
                    fromUser = playerBasicData;
                }
                else if (playerBasicData.id == toUserId)
                {
                    toUser = playerBasicData;
                }
            }


            if (fromUser != null && toUser != null)
            {
                InsertChatMessage(ChatMessageType.PrivateChat, fromUser, message.GetString(2), toUser);
            }
        }

        private void LogChat(Message message)
        {
            // The parameters are the sender id and then the text; senders not in the room are
            // ignored.
            int userId = message.GetInt(0);

            PlayerBasicData user = GetPlayerBasicDataById(userId);
            if (user != null)
            {
                InsertChatMessage(ChatMessageType.Chat, user, message.GetString(1));
            }
        }

        internal void SubmitStringMessage(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Only trimmed, non-blank text from a local user with known player data is shown
                // and sent; the local copy is inserted before sending so it appears at once.
                message = message.Trim();
                if (message != "" && _dataService.PlayerBasicData != null)
                {
                    Debug.Log("Chat Message: " + message);
                    InsertChatMessage(ChatMessageType.Chat, _dataService.PlayerBasicData, message);
                    _multiplayer.SendMessage("Chat", _dataService.UserData.id, message);
                }
                // MessageSent is raised for any non-empty input, even whitespace-only input that
                // was not sent, so the view can react to every submit.
                Model.RaiseChange(MessageSent);
            }
        }

        private void InsertChatMessage(ChatMessageType chatMessageType, PlayerBasicData playerBasicData, string message = "", PlayerBasicData privateReceiverPlayerBasicData = null)
        {
            // A null sender is never treated as muted; muted senders are dropped before
            // LastMessageType changes.
            if (playerBasicData != null && Model.MutedPlayers.Contains(playerBasicData.id))
            {
                return;
            }

            // Stamped with the local clock at insertion time, not the time it was sent.
            var chatMessageInfo = new ChatMessageInfo(DateTime.Now, chatMessageType, playerBasicData, message, privateReceiverPlayerBasicData);
            Model.LastMessageType = chatMessageType;
            Model.ChatMessages.Add(chatMessageInfo);
            Model.RaiseChange("ChatMessages");

            // ReceivedNewMessage fires only for messages from other users, never for the local
            // user's own or for messages with no sender.
            if (playerBasicData != null && playerBasicData.id != _dataService.UserData.id)
            {
                Model.RaiseChange(ReceivedNewMessage);
            }

        }

        private void InsertUser(PlayerBasicData playerBasicData, bool announcePlayerJoined = true)
        {
            // Duplicate ids are ignored, so replayed room data and a later join for the same
            // player do not add them twice.
            foreach (var player in Model.Players)
            {
                if (player.id == playerBasicData.id)
                {
                    return;
                }
            }

            Model.Players.Add(playerBasicData);
            Model.RaiseChange("Players");

            if (announcePlayerJoined)
            {
                string line = Words.joined.Localize();
                // This reads the local PlayerBasicData, which LogPlayerJoined sets first when the
                // joiner is the local user. Non-spectators get an invite hint when this join
                // leaves one player in the room and a grant-permission hint when it leaves two.
                if (!_dataService.PlayerBasicData.isSpectator)
                {
                    if (Model.Players.Count == 1)
                    {
                        line += "\n \n" + Words.INVITE.Localize();
                    }
                    else if (Model.Players.Count == 2)
                    {
                        line += "\n \n" + Words.GRANT_PERMISSION.Localize();
                    }
                }

                InsertChatMessage(ChatMessageType.UserJoined, playerBasicData, line);
            }
        }

        public void SelectCategory(Category category)
        {
            // Raises a change only when the category actually differs.
            if (Model.Category != category)
            {
                Model.Category = category;
                Model.RaiseChange();
            }
        }

        public void CopyChatToClipboard()
        {
            string bigString = "";

            // Joins each message's string form with a newline after every entry, so the copied
            // text ends with a newline.
            foreach (var msg in Model.ChatMessages)
            {
                bigString += msg + "\n";
            }

            UniClipboard.SetText(bigString);
        }
    }
}
