using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Analytics;
using Framework.Analytics.Events;
using Framework.Assets;
using Framework.Audio;
using Framework.Common;
using Framework.Data;
using Framework.Events;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Framework.Text;
using Framework.Touch.BackButton;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Decisions = Framework.Popups.Message.MessagePromptModel.Decisions;
using States = Framework.Popups.PopupModel.States;

namespace Tests.Jobs;

/// <summary>
/// Each test drives services and view models through their private members by name, so renaming any
/// of those members breaks these tests without a compile error.
/// </summary>
public class ServicesTests : FrameworkTest
{
    [Fact]
    public void LocalizationLoadsResourcesFallsBackToEnglishAndKeepsTheLanguage()
    {
        Locator.Register<ILocalizationService>(new LocalizationService());
        var vm = Add<LocalizationVM>();
        Engine.Frame();

        // Switching the language through the view model also updates the service that
        // LocalizableString reads from.
        Invoke(vm, "SetLocalizationFromResources", "fr");
        Assert.Equal("fr", vm.Get<string>("Language"));
        Assert.Equal("Bonjour", new LocalizableString("HELLO").Localize());
        Assert.Equal("fr", new LocalizationService().GetLanguage()); // kept for the next start

        Invoke(vm, "SetLocalizationFromResources", "xx"); // no such file
        Assert.Equal("Exit", new LocalizableString("8", "?").Localize()); // the game's en file
        // A key found neither in the chosen language nor in English yields the fallback given as
        // the second argument.
        Assert.Equal("?", new LocalizableString("NONE", "?").Localize());
    }

    [Fact]
    public void PopupsStackAddsBringsToTopClosesLastUnlessDisabled()
    {
        var popups = new PopupsStackService();
        Locator.Register<IPopupsStackService>(popups);
        var vm = Add<PopupsStackVM>();
        Engine.Frame();
        var content = new object();
        var a = popups.AddPopup(new AssetSource("A.prefab", "ui"), content);
        var b = popups.AddPopup(new AssetSource("B.prefab", "ui"));
        popups.SetState(a, States.Ready);
        popups.SetState(b, States.Ready);

        // The name and bundle differ from a's only in case and still match, so the existing model
        // is reused rather than a third one added.
        Assert.Same(a, popups.AddPopup(new AssetSource("a.prefab", "UI"), content)); // same source and content: to the top
        Assert.Equal(new[] { b, a }, vm.Get<IList<PopupModel>>("_popups"));
        // A popup covered by another is hidden.
        Assert.True(b.Hidden);
        Assert.True(vm.Get<bool>("_isAnyPopupReady"));

        Invoke(vm, "_tryCloseLastPopup");
        Assert.Equal(States.Close, a.State);
        popups.SetState(a, States.Disposed); // its closing animation ended
        // Once a is Disposed it leaves the stack, and b, back on top, is shown again.
        Assert.Equal(new[] { b }, popups.Model.Popups);
        Assert.False(b.Hidden);

        // With this set, the default close leaves the top popup in Ready.
        b.DisableDefaultClose = true;
        Invoke(vm, "_tryCloseLastPopup");
        Assert.Equal(States.Ready, b.State);
    }

    [Fact]
    public void PopupBlackoutDestroysItsRenderTexturesWithIt()
    {
        // Kept inactive so Awake does not run until both private fields are set; the render
        // texture read below exists only after activation.
        var go = new GameObject("Blackout", typeof(RectTransform));
        go.SetActive(false);
        var image = go.AddComponent<RawImage>();
        var blackout = go.AddComponent<PopupBlackoutStatesBinder>();
        SetField(blackout, "_rawImage", image);
        SetField(blackout, "_blitMaterial", new Material(Shader.Find("Blur")));
        go.SetActive(true);
        var texture = image.texture;

        UnityEngine.Object.Destroy(go);
        Engine.Frame();
        Engine.Frame(); // what its OnDestroy destroys goes at the end of the next frame

        // Unity's overloaded == reports a destroyed object as null, which a plain reference check
        // would not.
        Assert.True(texture == null);
    }

