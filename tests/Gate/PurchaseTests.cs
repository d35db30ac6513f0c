/*
 * Tests for buying and for the start-up deprecation popup, run through the gate harness. A log
 * listener captures each URL the game opens, backend call records show whether the user was
 * reloaded or a purchase was validated, and the user's rank and status confirm that nothing was
 * granted. The listener is attached in the constructor and detached in Dispose, because the log
 * event is static.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Framework.Common;
using Framework.Mvvm;
using Framework.Purchases;
using Game.Data;
using Game.Popups;
using Game.Popups.PromoPurchasePro;
using Game.Server;
using UnityEngine;
using Xunit;
using Sku = Framework.Common.Data.Sku;

namespace Tests.Jobs;

public class PurchaseTests : GateTest
{
    /// <summary>
    /// URLs in the order they were opened; the two URL tests expect exactly one entry.
    /// </summary>
    private readonly List<string> _opened = new();

    public PurchaseTests() => Application.logMessageReceived += OnLog;

    private void OnLog(string message, string stackTrace, LogType type)
    {
        // Only log lines starting with the nine-character prefix "OpenURL: " count, and
        // Substring(9) keeps just the URL.
        if (message.StartsWith("OpenURL: ")) _opened.Add(message.Substring(9));
    }

    public override void Dispose()
    {
        // Unsubscribing before the base cleanup keeps a later test's log lines out of this
        // instance's list.
        Application.logMessageReceived -= OnLog;
        base.Dispose();
    }

    private int LoadUserCalls => Backend.Calls.Count(c => c.Endpoint == "LoadUser");

    [Fact]
    public void OnTheDesktopBuyingOpensThePayPalPageAndRegainingFocusReloadsTheUserWhoStaysUnpaid()
    {
        Begin(1);
        var vm = Add<PurchaseProVM>();
        Engine.Frame();
        var succeeded = false;
        ((Observable<bool>)vm.Observables["_purchaseSucceeded"]).AddListener((bool _) => succeeded = true);
        var calls = LoadUserCalls;
        Engine.SetFocus(false);
        Engine.SetFocus(true); // nothing bought yet: no reload

        Invoke(vm, "_buySku", vm.Get<IList>("_skus")[0]);
        Assert.Equal($"{Backend.ApiUrl}../paypal.php?user=alice&sku=1&amount=999&env=production&userid={User.id}", Assert.Single(_opened));
        Engine.SetFocus(false);
        Engine.SetFocus(true);

        // Regaining focus after buying must trigger one reload. The 0.3 wait that follows runs
        // frames under a condition that never holds, so a second reload in that time would fail
        // the count check.
        Assert.True(RunUntil(() => LoadUserCalls > calls));
        RunUntil(() => false, 0.3);
        Assert.Equal(calls + 1, LoadUserCalls);
        Assert.Equal((1, false, false), (User.rank, User.HasProStatus, succeeded));
    }

    [Fact]
    public void TheStoreDeclinesAPurchaseAndNothingIsValidated()
    {
        Begin(1);
        var purchases = Locator.Get<IPurchasesService>();
        purchases.Initialize(new List<Sku> { new Sku { Id = "ub2_pro", PriceInUSDPennies = 999 } });
        purchases.SetValidation(EndPoints.PurchasesValidator, new Dictionary<string, string> { { "u", "alice" }, { "p", User.hashedPassword } });
        Assert.True(RunUntil(() => purchases.Model.Initialization == PurchasesModel.InitializationStatuses.Initialized));
        bool failed = false, succeeded = false;
        // Flags are OR-ed on every change, so a trigger seen once is kept even if a later change
        // clears it.
        purchases.Model.OnChange += () => { failed |= purchases.Model.PurchaseFail_Trigger; succeeded |= purchases.Model.PurchaseSuccess_Trigger; };

        purchases.BuySkuId("ub2_pro");

        Assert.True(RunUntil(() => failed));
        Assert.Equal(("ub2_pro", false), (purchases.Model.LastPurchaseFailedSkuId, succeeded));
        // A declined purchase never reaches the validator endpoint set above, and the rank stays
        // 1.
        Assert.DoesNotContain(Backend.Calls, c => c.Endpoint == "PurchasesValidator");
        Assert.Equal(1, User.rank);
    }

    [Fact]
    public void ASoftDeprecationLetsTheStartGoOnAndItsPopupOpensTheDownloadLinkOfThePlatform()
    {
        // A soft-deprecated version code in the game config makes the start show a closable popup
        // instead of stopping.
        Backend.Store.SetGameConfig("version_code_soft_deprecated", "200");
        Begin(1);
        var popup = Assert.Single(Popups);
        Assert.Equal(("DeprecationPopup.prefab", false), (popup.ContentAssetSource.AssetName, ((DeprecationModel)popup.ContentModel).DisableClose));
        var deprecation = Add<DeprecationPopup>();
        deprecation.ModelObject = popup.ContentModel;
        Engine.Frame();

        Invoke(deprecation, "GoToDownloadLink");
        // The expected link depends on the platform running the tests, with one fallback for every
        // other platform.
        Assert.Equal(Application.platform switch
        {
            RuntimePlatform.WindowsPlayer => "http://127.0.0.1/downloads/windows",
            RuntimePlatform.OSXPlayer => "http://127.0.0.1/downloads/mac",
            _ => "https://www.battle-table.example",
        }, Assert.Single(_opened));
    }
}
