/*
 * Runs the game's start through the initial loader under each backend condition and checks where
 * it ends: its _stepId and _isError fields, the prompts or popups shown, the saved sign-in in
 * PlayerPrefs and which page was loaded under Main. Start() starts the game and returns the loader
 * Load() gives back. SaveSignIn writes the keys a sign-in leaves, so the loader finds them at
 * start. A normal start ends at step 4 without error; a blocked one stops with _isError set and
 * without the login page.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Assets;
using Framework.Common;
using Framework.Popups;
using Framework.Popups.Message;
using Framework.Utils;
using Game.Data;
using Game.Login;
using Game.Multiplayer;
using Game.Popups;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// The start: no saved sign-in, saved sign-in, initial message, deprecation, backend down.
public class GameStartTests : GameTest
{
    /// <summary>
    /// Starts the game and returns the loader from Load(), whose private state the tests then read.
    /// </summary>
    private InitialLoaderVM Start()
    {
        StartGame();
        return Load();
    }

    private static void SaveSignIn(string username, string password)
    {   // as LoginService leaves them after a sign-in (the password's MD5; earlier versions kept the password itself)
        // autoLogin set to 1 is what makes the loader try the saved username and password at
        // start.
        PlayerPrefs.SetInt("autoLogin", 1);
        PlayerPrefs.SetString("username", username);
        PlayerPrefs.SetString("password", password);
    }

    // Waits for the page only when it is expected (the loader has already ended).
    private bool PageLoaded(string name, bool expected = true)
        => expected ? RunUntil(() => Main.transform.Find(name) != null) : Main.transform.Find(name) != null;

    [Fact]
    public void WithNoSavedSignInTheLoaderEndsOnTheLoginPage()
    {
        var loader = Start();

        // Step 4 without error is the loader's normal end, the baseline the other tests compare
        // against.
        Assert.Equal(4, loader.Get<int>("_stepId"));
        Assert.False(loader.Get<bool>("_isError"));
        Assert.True(PageLoaded("Login"));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void WithSavedSignInTheLoaderSignsInAndEndsOnTheLobby(bool hashed)
    {
        Backend.Store.AddUser("alice", "secret".MD5String(), "alice@example.com");
        // Runs once with the stored hash and once with the plain password.
        SaveSignIn("alice", hashed ? "secret".MD5String() : "secret");

        var loader = Start();

        Assert.Equal(4, loader.Get<int>("_stepId"));
        Assert.False(loader.Get<bool>("_isError"));
        Assert.True(Locator.Get<LoginService>().Model.Connected);
        // Either way LoadUser sends the hash, so a plain saved password is hashed before sending,
        // and the saved value is rewritten to the hash.
        Assert.Contains(Backend.Calls, c => c.Endpoint == "LoadUser" && (string)c.Parameters["u"] == "alice" && (string)c.Parameters["p"] == "secret".MD5String());
        Assert.Equal("secret".MD5String(), PlayerPrefs.GetString("password"));
        Assert.True(PageLoaded("Lobby"));
        // The lobby takes the place of the login page: Login is not under Main at all.
        Assert.Null(Main.transform.Find("Login"));
    }

    [Fact]
    public void AFailedSavedSignInFallsBackToTheLoginPageAndStopsAutoLogin()
    {
        Backend.Store.AddUser("alice", "secret".MD5String(), "alice@example.com");
        // The backend refuses the saved password, yet the loader still ends normally at step 4.
        SaveSignIn("alice", "wrong");

        var loader = Start();

        Assert.Equal(4, loader.Get<int>("_stepId"));
        Assert.False(loader.Get<bool>("_isError"));
        // One prompt reports the failed sign-in, and autoLogin reads 0 even with a default of 1,
        // so it was written as 0.
        Assert.Single(Prompts);
        Assert.Equal(0, PlayerPrefs.GetInt("autoLogin", 1));
        Assert.True(PageLoaded("Login"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(0)]
    public void AnInitialMessageIsShownAndABlockingOneStopsTheStart(int block)
    {
        // The last argument decides whether the message blocks the start.
        Backend.Store.SetInitialMessage(1, "Maintenance", "Back soon", block);

        var loader = Start();

        var prompt = Assert.Single(Prompts);
        // A blocking message cannot be closed by default; the loader stays at step 3 with _isError
        // set and the login page never loads, so PageLoaded checks it without waiting.
        Assert.Equal(("Maintenance", "Back soon", block == 1), (prompt.Title, prompt.Message, prompt.DisableDefaultClose));
        Assert.Equal(block == 1, loader.Get<bool>("_isError"));
        Assert.Equal(block == 1 ? 3 : 4, loader.Get<int>("_stepId"));
        Assert.Equal(block == 0, PageLoaded("Login", block == 0));
    }

    [Theory]
    [InlineData("version_code_deprecated", true)]
    [InlineData("version_code_soft_deprecated", false)]
    public void ADeprecatedVersionShowsTheDeprecationPopupAndAHardOneStopsTheStart(string config, bool hard)
    {
        Backend.Store.SetGameConfig(config, "200"); // the version code itself counts as deprecated
        // Both messages are set so the popup's text shows which kind of deprecation was applied.
        Backend.Store.SetGameConfig("hard_deprecation_message", "Update now");
        Backend.Store.SetGameConfig("soft_deprecation_message", "Update soon");

        var loader = Start();

        // The deprecation notice goes on the popups stack, not among the prompts, and it is the
        // only popup.
        var popup = Assert.Single(Locator.Get<IPopupsStackService>().Model.Popups);
        Assert.Equal("DeprecationPopup.prefab", popup.ContentAssetSource.AssetName);
        var model = Assert.IsType<DeprecationModel>(popup.ContentModel);
        // A hard deprecation shows the hard message in a popup that cannot be closed and ends the
        // start in error without the login page; a soft one lets the start go on to Login.
        Assert.Equal((hard ? "Update now" : "Update soon", hard), (model.Message, model.DisableClose));
        Assert.Equal(hard, loader.Get<bool>("_isError"));
        Assert.Equal(!hard, PageLoaded("Login", !hard));
    }

    [Fact]
    public void WithTheBackendDownTheLoaderEndsInError()
    {
        // With the backend stopped, the loader fails at step 1.
        Backend.Stop();

        var loader = Start();

        Assert.True(loader.Get<bool>("_isError"));
        Assert.Equal(1, loader.Get<int>("_stepId"));
        // Nothing but the InitialLoader object is left under Main, so no page was opened.
        Assert.DoesNotContain(Main.transform.Cast<Transform>(), t => t.name != "InitialLoader");
    }
}
