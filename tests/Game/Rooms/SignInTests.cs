/*
 * Drives the sign-in page's view model and the register, forgot-password and user popups through
 * their private members, then checks what reached the fake backend, the data service, the lobby
 * room's player list and PlayerPrefs. Each test starts the game, sets fields by name and invokes a
 * handler by name. Where the work goes through the backend, the test waits with RunUntil before
 * asserting. The lobby room's playersNames entry shows whether the user joined the lobby, and the
 * autoLogin, username and password keys show what sign-in is kept for the next start.
 */
using System.Linq;
using Framework.Common;
using Framework.Utils;
using Game.Data;
using Game.Languages;
using Game.Login;
using Game.Popups;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// Login page (LoginVM), register, forgot password and delete account.
public class SignInTests : RoomsTest
{
    /// <summary>
    /// Starts the game and returns the LoginVM that Vm finds afterwards, so each test works on the
    /// page the started game holds.
    /// </summary>
    private LoginVM Login()
    {
        Start();
        return Vm<LoginVM>();
    }

    /// <summary>
    /// Returns the playersNames entry of the listed room with the lobby's id, or null when that
    /// room is not listed. The tests expect a dollar sign and the rank before each name, so a
    /// rank-2 user reads "$2" followed by the username.
    /// </summary>
    private static string LobbyPlayers() => Listed().SingleOrDefault(r => r.Id == "LobbyUB2_v10")?.RoomData["playersNames"];

    [Fact]
    public void SignInLoadsTheUserAndJoinsTheLobbyRoom()
    {
        // The account is stored with the MD5 of its password and with rank 2, which must come back
        // through LoadUser into the user data.
        Backend.Store.AddUser("alice", "secret".MD5String(), "alice@example.com", 2);
        var login = Login();
        login.Set("Username", "alice");
        login.Set("Password", "secret");
        Invoke(login, "SignIn");

        // Sign-in goes through the backend, so the test waits for Connected before reading any
        // result.
        Assert.True(RunUntil(() => login.Get<bool>("Connected")));
        var call = Backend.Calls.Single(c => c.Endpoint == "LoadUser");
        // LoadUser receives the hash of the typed password in its p parameter, not the typed text.
        Assert.Equal("secret".MD5String(), (string)call.Parameters["p"]);
        Assert.Equal(2, Locator.Get<IDataService>().UserData.rank);
        Assert.Equal("$2alice", LobbyPlayers());
        Assert.Equal(1, PlayerPrefs.GetInt("autoLogin"));
        Assert.Equal("alice", PlayerPrefs.GetString("username"));
        Assert.Equal("secret".MD5String(), PlayerPrefs.GetString("password")); // kept for the next start, not the password itself
    }

    [Fact]
    public void AWrongPasswordOrAnEmptyFieldIsRefusedWithItsPrompt()
    {
        Backend.Store.AddUser("alice", "secret".MD5String(), "alice@example.com");
        var login = Login();
        login.Set("Username", "alice");
        login.Set("Password", "wrong");
        // A wrong password still reaches the backend once; the refusal comes back and sets
        // DidError.
        Invoke(login, "SignIn");
        Assert.True(RunUntil(() => login.Get<bool>("DidError")));
        Assert.Single(Backend.Calls, c => c.Endpoint == "LoadUser");

        // An empty field is refused before any call: DidError holds without waiting, and the
        // LoadUser count stays at one.
        login.Set("Password", "");
        Invoke(login, "SignIn");
        Assert.True(login.Get<bool>("DidError"));
        Assert.Single(Backend.Calls, c => c.Endpoint == "LoadUser");
        // Both refusals show the same localized prompt, so it is counted twice.
        Assert.Equal(2, Prompts.Count(p => p.Message == Words.usernameAndPassWrong.Localize()));
        Assert.False(login.Get<bool>("Connected"));
        Assert.Null(LobbyPlayers());
    }

    [Fact]
    public void AGuestSignsInWithoutTheServerAsRankZero()
    {
        var login = Login();
        // Guest sign-in makes no backend round trip, so Connected is checked at once without
        // RunUntil.
        Invoke(login, "SignInAsGuest");

        Assert.True(login.Get<bool>("Connected"));
        Assert.DoesNotContain(Backend.Calls, c => c.Endpoint == "LoadUser");
        var user = Locator.Get<IDataService>().UserData;
        Assert.Equal(0, user.rank);
        // The guest's list entry carries rank 0 before the username the guest was given.
        Assert.Equal("$0" + user.username, LobbyPlayers());
        // The default of 1 would come back if the key were absent, so reading 0 shows the guest
        // sign-in wrote 0.
        Assert.Equal(0, PlayerPrefs.GetInt("autoLogin", 1));

        // The guest signs out first, so the account's sign-in below must set autoLogin back to 1.
        Invoke(login, "SignOut");
        SignIn(); // an account's sign-in after the guest's is kept for the next start
        Assert.Equal(1, PlayerPrefs.GetInt("autoLogin"));
    }

