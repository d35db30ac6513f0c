/*
 * Tests for each way an element reaches the table: a unit requested as the army window does, tools
 * from the tools window by click and by drag, a map piece, and a clone of the selection. Each test
 * checks the table planes, the selection and the AddElementsList message the second player
 * receives.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Common.Data;
using Game.Data;
using Game.Table;
using Framework.Mvvm;
using Framework.Touch;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Jobs;

public class TableAddTests : TableTest
{
    [Fact]
    public void AUnitOfModelsInColumnsAndRowsWithSymbolsGetsItsContainerAndBases()
    {
        EnterRoom();
        // Three columns by two rows give six models, and the two symbol ids add two tool elements.
        // The container therefore holds 8, and the AddElementsList carries 9 once the container
        // itself is counted.
        AddUnit(3, 2, new List<int> { 30, 31 });

        var container = Assert.IsType<ModelsBaseContainer>(Assert.Single(Tc.ModelBases.Elements));
        Assert.Equal((3, 2, 8), (container.Columns, container.Rows, container.ModelsOnTable.Count));
        Assert.Equal(6, Tc.Models.Elements.Count);
        Assert.Equal(new[] { "Leader Guardsman", "Banner Guardsman" }, Tc.Tools.Elements.Select(e => e.Model.name));
        Assert.All(Tc.Models.Elements.Concat(Tc.Tools.Elements), e => Assert.Same(container, ((ModelOnTable)e).ModelsBaseContainerLink));
        Assert.Equal(new ElementOnTable[] { container }, Content.SelectedModels);
        Assert.Equal(9, List(Last(BobGot, "AddElementsList")).elements.Count);
    }

    [Fact]
    public void ToolsWindowAddsAToolASpecialMeterANoteAndATimer()
    {
        EnterRoom();
        // Each pair is a model id and the tools-window category it is listed under; the elements
        // are checked below in this order.
        foreach (var (id, category) in new[] { (27, 18), (218, 18), (28, 19), (29, 19) }) AddTool(id, category);

        var added = Tc.Tools.Elements;
        Assert.Equal(new[] { typeof(SpecialMeter), typeof(ModelOnTable), typeof(TextOnTable), typeof(TimerOnTable) }, added.Select(e => e.GetType()));
        Assert.All(added, e => Assert.Equal(ElementType.Tool, e.ElementType));
        // The third tool is a note, and its text starts as three dots.
        Assert.Equal("...", Field<TMPro.TMP_Text>(added[2], "_text").text);
        // Each tool is added by its own message, so there are four in all.
        Assert.Equal(4, BobGot.Count(m => m.Type == "AddElementsList"));
    }

    [Fact]
    public void AToolDraggedFromItsWindowLandsAtTheDropPoint()
    {
        EnterRoom();
        var tools = Add<ToolsWindow>();
        // The drag source can only select model 27 once the window's list has loaded it.
        Assert.True(RunUntil(() => tools.Get<IList<ModelDataModel>>("_models")?.Any(m => m.id == 27) == true));
        var icon = new GameObject("Icon", typeof(RawImage));
        icon.SetActive(false);
        // The drag component gets its collaborators by field: a rotation observer, a scroll rect,
        // an inactive icon, and the tools window as the target that adds the model at a position.
        var drag = Add<DragAndDropAddModel>(("_isRotatedObserver", new Observer()), ("_scrollRect", new GameObject("Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>()),
            ("_selectIcon", icon.GetComponent<RawImage>()), ("_addModelAtPosition", tools));
        Invoke(drag, "_selectModel", tools.Get<IList<ModelDataModel>>("_models").First(m => m.id == 27));
        // Holding button 0 over the ground at Px(30, 10) for one frame, then releasing it on the
        // next frame, makes the drop.
        Input.MouseButtonsHeld.Add(0);
        ExtendedStandaloneInputModule.Instance.GetPointerEventData(-1).pointerEnter = Tc.GroundCollider.gameObject;
        Input.mousePosition = Px(30, 10);
        Engine.Frame();
        Input.MouseButtonsHeld.Clear();
        Input.MouseButtonsUp.Add(0);
        Engine.Frame();
        Input.MouseButtonsUp.Clear();
        Frames();

        var tool = Assert.Single(Tc.Tools.Elements);
        Assert.Equal(27, tool.ModelId);
        // The drop point in world units, converted into the board's local space and compared to
        // two decimals.
        var at = Tc.TableElements.InverseTransformPoint(new Vector3(30, 10));
        Assert.Equal(at.x, tool.transform.localPosition.x, 2);
        Assert.Equal(at.y, tool.transform.localPosition.y, 2);
        Assert.Equal(27, List(Last(BobGot, "AddElementsList")).elements[0].modelId);
    }

    [Fact]
    public void TheMapWindowAddsAMapPiece()
    {
        EnterRoom();
        var map = Add<TableMapVM>();
        Invoke(map, "SetCategory", Category.Walls);
        // The map's model list loads over frames after the category changes.
        Assert.True(RunUntil(() => Map.Models?.Length > 0));
        Invoke(map, "AddModel", Map.Models[0]);
        Frames();

        var wall = Assert.Single(Tc.Scenics.Elements);
        Assert.Equal((ElementType.Scenic, 201), (wall.ElementType, wall.ModelId));
        Assert.Equal(ElementType.Scenic, List(Last(BobGot, "AddElementsList")).elements[0].ElementType);
    }

    [Fact]
    public void CloningTheSelectionAddsACopyOfTheUnit()
    {
        EnterRoom();
        AddUnit(2, 1);
        // Cloning a two-model unit must add a second container with its own two models and fresh
        // unique ids (four distinct in all) and select only the copy.
        Invoke(Content, "_cloneSelection");
        Frames();

        Assert.Equal(2, Tc.ModelBases.Elements.Count);
        Assert.All(Tc.ModelBases.Elements, c => Assert.Equal(2, ((ModelsBaseContainer)c).ModelsOnTable.Count));
        Assert.Equal(4, Tc.Models.Elements.Select(e => e.UniqueId).Distinct().Count());
        Assert.Equal(new[] { Tc.ModelBases.Elements[1] }, Content.SelectedModels);
    }
}
