using System;
using System.Collections.Generic;
using Framework.Common.Data;
using Game.Common.BinaryData;
using Game.Common.BinaryData.Generated;
using Game.Common.Data;
using Xunit;

namespace Tests.Common;

public class BinaryDataTests
{
    readonly BinaryDataConverterParser _parser = new(new GameBinaryDataConverterGeneratedParsers());

    T RoundTrip<T>(T obj) where T : new() => _parser.GetObject<T>(_parser.GetBinaryData(obj));

    static ElementBinaryData Element(ElementType type, int id = 42) => new ElementBinaryData {
        ElementType = type, userId = 7, uniqueId = id, modelId = 300, x = 1.5f, y = -2.25f, rotation = 90f,
        name = "Orc ñ", info = null, extra = "", hidden = 1, activated = 2, width = 25f, length = 32f,
        containerColumns = 3, containerRows = 4, containerFormationSpace = 0.5f,
        pivot_x = 0.1f, pivot_y = 0.9f, texture_width = 128, texture_height = 256, image_scale = 1.25f, version = 5,
        base_shape = 2, containerUniqueId = 11, wounds = 3 };

    [Theory]
    [InlineData(ElementType.Container)]
    [InlineData(ElementType.Scenic)]
    [InlineData(ElementType.Model)]
    [InlineData(ElementType.Tool)]
    public void ElementKeepsExactlyTheFieldsItsTypeCarries(ElementType type)
    {
        var got = RoundTrip(Element(type));

        Assert.Equal(type, got.ElementType);
        Assert.Equal((7, 42, 300, 1, 2), (got.userId, got.uniqueId, got.modelId, got.hidden, got.activated));
        Assert.Equal((1.5f, -2.25f, 90f, 25f, 32f), (got.x, got.y, got.rotation, got.width, got.length));
        Assert.Equal(("Orc ñ", (string)null, ""), (got.name, got.info, got.extra));

        bool container = type == ElementType.Container;
        bool piece = type == ElementType.Model || type == ElementType.Tool;
        Assert.Equal(container ? (3, 4, 0.5f) : (0, 0, 0f), (got.containerColumns, got.containerRows, got.containerFormationSpace));
        Assert.Equal(container ? (0f, 0f, 0, 0, 0f, 0) : (0.1f, 0.9f, 128, 256, 1.25f, 5),
            (got.pivot_x, got.pivot_y, got.texture_width, got.texture_height, got.image_scale, got.version));
        Assert.Equal(piece ? (2, 11, 3) : (0, 0, 0), (got.base_shape, got.containerUniqueId, got.wounds));
    }

    [Fact]
    public void RoomDataKeepsPlayersAndElements()
    {
        var room = new RoomData {
            name = "Room", password = null, roomCreatedBy = "ann", isLobby = true, autoincrementModelId = 77,
            groundId = 3, groundWidth = 60, groundHeight = 44, mapLocked = true,
            players = new() {
                new() { id = 1, username = "ann", rank = 3 },
                new() { id = 2, username = "bob", rank = 0, isSpectator = true },
                new() { id = 3, username = "cy", rank = 4 } },
            elements = new() { Element(ElementType.Container, 10), Element(ElementType.Model, 11) } };

        var got = RoundTrip(room);

        Assert.Equal(("Room", (string)null, "ann", true, 77), (got.name, got.password, got.roomCreatedBy, got.isLobby, got.autoincrementModelId));
        Assert.Equal((3, 60, 44, true), (got.groundId, got.groundWidth, got.groundHeight, got.mapLocked));
        Assert.Equal(new[] { (1, "ann", PlayerRank.Moderator, false), (2, "bob", PlayerRank.Guest, true), (3, "cy", PlayerRank.Legendary, false) },
            got.players.ConvertAll(p => (p.id, p.username, p.Rank, p.isSpectator)));
        Assert.Equal(new[] { (10, ElementType.Container, 3, 0), (11, ElementType.Model, 0, 11) },
            got.elements.ConvertAll(e => (e.uniqueId, e.ElementType, e.containerColumns, e.containerUniqueId)));
    }

    static DiceRollsList Rolls() => new DiceRollsList { diceRolls = new() {
        new() { userId = 1, faces = 6, results = new() { 2, 5 } },
        new() { userId = 2, faces = 20, results = new() },
        new() { userId = 3, faces = 8, results = null } } };

    [Fact]
    public void DiceRollsListKeepsEveryRoll()
    {
        var got = RoundTrip(Rolls());

        Assert.Equal(new[] { (1, 6, "2,5"), (2, 20, ""), (3, 8, "") },
            got.diceRolls.ConvertAll(r => (r.userId, r.faces, string.Join(",", r.results))));
    }

    [Theory]
    [InlineData(7, "Element count exceeds the remaining data.")]
    [InlineData(-1, "Object size exceeds the remaining data.")]
    public void TruncatedBytesFailTheBoundsCheck(int keep, string message)
    {
        var bytes = _parser.GetBinaryData(Rolls());
        var cut = bytes.AsSpan(0, keep < 0 ? bytes.Length + keep : keep).ToArray();

        var ex = Assert.Throws<ArgumentOutOfRangeException>(() => _parser.GetObject<DiceRollsList>(cut));
        Assert.Equal("size", ex.ParamName);
        Assert.StartsWith(message, ex.Message);
    }
}
