/*
 * Clones a model from the model editor into another of a pro user's armies, from the clone button
 * through the clone popup to the stored copy. The popup's view model is attached by hand and given
 * the model the stacked popup carries. It then lists the user's armies, and cloning into the one
 * listed army stores the copy under it.
 */
using System.Collections;
using Backend;
using Framework.Common;
using Game.Data;
using Game.Languages;
using Game.Popups;
using Game.Popups.EditModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Jobs;

public class ProCloneModelTests : GateTest
{
    [Fact]
    public void AProUserClonesAModelIntoAnotherOfTheirArmies()
    {
        Begin(2);
        // The user's only army, which the popup must offer.
        Backend.Store.Armies.Add(new ArmyRecord { id = 500, name = "My army", user_id = User.id, username = "alice" });
        // The store's model 121 is turned through JSON into a new ModelDataModel, so editing its
        // pieces leaves the store's record unchanged.
        var knight = JObject.FromObject(Backend.Store.FindModel(121)).ToObject<ModelDataModel>();
        knight.parsedCode.modelPiecePositions = new[] { new ModelPiecePositionModel { id = 1 } }; // a body
        Locator.Get<EditModelService>().SetEditingModel(knight);

        Invoke(Editor(), "_clone");
        var popup = Assert.Single(Popups);
        Assert.Equal("CloneModelPopup.prefab", popup.ContentAssetSource.AssetName);
        var clone = Add<CloneModelPopup>();
        clone.ModelObject = popup.ContentModel;
        Assert.True(RunUntil(() => clone.Get<IList>("_availableArmies") != null));
        var army = Assert.IsType<ArmyDataModel>(Assert.Single(clone.Get<IList>("_availableArmies")));
        Assert.False(clone.Get<bool>("_hasWarning"));

        Invoke(clone, "_cloneInArmy", army);
        Assert.True(RunUntil(() => Prompts.Count == 1));
        Assert.Equal(Words.SUCCESS.Localize(), Prompts[0].Title);
        var copy = Assert.Single(Backend.Store.ModelsOf(500));
        // The copy belongs to the user and carries the tag of its single body piece, and army 21
        // holds two models afterwards.
        Assert.Equal(("Knight", User.id, "human_body"), (copy.name, copy.user_id, copy.tags));
        Assert.Equal(2, Backend.Store.ModelsOf(21).Count);
    }
}

