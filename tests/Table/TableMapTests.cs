/*
 * Tests for the map window and the board: ground size, map lock, reset, rotated view, grid, zoom
 * and pan, drawing and cursors. Local actions are checked on the table and in the messages the
 * second player receives. That player's messages are also sent in, to check that they apply here.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Popups.Message;
using Framework.Touch;
using Framework.Common.Data;
using Game.Table;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class TableMapTests : TableTest
{
    /// <summary>
    /// Set by AddMapPiece, so a test can keep acting on the same map window.
    /// </summary>
    private TableMapVM _map;

    private ElementOnTable AddMapPiece()
    {
        _map = Add<TableMapVM>();
        Invoke(_map, "SetCategory", Category.Rocks);
        // Waits until the rocks list has loaded, which shows as its first entry being model 206.
        Assert.True(RunUntil(() => Map.Models?.FirstOrDefault()?.id == 206));
        Invoke(_map, "AddModel", Map.Models[0]);
        Frames();
        return Tc.Scenics.Elements.Last();
    }

    [Fact]
    public void TheGroundSizeIsSetForBothPlayers()
    {
        EnterRoom();
        var map = Add<TableMapVM>();
        Invoke(map, "SetWidth", 60);
        // The ground's x scale is the width times 25.4, so 60 gives 1524.
        Assert.Equal(60 * 25.4f, Tc.Ground.transform.localScale.x, 1);
        var m = Last(BobGot, "SetGroundSize");
        // Width and height travel in arguments 1 and 2; the height sent stays 48 when only the
        // width is set.
        Assert.Equal((60, 48), (m.GetInt(1), m.GetInt(2)));

        BobSends("SetGroundSize", 2, 30, 22);
        Assert.Equal((30, 22), (map.Get<int>("Width"), map.Get<int>("Height")));
        // The second player's size reaches the map window's Width and Height and the collider; a
        // height of 22 gives a y scale of 558.8.
        Assert.Equal(22 * 25.4f, Tc.GroundCollider.transform.localScale.y, 1);
        // Resizing refits the board, so its scale returns to the table's minimum.
        Assert.Equal(Tc.TableZoom.GetTableMinScale(), Tc.TableElements.localScale.x); // fitted again
    }

    [Fact]
    public void LockingTheMapFreezesItsPiecesForBothPlayers()
    {
        EnterRoom();
        var rock = AddMapPiece();
        // The second player unlocks first, so the piece starts with its collider enabled.
        BobSends("LockMap", false);
        Assert.True(rock.GetComponent<BoxCollider2D>().enabled);

        Invoke(_map, "ToggleLock");
        Assert.True(_map.Get<bool>("Locked"));
        // Locking turns off the piece's collider, so touches no longer reach it.
        Assert.False(rock.GetComponent<BoxCollider2D>().enabled);
        Assert.True(Last(BobGot, "LockMap").GetBoolean(0));
        BobSends("LockMap", false);
        // Locks apply in both directions: an unlock from the second player turns the collider back
        // on.
        Assert.True(rock.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void ARectangleSelectsTheMapPiecesAddedAfterTheLock()
    {
        EnterRoom();
        AddMapPiece();
        Invoke(_map, "ToggleLock");
        Invoke(_map, "AddModel", Map.Models[0]);
        Frames();
        var rock = Tc.Scenics.Elements.Last();
        // A rectangle dragged across the ground selects only the rock added after the lock and
        // leaves the locked one out.
        Drag(Tc.GroundCollider.GetComponent<TouchManager>(), Px(-200, -200), Px(200, 200));
        Assert.Equal(new[] { rock }, Content.SelectedModels);
    }

    [Fact]
    public void ResettingTheMapAfterConfirmingClearsItsPiecesAndUndoBringsThemBack()
    {
        EnterRoom();
        var rock = AddMapPiece();
        AddUnit(1, 1);
        var delivery = Add<MessagePromptDeliveryVM>();
        Engine.Frame();
        MessagePromptModel shown = null;
        // The prompt model is caught from the delivery view model when MessageReady fires, so the
        // test can answer it.
        delivery.Observables["MessageReady"].AddListener(new System.Action<bool>(_ => shown = delivery.Get<MessagePromptModel>("Message")));
        Invoke(_map, "ResetMap");
        // Nothing is removed until the prompt is answered.
        Assert.Single(Tc.Scenics.Elements);
        var prompt = Add<MessagePromptVM>();
        prompt.Model = shown;
        // Answering Yes removes only map pieces: the unit stays, and the delete message lists only
        // the rock.
        Invoke(prompt, "_decide", MessagePromptModel.Decisions.Yes);
        Frames();
        Assert.Empty(Tc.Scenics.Elements);
        Assert.Single(Tc.Models.Elements);
        Assert.Equal(new[] { rock.UniqueId }, Last(BobGot, "DeleteModels").GetByteArray(0).GetObject<Game.Common.BinaryData.ListIntBinaryData>().ints);

        Undo();
        Assert.Equal(rock.UniqueId, Assert.Single(Tc.Scenics.Elements).UniqueId);
    }

    [Fact]
    public void TheRotatedViewTurnsTheTableAndDragsTheOtherWay()
    {
        EnterRoom();
        var ground = Tc.transform.root.GetComponentInChildren<TableGround>();
        var map = Add<TableMapVM>();
        Invoke(map, "ToggleRotation");
        Assert.True(ground.Get<bool>("Rotated"));
        AddUnit(1, 1);
        var model = Tc.Models.Elements[0];
        var x = model.Model.x;
        Drag(model.TouchManager, Px(0, 0), Px(20, 0));
        // With the view rotated, a rightward screen drag moves the model towards a smaller x.
        Assert.True(model.Model.x < x);
        Invoke(map, "ToggleRotation");
        Assert.False(Map.Rotated);
    }

    [Fact]
    public void TheGridIsToggled()
    {
        EnterRoom();
        var ground = Tc.transform.root.GetComponentInChildren<TableGround>();
        var grid = Map.HasGrid;
        Invoke(ground, "ToggleGrid");
        // ToggleGrid flips the ground's HasGrid relative to the map model's value read before the
        // call.
        Assert.Equal(!grid, ground.Get<bool>("HasGrid"));
    }

    [Fact]
    public void ZoomingInOutAndFitting()
    {
        EnterRoom();
        var board = Tc.TableElements;
        var fit = board.localScale.x;
        Invoke(Tc.TableZoom, "ZoomIn");
        // ZoomIn multiplies the scale by 1.4 and leaves the fitted state.
        Assert.Equal(fit * 1.4f, board.localScale.x, 3);
        Assert.False(Tc.TableZoom.IsFitted);
        Invoke(Tc.TableZoom, "ZoomIn");
        Invoke(Tc.TableZoom, "ZoomIn");
        Invoke(Tc.TableZoom, "ZoomOut");
        // Three zoom-ins and one zoom-out give fit × 1.4³ × 0.4, which is about fit × 1.098.
        Assert.Equal(fit * 1.4f * 1.4f * 1.4f * 0.4f, board.localScale.x, 3);
        Invoke(Tc.TableZoom, "ZoomOut"); // never below the fit
        // Another ×0.4 would give about fit × 0.44, which is below the fit, so the scale lands on
        // fit and IsFitted turns true again.
        Assert.Equal((fit, true), (board.localScale.x, Tc.TableZoom.IsFitted));
        Invoke(Tc.TableZoom, "ZoomIn");
        Invoke(Tc.TableZoom, "ResetTableFit");
        // ResetTableFit restores the fitted scale and also moves the board back to the origin.
        Assert.Equal((fit, Vector3.zero), (board.localScale.x, board.localPosition));
    }

    [Fact]
    public void ZoomingAfterPanningKeepsThePointInTheMiddle()
    {
        EnterRoom();
        var board = Tc.TableElements;
        // Holding left shift turns a drag on the ground into a pan of the board.
        Input.KeysHeld.Add(KeyCode.LeftShift);
        Drag(Tc.GroundCollider.GetComponent<TouchManager>(), Px(0, 0), Px(30, 40));
        Input.KeysHeld.Clear();
        Assert.NotEqual(Vector3.zero, board.localPosition);
        // The board-local point under the world origin, which each zoom step must keep in place.
        var middle = board.InverseTransformPoint(Vector3.zero);
        foreach (var zoom in new[] { "ZoomIn", "ZoomIn", "ZoomIn", "ZoomOut" })
        {
            Invoke(Tc.TableZoom, zoom);
            Assert.Equal(middle.x, board.InverseTransformPoint(Vector3.zero).x, 2);
            Assert.Equal(middle.y, board.InverseTransformPoint(Vector3.zero).y, 2);
        }
    }

    [Fact]
    public void DrawingOnTheGroundIsSentAndRemovedAndBobsLinesShow()
    {
        EnterRoom();
        var lines = Tc.LineClonable.transform.parent;
        Invoke(Tc.TableDrawing, "_toggleDrawing");
        Assert.True(Tc.TableDrawing.IsDrawing);
        Drag(Tc.GroundCollider.GetComponent<TouchManager>(), Px(0, 0), Px(0, 4));
        var sent = BobGot.Where(m => m.Type == "Drawing").ToList();
        // Drawing messages carry a code in argument 0: this two-message stroke sends 0 and then 1,
        // and removal sends -1.
        Assert.Equal(new[] { 0, 1 }, sent.Select(m => m.GetInt(0)));
        Assert.StartsWith("0.", Tc.TableDrawing.Get<string>("_distanceString"));
        var drawn = lines.GetChild(lines.childCount - 1).GetComponent<LineRenderer>();
        // The last point of the newest line matches the coordinates sent in arguments 1 and 2.
        Assert.Equal(new Vector3(sent[1].GetFloat(1), sent[1].GetFloat(2)), drawn.GetPosition(drawn.positionCount - 1));

        Invoke(Tc.TableDrawing, "_removeDrawing");
        Frames();
        // After removal, only the template line made in BuildTable remains.
        Assert.Equal(1, lines.childCount);
        Assert.Equal(-1, Last(BobGot, "Drawing").GetInt(0));

        BobSends("Drawing", 0, 10f, 10f);
        BobSends("Drawing", 1, 40f, 10f);
        // The second player's line is built from its two messages as child 1, after the template.
        var line = lines.GetChild(1).GetComponent<LineRenderer>();
        Assert.Equal(new[] { new Vector3(10, 10), new Vector3(40, 10) }, new[] { line.GetPosition(0), line.GetPosition(1) });
    }

    [Fact]
    public void CursorsGoBothWays()
    {
        EnterRoom();
        ExtendedStandaloneInputModule.Instance.GetPointerEventData(-1).pointerEnter = Tc.GroundCollider.gameObject; // over the table
        Input.mousePosition = Px(30, 10);
        Frames();
        // With the pointer over the ground, the cursor is sent with this player's id and its
        // position in table coordinates.
        var mine = Last(BobGot, "Cursor");
        var at = Tc.TableElements.InverseTransformPoint(new Vector3(30, 10));
        Assert.Equal(MyId, mine.GetInt(0));
        Assert.Equal(at.x, mine.GetFloat(1), 2);
        Assert.Equal(at.y, mine.GetFloat(2), 2);

        BobSends("Cursor", 900, 120f, -40f);
        BobSends("Cursor", 900, 130f, -45f);
        // GetComponentsInChildren skips inactive objects, so the disabled template is not counted,
        // and the single cursor found is the second player's, at its latest position.
        var cursors = Tc.Cursor.transform.parent.GetComponentsInChildren<CursorComponent>();
        var bob = Assert.Single(cursors);
        Assert.Equal(new Vector3(130, -45), bob.transform.localPosition);
        Assert.Equal("bob", Field<TMP_Text>(bob, "_text").text);
    }
}
