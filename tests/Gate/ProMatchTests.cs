/*
 * Saves the table's match for a pro user into a backend slot or into a file, then loads it back,
 * driving the save/load popup's private members. Open clears the popups, opens the popup from the
 * table, attaches a SaveLoadMatchPopup by hand and waits for its slot list. A load is checked
 * through LoadedBack against the wall BeginAtTable placed. The file tests choose the file through
 * the UB2_FILE_DIALOG_PATH environment variable; with it unset, the dialog gives no answer.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Framework.Assets;
using Framework.Common;
using Game.Common.Data;
using Game.Data;
using Game.Popups;
using Game.Table;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class ProMatchTests : GateTest
{
    /// <summary>
    /// Value 1 of the popup's private nested Category enum, got by reflection; passing it to
    /// _setCategory switches the popup to loading.
    /// </summary>
    private static readonly object Load = Enum.ToObject(typeof(SaveLoadMatchPopup).GetNestedType("Category", BindingFlags.NonPublic), 1);

    // The save/load popup, opened from the table, once it has listed the slots.
    private SaveLoadMatchPopup Open(TableComponents tc)
    {
        Popups.Clear();
        Invoke(tc.TableContent, "_saveMatch");
        Assert.Equal("SaveLoadMatchPopup.prefab", Assert.Single(Popups).ContentAssetSource.AssetName);
        // The popup gets its file panel and the name popup's source by hand.
        var popup = Add<SaveLoadMatchPopup>(("_saveLoadFilePanel", new GameObject("FilePanel").AddComponent<SaveLoadFilePanel>()),
            ("_namePopupAssetSource", new AssetSource("NamePopup.prefab", "popups")));
        Assert.True(RunUntil(() => popup.Get<IList>("_matches") != null));
        return popup;
    }

    /// <summary>
    /// The wall loaded back must be the Stone Wall model.
    /// </summary>
    private static void AssertLoadedBack() => Assert.Equal("Stone Wall", LoadedBack().name);

    [Fact]
    public void AProUserSavesTheMatchIntoASlotUpToTheQuotaLoadsItBackAndDeletesIt()
    {
        // A quota of one slot, so saving once fills it.
        Backend.Store.SetGameConfig("max_saving_slots", "1");
        var tc = BeginAtTable();
        var popup = Open(tc);
        Assert.Empty(popup.Get<IList>("_matches"));
        Assert.True(popup.Get<bool>("_hasAvailableSlot"));

        // Selecting the placeholder slot asks for confirmation, then a name popup; naming the
        // match Battle saves it.
        Invoke(popup, "_selectMatch", popup.Get<RawDBMatchDataModel>("_placeholderSaveModel"));
        Prompts.Single().OnYes();
        ((NamePopupModel)Popups.Last().ContentModel).SetName("Battle");
        Assert.True(RunUntil(() => Backend.Store.Matches.Count == 1));

        popup = Open(tc);
        var slot = Assert.IsType<RawDBMatchDataModel>(Assert.Single(popup.Get<IList>("_matches")));
        Assert.Equal("Battle", slot.name);
        // The single slot is now taken.
        Assert.False(popup.Get<bool>("_hasAvailableSlot"));
        Invoke(popup, "_setCategory", Load);
        Invoke(popup, "_selectMatch", slot);
        Prompts.Last().OnYes();
        AssertLoadedBack();

        // After confirmation the slot leaves the list and frees up at once, while the backend
        // record is removed asynchronously.
        Invoke(popup, "_deleteMatch", slot);
        Prompts.Last().OnYes();
        Assert.Empty(popup.Get<IList>("_matches"));
        Assert.True(popup.Get<bool>("_hasAvailableSlot"));
        Assert.True(RunUntil(() => Backend.Store.Matches.Count == 0));
    }

    [Fact]
    public void AProUserSavesTheMatchToAFileAndLoadsItBackAndACancelledDialogDoesNothing()
    {
        // A unique temporary path, removed in finally together with the environment variable.
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ub2");
        try
        {
            var tc = BeginAtTable();
            var popup = Open(tc);
            Invoke(popup, "_saveLoadFile"); // no answer from the dialog: cancelled
            Environment.SetEnvironmentVariable("UB2_FILE_DIALOG_PATH", path);
            // With the path set, saving writes the file.
            Invoke(popup, "_saveLoadFile");
            Assert.True(File.Exists(path));

            Invoke(popup, "_setCategory", Load);
            // Loading with the dialog cancelled sends nothing to the room.
            Environment.SetEnvironmentVariable("UB2_FILE_DIALOG_PATH", null);
            Invoke(popup, "_saveLoadFile");
            RunUntil(() => false, 0.3);
            Assert.Empty(RoomServer.Received);
            Environment.SetEnvironmentVariable("UB2_FILE_DIALOG_PATH", path);
            // With the path set again, loading the file sends the saved ground and wall.
            Invoke(popup, "_saveLoadFile");
            AssertLoadedBack();
        }
        finally
        {
            Environment.SetEnvironmentVariable("UB2_FILE_DIALOG_PATH", null);
            File.Delete(path);
        }
    }
}
