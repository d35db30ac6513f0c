/*
 * Registers the Main instance, the settings, and one new instance of each core service with
 * Locator under its interface, so later code can Get them. Main calls Init once, from its Start,
 * before signalling ready.
 */
using Framework.Assets;
using Framework.Audio;
using Framework.Common;
using Framework.Data;
using Framework.Popups;
using Framework.Text;
using Framework.Utils;

namespace Framework
{
    public static class MainServices
    {
        public static void Init(Settings settings, IMain main)
        {
            Locator.Register(main);
            Locator.Register(settings);
            Locator.Register<IRemoteCaller>(new RemoteCaller());
            Locator.Register<IAssetService>(new AssetService());
            Locator.Register<IAudioService>(new AudioService());
            Locator.Register<ILocalizationService>(new LocalizationService());
            Locator.Register<IPopupsStackService>(new PopupsStackService());
        }
    }
}
