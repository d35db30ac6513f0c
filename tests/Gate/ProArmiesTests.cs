/*
 * Drives the army screen's view model for pro users through two paths. One creates personal armies
 * against the max_personal_armies quota, favourites a non-free army and makes it the default. The
 * other clones a featured army, which only rank 4 may do. Each step invokes a handler by name and
 * waits on the armies model's Armies, LoadedArmy and Loading before checking the backend store.
 */
using Framework.Common;
using Game.Data;
using Game.Languages;
using Game.Popups.EditArmy;
using Xunit;

namespace Tests.Jobs;

public class ProArmiesTests : GateTest
{
    private ArmiesModel Armies => Locator.Get<ArmiesService>().Model;

    [Fact]
    public void AProUserCreatesArmiesUpToTheQuotaFavouritesOneAndSetsANonFreeOneAsDefault()
    {
        // A quota of one, so the second AddNewArmy is refused.
        Backend.Store.SetGameConfig("max_personal_armies", "1");
        Begin(2);
        var vm = Add<ArmiesVM>();
        Invoke(vm, "LoadFirstArmy");
        Assert.True(RunUntil(() => Armies.Armies != null && !Armies.Loading));
        // The first load opens on the user's own armies.
        Assert.Equal(Category.Mine, Armies.Category);

        Invoke(vm, "AddNewArmy");
        Assert.True(RunUntil(() => Armies.LoadedArmy != null && !Armies.Loading));
        var created = Assert.Single(Backend.Store.Armies, a => a.user_id == User.id);
        // The new army becomes the loaded one and is marked personal.
        Assert.Equal((created.id, true), (Armies.LoadedArmy.id, Armies.IsLoadedArmyPersonal));
        Invoke(vm, "AddNewArmy");
        // The refusal is a prompt, not a popup, and the store still holds only one of the user's
        // armies.
        Assert.Equal(Words.TOO_MANY_ARMIES.Localize(), Assert.Single(Prompts).Message);

        var knights = new ArmyDataModel { id = 21, free = 0 };
        Invoke(vm, "StarArmy", knights);
        Invoke(vm, "SetDefaultArmy", knights);
        // Both changes apply to local data at once; the backend's copy is awaited separately.
        Assert.True(knights.favourite);
        Assert.Equal(21, User.defaultArmyId);
        var user = Backend.Store.FindUser("alice");
        Assert.True(RunUntil(() => user.Favourites.Contains(21) && user.defaultArmyId == 21));
        Assert.Single(Backend.Store.Armies, a => a.user_id == User.id);
        Assert.Empty(Popups);
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(4, true)]
    public void OnlyALegendaryUserClonesAnArmy(int rank, bool clones)
    {
        Begin(rank);
        var vm = Add<ArmiesVM>();
        Invoke(vm, "LoadFirstArmy");
        Assert.True(RunUntil(() => Armies.Armies != null && !Armies.Loading));
        Invoke(vm, "SetCategory", Category.Featured);
        Assert.True(RunUntil(() => Armies.LoadedArmy != null && !Armies.Loading));
        var featured = Armies.LoadedArmy;

        Invoke(vm, "CloneLoadedArmy");
        // Rank 2 gets no prompt; rank 4 is asked to confirm, and confirming stores a copy under
        // the user's id with the featured army's name and switches to Mine.
        Assert.Equal(clones, Prompts.Count == 1);
        if (clones) Prompts[0].OnYes();

        // When no clone is expected the wait is cut to 0.3, so that branch only checks that
        // nothing arrived.
        Assert.Equal(clones, RunUntil(() => Backend.Store.Armies.Exists(a => a.user_id == User.id && a.name == featured.name), clones ? 10 : 0.3));
        Assert.Equal(clones ? Category.Mine : Category.Featured, Armies.Category);
        Assert.Empty(Popups);
    }
}
