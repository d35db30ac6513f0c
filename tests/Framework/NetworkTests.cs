using System;
using System.Linq;
using System.Threading.Tasks;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Utils;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// Remote calls and assets, against a loopback server standing for the game's API and asset host.
public class NetworkTests : FrameworkTest
{
    private readonly TestServer _server = new TestServer();

    public class Request { public string name; }
    public class Reply { public int value; public string name; }

    public override void Dispose()
    {
        base.Dispose();
        _server.Dispose();
    }

    private IRemoteCaller BootCaller()
    {
        var main = Boot(_server.Url + "api/", _server.Url + "assets/");
        Assert.True(RunUntil(() => IsReady(main)));
        Locator.Register(new LoadingSpinnerService());
        return Locator.Get<IRemoteCaller>();
    }

    [Fact]
    public void RemoteCallIsAnsweredAndClearsTheSpinner()
    {
        _server.Add("/api/echo", "{\"value\": 42, \"name\": \"Ada\"}");
        Reply reply = null;

        Locator.Get<LoadingSpinnerService>().Add(BootCaller().Call<Reply>("echo", new Request { name = "Ada" }, r => reply = r));

        Assert.True(RunUntil(() => reply != null));
        Assert.Equal((42, "Ada"), (reply.value, reply.name));
        Assert.False(Locator.Get<LoadingSpinnerService>().IsAnyProcessAlive());
        var sent = Assert.Single(_server.Requests);
        Assert.Equal(("/api/echo", "application/json", "{\"name\":\"Ada\"}"), sent);
    }

    [Fact]
    public void RemoteCallToAnAbsoluteUrlSendsAStringBodyAsItIs()
    {
        _server.Add("/other/echo", "{\"value\": 1}");
        Reply reply = null;

        BootCaller().Call<Reply>(_server.Url + "other/echo", "{\"name\": \"raw\"}", r => reply = r);

        Assert.True(RunUntil(() => reply != null));
        Assert.Equal("{\"name\": \"raw\"}", Assert.Single(_server.Requests).body);
    }

    [Fact]
    public void FailingRemoteCallAnswersNull()
    {
        _server.Add("/api/fail", "{\"value\": 1}", 500);
        bool answered = false;
        Reply reply = new Reply();

        BootCaller().Call<Reply>("fail", null, r => { answered = true; reply = r; });

        Assert.True(RunUntil(() => answered));
        Assert.Null(reply);
    }

    [Fact]
    public void RemoteCallKilledThroughTheSpinnerNeverAnswers()
    {
        var gate = new TaskCompletionSource();
        _server.Routes["/api/slow"] = async _ => { await gate.Task; return (200, "{\"value\": 1}"u8.ToArray()); };
        bool answered = false;
        var caller = BootCaller();
        var spinner = Locator.Get<LoadingSpinnerService>();
        spinner.Add(caller.Call<Reply>("slow", null, _ => answered = true));
        Assert.True(RunUntil(() => _server.Requests.Count == 1));
        Assert.True(spinner.IsAnyProcessAlive());

        spinner.KillAllProcesses();
        gate.SetResult();

        Assert.False(RunUntil(() => answered, 0.5));
        Assert.False(spinner.IsAnyProcessAlive());
    }

    private static string Bundle(string name, string assets = "", string manifest = null)
        => $"{{\"name\": \"{name}\", \"assets\": [{assets}]" + (manifest == null ? "}" : $", \"manifest\": {{\"bundles\": {manifest}}}}}");

    private static byte[] Png(int width, int height) => new Texture2D(width, height).EncodeToPNG();

    private IAssetService BootAssets()
    {
        var main = Boot(_server.Url + "api/", _server.Url + "assets/");
        Assert.True(RunUntil(() => IsReady(main)));
        return Locator.Get<IAssetService>();
    }

