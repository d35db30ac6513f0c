/*
 * Drives a match room's chat from the signed-in player's side while a peer is connected to the
 * room server: joining, public and private messages, muting, granting play, kicking and copying to
 * the clipboard. It also checks that a kicked player returns to the lobby room and that the chat
 * settings carry over to a new model. Last reads the newest chat message as type, sender, text and
 * private receiver, and By keeps the first two. Assertions read both the chat model and what the
 * peer received or the listed room data shows.
 */
using System.Linq;
using Framework.Common;
using Game.Chat;
using Game.Data;
using Game.Languages;
using Game.Popups;
using UnityEngine;
using Xunit;
using static ChatMessageInfo;

namespace Tests.Jobs;

// The chat of a match room (ChatVM, ChatPlayerBasicVM) with a second player on the room server.
public class ChatTests : RoomsTest
{
    private static ChatModel Chat => Locator.Get<ChatService>().Model;

    private static (ChatMessageType, string, string, string) Last()
    {
        var m = Chat.ChatMessages.Last();
        return (m.Type, m.PlayerBasicData.username, m.Message, m.PrivateReceiverPlayerBasicData?.username);
    }

    private static (ChatMessageType, string) By() => (Last().Item1, Last().Item2);

    [Fact]
    public void TheGameSeesAPlayerJoinTalkWhisperBeMutedGrantedKickedAndLeave()
    {
        Start();
        SignIn();
        CreateMatch("Alice's table");
        int alice = Locator.Get<IDataService>().UserData.id;
        var chat = Vm<ChatVM>();
        // The chat registers before the peer joins, so that join appears as a chat message.
        Invoke(chat, "RegisterToMultiplayer");
        Assert.Equal("Alice's table", chat.Get<string>("RoomName"));
        Assert.Equal((ChatMessageType.UserJoined, "alice"), By());

        var bob = new Peer(7, "bob").Join(Listed("Alice's table").Id);
        Assert.Equal(2, chat.Get<int>("PlayersCount"));
        Assert.Equal((ChatMessageType.UserJoined, "bob"), By());
        // The peer's join message ends with the localized grant-permission text.
        Assert.EndsWith(Words.GRANT_PERMISSION.Localize(), Last().Item3);

        bob.Connection.Send("Chat", 7, "hi");
        Assert.Equal((ChatMessageType.Chat, "bob", "hi", null), Last());
        // Surrounding spaces are trimmed: "  hello " is shown as "hello", and the peer receives it
        // with the sender's id first.
        Invoke(chat, "SubmitStringMessage", "  hello ");
        Assert.Equal((ChatMessageType.Chat, "alice", "hello", null), Last());
        var said = bob.Received.Last();
        Assert.Equal(("Chat", alice, "hello"), (said.Type, said.GetInt(0), said.GetString(1)));

        var player = Vm<ChatPlayerBasicVM>();
        player.Model = Chat.Players.Single(p => p.username == "bob");
        // The People category is selected first; sending a private message switches back to Chat.
        Invoke(chat, "SelectCategory", Category.People);
        player.Set("_message", "psst");
        Invoke(player, "_sendPrivateMessage");
        Assert.Equal((ChatMessageType.PrivateChat, "alice", "psst", "bob"), Last());
        Assert.Equal(Category.Chat, chat.Get<Category>("Category"));
        // For the peer the private text sits at index 2 of a PrivateChat message.
        Assert.Equal(("PrivateChat", "psst"), (bob.Received.Last().Type, bob.Received.Last().GetString(2)));

        Invoke(player, "_toggleMuteUser");
        Assert.True(player.Get<bool>("_isUserMuted"));
        bob.Connection.Send("Chat", 7, "spam");
        // While muted, the peer's "spam" does not become the last message, which stays "psst".
        Assert.Equal("psst", Last().Item3);
        // Unmuted again before the grant.
        Invoke(player, "_toggleMuteUser");

        Invoke(player, "_allowUserToPlay");
        Assert.Equal((ChatMessageType.GrantPermissionToPlay, "alice", "bob"), (Last().Item1, Last().Item2, Last().Item4));
        Assert.False(player.Model.isSpectator);
        // After the grant the listed player names hold both players with the same prefix.
        Assert.Equal("!$1alice,!$1bob", Listed("Alice's table").RoomData["playersNames"]);

        Invoke(player, "_kickUserOut");
        Assert.Equal("KickUser", bob.Received.Last().Type);
        // Kicking sends KickUser to the peer, which disconnects, so the chat shows it leaving and
        // the room lists only the signed-in player.
        Assert.Equal((ChatMessageType.UserLeft, "bob"), By());
        Assert.Equal("alice", Assert.Single(Chat.Players).username);
        Assert.Equal("!$1alice", Listed("Alice's table").RoomData["playersNames"]);

        Invoke(chat, "CopyChatToClipboard");
        // Only non-empty lines with a colon count as messages; the muted "spam" is absent from the
        // copy.
        var lines = UniClipboard.GetText().Split('\n').Where(l => l != "" && l.Contains(':')).ToList();
        Assert.Contains(lines, l => l.EndsWith(" bob: hi"));
        Assert.DoesNotContain(lines, l => l.Contains("spam"));
    }

    [Fact]
    public void AKickedPlayerGoesBackToTheLobbyRoom()
    {
        Start();
        SignIn();
        // The peer creates the room, and the signed-in player joins it from the list.
        var bob = new Peer(7, "bob").Join(null, "Bob's table");
        Invoke(Container(Listed("Bob's table")), "_join");
        Invoke(Vm<ChatVM>(), "RegisterToMultiplayer");

        // A KickUser carrying the signed-in player's id sends the game back to the lobby once.
        bob.Connection.Send("KickUser", Locator.Get<IDataService>().UserData.id);
        Assert.Equal(1, GoneToLobby);
        Assert.Equal("!$1bob", Listed("Bob's table").RoomData["playersNames"]);
        // After the kick the match room lists only the peer, and the lobby room the signed-in
        // player.
        Assert.Equal("$1alice", Listed("Lobby").RoomData["playersNames"]);
    }

    [Fact]
    public void TheChatSettingsAreToggledAndKept()
    {
        Start();
        var chat = Vm<ChatVM>();
        Invoke(chat, "ToggleLogMovements");
        Invoke(chat, "ToggleUseCentimeters");
        Invoke(chat, "ToggleHideCursors");
        // Hide cursors toggled twice ends false.
        Invoke(chat, "ToggleHideCursors");
        Assert.Equal((true, true, false), (chat.Get<bool>("LogMovements"), chat.Get<bool>("UseCentimeters"), chat.Get<bool>("HideCursors")));

        var next = new ChatModel(); // the next run's chat
        // A new model reads the same three values, so the settings outlive the view model.
        Assert.Equal((true, true, false), (next.LogMovements, next.UseCentimeters, next.HideCursors));
    }
}
