/*
 * Tests for moving, rotating and deleting table elements with undo and redo, and for applying the
 * second player's moves and deletions. Each local change is checked both on the element's model
 * and in the last message the second player received.
 */
using System.Linq;
using Framework.Common.Data;
using Framework.Touch;
using Game.Common.BinaryData;
using Game.Table;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class TableEditTests : TableTest
{
    private (float x, float y, float r) At(ElementOnTable e) => (e.Model.x, e.Model.y, e.Model.rotation);

    private (float x, float y, float r) BobSaw(ElementOnTable e)
    {
        // Takes the positions list from byte-array argument 1 of the latest MoveElements message
        // and picks this element's entry; First throws if the message leaves the element out.
        var p = Last(BobGot, "MoveElements").GetByteArray(1).GetObject<ElementsPositionsListBinaryData>().elements.First(p => p.uniqueId == e.UniqueId);
        return (p.x, p.y, p.rotation);
    }

    /// <summary>
    /// Tuple equality within 0.05 on each axis, for positions that are computed through a rotation.
    /// </summary>
    private class Near : System.Collections.Generic.IEqualityComparer<(float, float)>
    {
        public bool Equals((float, float) a, (float, float) b) => Mathf.Abs(a.Item1 - b.Item1) < 0.05f && Mathf.Abs(a.Item2 - b.Item2) < 0.05f;
        /// <summary>
        /// A constant hash sends every comparison to Equals, which tolerance-based equality needs
        /// because close values need not hash alike.
        /// </summary>
        public int GetHashCode((float, float) a) => 0;
    }

    [Fact]
    public void DraggingTheSelectionMovesItUndoRedoAndTheOtherPlayerFollows()
    {
        EnterRoom();
        AddUnit(1, 1);
        var model = Tc.Models.Elements[0];
        var start = At(model);

        // The drag is horizontal on screen, so only x changes, and the moved model stays the only
        // selected element.
        Drag(model.TouchManager, Px(0, 0), Px(50, 0));
        var moved = At(model);
        Assert.Equal(start.x + 50 / Tc.TableElements.localScale.x, moved.x, 1); // the board's zoom
        Assert.Equal(start.y, moved.y);
        Assert.Equal(new[] { model }, Content.SelectedModels);
        Assert.Equal(moved, BobSaw(model));

        // Undo and redo each send the position again, so the second player's view follows both.
        Undo();
        Assert.Equal(start, At(model));
        Assert.Equal(start, BobSaw(model));
        Redo();
        Assert.Equal(moved, At(model));
        Assert.Equal(moved, BobSaw(model));
    }

    [Fact]
    public void TheRotationArrowTurnsTheSelectedUnitAroundItsCentreAndUndoTurnsItBack()
    {
        EnterRoom();
        AddUnit(2, 1);
        var container = Tc.ModelBases.Elements[0];
        var start = Tc.Models.Elements.Select(At).ToArray();

        Drag(Field<TouchManager>(Content, "_rotationArrow"), Px(-50, 0), Px(-50, -270)); // 3 units a degree
        Assert.Equal(90f, container.Model.rotation, 1);
        Assert.All(Tc.Models.Elements, m => Assert.Equal(90f, m.Model.rotation, 1));
        // A 90-degree turn takes the first model, d = cx - its start x to the left of the centre,
        // to d below the centre, at (cx, cy - d).
        var (cx, cy, _) = At(container); // the left base turns to below the centre
        Assert.Equal((cx, cy - (cx - start[0].x)), (Tc.Models.Elements[0].Model.x, Tc.Models.Elements[0].Model.y), new Near());
        Assert.Equal(At(container), BobSaw(container));

        Undo();
        Assert.Equal(start, Tc.Models.Elements.Select(At));
        Assert.Equal(0f, BobSaw(container).r);
        Redo();
        Assert.Equal(90f, BobSaw(container).r, 1);
    }

    [Fact]
    public void DeletingTheSelectionUndoRedo()
    {
        EnterRoom();
        AddUnit(2, 1);
        // Sorted ids of the container and its two models, so later comparisons do not depend on
        // message order.
        var ids = Content.AllElementsOnTable.Keys.OrderBy(i => i).ToList();

        Invoke(Content, "_trashSelectedModels");
        Frames();
        Assert.Empty(Content.AllElementsOnTable);
        Assert.Empty(Tc.Models.Elements);
        // The ids in the message are de-duplicated and sorted before they are compared.
        Assert.Equal(ids, Last(BobGot, "DeleteModels").GetByteArray(0).GetObject<ListIntBinaryData>().ints.Distinct().OrderBy(i => i));

        Undo();
        Assert.Equal(ids, Content.AllElementsOnTable.Keys.OrderBy(i => i));
        Assert.Equal(2, ((ModelsBaseContainer)Tc.ModelBases.Elements[0]).ModelsOnTable.Count);
        // Undo adds the elements back through AddElementsListUndo with the same unique ids, not
        // fresh ones.
        Assert.Equal(ids, List(Last(BobGot, "AddElementsListUndo")).elements.Select(e => e.uniqueId).OrderBy(i => i));

        Redo();
        Assert.Empty(Content.AllElementsOnTable);
        Assert.Equal(2, BobGot.Count(m => m.Type == "DeleteModels"));
    }

    [Fact]
    public void TheOtherPlayersMovesDeletionsAndUndoneDeletionsApplyToTheTable()
    {
        EnterRoom();
        AddUnit(1, 1);
        var model = Tc.Models.Elements[0];
        var data = List(Last(BobGot, "AddElementsList"));
        // The second player's move names the element by its unique id and gives the target
        // position and rotation.
        var to = new ElementsPositionsListBinaryData { elements = new() { new ElementPositionBinaryData { uniqueId = model.UniqueId, x = 300, y = 250, rotation = 45 } } };
        BobSends("MoveElements", 900, to.GetBinaryData(), 8f, 45f);
        // Twenty frames pass before the check that both the model data and the transform have
        // reached the target.
        for (int i = 0; i < 20; i++) Engine.Frame();
        Assert.Equal((300f, 250f, 45f), At(model));
        Assert.Equal((300f, 250f), (model.transform.localPosition.x, model.transform.localPosition.y));

        BobSends("DeleteModels", new ListIntBinaryData { ints = new() { model.UniqueId } }.GetBinaryData());
        Assert.Empty(Content.AllElementsOnTable);
        // Replaying the add data captured earlier, sent as an undo, restores the element with its
        // original unique id.
        BobSends("AddElementsListUndo", data.GetBinaryData());
        Assert.Equal(model.UniqueId, Assert.Single(Tc.Models.Elements).UniqueId);
    }
}
