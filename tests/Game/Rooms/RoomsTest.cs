using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Assets;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Game.Chat;
using Game.Data;
using Game.Lobby;
using Game.Login;
using Game.Multiplayer;
using Game.Popups;
using Game.Table;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// Base of the sign-in, lobby, match room and chat tests: the game started with the prompts it delivers and the table
// and lobby changes it raises recorded; a second player on the room server through the Player.IO SDK (Peer).
public abstract class RoomsTest : GameTest
{
    /// <summary>
    /// These count only the navigation changes, not every change of the two models.
    /// </summary>
    protected int GoneToTable, GoneToLobby;

    protected void Start()
    {
        StartGame();
        var lobby = Locator.Get<LobbyService>().Model;
        lobby.OnChange += () => { if (lobby.GetChangedName() == LobbyService.GO_TO_TABLE) GoneToTable++; };
        var table = Locator.Get<TableService>().Model;
        table.OnChange += () => { if (table.GetChangedName() == TableService.GO_TO_LOBBY) GoneToLobby++; };
    }

    /// <summary>A view model as its prefab holds it, started.</summary>
    protected static T Vm<T>(params (string, object)[] fields) where T : MonoBehaviour
    {
        // One frame runs the component's start before the test uses it.
        var vm = Add<T>(fields);
        Engine.Frame();
        return vm;
    }

    protected string LastPrompt => Prompts.LastOrDefault()?.Message;

    /// <summary>Counts the invocations of a trigger.</summary>
    protected static Func<int> Counter(IHasObservables vm, string trigger)
    {
        int count = 0;
        ((ObservableTrigger)vm.Observables[trigger]).AddListener((Action<bool>)(b => { if (b) count++; }));
        return () => count;
    }

    /// <summary>The rooms the server lists, as a client asks for them.</summary>
    protected static RoomInfo[] Listed()
    {
        RoomInfo[] rooms = null;
        // The rooms are read right after the calls, so this relies on both callbacks having run by
        // then. At most 99 rooms are listed.
        PlayerIO.Authenticate(PlayerIOHelper.PlayerioGameId, "public", new(), null,
            c => c.Multiplayer.ListRooms("UB2_v10", null, 99, 0, r => rooms = r, null), null);
        return rooms;
    }

    /// <summary>
    /// Null when no room has the name. It throws if two rooms share it.
    /// </summary>
    protected static RoomInfo Listed(string name) => Listed().SingleOrDefault(r => r.RoomData["name"] == name);

    /// <summary>The lobby's "new match" popup: MatchNameCreatorVM observing its popup's model.</summary>
    protected static MatchNameCreatorVM MatchCreator(out PopupModel popupModel)
    {
        var popup = Vm<PopupVM>();
        // Starts at 250; the password toggle is expected to grow it to 380.
        popup.Model = popupModel = new PopupModel { Height = 250 };
        // The view model reaches the popup's model through this Observer, as it does in the
        // prefab.
        var observer = new Observer();
        SetField(observer, "_component", popup);
        SetField(observer, "_observableName", "_model");
        return Vm<MatchNameCreatorVM>(("_popupModel", observer));
    }

    /// <summary>The signed-in player creates a match room through the popup and goes to the table.</summary>
    protected void CreateMatch(string name)
    {
        var creator = MatchCreator(out _);
        creator.Set("_name", name);
        Invoke(creator, "_create");
        // Expects the first move to the table, so call this at most once per test, before any
        // other join.
        Assert.Equal(1, GoneToTable);
    }

    protected static MatchContainer Container(RoomInfo room)
    {
        var container = Vm<MatchContainer>(("_passwordPopup", new AssetSource("MatchPasswordPopup.prefab", "popups")));
        container.Model = room;
        return container;
    }

    /// <summary>Another player, on the room server through the Player.IO SDK as MultiplayerServerService uses it; a
    /// kicked peer leaves by itself.</summary>
    protected sealed class Peer
    {
        public readonly int Id;
        public readonly string Name;
        public readonly List<Message> Received = new();
        private Client _client;
        public Connection Connection;

        public Peer(int id, string name)
        {
            Id = id;
            Name = name;
            PlayerIO.Authenticate(PlayerIOHelper.PlayerioGameId, "public",
                new() { { "userId", id.ToString() }, { "username", name } }, null, c => _client = c, null);
        }

        /// <summary>Joins a room by id, or creates one (null id) with the room data the game sends.</summary>
        public Peer Join(string roomId, string name = null, string password = "")
        {
            // isLobby "0" makes this a match room. "roomCreatedBy" is what the lobby filter
            // matches besides the name.
            var roomData = new Dictionary<string, string> { { "name", name }, { "password", password },
                { "roomCreatedBy", Name }, { "isLobby", "0" }, { "inactivityCheckInterval", "90000" } };
            // A null id creates a room. "UB2_v10" is the same room type that Listed lists.
            _client.Multiplayer.CreateJoinRoom(roomId, "UB2_v10", true, roomData,
                new() { { "userId", Id.ToString() }, { "username", Name }, { "rank", "1" } }, c =>
                {
                    Connection = c;
                    c.OnMessage += (_, m) =>
                    {
                        Received.Add(m);
                        if (m.Type == "KickUser") c.Disconnect();
                    };
                }, null);
            return this;
        }
    }
}
