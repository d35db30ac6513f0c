/*
 * Tests for joining a room that already has content, and for what a spectator may do. The
 * EnterRoom callback runs before the signed-in player joins, so whatever the second player sends
 * there is already in the room when the table is built.
 */
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Data;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Table;
using Xunit;

namespace Tests.Jobs;

public class TableRoomTests : TableTest
{
    [Fact]
    public void EnteringARoomReplaysItsSnapshotOntoTheTable()
    {
        EnterRoom(() =>
        {
            // Assigning Bob here stops EnterRoom's ??= from connecting a second time.
            Bob = Connect();
            var unit = new ElementBinaryData { userId = 900, modelId = 111, elementType = (byte)ElementType.Model, name = "Guardsman", info = "",
                width = 25, length = 25, texture_width = 100, texture_height = 100, image_scale = 4 };
            // The unit arrives as a container with three models, which makes the 4 elements
            // counted below.
            Bob.Send("AddModel", unit.GetBinaryData(), 3, 1, 0f, 0f, new ElementsListBinaryData { elements = new List<ElementBinaryData>() }.GetBinaryData());
            Bob.Send("SetGroundSize", 2, 48, 36);
            Bob.Send("LockMap", true);
        });

        Assert.Equal((48, 36, true), (Map.Width, Map.Height, Map.Locked));
        Assert.Equal(48 * 25.4f, Tc.Ground.transform.localScale.x, 2);
        Assert.Equal(4, Content.AllElementsOnTable.Count);
        var container = Assert.IsType<ModelsBaseContainer>(Assert.Single(Tc.ModelBases.Elements));
        Assert.Equal(3, container.ModelsOnTable.Count);
        Assert.Equal(3, Tc.Models.Elements.Count);
        // Connect's default creator, "alice", matches the signed-in user, so this player plays
        // rather than spectates.
        Assert.False(Locator.Get<TableService>().IsSpectator());
    }

    [Fact]
    public void ASpectatorCannotMovePiecesUntilGrantedPermissionToPlay()
    {
        // A room created by the second player makes the signed-in player a spectator.
        EnterRoom(() => Bob = Connect(createdBy: "bob"));
        Assert.True(Locator.Get<TableService>().IsSpectator());
        var rock = new ElementBinaryData { modelId = 206, elementType = (byte)ElementType.Scenic, name = "Boulder", info = "", width = 60, length = 60 };
        BobSends("AddElementsList", new ElementsListBinaryData { elements = new List<ElementBinaryData> { rock } }.GetBinaryData());
        var piece = Assert.Single(Tc.Scenics.Elements);
        var x = piece.Model.x;

        Drag(piece.TouchManager, Px(0, 0), Px(20, 0));
        Assert.Equal(x, piece.Model.x);
        // Sent holds what the room received; a spectator's drag must neither move the piece nor
        // send a move.
        Assert.DoesNotContain(Sent, m => m.Type == "MoveElements");

        // The grant gives the granting player's id (900) and then this player's id.
        BobSends("GrantPermissionToPlay", 900, MyId);
        Assert.False(Locator.Get<TableService>().IsSpectator());
        Drag(piece.TouchManager, Px(0, 0), Px(20, 0));
        Assert.True(piece.Model.x > x);
    }
}
