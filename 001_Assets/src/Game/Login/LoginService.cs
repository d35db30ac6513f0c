/*
 * Drives sign-in for the login screen and reports progress through the shared LoginModel, raising
 * a change after each state update. An account sign-in sends the username and an MD5 password to
 * the LoadUser endpoint, while a guest sign-in builds user data locally; both end in
 * OnSignInResponse. From there, on mobile, purchases are set up from the game's SKUs, then the
 * multiplayer backend is authenticated and the lobby room joined, each step continuing only from
 * the previous one's success callback. Any failure sets DidError and delivers an error prompt, and
 * only a joined lobby sets Connected to true.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Framework.Popups.Message;
using Framework.Purchases;
using Framework.Utils;
using Game.Data;
using Game.Languages;
using Game.Multiplayer;
using Game.Server;
using UnityEngine;

namespace Game.Login
{
    public class LoginService : ModelService<LoginModel>
    {
        /// <summary>
        /// Resolved once at construction. It receives the user data, and its GameData supplies the
        /// SKU list used after sign-in.
        /// </summary>
        private IDataService _dataService;

        /// <summary>
        /// Set by each sign-in path before OnSignInResponse runs, which reads it to store
        /// AUTO_LOGIN as 0 for guests and 1 for accounts.
        /// </summary>
        private bool _guestLogin;

        public LoginService()
        {
            _dataService = Locator.Get<IDataService>();
        }

        /// <summary>
        /// Updates the model and prefs without contacting the server. The model keeps the plain
        /// password while prefs get only its MD5 string, which the model constructor restores on
        /// the next start.
        /// </summary>
        public void SetUsernameAndPassword(string username, string password)
        {
            Model.Username = username;
            Model.Password = password;
            PlayerPrefsProxy.SetString(LocalConstants.USERNAME, Model.Username);
            PlayerPrefsProxy.SetString(LocalConstants.PASSWORD, MiscUtils.MD5String(Model.Password));
            Model.RaiseChange();
        }

        /// <summary>
        /// Copies the given credentials into the model and raises a change before validating, so
        /// the screen reflects what was submitted even when validation fails.
        /// </summary>
        public void SignIn(string username, string password)
        {
            Model.Username = username;
            Model.Password = password;
            Model.RaiseChange();
            SignIn();
        }

        public void SignIn()
        {
            // Both fields must be non-empty, otherwise no request is made and the error prompt is
            // shown. The final RaiseChange covers both branches.
            if (!String.IsNullOrEmpty(Model.Username) && !String.IsNullOrEmpty(Model.Password))
            {
                Model.DidError = false;
                _guestLogin = false;
                Debug.Log("Try to SignIn Username: " + Model.Username);
                // Only the password's MD5 is saved (LoadUser takes it as p): restored at start as the password, it is sent as saved
                var hashedPassword = Model.Password == PlayerPrefsProxy.GetString(LocalConstants.PASSWORD, "") && Regex.IsMatch(Model.Password, "^[0-9a-f]{32}$") ? Model.Password : MiscUtils.MD5String(Model.Password);
                // Username and hash are saved before any reply arrives, so they stay saved even if
                // LoadUser fails.
                PlayerPrefsProxy.SetString(LocalConstants.USERNAME, Model.Username);
                PlayerPrefsProxy.SetString(LocalConstants.PASSWORD, hashedPassword);
                var parameters = new Dictionary<string, string> { { "u", Model.Username }, { "p", hashedPassword } };
                // The reply goes to OnSignInResponse, where null counts as failure. The returned
                // request is handed to the loading spinner service.
                var request = Locator.Get<IRemoteCaller>().Call<UserDataModel>(EndPoints.LoadUser, parameters, OnSignInResponse);
                Locator.Get<LoadingSpinnerService>().Add(request);
            }
            else
            {
                Model.DidError = true;
                var prompt = new MessagePromptModel(Words.error, Words.usernameAndPassWrong);
                Locator.Get<MessagePromptDeliveryService>().Deliver(prompt);
            }
            Model.RaiseChange();
        }

        public void SignInAsGuest()
        {
            Model.DidError = false;
            Model.RaiseChange();
            // A stored guest name and id take precedence; otherwise a new name and an id from
            // Random.Range (upper bound exclusive, so 11111111 to 99999998) are used. Both
            // defaults are computed on every call, even when a stored value wins.
            var guestName = PlayerPrefsProxy.GetString(LocalConstants.GUEST_USERNAME, GuestNamesFactory.GenerateGuestName());
            var guestId = PlayerPrefsProxy.GetInt(LocalConstants.GUEST_ID, UnityEngine.Random.Range(11111111, 99999999));
            var userData = new UserDataModel
            {
                username = guestName,
                id = guestId,
                rank = 0,
                defaultArmyId = PlayerPrefsProxy.GetInt(LocalConstants.DEFAULT_ARMY_ID, 17)
            };
            _dataService.UserData = userData;
            // The flag must be set before OnSignInResponse, which stores AUTO_LOGIN from it. The
            // saved password is cleared, so the next start restores an empty one.
            _guestLogin = true;
            PlayerPrefsProxy.SetString(LocalConstants.PASSWORD, "");
            OnSignInResponse(_dataService.UserData);
        }

        void OnSignInResponse(UserDataModel userData)
        {
            if (userData != null)
            {
                PlayerPrefsProxy.SetInt(LocalConstants.AUTO_LOGIN, _guestLogin ? 0 : 1);
                _dataService.UserData = userData;
                var deviceService = Locator.Get<DeviceService>();

                // Purchase setup runs only on mobile; other devices go straight to multiplayer
                // authentication.
                if (deviceService.IsMobile())
                {
                    var skus = new List<Framework.Common.Data.Sku>();
                    // Each SKU maps to the current platform's store id, keeps amount_mobile as its
                    // price in US pennies, and is disabled when active is 0. On a mobile device
                    // that is neither Android nor iOS, the list stays empty but is still passed to
                    // Initialize.
                    foreach (var gameSku in _dataService.GameData.skus)
                    {
                        if (deviceService.IsAndroid())
                        {
                            skus.Add(new Framework.Common.Data.Sku
                            {
                                Id = gameSku.google_id,
                                PriceInUSDPennies = gameSku.amount_mobile,
                                Disabled = gameSku.active == 0
                            });
                        }
                        else if (deviceService.IsIOS())
                        {
                            skus.Add(new Framework.Common.Data.Sku
                            {
                                Id = gameSku.ios_id,
                                PriceInUSDPennies = gameSku.amount_mobile,
                                Disabled = gameSku.active == 0
                            });
                        }
                    }
                    Locator.Get<IPurchasesService>().Initialize(skus);
                    // Receipt validation gets the username and hashedPassword from the user data
                    // just stored, not the model's credentials.
                    var parameters = new Dictionary<string, string>
                    {
                        {"u", _dataService.UserData.username},
                        {"p", _dataService.UserData.hashedPassword}
                    };
                    Locator.Get<IPurchasesService>().SetValidation(EndPoints.PurchasesValidator, parameters);
                }
                AuthenticateMultiplayer();
            }
            else
            {
                Model.DidError = true;
                Model.RaiseChange();
                var prompt = new MessagePromptModel(Words.error, Words.usernameAndPassWrong);
                Locator.Get<MessagePromptDeliveryService>().Deliver(prompt);
            }
        }

        private void AuthenticateMultiplayer()
        {
            // The helper shows the loading spinner and reports once, through
            // OnMultiplayerAuthenticated.
            PlayerIOHelper.Authenticate(OnMultiplayerAuthenticated);
        }

        private void OnMultiplayerAuthenticated(bool success)
        {
            if (success)
            {
                ConnectToLobbyRoom();
            }
            else
            {
                Model.DidError = true;
                Model.RaiseChange();
                var prompt = new MessagePromptModel(Words.error, Words.MULTIPLAYER_ERROR_AUTH);
                Locator.Get<MessagePromptDeliveryService>().Deliver(prompt);
            }
        }

        private void ConnectToLobbyRoom()
        {
            // Joins the fixed lobby room id as a lobby with an empty password; the helper fills
            // room and join data from the current user.
            PlayerIOHelper.JoinRoom("LobbyUB2_v10", "Lobby", "", OnRoomJoined, true);
        }

        private void OnRoomJoined(bool success)
        {
            if (success)
            {
                Debug.Log("Room Joined Successful!");
                Model.Connected = true;
                Model.RaiseChange();
            }
            else
            {
                Model.Connected = false;
                Model.DidError = true;
                Model.RaiseChange();
                var prompt = new MessagePromptModel(Words.error, Words.MULTIPLAYER_ERROR_JOIN);
                Locator.Get<MessagePromptDeliveryService>().Deliver(prompt);
            }
        }

        /// <summary>
        /// Clears only the saved password; the saved username stays for the next start. Leaving the
        /// room and closing the client are done by the multiplayer service's Logout.
        /// </summary>
        public void SignOut()
        {
            PlayerPrefsProxy.SetString(LocalConstants.PASSWORD, "");
            Model.Connected = false;
            Locator.Get<IMultiplayerServerService>().Logout();
            Model.RaiseChange();
        }
    }
}