    [Fact]
    public void SignOutLeavesTheLobbyRoomAndForgetsThePassword()
    {
        Start();
        SignIn();
        var login = Vm<LoginVM>();
        Invoke(login, "SignOut");

        Assert.False(login.Get<bool>("Connected"));
        Assert.Null(LobbyPlayers());
        // Sign-out writes an empty password but keeps the username.
        Assert.Equal("", PlayerPrefs.GetString("password"));
        Assert.Equal("alice", PlayerPrefs.GetString("username"));
    }

    [Fact]
    public void RegisterCreatesAnAccountOnceAndRefusesAMalformedEmail()
    {
        Start();
        var register = Vm<RegisterVM>();
        // success() reports how many times the view model's _success member has been raised since
        // this point.
        var success = Counter(register, "_success");
        // Fills the form, submits and waits until a new prompt appears, since each outcome below,
        // refused or accepted, ends in one.
        void Submit(string username, string email)
        {
            register.Set("_username", username);
            register.Set("_password", "pw");
            register.Set("_email", email);
            int prompts = Prompts.Count;
            Invoke(register, "_onSubmit");
            Assert.True(RunUntil(() => Prompts.Count > prompts));
        }

        // The address without a domain ending is refused as malformed before any RegisterEndPoint
        // call.
        Submit("bob", "bob@example");
        Assert.Equal(Words.useProperEmail.Localize(), LastPrompt);
        Assert.DoesNotContain(Backend.Calls, c => c.Endpoint == "RegisterEndPoint");

        // Spaces around the username are trimmed: the account is found as bob and stores the MD5
        // of the password.
        Submit(" bob ", "bob@example.com");
        Assert.Equal(Words.REGISTRATION_SUCCESS.Localize(), LastPrompt);
        Assert.Equal(1, success());
        Assert.Equal("pw".MD5String(), Backend.Store.FindUser("bob").hashedPassword);
        // After registering, the login model takes the new username and the hashed password is
        // saved, as after a sign-in.
        Assert.Equal("bob", Locator.Get<LoginService>().Model.Username);
        Assert.Equal("pw".MD5String(), PlayerPrefs.GetString("password"));

        // BOB is refused as already used, so the username check ignores case; a new name with a
        // registered address is refused as a used email.
        Submit("BOB", "other@example.com");
        Assert.Equal(Words.usernameAlreadyUsed.Localize(), LastPrompt);
        Submit("carol", "bob@example.com");
        Assert.Equal(Words.emailAlreadyUsed.Localize(), LastPrompt);
        // Neither refusal raised _success again or created the second account.
        Assert.Equal(1, success());
        Assert.Null(Backend.Store.FindUser("carol"));
    }

    [Fact]
    public void ForgotPasswordSendsAProperAddressOnly()
    {
        Start();
        var popup = Vm<ForgotPasswordPopup>();
        var submitted = Counter(popup, "_didSubmit");
        // An address without an at sign is refused with the proper-email prompt without waiting,
        // before any request.
        popup.Set("_emailString", "alice.example.com");
        Invoke(popup, "_submit");
        Assert.Equal(Words.useProperEmail.Localize(), LastPrompt);

        // Spaces are trimmed before sending: the backend records the bare address, and only once.
        popup.Set("_emailString", " alice@example.com ");
        Invoke(popup, "_submit");
        Assert.True(RunUntil(() => Backend.Store.ForgotPasswordEmails.Count > 0));
        Assert.Equal(new[] { "alice@example.com" }, Backend.Store.ForgotPasswordEmails);
        Assert.Equal(1, submitted());
        // Only the first refusal prompted; the accepted submit adds no prompt.
        Assert.Single(Prompts);
    }

    [Fact]
    public void DeleteAccountForgetsTheSignInAndRemovesTheAccount()
    {
        Start();
        SignIn();
        // Deleting from the user popup removes the account on the backend, which the test waits
        // for.
        Invoke(Vm<UserPopup>(), "_deleteAccount");

        Assert.True(RunUntil(() => Backend.Store.FindUser("alice") == null));
        // Non-empty defaults are passed, so empty results show that username and password were
        // written as empty rather than deleted; autoLogin is written as 0 and the login model's
        // username is cleared too.
        Assert.Equal(0, PlayerPrefs.GetInt("autoLogin", 1));
        Assert.Equal("", PlayerPrefs.GetString("username", "x"));
        Assert.Equal("", PlayerPrefs.GetString("password", "x"));
        Assert.Equal("", Locator.Get<LoginService>().Model.Username);
    }
}