    [Fact]
    public void OptionalPromptConfirmedWithDontAskAgainIsSkippedNextTime()
    {
        var delivery = Locator.Register(new MessagePromptDeliveryService());
        var deliveryVM = Add<MessagePromptDeliveryVM>();
        Engine.Frame();
        var shown = new List<MessagePromptModel>();
        // Records the message each time one becomes ready, so the count tells how many prompts
        // were shown.
        deliveryVM.Observables["MessageReady"].AddListener(new Action<bool>(_ => shown.Add(deliveryVM.Get<MessagePromptModel>("Message"))));
        int yes = 0;

        delivery.Deliver("delete-army", "Delete?", true, () => yes++);
        var prompt = Add<MessagePromptVM>();
        prompt.Model = Assert.Single(shown);
        Engine.Frame();
        // Ticks the optional check before deciding, so the choice is remembered under this id.
        Invoke(prompt, "_toggleOptionalCheck");
        Invoke(prompt, "_decide", Decisions.Yes);
        Assert.Equal(1, yes);
        Assert.Equal(Decisions.Yes, prompt.Get<Decisions>("_decision"));

        // The same id now runs the callback at once without showing a prompt, which is why shown
        // still holds one entry.
        delivery.Deliver("delete-army", "Delete?", true, () => yes++);
        Assert.Equal(2, yes);
        Assert.Single(shown);
    }

    [Fact]
    public void AudioSettingsArePersisted()
    {
        Locator.Register<IAudioService>(new AudioService());
        var vm = Add<AudioVM>();
        Engine.Frame();

        Invoke(vm, "ToggleMusic");
        Invoke(vm, "SetSoundsVolume", 0.25f);
        Assert.True(vm.Get<bool>("MusicDisabled"));
        Assert.Equal(0.25f, vm.Get<float>("SoundsVolume"));

        // A fresh service reads back what the first one stored.
        var next = new AudioService().Model; // next start
        Assert.True(next.MusicDisabled);
        Assert.False(next.SoundsDisabled);
        Assert.Equal(0.25f, next.SoundsVolume);
    }

    [Fact]
    public void MusicStaysSilentWhenItsVolumeIsChangedWhileOff()
    {
        var main = Boot();
        Assert.True(Engine.RunUntil(() => IsReady(main)));
        var music = Locator.Get<IAudioService>().PlayMusic(null);
        var vm = Add<AudioVM>();
        Engine.Frame();

        Invoke(vm, "ToggleMusic");
        Invoke(vm, "SetMusicVolume", 0.5f);
        // While music is off, a volume change is only remembered, and turning music on again
        // applies it.
        Assert.Equal(0f, music.volume);
        Invoke(vm, "ToggleMusic");
        Assert.Equal(0.5f, music.volume);
    }

    [Fact]
    public void BackButtonReachesBindersStartedBeforeThePriorityIdsButNotDestroyedOnes()
    {
        var popups = new PopupsStackService();
        Locator.Register<IPopupsStackService>(popups);
        var vm = Add<PopupsStackVM>();
        // Binds an observer to one of vm's observables by name, as the inspector would.
        Observer Obs(string name)
        {
            var o = new Observer();
            SetField(o, "_component", vm);
            SetField(o, "_observableName", name);
            return o;
        }
        BackButtonBinder Binder()
        {
            var action = new ActionObserver();
            SetField(action, "_action", Obs("_tryCloseLastPopup"));
            // Propagation stops while a popup is ready, and the back action closes the last popup.
            return Add<BackButtonBinder>(("_stopPropagation", Obs("_isAnyPopupReady")), ("_backButtonAction", action));
        }
        var binders = new[] { Binder(), Binder() };
        Engine.Frame(); // both register before an input module sets the priority ids
        PopupModel Ready(string prefab)
        {
            var popup = popups.AddPopup(new AssetSource(prefab, "ui"));
            popups.SetState(popup, States.Ready);
            return popup;
        }
        var first = Ready("A.prefab");
        Locator.Get<BackButtonService>().Raise();
        Assert.Equal(States.Close, first.State);

        foreach (var binder in binders) UnityEngine.Object.Destroy(binder.gameObject); // the panel closes
        Engine.Frame();
        var second = Ready("B.prefab");
        Locator.Get<BackButtonService>().Raise();
        // The destroyed binders no longer answer the back button, so the new popup stays open.
        Assert.Equal(States.Ready, second.State);
    }

