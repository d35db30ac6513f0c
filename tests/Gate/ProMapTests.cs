/*
 * Saves the table as a personal map for a pro user against the max_personal_maps quota. It then
 * loads the basic map and the saved one onto the table through the maps view model, reading what
 * each load sent to the room server.
 */
using System.Linq;
using Framework.Common;
using Game.Languages;
using Game.Popups.Map;
using Game.Table;
using Category = Game.Popups.Map.Category;
using PlayerIOClient;
using Xunit;

namespace Tests.Jobs;

public class ProMapTests : GateTest
{
    [Fact]
    public void AProUserSavesTheTableAsAMapUpToTheQuotaAndLoadsMapsOntoTheTable()
    {
        Backend.Store.SetGameConfig("max_personal_maps", "1");
        BeginAtTable();
        var table = Add<TableMapVM>();
        Invoke(table, "Save");
        // The store already holds one map, so the saved map is the second.
        Assert.True(RunUntil(() => Backend.Store.Maps.Count == 2));
        var map = Backend.Store.Maps[1];
        // The map takes the user's id, is named after the username and keeps ground 3 from
        // BeginAtTable.
        Assert.Equal((User.id, "alice", 3), (map.user_id, map.name, map.ground_id));
        Assert.Equal(0x89, map.Image[0]); // a PNG
        // With the one slot used, a second save is refused with a prompt and stores nothing.
        Invoke(table, "Save");
        Assert.True(RunUntil(() => Prompts.Count == 1));
        Assert.Equal(Words.mapsSlotsFilled.Localize(), Prompts[0].Message);
        Assert.Equal(2, Backend.Store.Maps.Count);

        var maps = Add<MapsVM>(); // the basic "Open Field" has no pieces: only its ground is set
        Assert.True(RunUntil(() => Locator.Get<MapsService>().Model.LoadedMap?.id == 1));
        Invoke(maps, "LoadMapOnTable");
        // The basic map sends only SetGroundSize, for ground 1 at 48 by 36.
        var ground = RoomServer.Received.Last();
        Assert.Equal(("SetGroundSize", 1, 48, 36), (ground.Type, ground.GetInt(0), ground.GetInt(1), ground.GetInt(2)));
        Invoke(maps, "SetCategory", Category.Mine);
        Assert.True(RunUntil(() => Locator.Get<MapsService>().Model.LoadedMap?.id == map.id));
        RoomServer.Received.Clear();
        Invoke(maps, "LoadMapOnTable");
        // The saved map sends its ground and its wall, which LoadedBack checks.
        LoadedBack();
    }
}
