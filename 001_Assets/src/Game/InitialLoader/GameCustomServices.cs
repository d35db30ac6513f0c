/*
 * Registers the game's services with the Locator during Init. It reads CustomSettings to choose
 * mock or real implementations, sets up analytics with two providers, registers the data, initial
 * loader and tooltip services, and loads the current localization. The loader registered here is
 * CustomInitialLoaderService, which drives startup. OnApplicationQuit logs the multiplayer user
 * out when that service exists.
 */
using System;
using Framework;
using Framework.Analytics;
using Framework.Analytics.Providers;
using Framework.Common;
using Framework.Common.Data;
using Framework.Data;
using Framework.Purchases;
using Framework.Text;
using Framework.Tooltips;
using Framework.Utils;
using Game.Common.BinaryData.Generated;
using Game.Data;
using Game.Data.Mocks;
using Game.Multiplayer;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;


namespace Game.InitialLoader
{
    public class GameCustomServices : CustomServices
    {
        public static Type[] NoStrip;
        
        public override void Init()
        {
            CustomSettings settings = Locator.Get<Framework.Settings>().CustomSettings as CustomSettings;
            
            // An IRemoteCaller is registered in this method only when the mock flag is on.
            if (settings.UseRemoteCallerMock)
            {
                Locator.Register<IRemoteCaller, RemoteCallerMock>(false);
            }

            if (settings.UseMultiplayerServerMock)
            {
                Locator.Register<IMultiplayerServerService, MultiplayerServerMockService>(false);
            }
            else
            {
                Locator.Register<IMultiplayerServerService, MultiplayerServerService>(false);
            }

            Locator.Register<IPurchasesService, PurchasesService>(false);
            Locator.Register<IAnalyticsService>(new AnalyticsService());
            // Both providers are added before Initialize; the analytics user id comes from the
            // AnalyticsUID preference, or from a new GUID when none is stored.
            Locator.Get<IAnalyticsService>()
                .AddProvider(new GameAnalyticsProvider(
                    "YOUR_GAMEANALYTICS_GAME_KEY",
                    "YOUR_GAMEANALYTICS_SECRET_KEY",
                    PlayerPrefsProxy.GetString("AnalyticsUID", Guid.NewGuid().ToString())))
                .AddProvider(new UnityAnalyticsProvider())
                .Initialize();
            Locator.Register(new BinaryDataConverterParser(new GameBinaryDataConverterGeneratedParsers()));

            Locator.Register<IDataService, DataService>(false);
            Locator.Register<IInitialLoaderService, CustomInitialLoaderService>(false);            
            Locator.Register<ITooltipService, TooltipService>(false);
            
            Locator.Get<ILocalizationService>().SetCurrentLocalizationFromResources();

            // Keeps typeof references to these animation, sorting and timeline component types in
            // a static field.
            NoStrip = new Type[] {
                typeof(Animation),
                typeof(Animator),
                typeof(RuntimeAnimatorController),
                typeof(SortingGroup),
                typeof(PlayableDirector)
            };
        }

        void OnApplicationQuit()
        {
            // Exists is checked first, so quitting before the service is registered does not
            // request a missing service.
            if (Locator.Exists<IMultiplayerServerService>())
            {
                Locator.Get<IMultiplayerServerService>().Logout();
            }
        }
    }
}
