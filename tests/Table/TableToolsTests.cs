/*
 * Exercises table tools inside an entered room: a measuring meter, the tools window's symbol
 * category, notes, timers and name labels. Each test drives a tool by touch or by invoking its
 * private members by name. It then checks the tool's fields, its model info and the last message
 * recorded in BobGot, and feeds incoming changes back through BobSends.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Framework.Data;
using Framework.Touch;
using Game.Data;
using Game.Table;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class TableToolsTests : TableTest
{
    [Fact]
    public void DraggingASpecialMeterCircleMeasuresItSendsItAndUndoPutsItBack()
    {
        EnterRoom();
        var meter = (SpecialMeter)AddTool(27);
        var circle = Field<TouchManager>(meter, "_circle2");
        var text = Field<TMP_Text>(meter, "_text");

        // Dragging the second circle 20 pixels up moves it along its local y axis, so only the y
        // coordinate is checked.
        Drag(circle, Px(0, 0), Px(0, 20)); // the last frame's 10 units, at the board's zoom
        // The circle starts 101.6 units from the meter's origin and gains 10 board units divided
        // by the board's scale; at a scale of 2 that is 101.6 + 5 = 106.6.
        var length = 101.6f + 10 / Tc.TableElements.localScale.x;
        Assert.Equal(length, circle.transform.localPosition.y, 1);
        // The readout is the length divided by 25.4, rounded to one decimal and followed by two
        // apostrophes, so 101.6 reads 4''.
        Assert.StartsWith(Math.Round(length / 25.4f, 1) + "''", text.text);
        var info = meter.Model.info;
        var m = Last(BobGot, "ChangeModelInfo");
        // The sent ChangeModelInfo carries the meter's id as its first argument and the new info
        // string as its third.
        Assert.Equal((meter.UniqueId, info), (m.GetInt(0), m.GetString(2)));

        Undo();
        // After undo the info's last field holds the circle's starting y of 101.6, and the
        // restored info is sent again.
        Assert.Equal("0_0_0_101.6", meter.Model.info);
        Assert.Equal("0_0_0_101.6", Last(BobGot, "ChangeModelInfo").GetString(2));

        BobSends("ChangeModelInfo", meter.UniqueId, meter.Model.name, "0_0_152.4_0"); // bob stretches it to 6''
        // Frames are run so the incoming info reaches the circle before its position and text are
        // read.
        for (int i = 0; i < 30; i++) Engine.Frame();
        // The third field of the received info, 152.4, becomes the circle's local x; 152.4 / 25.4
        // = 6.
        Assert.Equal(152.4f, circle.transform.localPosition.x, 1);
        Assert.StartsWith("6''", text.text);
    }

    [Fact]
    public void PickingTheSymbolsTwiceWhileTheyLoadShowsThem()
    {
        EnterRoom();
        ((IDictionary)typeof(ToolsWindow).GetField("_modelsCache", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear(); // none loaded yet
        var tools = Add<ToolsWindow>();
        var shown = 0;
        ((Framework.Mvvm.Observable<IList>)tools.Observables["_models"]).AddListener(l => shown += l?.Cast<ModelDataModel>().Any(m => m.id == 28) == true ? 1 : 0);
        // Category is a non-public nested enum, so value 19 is built through reflection.
        var symbols = Enum.ToObject(typeof(ToolsWindow).GetNestedType("Category", BindingFlags.NonPublic), 19);
        Invoke(tools, "_setCategory", symbols);
        Invoke(tools, "_setCategory", symbols);
        Assert.True(RunUntil(() => shown == 2)); // each answer shows them
        // Once both answers have arrived, the loading flag is back to false.
        Assert.False(tools.Get<bool>("_loading"));
    }

    [Fact]
    public void ANoteShowsTheTextItIsGiven()
    {
        EnterRoom();
        var note = AddTool(28, 19);
        BobSends("ChangeModelInfo", note.UniqueId, "Note", "Objective here");
        Assert.Equal("Objective here", Field<TMP_Text>(note, "_text").text);
        // The note's background is scaled along x to match the model's width.
        Assert.Equal(Field<Transform>(note, "_bg").localScale.x, note.Model.width);
    }

    [Fact]
    public void ATimerRunsTickAfterTickAndPauses()
    {
        EnterRoom();
        var timer = AddTool(29, 19);
        Invoke(timer, "_togglePlayPause");
        Assert.True(timer.Get<bool>("_playing"));
        // Starting the timer sends its start time as a round-trip "O" string, which must be within
        // five seconds of now.
        var started = DateTime.ParseExact(Last(BobGot, "ChangeModelInfo").GetString(2), "O", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        Assert.True(Math.Abs((DateTime.UtcNow - started).TotalSeconds) < 5);
        Engine.Frame(1.01f);
        Assert.Equal("00 : 00 : 00", timer.Get<string>("_timePassedString"));

        // A start 3725 seconds back is 1 hour, 2 minutes and 5 seconds, which the next frame shows
        // as 01 : 02 : 05.
        BobSends("ChangeModelInfo", timer.UniqueId, "Timer", DateTime.UtcNow.AddSeconds(-3725).ToString("O")); // bob's clock
        Engine.Frame(1.01f);
        Assert.Equal("01 : 02 : 05", timer.Get<string>("_timePassedString"));

        Invoke(timer, "_togglePlayPause");
        Assert.False(timer.Get<bool>("_playing"));
        // Pausing sends "S" followed by the elapsed whole seconds in place of a start time.
        Assert.Equal("S3725", Last(BobGot, "ChangeModelInfo").GetString(2));
    }

    [Fact]
    public void NameLabelsShowOnUnitsAndFreeModels()
    {
        EnterRoom();
        AddUnit(2, 1);
        AddUnit(1, 1);
        Invoke(Content, "_toggleNameLabelsActive");
        Frames();
        var labels = Tc.TableElements.GetComponentsInChildren<ElementNameLabel>();
        Assert.Equal(2, labels.Length); // the base's, and the free model's: not those of the models on the base
        Assert.All(labels, l => Assert.StartsWith("Guardsman", Field<TMP_Text>(l, "_text").text));
        // Turning labels on stores 1 under LABELS_NAME_ACTIVE in the player preferences.
        Assert.Equal(1, PlayerPrefsProxy.GetInt("LABELS_NAME_ACTIVE", 0));

        Invoke(Content, "_toggleNameLabelsActive");
        // A second toggle removes every label from the board.
        Assert.Empty(Tc.TableElements.GetComponentsInChildren<ElementNameLabel>());
    }

    [Fact]
    public void ANameLabelShowsTheStatsBlockOfTheInfo()
    {
        EnterRoom();
        AddUnit(1, 1);
        Invoke(Content, "_toggleNameLabelsActive");
        Frames();
        var model = Tc.Models.Elements[0];
        var label = Field<TMP_Text>(model.GetComponentInChildren<ElementNameLabel>(), "_text");
        BobSends("ChangeModelInfo", model.UniqueId, "Hero", "Brave.\n[S]d=info[/S]");
        // A stats block holding only d=info adds nothing to the label, so it shows the bare name.
        Assert.Equal("Hero", label.text); // shown in the info only
        BobSends("ChangeModelInfo", model.UniqueId, "Hero", "[S]w=0,x\nsw|Hit[/S]");
        Assert.StartsWith("Hero\n", label.text);
        // A block with a w line and an sw|Hit line makes the label the name, a newline and colored
        // text ending in Hit.
        Assert.EndsWith("Hit</color>", label.text);
    }
}
