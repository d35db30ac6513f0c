/*
 * Tests for the dice roller window and the dice statistics. They check the Dice and
 * DirectionalDice messages the second player receives and what the chat and the stats show.
 */
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Mvvm;
using Game.Chat;
using Game.Table;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class TableDiceTests : TableTest
{
    [Fact]
    public void TheDiceRollerRollsDiceAndADirectionForEveryone()
    {
        EnterRoom();
        var roller = Add<DiceRollerWindow>();
        Engine.Frame();
        ((Observable<int>)roller.Observables["_faces"]).Value = 8;
        roller.Get<PaginationModel>("_diceAmountPagination").SetValue(3);
        Invoke(roller, "_roll");

        var dice = Last(BobGot, "Dice");
        // A Dice message carries the roller's id, the faces, the amount and the results as a
        // comma-separated string. With 8 faces and 3 dice, every result must lie in 1..8.
        Assert.Equal((MyId, 8, 3), (dice.GetInt(0), dice.GetInt(1), dice.GetInt(2)));
        Assert.Equal(3, dice.GetString(3).Split(',').Select(int.Parse).Count(r => r >= 1 && r <= 8));
        Assert.False(roller.Get<bool>("_busy"));
        var logged = Locator.Get<ChatService>().Model.ChatMessages.Last();
        Assert.Equal((ChatMessageInfo.ChatMessageType.Dice, "alice"), (logged.Type, logged.PlayerBasicData.username));
        Assert.Contains("(" + dice.GetString(3) + ")", logged.Message);

        Invoke(roller, "_directionalRoll");
        var direction = Last(BobGot, "DirectionalDice");
        Assert.Equal(direction.GetInt(1), roller.Get<int>("_directionalAngle"));
        // The direction text starts with the angle and a degree sign, for example "135°" for an
        // angle of 135.
        Assert.StartsWith(direction.GetInt(1) + "°", roller.Get<string>("_directionText"));
    }

    [Fact]
    public void DiceStatsTallyEachPlayersRolls()
    {
        EnterRoom();
        var roller = Add<DiceRollerWindow>();
        Engine.Frame();
        Invoke(roller, "_roll_2d6");
        // The second player (id 900) rolls four twenty-sided dice, following the argument layout
        // above.
        BobSends("Dice", 900, 20, 4);
        var stats = Add<DiceStats>();
        Frames();

        Assert.True(stats.Get<bool>("_hasRolls"));
        var rolls = stats.Get<IList<PlayerRollerData>>("_playersRolls");
        Assert.Equal(new[] { "alice", "bob" }, rolls.Select(r => r.username));
        var d6 = rolls[0].diceRollOccurrences[6];
        var d20 = rolls[1].diceRollOccurrences[20];
        // Occurrences hold one slot per face, so two d6 results fill six slots that sum to 2.
        Assert.Equal((2, 2, 6), (d6.amount, d6.occurrences.Sum(), d6.occurrences.Count));
        Assert.Equal((4, 4), (d20.amount, d20.occurrences.Sum()));
        var rolled = Last(BobGot, "Dice").GetString(3).Split(',').Select(int.Parse);
        // Slot r - 1 counts face r, so each of the second player's results must have a non-zero
        // count.
        Assert.All(rolled, r => Assert.True(d20.occurrences[r - 1] > 0));
    }
}