    /// <summary>
    /// Records every event it is handed, in call order, whatever its kind.
    /// </summary>
    private sealed class Provider : IAnalyticsProvider
    {
        public bool Initialized;
        public readonly List<IAnalyticsEvent> Events = new();
        public void Initialize() => Initialized = true;
        public void LogEvent(IAnalyticsEvent e) => Events.Add(e);
        public void LogProgression(ProgressionEvent e) => Events.Add(e);
        public void LogPurchase(PurchaseEvent e) => Events.Add(e);
        public void LogError(ErrorEvent e) => Events.Add(e);
    }

    [Fact]
    public void AnalyticsHandsEventsToItsProviders()
    {
        var provider = new Provider();
        Locator.Register<IAnalyticsService>(new AnalyticsService()).AddProvider(provider).Initialize();

        // Adding a popup logs a POPUP event named after the prefab without its extension.
        new PopupsStackService().AddPopup(new AssetSource("Shop.prefab", "shop"));

        Assert.True(provider.Initialized);
        var e = Assert.Single(provider.Events);
        Assert.Equal((Domain.POPUP, "Shop"), (e.GetDomain(), e.GetName()));
    }

    [Fact]
    public void PurchaseParamsGoWithTheNextPurchaseOnly()
    {
        var provider = new Provider();
        var analytics = Locator.Register<IAnalyticsService>(new AnalyticsService()).AddProvider(provider);
        PurchaseEvent Purchase() => new PurchaseEvent("consumable", "gems", "EUR", "t1", 199, "1,99 €", 1);

        // Registrations add up until the next purchase, and a later value replaces an earlier one
        // under the same key.
        analytics.RegisterPurchaseParams(true, new Dictionary<string, string> { ["origin"] = "shop", ["slot"] = "1" });
        analytics.RegisterPurchaseParams(false, new Dictionary<string, string> { ["slot"] = "2" });
        analytics.LogPurchase(Purchase());
        analytics.LogPurchase(Purchase());

        Assert.Equal(new Dictionary<string, object> { ["origin"] = "shop", ["slot"] = "2" }, provider.Events[0].GetParams());
        // The registered params were used up by the first purchase.
        Assert.Empty(provider.Events[1].GetParams());
    }

    public override void Dispose()
    {
        Locator.Register<IAnalyticsService>(new AnalyticsService()); // no providers left behind
        base.Dispose();
    }

    [Fact]
    public void DiskCacheSavesAgainAfterDeleteAll()
    {
        DiskCache.Save("army", new List<int> { 3 });
        // The cache must stay usable after DeleteAll.
        DiskCache.DeleteAll();
        DiskCache.Save("army", new List<int> { 4 });

        Assert.Equal(new List<int> { 4 }, DiskCache.Load<List<int>>("army"));
        DiskCache.DeleteAll(); // the next test has another persistent folder
    }

    [Fact]
    public void StateRulerEvaluatesRules()
    {
        var rules = Locator.Register(new StateRulerService());
        int wins = 3, losses = 1;
        rules.AddEvaluation("Wins", () => wins);
        rules.AddEvaluation("Losses", () => losses);
        // The rule names registered evaluations; their lambdas are called again on each
        // evaluation, so changing losses changes the result.
        var ruler = Add<StateRulerBehaviour>(("_evaluation", "Wins >= 3 && Losses < 2"));

        Invoke(ruler, "_evaluate");
        Assert.True(ruler.Get<bool>("_result"));
        losses = 2;
        Invoke(ruler, "_evaluate");
        Assert.False(ruler.Get<bool>("_result"));
    }

    [Theory]
    [InlineData("Draws == 0")] // unknown name
    [InlineData("Wins =< 3")] // unknown comparer
    public void StateRulerRejectsUnknownNamesAndComparers(string rule)
    {
        var rules = new StateRulerService();
        rules.AddEvaluation("Wins", () => 3);
        // Both an unknown name and an unknown comparer throw the same exception type.
        Assert.Throws<NotImplementedException>(() => rules.Evaluate(rule));
    }
}
