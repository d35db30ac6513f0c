/*
 * Tests units on a base container: linking and unlinking models, reforming a base, wounds,
 * reloading saved models, activation and position markers. Each test enters a room, adds units and
 * acts through taps, drags or private methods invoked by name on the Content, Reformation,
 * Activation and Markers views. It then checks table state, the last matching message in BobGot or
 * Sent, and what undo restores.
 */
using System.Linq;
using Framework.Common.Data;
using Framework.Events;
using Game.Common.BinaryData;
using Game.Data;
using Game.Popups.EditModel;
using Game.Table;
using Xunit;

namespace Tests.Jobs;

public class TableUnitTests : TableTest
{
    /// <summary>
    /// Reads the first base on the table and casts it; this only works after a test has added a
    /// unit, and a different element type would make the cast throw.
    /// </summary>
    private ModelsBaseContainer Unit => (ModelsBaseContainer)Tc.ModelBases.Elements[0];

    [Fact]
    public void AModelIsUnlinkedFromItsBaseAndLinkedBackByTouchingTheBase()
    {
        EnterRoom();
        AddUnit(2, 1);
        // With a two-model base, index 1 is the second model, and tapping it selects that model
        // alone.
        var model = (ModelOnTable)Tc.Models.Elements[1];
        Tap(model.TouchManager);
        Assert.Equal(new ElementOnTable[] { model }, Content.SelectedModels);

        Invoke(Content, "_linkUnlink");
        // Unlinking clears the model's base link, leaves one model on the base and sends LinkModel
        // with model id, base id and false.
        Assert.Null(model.ModelsBaseContainerLink);
        Assert.Single(Unit.ModelsOnTable);
        var m = Last(BobGot, "LinkModel");
        Assert.Equal((model.UniqueId, Unit.UniqueId, false), (m.GetInt(0), m.GetInt(1), m.GetBoolean(2)));

        Invoke(Content, "_linkUnlink"); // then the base to link it to
        // While a base is being picked, the models layer is hidden so the tap lands on the base;
        // it is shown again once the link is made.
        Assert.False(Tc.Models.gameObject.activeSelf);
        Tap(Unit.TouchManager);
        Assert.Same(Unit, model.ModelsBaseContainerLink);
        Assert.Equal(2, Unit.ModelsOnTable.Count);
        Assert.True(Tc.Models.gameObject.activeSelf);
        Assert.True(Last(BobGot, "LinkModel").GetBoolean(2));
    }

    [Fact]
    public void ReformingABaseLaysItsModelsOutAgainAndUndoRestoresIt()
    {
        EnterRoom();
        // The extra list puts one element in Tc.Tools, whose position is tracked with the models.
        AddUnit(2, 2, new() { 30 });
        var width = Unit.Model.width;
        // The starting positions of models then tools are recorded in that order, so the restored
        // layout can be compared element by element after undo.
        var start = Tc.Models.Elements.Concat(Tc.Tools.Elements).Select(e => (e.Model.x, e.Model.y)).ToArray();
        // The new unit is selected, so the reformation panel sees a base and its two columns.
        Assert.Equal((true, 2), (Reformation.Get<bool>("_isBaseContainerSelected"), Reformation.Get<int>("_columns")));

        ((Framework.Mvvm.Observable<int>)Reformation.Observables["_newColumns"]).Value = 4;
        ((Framework.Mvvm.Observable<int>)Reformation.Observables["_newRows"]).Value = 1;
        Invoke(Reformation, "_reform");
        Frames();
        Assert.Equal((4, 1), (Unit.Columns, Unit.Rows));
        // Going from two columns to four roughly doubles the width; 1.9 allows for margins that do
        // not scale with columns.
        Assert.True(Unit.Model.width > width * 1.9f);
        // A single distinct y across all models means they now stand in one rank.
        Assert.Single(Tc.Models.Elements.Select(e => e.Model.y).Distinct());
        Assert.True(Tc.Tools.Elements[0].Model.y > Tc.Models.Elements[0].Model.y + 25); // the symbol stays above the rank
        // The fourth argument of ResizeBase carries the new column count.
        Assert.Equal(4, Last(BobGot, "ResizeBase").GetInt(3));

        Undo();
        Assert.Equal((2, 2, width), (Unit.Columns, Unit.Rows, Unit.Model.width));
        Assert.Equal(start, Tc.Models.Elements.Concat(Tc.Tools.Elements).Select(e => (e.Model.x, e.Model.y)));
    }

