/*
 * Tests the lobby screens against the in-process backend and room server: the active room list
 * with its ordering and name filter, the latest models fetched from the backend, and match rooms
 * created, joined with or without a password, and left for the lobby room. Peers create rooms as
 * other players, and Listed reads what the server lists, so the room data the game writes can be
 * checked.
 */
using System;
using System.Linq;
using System.Threading;
using Framework.Common;
using Framework.Common.Data;
using Framework.Popups;
using Game.Data;
using Game.Languages;
using Game.Lobby;
using Game.Popups;
using Game.Table;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// The lobby: the room list, the latest models, and match rooms created, joined and left.
public class LobbyTests : RoomsTest
{
    [Fact]
    public void TheRoomListShowsMatchRoomsNewestFirstAndFilters()
    {
        Start();
        SignIn();
        new Peer(7, "bob").Join(null, "Old game");
        var second = DateTime.Now.Second;
        while (DateTime.Now.Second == second) Thread.Sleep(10);
        var carol = new Peer(8, "carol");
        for (int i = 1; i <= 17; i++) carol.Join(null, "Skirmish " + i); // a busy lobby: dates within a second tie
        var vm = Vm<ActiveRoomsVM>();
        var model = Locator.Get<ActiveRoomsService>().Model;

        Invoke(vm, "RefreshRooms");
        // 19 rooms unfiltered: the lobby room, the peer's old game and 17 skirmishes; 18 are shown
        // because the lobby room is left out.
        Assert.Equal(19, model.UnfilteredRooms.Length);
        Assert.Equal(18, vm.Get<int>("RoomsCount"));
        // Newest first puts the older room last, whatever order the tied ones take.
        Assert.Equal("Old game", model.Rooms.Last().RoomData["name"]);
        Assert.DoesNotContain(model.Rooms, r => r.Id == "LobbyUB2_v10");

        // The filter is trimmed, ignores case and matches the creator's name: " BOB " finds the
        // peer's room.
        vm.Set("Filter", " BOB ");
        Invoke(vm, "ApplyFilter");
        Assert.Equal("Old game", Assert.Single(model.Rooms).RoomData["name"]);
        // A substring match, typed in lower case against title-case names.
        vm.Set("Filter", "skirmish 1");
        Invoke(vm, "ApplyFilter");
        Assert.Equal(9, model.Rooms.Length); // 1, 10 … 17
        vm.Set("Filter", "dave");
        Invoke(vm, "ApplyFilter");
        // No match sets NoRoomsFound.
        Assert.True(vm.Get<bool>("NoRoomsFound"));
    }

    [Fact]
    public void LatestModelsAreLoaded()
    {
        Start();
        var vm = Vm<LatestModelsActivityVM>();
        Invoke(vm, "Load");

        Assert.True(RunUntil(() => vm.Get<bool>("HasModels")));
        // The expected list is rebuilt from the store: models whose army has category 0, the ten
        // highest ids, highest first.
        var expected = Backend.Store.Models.Where(m => Backend.Store.FindArmy(m.army_id)?.category == 0)
            .OrderByDescending(m => m.id).Take(10).Select(m => m.id);
        Assert.Equal(expected, Locator.Get<LatestModelsActivityService>().Model.Models.Select(m => m.id));
        // Exactly one backend call was made, getLatestModels.
        Assert.Equal("getLatestModels", Backend.Calls.Single().Event);
    }

    [Fact]
    public void AMatchRoomIsCreatedWithANameAndAnOptionalPassword()
    {
        Start();
        SignIn();
        var creator = MatchCreator(out var popup);
        creator.Set("_name", "");
        Invoke(creator, "_create");
        // An empty name is refused with the localized prompt.
        Assert.Equal(Words.pleaseEnterAName.Localize(), LastPrompt);

        creator.Set("_name", "Alice's table");
        Invoke(creator, "_togglePassword");
        // Turning the password on grows the popup to height 380 from the 250 that MatchCreator
        // sets.
        Assert.True(RunUntil(() => popup.Height == 380, 2));
        creator.Set("_password", "pw");
        Invoke(creator, "_create");

        Assert.Equal(1, GoneToTable);
        var room = Listed().Single().RoomData; // the lobby room closed as its only player left
        // isLobby is "0", and the password is stored as typed.
        Assert.Equal(("Alice's table", "pw", "0", "!$1alice"),
            (room["name"], room["password"], room["isLobby"], room["playersNames"]));
    }

    [Fact]
    public void AMatchRoomIsJoinedFromTheListAndAProtectedOneWithItsPassword()
    {
        Start();
        SignIn();
        var bob = new Peer(7, "bob").Join(null, "Open");
        var carol = new Peer(8, "carol").Join(null, "Closed", "pw");

        Invoke(Container(Listed("Open")), "_join");
        Assert.Equal(1, GoneToTable);
        // The peer in the open room receives PlayerJoined, whose byte array deserializes to the
        // joining player's data.
        Assert.Equal("alice", bob.Received.Where(m => m.Type == "PlayerJoined").Last().GetByteArray(0)
            .GetObject<Game.Common.Data.PlayerBasicData>().username);

        Invoke(Container(Listed("Closed")), "_join");
        // Joining a protected room opens a single popup whose model carries the room's id, name
        // and password.
        var content = (MatchPasswordModel)Locator.Get<IPopupsStackService>().Model.Popups.Single().ContentModel;
        Assert.Equal((Listed("Closed").Id, "Closed", "pw"), (content.RoomId, content.RoomName, content.Password));
        var passwordPopup = Vm<MatchPasswordPopup>();
        passwordPopup.Model = content;
        var wrong = Counter(passwordPopup, "_wrongPasswordTrigger");
        passwordPopup.Set("_password", "nope");
        Invoke(passwordPopup, "_continue");
        // A wrong password fires the wrong-password trigger once and leaves the player in the open
        // room.
        Assert.Equal(1, wrong());
        Assert.Equal("!$1bob,$1alice", Listed("Open").RoomData["playersNames"]);

        passwordPopup.Set("_password", "pw");
        Invoke(passwordPopup, "_continue");
        Assert.Equal(2, GoneToTable);
        Assert.Equal("!$1carol,$1alice", Listed("Closed").RoomData["playersNames"]);
        // Moving to the protected room removes the player from the open one.
        Assert.Equal("!$1bob", Listed("Open").RoomData["playersNames"]);
    }

    [Fact]
    public void FromTheTableThePlayerGoesBackToTheLobbyRoom()
    {
        Start();
        SignIn();
        CreateMatch("Alice's table");
        var content = Add<TableContent>();
        content.enabled = false; // the table's content takes the room's elements; its own parts are the table's tests
        Add<TableComponents>(("_tableContent", content));
        var table = Vm<TableVM>();
        Assert.False(table.Get<bool>("IsSpectator"));

        Invoke(table, "GoToLobbyRoom");
        // Leaving the table counts one change to the lobby.
        Assert.Equal(1, GoneToLobby);
        var lobby = Assert.Single(Listed()).RoomData; // the match room closed; the lobby opened again as a lobby
        Assert.Equal(("Lobby", "1", "$1alice"), (lobby["name"], lobby["isLobby"], lobby["playersNames"]));
    }
}
