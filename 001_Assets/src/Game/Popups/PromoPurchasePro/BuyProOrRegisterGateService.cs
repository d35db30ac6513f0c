/*
 * Decides whether the user may enter a Pro-only area. Users with Pro status pass. Anyone else is
 * refused and shown a popup chosen by rank: guests get the registration popup, and other non-Pro
 * users get the purchase popup.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Popups;
using Game.Common.Data;
using Game.Data;

namespace Game.Popups.PromoPurchasePro
{
    public class BuyProOrRegisterGateService
    {
        public bool CanAccessGatedArea()
        {
            if (Locator.Get<IDataService>().UserData.HasProStatus)
            {
                return true;
            }
            
            // Runs the gate on the locator's registered instance of this service, not on this
            // object, and then denies access.
            Locator.Get<BuyProOrRegisterGateService>().InvokeGate();
            return false;
        }
        
        public void InvokeGate()
        {
            if (Locator.Get<IDataService>().UserData.Rank == PlayerRank.Guest)
            {
                AssetSource assetSource = DefaultAssetRepoNames.RegisterPopup;
                Locator.Get<IPopupsStackService>().AddPopup(assetSource);
            }
            else if(!Locator.Get<IDataService>().UserData.HasProStatus)
            {
                AssetSource assetSource = DefaultAssetRepoNames.PurchasePopup;
                Locator.Get<IPopupsStackService>().AddPopup(assetSource);
            }
        }
    }
}