    [Fact]
    public void WoundsOnAModelAndModelsOnABase()
    {
        EnterRoom();
        AddUnit(2, 1);
        // With the base selected, adding a wound adds a model instead, taking the base from 2 to 3
        // models.
        Invoke(Content, "_addWound"); // the base selected: one more model
        Frames();
        Assert.Equal(3, Unit.ModelsOnTable.Count);
        // Only the latest sent message whose type starts with Add is checked.
        Assert.Equal("AddNewModelToBase", Sent.Last(m => m.Type.StartsWith("Add")).Type);
        Invoke(Content, "_removeWound");
        Frames();
        Assert.Equal(2, Unit.ModelsOnTable.Count);

        var model = (ModelOnTable)Tc.Models.Elements[0];
        Tap(model.TouchManager);
        // With a single model selected, wounds go to the model itself and two calls give 2 wounds.
        Invoke(Content, "_addWound");
        Invoke(Content, "_addWound");
        Frames();
        Assert.Equal(2, model.Model.wounds);
        Assert.True(model.GetComponentInChildren<WoundsCounter>().gameObject.activeSelf);
        // The UpdateElements message lists the model with its new wound count.
        Assert.Equal(2, List(Last(BobGot, "UpdateElements")).elements[0].wounds);
        Invoke(Content, "_removeWound");
        Assert.Equal(1, model.Model.wounds);
        // One wound remains, so removing is still allowed.
        Assert.True(Content.Get<bool>("_canRemoveWound"));
    }

    [Fact]
    public void AModelSavedInTheEditorReloadsOnlyThatModelOnTheTable()
    {
        EnterRoom();
        AddUnit(1, 1, modelId: 111);
        AddUnit(1, 1, modelId: 112);
        var (guard, sergeant) = (Tc.Models.Elements.Single(e => e.ModelId == 111), Tc.Models.Elements.Single(e => e.ModelId == 112));
        // Raising the saved event for id 111 at version 2 updates only that model; the model with
        // id 112 keeps version 0.
        DomainEvents.Raise(new ModelSavedEvent(new ModelDataModel { id = 111, version = 2 })); // as the editor's save answer does
        Assert.Equal((2, 0), (guard.Model.version, sergeant.Model.version));
    }

    [Fact]
    public void ActivationMarksTheSelectedUnitForBothPlayersAndUndoClearsIt()
    {
        EnterRoom();
        AddUnit(2, 1);
        Invoke(Activation, "_setActivation");
        Frames();
        Assert.Equal(1, Unit.Model.activated);
        Assert.True(Unit.ActivationSpriteRenderer.gameObject.activeSelf);
        Assert.Equal("Active", Activation.Observables["_selectionState"].GetValueObject().ToString());
        // ModelsActivation carries a byte array that decodes to the list of activated unique ids,
        // here the single unit.
        Assert.Equal(new[] { Unit.UniqueId }, Last(BobGot, "ModelsActivation").GetByteArray(0).GetObject<ListIntBinaryData>().ints);

        Undo();
        Assert.Equal(0, Unit.Model.activated);
        Assert.False(Unit.ActivationSpriteRenderer.gameObject.activeSelf);
    }

    [Fact]
    public void APositionMarkerBringsAMovedUnitBack()
    {
        EnterRoom();
        AddUnit(1, 1);
        var model = Tc.Models.Elements[0];
        var start = (model.Model.x, model.Model.y);
        Invoke(Markers, "_setMarker");
        var marker = Markers.GetComponentInChildren<MarkerVM>();
        // The marker records the model's unique id and starting x.
        Assert.Equal((model.UniqueId, start.x), (marker.Model.uniqueId, marker.Model.x));
        Assert.Equal("Active", Markers.Observables["_selectionState"].GetValueObject().ToString());

        Drag(model.TouchManager, Px(0, 0), Px(30, 30));
        Assert.NotEqual(start, (model.Model.x, model.Model.y));
        // Moving to the marker's position puts the model back at its starting coordinates and
        // sends MoveElements, whose second argument decodes to the element positions.
        Invoke(Markers, "_moveElementToPosition", marker.Model);
        Assert.Equal(start, (model.Model.x, model.Model.y));
        Assert.Equal(start.x, Last(BobGot, "MoveElements").GetByteArray(1).GetObject<ElementsPositionsListBinaryData>().elements[0].x);
    }
}
