/*
 * Chat log entry: the constructor copies time, message kind, sender, text and an optional private
 * receiver into public fields.
 */
using System;
using Game.Common.Data;

public class ChatMessageInfo
{
    public enum ChatMessageType
    {
        Default,
        Chat,
        PrivateChat,
        UserJoined,
        UserLeft,
        ElementMoved,
        Dice,
        GrantPermissionToPlay
    }

    public DateTime Date;
    public ChatMessageType Type;
    public PlayerBasicData PlayerBasicData;
    public string Message;
    public PlayerBasicData PrivateReceiverPlayerBasicData;

    public ChatMessageInfo(DateTime date, ChatMessageType type, PlayerBasicData playerBasicData, string message, PlayerBasicData privateReceiverPlayerBasicData)
    {
        Date = date;
        Type = type;
        PlayerBasicData = playerBasicData;
        Message = message;
        PrivateReceiverPlayerBasicData = privateReceiverPlayerBasicData;
    }

    /// <summary>
    /// Renders HH:mm time, sender name and text, e.g. "14:05 Guest1234: hi"; a null sender gives
    /// "14:05 : hi" because the null-conditional name concatenates as empty.
    /// </summary>
    public override string ToString()
    {
        return Date.ToString("HH:mm") + " " + PlayerBasicData?.username + ": " + Message;
    }
}
