using System.Collections.Generic;
using System.Linq;
using Backend;
using Framework;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups.Message;
using Framework.Utils;
using Game.Login;
using Newtonsoft.Json.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityPlayer;
using Xunit;

namespace Tests.Jobs;

// Base of the game tests: the backend stand-in in-process on a free loopback port, a fresh Player.IO room server, and
// the game booted as the start program boots it (Main with its Settings assets and GameCustomServices).
public abstract class GameTest : FrameworkTest
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own backend; it is disposed
    /// in Dispose.
    /// </summary>
    protected readonly BackendServer Backend = BackendServer.StartNew();
    protected Main Main { get; private set; }
    protected readonly List<MessagePromptModel> Prompts = new();

    protected GameTest()
    {
        // Clears the room server so rooms left by an earlier test are not listed in this one.
        RoomServer.Reset();
    }

    /// <summary>
    /// This is rebuilt on every read. The version code 200 is the value the deprecation tests mark
    /// as deprecated.
    /// </summary>
    protected JObject Settings => new JObject
    {
        ["Environment"] = new JObject { ["_apiUrl"] = Backend.ApiUrl, ["_assetsUrl"] = Backend.AssetsUrl },
        ["Version"] = new JObject { ["_versionCode"] = 200 },
        ["CustomSettings"] = new JObject(),
        ["InitialLoader"] = new JObject
        {
            ["_loginAssetSource"] = new JObject { ["_assetName"] = "Login.prefab", ["_assetBundleName"] = "login" },
            ["_lobbyAssetSource"] = new JObject { ["_assetName"] = "Lobby.prefab", ["_assetBundleName"] = "lobby" }
        }
    };

    /// <summary>Boots the game and runs frames until Main has registered the services; prompts delivered go to Prompts.</summary>
    protected Main StartGame()
    {
        Main = Player.Boot(Settings);
        Assert.True(RunUntil(() => IsReady(Main)));
        var delivery = Locator.Get<MessagePromptDeliveryService>().Model;
        // Added only after Main is ready, so prompts delivered during boot are not recorded. A
        // change that clears the message adds nothing.
        delivery.OnChange += () => { if (delivery.Message != null) Prompts.Add(delivery.Message); };
        return Main;
    }

    /// <summary>The initial loader run as its loading screen runs it, until it is done or in error.</summary>
    protected InitialLoaderVM Load()
    {
        var loader = ShowLoadingScreen();
        Invoke(loader, "_load");
        Assert.True(RunUntil(() => loader.Get<bool>("_isDone") || loader.Get<bool>("_isError")));
        return loader;
    }

    /// <summary>The loading screen, as the player shows it; returns its view model once started.</summary>
    protected InitialLoaderVM ShowLoadingScreen()
    {
        var vm = Player.LoadingScreen(Settings).GetComponent<InitialLoaderVM>();
        Engine.Frame();
        return vm;
    }

    /// <summary>A registered user in the backend, signed in through the game's LoginService (lobby joined).</summary>
    protected void SignIn(string username = "alice", string password = "secret", int rank = 1)
    {
        // The account is added only when it is missing, so a second SignIn in one test reuses it.
        // The backend keeps the password's MD5, not the password.
        if (Backend.Store.FindUser(username) == null)
            Backend.Store.AddUser(username, password.MD5String(), username + "@example.com", rank);
        var login = Locator.Get<LoginService>();
        login.SignIn(username, password);
        // Waits for either outcome, so a refused sign-in fails on the next assert instead of
        // running out the wait.
        Assert.True(RunUntil(() => login.Model.Connected || login.Model.DidError));
        Assert.True(login.Model.Connected);
    }

    protected static bool Has(IHasObservables vm, string name) => vm.Observables.ContainsKey(name);

    public override void Dispose()
    {
        base.Dispose();
        Backend.Dispose();
    }
}
