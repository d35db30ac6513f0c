/*
 * Checks that a user below the pro rank is stopped at every pro-only entry point: a guest (rank 0)
 * gets the register popup, and a rank-1 user gets the purchase popup. EntryPoints builds a fresh
 * view model or binder for each action and invokes its handler. The loop clears the popups stack
 * before each run and expects exactly that one popup. The test then checks that no gated backend
 * call, room message or local change happened, and that a free army can still be made the default
 * without a popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Game.Data;
using Game.Popups.EditArmy;
using Game.Popups.Map;
using Game.Table;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class GateTests : GateTest
{
    /// <summary>
    /// A non-free army; the same instance goes to the favourite and default actions, so its
    /// favourite flag can be checked afterwards.
    /// </summary>
    private readonly ArmyDataModel _knights = new() { id = 21, name = "Imperium - Knights", free = 0 };

    // Each gated entry point, run as its screen runs it.
    private Dictionary<string, Action> EntryPoints() => new()
    {
        ["save map"] = () => Invoke(Add<TableMapVM>(), "Save"),
        ["save match"] = () => Invoke(Table(), "_saveMatch"),
        ["clone a model"] = () => Invoke(Editor(), "_clone"),
        ["create an army"] = () => Invoke(Add<ArmiesVM>(), "AddNewArmy"),
        ["favourite an army"] = () => Invoke(Add<ArmiesVM>(), "StarArmy", _knights),
        ["set a non-free default army"] = () => Invoke(Add<ArmiesVM>(), "SetDefaultArmy", _knights),
        ["load a map onto the table"] = () =>
        {
            // Waits until the maps service holds a loaded map, so LoadMapOnTable has a map to act
            // on.
            var maps = Add<MapsVM>();
            Assert.True(RunUntil(() => Locator.Get<MapsService>().Model.LoadedMap != null));
            Invoke(maps, "LoadMapOnTable");
        },
    };

    [Theory]
    [InlineData(0, "RegisterPopup.prefab")]
    [InlineData(1, "PurchasePopup.prefab")]
    public void ANonProUserMeetsTheGateAtEveryEntryPointButMaySetAFreeDefaultArmy(int rank, string popup)
    {
        Begin(rank);
        var defaultArmy = User.defaultArmyId;
        // Cleared so that only messages sent by the gated actions could show in the check below.
        RoomServer.Received.Clear();

        foreach (var (name, run) in EntryPoints())
        {
            Popups.Clear();
            run();
            Assert.True(Popups.Count == 1 && Popups[0].ContentAssetSource.AssetName == popup, name);
        }

        // A short fixed wait, with a condition that never holds, lets any asynchronous call arrive
        // before the absence checks.
        RunUntil(() => false, 0.3);
        // Gated backend calls, compared by each call's string form.
        var gated = new[] { "Army new", "Army favourite", "Army setDefault", "Army getArmiesForClone", "Map count", "Map save", "Match loadDates" };
        Assert.DoesNotContain(Backend.Calls, c => gated.Contains(c.ToString()));
        Assert.Equal((defaultArmy, false), (User.defaultArmyId, _knights.favourite));
        Assert.DoesNotContain(RoomServer.Received, m => m.Type is "SetGroundSize" or "AddElementsList");

        Popups.Clear(); // a free army is anyone's default
        Invoke(Add<ArmiesVM>(), "SetDefaultArmy", new ArmyDataModel { id = 20, free = 1 });
        // The free army becomes the default in both the user data and PlayerPrefs, with no popup.
        Assert.Equal((20, 20, 0), (User.defaultArmyId, PlayerPrefs.GetInt("defaultArmyId"), Popups.Count));
    }
}
