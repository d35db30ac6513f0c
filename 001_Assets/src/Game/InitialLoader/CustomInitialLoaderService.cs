/*
 * Runs the startup sequence that picks the first prefab. Load fetches game data from the server.
 * The response stores that data in the data service and starts the asset manifest load. The
 * manifest result then leads to TryToSignin, which shows any configured initial message and
 * deprecation popup, then either starts an auto sign-in polled by DidItSignIn or picks the login
 * page. SetStepId marks progress 1 to 4. _prefabToLoad must be set before SetIsDone, because the
 * completion component reads it once the model reports done. Every failure path ends in
 * SetIsError.
 */
using Framework.Analytics;
using Framework.Common;
using Framework.Data;
using Framework.Popups;
using Framework.Popups.Message;
using Framework.Ticker;
using Framework.Utils;
using Game.Data;
using Game.Login;
using Game.Server;
using UnityEngine;


namespace Game.InitialLoader
{
    public class CustomInitialLoaderService : InitialLoaderService
    {
        /// <summary>
        /// Which prefab InitialLoaderComplete loads once this loader is done; that class reads it
        /// directly, so it is internal rather than private.
        /// </summary>
        internal enum PrefabToLoad { Login, Lobby, }
        
        IDataService _dataService;

        /// <summary>
        /// Written just before each SetIsDone call; until then it holds the default value, Login,
        /// the enum's first member.
        /// </summary>
        internal CustomInitialLoaderService.PrefabToLoad _prefabToLoad;
        bool _autoLogin;

        public CustomInitialLoaderService()
        {
            // Only a stored value of exactly 1 enables auto-login; a missing key reads as 0 and
            // disables it.
            _autoLogin = PlayerPrefsProxy.GetInt(LocalConstants.AUTO_LOGIN, 0) == 1;
            _dataService = Locator.Get<IDataService>();
        }

        public override void Load()
        {
            SetStepId(1);
            Locator.Get<IRemoteCaller>().Call<GameDataModel>(EndPoints.LoadGameData, EndPoints.GetLoadGameDataRequest(), OnLoadGameDataResponse);
        }

        void OnLoadGameDataResponse(GameDataModel gameData)
        {
            if (gameData != null)
            {
                SetStepId(2);

                // Stored before LoadManifest because TryToSignin later reads game_configs from the
                // data service.
                _dataService.GameData = gameData;
                LoadManifest();
            }
            else
            {
                UnityEngine.Debug.LogWarning("GameData Error!");
                SetIsError();
            }
        }

        protected override void OnAssetManifestLoaded(bool success)
        {
            if (success)
            {
                TryToSignin();
            }
            else
            {
                UnityEngine.Debug.LogWarning("Asset Manifest Not Loaded!");
                SetIsError();
            }
        }

        void TryToSignin()
        {
            SetStepId(3);

            bool blocked = false;
            // A null parse result or an active value other than 1 shows no message and leaves
            // blocked false.
            InitialMessageDataModel initialMessage = JSONParser.FromJsonString<InitialMessageDataModel>(_dataService.GameData.game_configs.initial_message, false);
            if (initialMessage != null && initialMessage.active == 1)
            {
                MessagePromptModel model = new MessagePromptModel(initialMessage.title, initialMessage.message, initialMessage.block == 1);
                Locator.Get<MessagePromptDeliveryService>().Deliver(model);
                // A blocking message still gets delivered, but it also stops the sign-in path
                // below.
                blocked = initialMessage.block == 1;
            }

            // Hard deprecation is checked first and wins: with version_code_deprecated 12 and an
            // app VersionCode of 12, 12 >= 12 shows the hard popup and blocks; at VersionCode 13
            // the soft code is tested instead, and the soft popup does not block. A null config
            // value converts to 0.
            if (System.Convert.ToInt32(_dataService.GameData.game_configs.version_code_deprecated) >= Locator.Get<Framework.Settings>().Version.VersionCode)
            {
                Locator.Get<IPopupsStackService>().AddPopup(DefaultAssetRepoNames.DeprecationPopup, new Game.Popups.DeprecationModel(_dataService.GameData.game_configs.hard_deprecation_message, true));
                blocked = true;
            }
            else if (System.Convert.ToInt32(_dataService.GameData.game_configs.version_code_soft_deprecated) >= Locator.Get<Framework.Settings>().Version.VersionCode)
            {
                Locator.Get<IPopupsStackService>().AddPopup(DefaultAssetRepoNames.DeprecationPopup, new Game.Popups.DeprecationModel(_dataService.GameData.game_configs.soft_deprecation_message, false));
            }

            if (!blocked)
            {
                LoginService service = Locator.Get<LoginService>();
                // Auto-login needs the stored flag plus a non-empty saved username and password;
                // otherwise the login page is chosen at once.
                if (_autoLogin && !string.IsNullOrEmpty(service.Model.Username) && !string.IsNullOrEmpty(service.Model.Password))
                {
                    service.SignIn();
                    // DidItSignIn goes to the ticker and decides the prefab once the outcome is
                    // known, so this method returns without finishing the load.
                    TickerController.AddFunctionCoroutine(DidItSignIn);
                    return;
                }
                else
                {
                    LoadLoginPage();
                }
            }
            else
            {
                // Reached when a blocking message or hard deprecation applied; the loader ends in
                // error instead of choosing a prefab.
                UnityEngine.Debug.LogWarning("LoadUserData Error!");
                SetIsError();
                return;
            }
        }

        void LoadLoginPage()
        {
            _prefabToLoad = PrefabToLoad.Login;
            
            SetStepId(4);
            SetIsDone();
        }

        /// <summary>
        /// Returns false while the sign-in is neither connected nor errored, and true once either
        /// outcome has been handled.
        /// </summary>
        bool DidItSignIn()
        {
            LoginService service = Locator.Get<LoginService>();
            if (!service.Model.Connected && !service.Model.DidError)
            {
                return false;
            }

            // Connected is checked first, so it wins if both flags are set.
            if (service.Model.Connected)
            {
                _prefabToLoad = PrefabToLoad.Lobby;
                
                SetStepId(4);
                SetIsDone();
            }
            else if (service.Model.DidError)
            {
                UnityEngine.Debug.LogWarning("OnSignIn Error!");
                // A failed auto sign-in clears the stored flag, so a later construction of this
                // service starts with auto-login off, then loads the login page now.
                PlayerPrefsProxy.SetInt(LocalConstants.AUTO_LOGIN, 0);
                _autoLogin = false;
                LoadLoginPage();
            }

            return true;
        }
    }
}
