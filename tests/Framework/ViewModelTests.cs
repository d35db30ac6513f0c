/*
 * Checks view models and binders of the MVVM layer against the stepped engine: a service-backed
 * view model, DynamicVM values with generated setters, states binders whose cases are built by
 * reflection, and list, number, text, slider and input binders. It also covers material and prefab
 * helpers, sprite alpha checks, scroll and layout components, and automator playback. Most tests
 * build components with Add and private fields, run one frame so they start, drive a change
 * through Invoke or an observable, then read the result through Get. Values makes a started
 * DynamicVM, and Case builds a states-binder case with or without one evaluator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Framework.Assets;
using Framework.Automation;
using Framework.Common;
using Framework.Display;
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Text;
using Framework.Touch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Entry = Framework.Mvvm.DynamicVM.TypeStringObject;

namespace Tests.Jobs;

public class ViewModelTests : FrameworkTest
{
    [Fact]
    public void ServiceVMActionReachesServiceAndModelChangesUpdateObservables()
    {
        var service = Locator.Register(new PersonService()); // the framework's sample feature
        var vm = Add<PersonVM>();
        Engine.Frame();
        // Superset rather than equality, so extra observables do not fail the test; every listed
        // name must exist after the first frame.
        Assert.Superset(new HashSet<string> { "Id", "Name", "Friends", "FriendsCount", "ChangeName" }, new HashSet<string>(vm.Observables.Keys));
        Assert.Equal(0, vm.Get<int>("FriendsCount")); // no list yet

        // ChangeName is an action observable; invoking it must reach the service's model and come
        // back through the Name observable.
        Invoke(vm, "ChangeName", "Ada");
        Assert.Equal("Ada", service.Model.Name);
        Assert.Equal("Ada", vm.Get<string>("Name"));

        service.Model.Friends = new[] { new PersonModel(), new PersonModel() };
        // After RaiseChange the count becomes 2, and Friends is the same array instance the model
        // holds.
        service.Model.RaiseChange();
        Assert.Equal(2, vm.Get<int>("FriendsCount"));
        Assert.Same(service.Model.Friends, vm.Get<IList>("Friends"));
    }

    // A DynamicVM holding the given values, each also settable by "Set" + name (and a bool toggled by "Toggle" + name).
    private static DynamicVM Values(params (Entry.TypeEnum type, string name, string value)[] values)
    {
        // HasSet on every entry gives each value a Set action; the frame that follows starts the
        // view model so its observables exist before callers use them.
        var vm = Add<DynamicVM>(("_values", values.Select(v => new Entry { Type = v.type, Name = v.name, Value = v.value, HasSet = true }).ToList()));
        Engine.Frame();
        return vm;
    }

    // A states binder's case as its inspector makes it: chosen when the first observer equals the state, else always (a default).
    private static T Case<T>(T properties, int? state = null) where T : StatesBinderBase.PropertiesBase
    {
        // Evaluator is a non-public nested type, so it and its array are created through
        // reflection; Case(p, 1), for example, stores one evaluator whose States holds 1, while
        // Case(p) stores an empty array.
        var type = typeof(StatesBinderBase).GetNestedType("Evaluator", BindingFlags.NonPublic);
        var evaluators = Array.CreateInstance(type, state == null ? 0 : 1);
        if (state != null)
        {
            var evaluator = Activator.CreateInstance(type, true);
            SetField(evaluator, "States", new[] { state.Value });
            evaluators.SetValue(evaluator, 0);
        }
        SetField(properties, "Evaluators", evaluators);
        return properties;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ListToElementBinderPicksByIndexAndEmptiesWithItsList(bool wrap)
    {
        var service = Locator.Register(new PersonService());
        var vm = Add<PersonVM>();
        // The binder observes the view model's Friends list; wrap decides what stepping back from
        // the first element does.
        var binder = Add<ListToElementBinder>(("_listObserver", Obs(vm, "Friends")), ("_wrap", wrap));
        Engine.Frame();
        var (ada, bob) = (new PersonModel(), new PersonModel());
        service.Model.Friends = new[] { ada, bob };
        service.Model.RaiseChange();

        // Stepping back from the start picks the last element, the second, when wrapping and stays
        // on the first otherwise.
        Invoke(binder, "_previousIndex");
        Assert.Same(wrap ? bob : ada, binder.Get<object>("_model"));

        // An empty list must clear the chosen model to null rather than keep the last one.
        service.Model.Friends = new PersonModel[0];
        service.Model.RaiseChange();
        Assert.Null(binder.Get<object>("_model"));
    }

    [Fact]
    public void ModuleNumberBinderWaitsForANonZeroModuleAndFollowsIt()
    {
        var vm = Values((Entry.TypeEnum.Int, "Number", "7"), (Entry.TypeEnum.Int, "Module", "0"));
        var binder = Add<ModuleNumberBinder>(("_number", Obs(vm, "Number")), ("_module", Obs(vm, "Module")));
        // With module 0 the binder leaves its integer at 0 rather than computing 7 % 0.
        Assert.Equal(0, binder.Get<int>("_int"));

        Invoke(vm, "SetModule", 5);
        // Module 5 arrives: 7 modulo 5 gives 2.
        Assert.Equal(2, binder.Get<int>("_int"));
    }

    [Fact]
    public void DynamicVMReadsItsFloatsWhateverTheLocale()
    {
        var culture = CultureInfo.CurrentCulture;
        // German culture uses a comma as decimal separator, so parsing "1.5" with the current
        // culture would not give 1.5; the finally restores the culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal(1.5f, Values((Entry.TypeEnum.Float, "Speed", "1.5")).Get<float>("Speed"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ObservableActionOfAnEnumTakesTheActionOfTheTypeItReports()
    {
        var vm = Add<Test_VM>();
        Enum chosen = null;
        var action = vm.Observables["_actionEnum"];
        // The observable reports Action<Enum> as its value type, and the delegate set below is of
        // exactly that type.
        Assert.Equal(typeof(Action<Enum>), action.GetValueType());

        action.SetValueObject((Action<Enum>)(e => chosen = e)); // as a binder supplies it
        // The int 2 reaches the delegate as the enum member named Two, so the integer is converted
        // to the view model's enum.
        Invoke(vm, "_actionEnum", 2);
        Assert.Equal("Two", chosen?.ToString());
    }

    [Fact]
    public void TextStatesBinderLocalizesALocalizableStringParam()
    {
        Locator.Register<ILocalizationService>(new LocalizationService());
        var popup = Add<PopupVM>();
        var text = new GameObject("Title").AddComponent<TextMeshProUGUI>();
        // The single case has no state and _hasDefault is set, so it is the default case; its one
        // format parameter observes the popup's title.
        AddBeside<TextStatesBinder>(text, ("_observers", new[] { Obs(popup, "_hidden") }), ("_hasDefault", true),
            ("ExposedProperties", new List<string> { "TextFormatParams" }),
            ("_casesProperties", new[] { Case(new TextStatesBinder.Properties { LocalizableString = "Title: {0}", TextFormatParams = new[] { Obs(popup, "_title") } }) }));
        Engine.Frame();
        Assert.Equal("Title: ", text.text); // no title yet

        // A LocalizableString parameter is resolved through the registered localization service
        // and fills the {0} slot, giving "Title: Sword".
        popup.Model = new PopupModel { Title = new LocalizableString("NONE", "Sword") };
        Assert.Equal("Title: Sword", text.text);
    }

    [Fact]
    public void ActiveStatesBinderSwitchesARenderer()
    {
        var vm = Values((Entry.TypeEnum.Bool, "Open", "False"));
        var icon = new GameObject("Icon").AddComponent<SpriteRenderer>();
        // The first case is chosen when Open equals 1 and targets the icon; the second is the
        // default, with no targets.
        Add<ActiveStatesBinder>(("_observers", new[] { Obs(vm, "Open") }), ("_hasDefault", true), ("_casesProperties", new[] {
            Case(new ActiveStatesBinder.Properties { Component = new MultiTargetComponent { targets = new Component[] { icon } } }, 1),
            Case(new ActiveStatesBinder.Properties { Component = new MultiTargetComponent { targets = new Component[0] } }) }));
        Engine.Frame();
        // Open is false, so the default case holds and the icon is off.
        Assert.False(icon.enabled);

        Invoke(vm, "SetOpen", true);
        Assert.True(icon.enabled);
    }

    [Fact]
    public void FadeActiveStatesBinderDropsADelayedShowWhenTheStateChangesFirst()
    {
        var main = Boot();
        // Boot must reach the ready state before the binder is created.
        Assert.True(Engine.RunUntil(() => IsReady(main)));
        var vm = Values((Entry.TypeEnum.Bool, "Open", "False"));
        var panel = new GameObject("Panel");
        panel.SetActive(false);
        Add<FadeActiveStatesBinder>(("_observers", new[] { Obs(vm, "Open") }), ("_hasDefault", true), ("ExposedProperties", new List<string> { "Duration", "Delay" }),
            ("_casesProperties", new[] {
                Case(new FadeActiveStatesBinder.Properties { Delay = 0.5f, Target = new MultiTargetGameObject { targets = new[] { panel } } }, 1),
                Case(new FadeActiveStatesBinder.Properties { Target = new MultiTargetGameObject { targets = new GameObject[0] } }) }));
        Engine.Frame();

        Invoke(vm, "SetOpen", true);
        Engine.Frame(0.2f);
        Invoke(vm, "SetOpen", false);
        // Opened for 0.2 s, less than the 0.5 s delay, then closed: after another 0.5 s the panel
        // is still inactive, so the pending delayed show was dropped.
        Engine.Frame(0.5f);
        Assert.False(panel.activeSelf);

        Invoke(vm, "SetOpen", true);
        // Opened again and left for the full 0.5 s delay, the panel is shown.
        Engine.Frame(0.5f);
        Assert.True(panel.activeSelf);
    }

    [Fact]
    public void CountdownShowsHoursPastADayAndStopsWhenDestroyed()
    {
        var main = Boot();
        Assert.True(Engine.RunUntil(() => IsReady(main)));
        // 108000 seconds is 30 hours, more than a day; with the HOURS range the text is "30h"
        // rather than days.
        var vm = Values((Entry.TypeEnum.Int, "Seconds", "108000"), (Entry.TypeEnum.Bool, "Done", "False"));
        var onComplete = new ActionObserver();
        // The completion action points at ToggleDone, so a completion would flip Done to true.
        SetField(onComplete, "_action", Obs(vm, "ToggleDone"));
        var countdown = Add<CountdownTimeBinder>(("_rangeDisplay", TimeSpanExtensions.RangeDisplay.HOURS), ("_seconds", Obs(vm, "Seconds")),
            ("_onCompleteAction", onComplete));
        Engine.Frame();
        Assert.Equal("30h", countdown.Get<string>("_formattedString"));

        // The countdown is destroyed one frame before the timestamp is moved past its end.
        UnityEngine.Object.Destroy(countdown.gameObject);
        Engine.Frame();
        var correction = Timestamp.TimestampCorrection;
        Timestamp.TimestampCorrection -= 108001; // the end of the countdown comes
        try
        {
            // The correction is lowered by 108001, one second beyond the countdown; the finally
            // restores it whatever the frame does.
            Engine.Frame(1f);
        }
        finally
        {
            Timestamp.TimestampCorrection = correction;
        }
        // Done stays false, so the destroyed countdown ran no completion action.
        Assert.False(vm.Get<bool>("Done"));
    }

    [Fact]
    public void SliderBinderInvokesAParameterlessChangeAction()
    {
        var vm = Values((Entry.TypeEnum.Float, "Volume", "1"), (Entry.TypeEnum.Bool, "Muted", "False"));
        // The change action is ToggleMuted, which takes no argument, while a slider change carries
        // a float.
        var binder = Add<SliderBinder>(("_value", Obs(vm, "Volume")), ("_onChangeAction", Obs(vm, "ToggleMuted")));
        Engine.Frame();

        binder.GetComponent<Slider>().value = 0.5f; // the user drags it
        // Both effects land: Volume becomes 0.5 and the parameterless toggle sets Muted to true.
        Assert.Equal((0.5f, true), (vm.Get<float>("Volume"), vm.Get<bool>("Muted")));
    }

    [Fact]
    public void InputFieldBinderTakesOnlyWholeNumbersIntoAnInt()
    {
        var vm = Values((Entry.TypeEnum.Int, "Count", "3"));
        var field = Add<InputFieldBinder>(("_stringObserver", Obs(vm, "Count"))).GetComponent<TMP_InputField>();
        Engine.Frame();
        Assert.Equal("3", field.text);

        // Typed in order: "-" alone, "-5x" and "-5000000000" (beyond the int range) are not whole
        // ints, so "-5" is the last value taken.
        foreach (var typed in new[] { "-", "-5", "-5x", "-5000000000" }) field.text = typed; // as the user types
        Assert.Equal(-5, vm.Get<int>("Count"));
    }

    [Fact]
    public void MaterialPropertyChangeSwapsTheMaterialWhenOnlyItsIndexChanges()
    {
        var (first, second) = (new Material(Shader.Find("UI/Default")), new Material(Shader.Find("UI/Default")));
        var image = new GameObject("Bar").AddComponent<Image>();
        // Two materials on one shader; the component picks one by _materialIndex and sets _Fill to
        // 0.5 on it.
        var change = AddBeside<MaterialPropertyChange>(image, ("_swapMaterials", new[] { first, second }), ("_materialIndex", 0), ("_float", 0.5f), ("_propertyName", "_Fill"));
        Engine.Frame();
        Assert.Same(first, image.material);

        SetField(change, "_materialIndex", 1); // as its animation does
        Engine.Frame();
        Assert.Same(second, image.material);
        // The newly swapped material also receives the float, not only the first one.
        Assert.Equal(0.5f, second.GetFloat("_Fill"));
    }

    [Fact]
    public void PrefabLoaderBinderInstantiatesItsPrefabField()
    {
        var loader = Add<PrefabLoaderBinder>(("_prefab", new GameObject("Piece")));
        Engine.Frame();

        // One child after a frame: the instance of the prefab field.
        Assert.Equal(1, loader.transform.childCount);
    }

    [Fact]
    public void AssetSourceGeneratorWithoutParamsGivesItsNames()
    {
        var generator = Add<AssetSourceGenerator>(("_assetName", "Icon.png"), ("_assetBundleName", "ui"));
        Engine.Frame();

        // With no params the generated source holds just the asset and bundle names.
        Assert.Equal(new AssetSource("Icon.png", "ui"), generator.Get<AssetSource>("_assetSource"));
    }

    [Fact]
    public void SpriteCutFromAnAtlasIsSampledAndScaledByItsOwnRect()
    {
        var atlas = new Texture2D(8, 2); // columns 4 and 5 clear, the rest opaque
        // x / 2 equals 2 only for x = 4 and 5, so those two columns are left unset.
        for (int x = 0; x < 8; x++) for (int y = 0; y < 2; y++) if (x / 2 != 2) atlas.SetPixel(x, y, Color.white);
        // The sprite covers atlas x 4 to 7 at 1 pixel per unit, a 4 x 2 unit sprite.
        var sprite = Sprite.Create(atlas, new Rect(4, 0, 4, 2), new Vector2(0.5f, 0.5f), 1); // its left half clear
        var piece = new GameObject("Piece", typeof(RectTransform)); // 100 x 100
        piece.AddComponent<SpriteRenderer>().sprite = sprite;
        piece.AddComponent<SpriteRendererRectTransform>();
        var touch = piece.AddComponent<SpriteRendererTouchAlphaCheck>();
        var image = new GameObject("Image", typeof(RectTransform));
        image.AddComponent<Image>().sprite = sprite;
        var raycast = image.AddComponent<TransparentRaycastCheck>();
        Engine.Frame();

        // A 100 x 100 rect over the 4 x 2 sprite gives scale 100 / 4 = 25 and 100 / 2 = 50, taken
        // from the sprite's own rect and not the 8-pixel atlas.
        Assert.Equal((25f, 50f), (piece.transform.localScale.x, piece.transform.localScale.y));
        // In local units x = -1 falls in the clear left half (an alpha pixel) and x = 1 in the
        // opaque right half.
        Assert.Equal((true, false), (touch.IsAlphaPixel(new Vector3(-1, 0)), touch.IsAlphaPixel(new Vector3(1, 0))));
        // The Image check reports the point at -25, over the clear half, as not hittable and the
        // point at 25 as hittable.
        Assert.Equal((false, true), (raycast.IsRaycastLocationValid(new Vector2(-25, 0), null), raycast.IsRaycastLocationValid(new Vector2(25, 0), null)));
    }

    [Fact]
    public void PageSnapCentresAOnePageListWhoseContentHasNoLayout()
    {
        var snap = Add<ScrollRectPageSnap>();
        var content = new GameObject("Content", typeof(RectTransform));
        content.transform.SetParent(snap.transform, false);
        new GameObject("Page", typeof(RectTransform)).transform.SetParent(content.transform, false);
        var scroll = snap.GetComponent<ScrollRect>();
        scroll.content = (RectTransform)content.transform;
        // Five frames let the scroll rect and the snap settle.
        for (int i = 0; i < 5; i++) Engine.Frame();

        Assert.Equal(0f, scroll.horizontalNormalizedPosition);
        // With one page the normalized position is 0 and its single relative position is 0.5, the
        // centre.
        Assert.Equal(0.5f, (float)snap.Get<IList>("_relativePositions")[0]);
    }

    [Fact]
    public void FlexibleSpacingLaysOutASingleFullRow()
    {
        var layout = Add<RectTransformLayout>(("_layoutType", 1), ("_flexibleSpacing", true), ("_gridConstraint", 2), ("_spacing", 10f)); // vertical
        var a = new GameObject("A", typeof(RectTransform)).transform;
        var b = new GameObject("B", typeof(RectTransform)).transform;
        a.SetParent(layout.transform, false);
        b.SetParent(layout.transform, false);
        Engine.Frame();

        // Two default 100-wide children with spacing 10 sit 110 apart and centred, at -55 and 55.
        Assert.Equal((-55f, 55f), (((RectTransform)a).anchoredPosition.x, ((RectTransform)b).anchoredPosition.x));
    }

    [Fact]
    public void AutomatorPlaybackToQuitOnFinishQuitsTheApplication()
    {
        Add<ExtendedStandaloneInputModule>();
        var automator = Add<Automator>();

        automator.StartPlayback(true);

        // The engine must report quitting within the run limit given here, and by then playback
        // has stopped.
        Assert.True(Engine.RunUntil(() => Engine.Quitting, 50, 0.1f));
        Assert.False(automator.IsPlaying);
    }
}
