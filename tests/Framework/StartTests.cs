using Framework;
using Framework.Assets;
using Framework.Audio;
using Framework.Common;
using Framework.Data;
using Framework.Popups;
using Framework.Text;
using Framework.Ticker;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class StartTests : FrameworkTest
{
    [Fact]
    public void MainRegistersTheServicesOneFrameAfterStart()
    {
        var main = Boot();
        Engine.Frame(); // Start runs and waits a frame
        // Start has run, but the services are not registered yet.
        Assert.False(IsReady(main));

        Engine.Frame();

        Assert.True(IsReady(main));
        Assert.Same(main, Locator.Get<IMain>());
        Assert.Equal("http://127.0.0.1:9/api/", Locator.Get<Settings>().Environment.ApiUrl);
        Assert.IsType<RemoteCaller>(Locator.Get<IRemoteCaller>());
        Assert.IsType<AssetService>(Locator.Get<IAssetService>());
        Assert.IsType<AudioService>(Locator.Get<IAudioService>());
        Assert.IsType<LocalizationService>(Locator.Get<ILocalizationService>());
        Assert.IsType<PopupsStackService>(Locator.Get<IPopupsStackService>());
    }

    [Fact]
    public void TickerRunsTimeoutsRepeatsAndFunctionCoroutinesEachFrame()
    {
        var main = Boot();
        Assert.True(Engine.RunUntil(() => IsReady(main)));
        int once = 0, repeated = 0, calls = 0, cancelled = 0;
        TickerController.AddTimeout(0.25f, () => once++);
        TickerController.AddTimeout(0.1f, () => repeated++, true);
        TickerController.AddFunctionCoroutine(() => ++calls == 3);
        TickerController.AddTimeout(0.1f, () => cancelled++).Dispose();

        // Five frames of 0.1 s make 0.5 s. The 0.25 s timeout fires once, the repeating 0.1 s one
        // fires every frame, and the coroutine is called until its third call returns true.
        for (int i = 0; i < 5; i++) Engine.Frame(0.1f);

        Assert.Equal(1, once);
        Assert.Equal(5, repeated);
        Assert.Equal(3, calls); // removed once it returned true
        // A timeout disposed before it is due never fires.
        Assert.Equal(0, cancelled);
    }
}
