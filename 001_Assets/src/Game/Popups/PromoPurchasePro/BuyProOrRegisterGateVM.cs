/*
 * View model bound to the current user data. It exposes the player's rank and an action that opens
 * the Pro-or-register gate, both taken from locator services.
 */
using Framework.Assets;
using Framework.Common;
using Framework.Mvvm;
using Framework.Popups;
using Game.Common.Data;
using Game.Data;

namespace Game.Popups.PromoPurchasePro
{
    public class BuyProOrRegisterGateVM : ViewModel<UserDataModel>
    {
        private ObservableAction _invokeGate;

        public BuyProOrRegisterGateVM()
        {
            OnModelChange();
            AddObservable(nameof(_invokeGate), ref _invokeGate);
        }
    
        protected override void LocateServiceModel()
        {
            Model = Locator.Get<IDataService>().UserData;
            _invokeGate.Value = Locator.Get<BuyProOrRegisterGateService>().InvokeGate;
        }

        protected override void SetObservables()
        {
            // M is null until the model is located, so Rank is published as null in that case.
            Set<PlayerRank>("Rank", M?.Rank);
        }
    }
}
