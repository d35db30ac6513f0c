/*
 * These tests drive the armies screen only through its view model. Screen signs in, adds ArmiesVM
 * and runs one frame. Actions are then invoked and properties read by name. Load waits until
 * "Loading" turns false before anything is asserted. Backend.Store is seeded with users, armies
 * and models before a load, and read afterwards to see what the screen saved or deleted.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Data;
using Game.Popups.EditArmy;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// The armies screen (ArmiesVM / ArmiesService): lists by category, an army's models, and the owner's changes.
public class ArmiesTests : EditorTest
{
    private ArmiesVM _vm;

    /// <summary>
    /// rank is passed on to the sign-in; the frame lets the new view model start before any action.
    /// </summary>
    private ArmiesVM Screen(int rank = 1)
    {
        Ready(rank);
        _vm = Add<ArmiesVM>();
        Engine.Frame();
        return _vm;
    }

    /// <summary>
    /// Each of these reads the view model's property afresh, so it reflects the latest load.
    /// </summary>
    private ArmyDataModel Loaded => _vm.Get<ArmyDataModel>("LoadedArmy");
    private IList<ArmyButton> Buttons => _vm.Get<IList<ArmyButton>>("Armies");
    private string[] Names => Buttons.Select(b => b.Name).ToArray();

    // Runs an action and waits for the list (and the army it selects) to load.
    private void Load(string action, object param = null)
    {
        Invoke(_vm, action, param);
        // Fails the test if loading never finishes within RunUntil's wait.
        Assert.True(RunUntil(() => !_vm.Get<bool>("Loading")));
    }

    [Fact]
    public void FeaturedArmiesAreGroupedByTheirPrefixAndTheDefaultArmyIsLoaded()
    {
        Screen();
        Load("LoadFirstArmy");

        Assert.Equal(Category.Featured, _vm.Get<Category>("Category"));
        // Featured armies are shown as one button per name prefix; Buttons[2], "Imperium", uses
        // the category template.
        Assert.Equal(new[] { "Generic", "Basic Bases", "Imperium", "Orcs" }, Names);
        Assert.Equal(ArmyButton.Templates.Category, Buttons[2].Template);
        Assert.Equal((17, 3), (Loaded.id, Loaded.models.Length));
        // Opening Imperium lists its armies Guard and Knights under it; opening it a second time
        // closes it again.
        Invoke(_vm, "SetFeaturedCategory", "Imperium");
        Assert.Equal(new[] { "Generic", "Imperium", "Guard", "Knights", "Orcs" }, Names);
        Invoke(_vm, "SetFeaturedCategory", "Imperium");
        Assert.Equal(new[] { "Generic", "Imperium", "Orcs" }, Names);
    }

    [Fact]
    public void MineFavouritesAndSearchByUserOrArmyIdWithPages()
    {
        // A rank of 2 is passed to the sign-in for this test.
        Screen(rank: 2);
        var mine = AddArmy("Dwarfs", Me.id, models: 2);
        // Twenty-five armies of another user (id 999, "bob") fill more than one search page.
        for (int i = 0; i < 25; i++) AddArmy($"Bob {i:00}", 999, "bob");
        // Army 20 becomes alice's favourite and should be the only entry under Favourite.
        Backend.Store.FindUser("alice").Favourites.Add(20);

        Load("LoadFirstArmy");
        // A user who owns an army opens on Mine, with that army and its two models loaded.
        Assert.Equal((Category.Mine, mine.id, 2), (_vm.Get<Category>("Category"), Loaded.id, Loaded.models.Length));
        Assert.Equal(new[] { "Dwarfs" }, Names);
        Load("SetCategory", Category.Favourite);
        Assert.Equal(new[] { "Imperium - Guard" }, Names);
        Load("SearchArmiesByUsername", "bob");
        // A page holds 20 armies, so page 0 runs from Bob 00 to Bob 19.
        Assert.Equal((20, "Bob 00"), (Buttons.Count, Names[0]));
        Load("SetSearchPage", 1);
        // Page 1 holds the remaining five, and its first army is loaded.
        Assert.Equal(new[] { "Bob 20", "Bob 21", "Bob 22", "Bob 23", "Bob 24" }, Names);
        Assert.Equal("Bob 20", Loaded.name);
        Load("SearchArmiesByArmyId", 21);
        // An id search is stored as the filter "a:21" and resets the page to 0.
        Assert.Equal((Category.Search, "a:21", 0), (_vm.Get<Category>("Category"), _vm.Get<string>("SearchFilter"), _vm.Get<int>("SearchPage")));
        Assert.Equal(new[] { "Imperium - Knights" }, Names);
    }

    [Fact]
    public void TheOwnerRenamesReordersTheModelsAndDeletesAnArmy()
    {
        Screen();
        var army = AddArmy("Dwarfs", Me.id, models: 3);
        AddArmy("Elves", Me.id);
        Load("SetCategory", Category.Mine);
        var models = Loaded.models.ToArray();

        // The name is trimmed before it is saved and shown.
        Invoke(_vm, "SaveLoadedArmyName", " Iron Dwarfs ");
        Assert.Equal("Iron Dwarfs", Loaded.name);
        Assert.Equal("Iron Dwarfs", Buttons[0].Name);
        // Highlighting the third model and moving it to index 0 shifts the other two down by one.
        Invoke(_vm, "HighlightModel", models[2]);
        Invoke(_vm, "SetHighlightedModelIndex", 0);
        Assert.Equal(new[] { models[2], models[0], models[1] }, Loaded.models);
        // Saving the order clears the highlight; the store is updated asynchronously, so the check
        // waits for it.
        Invoke(_vm, "SaveHighlightedModelIndex");
        Assert.Null(_vm.Get<ModelDataModel>("HighlightedModel"));
        Assert.True(RunUntil(() => Backend.Store.ModelsOf(army.id).First().id == models[2].id));
        Assert.Equal("Iron Dwarfs", Backend.Store.FindArmy(army.id).name);

        // Deletion waits for the confirmation prompt; the army is only dropped once Yes is
        // pressed.
        Invoke(_vm, "DeleteLoadedArmy");
        Assert.NotNull(Loaded);
        Yes();
        Assert.Null(Loaded);
        Assert.Equal(new[] { "Elves" }, Names);
        Assert.True(RunUntil(() => Backend.Store.FindArmy(army.id) == null));
    }

    [Fact]
    public void AnotherUsersArmyIsNeitherRenamedNorDeletedNorReordered()
    {
        Screen();
        Load("LoadFirstArmy");
        // The prompt count is kept to show that none of the following actions asked for a
        // confirmation.
        int prompts = Prompts.Count;

        Invoke(_vm, "SaveLoadedArmyName", "Mine now");
        Invoke(_vm, "HighlightModel", Loaded.models[1]);
        Invoke(_vm, "DeleteLoadedArmy");
        Assert.Equal(("Generic - Basic Bases", prompts), (Loaded.name, Prompts.Count));
        Assert.Null(_vm.Get<ModelDataModel>("HighlightedModel"));
        // Models cannot be added to an army the user does not own.
        Assert.False(_vm.Get<bool>("CanAddModel"));
    }
}
