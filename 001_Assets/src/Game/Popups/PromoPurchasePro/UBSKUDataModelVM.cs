/*
 * Publishes one SKU to the view: the store id for the current platform, the price in cents (the
 * mobile amount on mobile, otherwise the web amount), a localized description, a dollar price
 * label and a disabled flag.
 */
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Framework.Text;
using Framework.Utils;
using Game.Data;

namespace Game.Popups.PromoPurchasePro
{
    public class UBSKUDataModelVM : ViewModel<UBSKUDataModel>
    {
        protected override void SetObservables()
        {
            DeviceService deviceService = Locator.Get<DeviceService>();

            // iOS uses ios_id, Android uses google_id, and any other platform uses the numeric id
            // as text.
            Set("Id", M != null ? (deviceService.IsIOS() ? M.ios_id : (deviceService.IsAndroid() ? M.google_id : M.id.ToString())) : null);
            var priceInPennies = M == null ? 0 : (deviceService.IsMobile() ? M.amount_mobile : M.amount);
            Set("PriceInUSDPennies", priceInPennies);
            Set("Description", M != null ? Locator.Get<ILocalizationService>().Localize(M.language_id.ToString()) : null);

            // For example, 499 gives 4.99f, shown as "$4.99". With no model the price is 0 and
            // shows as "$0".
            Set("LocalizedPrice", string.Format("${0}", priceInPennies/100.0f));
            // Disabled only when active equals 0. With no model the value is null.
            Set("Disabled", M?.active == 0);
        }
    }
}
