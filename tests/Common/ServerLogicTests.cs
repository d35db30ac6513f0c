/*
 * These tests check the multiplayer server logic that numbers new room elements and rolls dice.
 * Each test builds a RoomData whose autoincrementModelId is the last id given out. It then calls
 * one method of GameMultiplayerServerLogic and checks the new ids, the container links, the room's
 * element list and the lookup table _table. AddModel takes its model and symbols as binary blobs
 * made by _bdc, the same converter the logic was built with, so both sides read the same format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common.Data;
using Game.Common.BinaryData;
using Game.Common.BinaryData.Generated;
using Game.Common.Data;
using Game.Common.Multiplayer;
using Xunit;

namespace Tests.Common;

public class ServerLogicTests
{
    /// <summary>
    /// Serializes the inputs to AddModel; it is also passed to the logic so the blobs can be read
    /// back.
    /// </summary>
    readonly BinaryDataConverterParser _bdc = new(new GameBinaryDataConverterGeneratedParsers());
    readonly GameMultiplayerServerLogic _logic;
    /// <summary>
    /// Lookup from id to element that the logic fills as it adds; tests check that each added
    /// element is stored here by reference under its uniqueId.
    /// </summary>
    readonly Dictionary<int, ElementBinaryData> _table = new();

    public ServerLogicTests() => _logic = new GameMultiplayerServerLogic(_bdc);

    /// <summary>
    /// lastId is the counter the logic increments, so the first element added gets lastId + 1.
    /// </summary>
    static RoomData Room(int lastId) => new RoomData { autoincrementModelId = lastId, elements = new() };

    static ElementBinaryData El(ElementType type, int id = 0, int container = 0, int modelId = 0) =>
        new ElementBinaryData { ElementType = type, uniqueId = id, containerUniqueId = container, modelId = modelId };

    [Fact]
    public void AddModelInFormationCreatesContainerBasesAndSymbols()
    {
        var room = Room(10);
        var model = new ElementBinaryData { ElementType = ElementType.Model, modelId = 5, x = 100, y = 200, width = 25, length = 32 };
        var symbols = new ElementsListBinaryData { elements = new() {
            El(ElementType.Tool, modelId: 900), El(ElementType.Tool, modelId: 901) } };

        // Two columns by three rows with spacing 5 and a turn of 90, plus two symbols, should
        // yield 1 container + 6 bases + 2 symbols = 9 elements.
        var added = _logic.AddModel(room, _table, _bdc.GetBinaryData(model), 2, 3, 5f, 90f, _bdc.GetBinaryData(symbols)).elements;

        // With the counter at 10, the nine elements take ids 11 through 19 in order: container,
        // bases, then symbols.
        Assert.Equal(Enumerable.Range(11, 9), added.Select(e => e.uniqueId));
        Assert.Equal(19, room.autoincrementModelId);
        Assert.Equal(added, room.elements);
        Assert.All(added, e => Assert.Same(e, _table[e.uniqueId]));

        var container = added[0];
        Assert.Equal((ElementType.Container, 2, 3, 5f), (container.ElementType, container.containerColumns, container.containerRows, container.containerFormationSpace));
        // The container spans the formation: width 2*25 + 1*5 = 55, length 3*32 + 2*5 = 106,
        // placed at the model's own x and y.
        Assert.Equal((55f, 106f, 100f, 200f), (container.width, container.length, container.x, container.y));

        for (int i = 0; i < 6; i++)
        {
            // i % 2 is the column and i / 2 the row, so bases are expected row by row; each is the
            // model's position plus the offset this helper gives for that cell under the 90 degree
            // turn.
            var p = _logic.GetModelColumnRowPositionInBase(i % 2, i / 2, 25, 32, 90, 2, 3, 5f);
            var b = added[1 + i];
            // Each base keeps the model's modelId 5 and links to the container through id 11.
            Assert.Equal((ElementType.Model, 5, 11, 100 + p.x, 200 + p.y), (b.ElementType, b.modelId, b.containerUniqueId, b.x, b.y));
        }
        // symbols: centred row 25 above the formation, turned with it
        Assert.Equal(new[] { (900, 11, 27, 185), (901, 11, 27, 215) },
            added.Skip(7).Select(s => (s.modelId, s.containerUniqueId, (int)MathF.Round(s.x), (int)MathF.Round(s.y))));
    }

    [Fact]
    public void AddElementsListRenumbersContainersAndRelinksTheirMembers()
    {
        // Counter 20: the container is numbered first (21), then the other elements in list order
        // take 22, 23 and 24.
        var room = Room(20);
        var list = new ElementsListBinaryData { elements = new() {
            El(ElementType.Model, 3, container: 1), El(ElementType.Tool, 5, container: 99),
            El(ElementType.Container, 1), El(ElementType.Model, 4, container: 1) } };

        // The list's elements are renumbered in place and the same objects are added to the room
        // and the table.
        _logic.AddElementsList(room, _table, list);

        // Members that pointed at the old container id 1 now point at 21; the tool's link to 99,
        // which matches no element in the list, is left as it was; the container itself has no
        // container (0).
        Assert.Equal(new[] { (22, 21), (23, 99), (21, 0), (24, 21) },
            list.elements.Select(e => (e.uniqueId, e.containerUniqueId)));
        Assert.Equal(24, room.autoincrementModelId);
        Assert.Equal(list.elements, room.elements);
        Assert.All(list.elements, e => Assert.Same(e, _table[e.uniqueId]));
    }

    [Fact]
    public void GetDiceRollReturnsSortedResultsWithinFacesAndRecordsTheRoll()
    {
        // The list already holds one roll, so the new roll is expected to be appended as the
        // second entry.
        var rolls = new DiceRollsList { diceRolls = new() { new DiceRollData() } };

        // A fixed seed makes the 60 results repeatable; the arguments are user 7, 6 faces, 60
        // dice.
        var message = _logic.GetDiceRoll(rolls, new Random(1234), 7, 6, 60);

        Assert.Equal(2, rolls.diceRolls.Count);
        var roll = rolls.diceRolls[1];
        Assert.Equal((7, 6, 60), (roll.userId, roll.faces, roll.results.Count));
        Assert.Equal(roll.results.OrderBy(r => r), roll.results);
        // Every value lies between 1 and 6, and with this seed and 60 dice each face appears at
        // least once.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, roll.results.Distinct());
        // The returned message carries the user, faces, count and the results joined by commas.
        Assert.Equal(new object[] { 7, 6, 60, string.Join(",", roll.results) }, message);
    }
}
