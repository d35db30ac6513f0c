/*
 * These tests drive the maps screen through MapsVM, using Backend.Store as the server. Screen
 * signs in and seeds one map owned by the user with a 2 by 3 PNG preview. It then adds the view
 * model and waits for the first load. Tests switch category, select, search, rename and delete by
 * action name, each followed by a wait on "Loading" in Load, and check both the view model and the
 * store.
 */
using System.Collections.Generic;
using System.Linq;
using Backend;
using Game.Data;
using Game.Popups.Map;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// The maps screen (MapsVM / MapsService): lists by category with a selected map's preview, the owner's rename and delete.
public class MapsTests : EditorTest
{
    private MapsVM _vm;
    private MapRecord _mine;

    private void Screen()
    {
        Ready();
        _mine = AddMap("My map", Me.id, "alice");
        // A 2 by 3 image whose size the preview texture must match.
        _mine.Image = AssetServer.Png(2, 3, 255, 0, 0, 255);
        _vm = Add<MapsVM>();
        Engine.Frame();
        Assert.True(RunUntil(() => !_vm.Get<bool>("Loading")));
    }

    private MapRecord AddMap(string name, int userId, string username)
    {
        var map = new MapRecord { id = Store.NextId(Backend.Store.Maps, m => m.id), name = name, user_id = userId, username = username, ground_id = 1 };
        Backend.Store.Maps.Add(map);
        return map;
    }

    private RawDBMatchDataModel Loaded => _vm.Get<RawDBMatchDataModel>("LoadedMap");
    private string[] Names => _vm.Get<IList<RawDBMatchDataModel>>("Maps").Select(m => m.name).ToArray();

    private void Load(string action, object param = null)
    {
        Invoke(_vm, action, param);
        Assert.True(RunUntil(() => !_vm.Get<bool>("Loading")));
    }

    [Fact]
    public void MapsAreListedByCategoryAndTheSelectedOneShowsItsPreview()
    {
        Screen();
        // Twenty-two maps of another user give more than one page.
        for (int i = 0; i < 22; i++) AddMap($"Bob {i:00}", 999, "bob");

        Load("SetCategory", Category.Mine);
        Assert.Equal(new[] { "My map" }, Names);
        var texture = _vm.Get<Texture2D>("Texture");
        Assert.Equal((_mine.id, true, 2, 3), (Loaded.id, _vm.Get<bool>("IsLoadedMapPersonal"), texture.width, texture.height));
        Load("SetCategory", Category.Mostused);
        // A page holds 20 maps.
        Assert.Equal(20, Names.Length);
        // The newest map, Bob 21, is listed first and loaded, and it is not the user's own map.
        Assert.Equal(("Bob 21", false), (Loaded.name, _vm.Get<bool>("IsLoadedMapPersonal")));
        // Going down from Bob 21, index 5 is Bob 16.
        Load("SelectMap", _vm.Get<IList<RawDBMatchDataModel>>("Maps")[5]);
        Assert.Equal("Bob 16", Loaded.name);
        // The filter switches the category to Search; page 1 holds the last 22 - 20 = 2 maps of
        // that user.
        Load("SetSearchFilter", "u:bob");
        Load("SetSearchPage", 1);
        Assert.Equal(Category.Search, _vm.Get<Category>("Category"));
        Assert.Equal(new[] { "Bob 01", "Bob 00" }, Names);
    }

    [Fact]
    public void APreviewThatFailsToLoadEndsTheLoadingWithNoPreview()
    {
        Screen();
        // Bytes that do not decode as an image must still let loading finish, with no texture.
        AddMap("Broken", Me.id, "alice").Image = new byte[] { 1, 2, 3 }; // not a PNG
        Load("SetCategory", Category.Mine);
        Load("SelectMap", _vm.Get<IList<RawDBMatchDataModel>>("Maps").Single(m => m.name == "Broken"));
        Assert.Null(_vm.Get<Texture2D>("Texture"));
    }

    [Fact]
    public void TheOwnerRenamesAndDeletesAMapButNotAnothersMap()
    {
        Screen();
        Load("SetCategory", Category.Mostused);
        // "Open Field" comes from the seeded game data and belongs to another user.
        Assert.Equal("Open Field", Names.Last());
        Load("SelectMap", _vm.Get<IList<RawDBMatchDataModel>>("Maps").Last());
        // Renaming and deleting another user's map do nothing and ask nothing; its name is checked
        // once more at the end.
        Invoke(_vm, "SaveLoadedMapName", "Mine now");
        Invoke(_vm, "DeleteLoadedMap");
        Assert.Empty(Prompts);

        Load("SetCategory", Category.Mine);
        // The name is trimmed, shown at once, and saved to the store asynchronously.
        Invoke(_vm, "SaveLoadedMapName", " Ruins ");
        Assert.Equal("Ruins", Loaded.name);
        Assert.True(RunUntil(() => _mine.name == "Ruins"));
        Invoke(_vm, "DeleteLoadedMap");
        Yes();
        Assert.Null(Loaded);
        // Once the user's only map is deleted, the Mine list is empty.
        Assert.Empty(Names);
        Assert.True(RunUntil(() => Backend.Store.FindMap(_mine.id) == null));
        Assert.Equal("Open Field", Backend.Store.FindMap(1).name);
    }
}