    [Fact]
    public void AssetServiceLoadsManifestBundleWithDependencyAndTexture()
    {
        string platform = MiscUtils.GetPlatformName(), bundles = $"/assets/AssetBundles/{platform}/";
        const string hash = "0123456789abcdef0123456789abcdef";
        _server.Add(bundles + platform, Bundle(platform, "{\"name\": \"AssetBundleManifest\", \"type\": \"AssetBundleManifest\"}",
            $"{{\"ui\": {{\"hash\": \"{hash}\", \"dependencies\": [\"common\"]}}, \"common\": {{\"hash\": \"\"}}}}"));
        _server.Add(bundles + "ui", Bundle("ui", $"{{\"name\": \"assets/ui/Icon.png\", \"type\": \"Texture2D\", \"png\": \"{Convert.ToBase64String(Png(4, 2))}\"}}"));
        _server.Add(bundles + "common", Bundle("common"));
        _server.Add("/assets/flag.png", Png(3, 5));
        var assets = BootAssets();
        bool? manifest = null;
        Texture2D icon = null;
        IAssetLoader flag = null;

        assets.LoadManifest(ok => manifest = ok);
        Assert.True(RunUntil(() => manifest != null));
        assets.CreateAssetAsync<Texture2D>(new AssetSource("Icon.png", "ui"), t => icon = t);
        assets.LoadTexture2D("Flag.png", l => flag = l);
        Assert.True(RunUntil(() => icon != null && flag != null));

        Assert.True(manifest);
        Assert.Equal((4, 2), (icon.width, icon.height));
        Assert.True(assets.IsAssetCached("common"));
        Assert.Contains(_server.Requests, r => r.url == bundles + "ui?v=" + Hash128.Parse(hash));
        Assert.True(flag.Loaded);
        Assert.Equal((3, 5), (((Texture2D)flag.GetAsset()).width, ((Texture2D)flag.GetAsset()).height));
    }

    [Fact]
    public void MissingBundleAnswersNullAndIsNotCached()
    {
        var assets = BootAssets();
        bool answered = false;
        Texture2D icon = new Texture2D(1, 1);

        assets.CreateAssetAsync<Texture2D>(new AssetSource("Icon.png", "nowhere"), t => { answered = true; icon = t; });

        Assert.True(RunUntil(() => answered));
        Assert.Null(icon);
        Assert.False(assets.IsAssetCached("nowhere"));
    }

    [Fact]
    public void MissingAssetInALoadedBundleAnswersNullAndTheCachedBundleLoadsAtOnce()
    {
        _server.Add($"/assets/AssetBundles/{MiscUtils.GetPlatformName()}/ui", Bundle("ui"));
        var assets = BootAssets();
        bool answered = false;
        Texture2D icon = new Texture2D(1, 1);

        assets.CreateAssetAsync<Texture2D>(new AssetSource("Icon.png", "ui"), t => { answered = true; icon = t; });

        Assert.True(RunUntil(() => answered));
        Assert.Null(icon);
        var again = assets.LoadAssetBundleAndDependencies("ui");
        Assert.True(again.IsDone && again.IsSuccess);
    }

    [Fact]
    public void TextureWithMipmapsLoadsAndStaysNonReadable()
    {
        _server.Add("/assets/flag.png", Png(3, 5));
        IAssetLoader flag = null;

        BootAssets().LoadTexture2D("flag.png", l => flag = l, nonReadable: true, mipmaps: true);

        Assert.True(RunUntil(() => flag != null));
        var texture = (Texture2D)flag.GetAsset();
        Assert.Equal((3, 5, false), (texture.width, texture.height, texture.isReadable));
    }

    [Fact]
    public void PNGLoaderBinderWithoutParamsLoadsItsUrl()
    {
        _server.Add("/assets/flag.png", Png(3, 5));
        BootAssets();

        var binder = Add<PNGLoaderBinder>(("_url", "flag.png"));

        Assert.True(RunUntil(() => binder.Get<bool>("_isLoaded")));
        Assert.Equal(3, binder.Get<Texture2D>("_texture").width);
    }

    [Fact]
    public void LoadsOfOneAssetShareOneDownloadThenTheCache()
    {
        _server.Add("/assets/flag.png", Png(3, 5));
        var assets = BootAssets();
        IAssetLoader first = null, second = null, third = null;

        var loader = assets.LoadTexture2D("flag.png", l => first = l);
        Assert.Same(loader, assets.LoadTexture2D("FLAG.png", l => second = l));
        Assert.True(RunUntil(() => first != null && second != null));
        assets.LoadTexture2D("flag.png", l => third = l);

        Assert.Same(loader, first);
        Assert.Same(loader, second);
        Assert.Same(loader, third);
        Assert.Single(_server.Requests);
    }
}
