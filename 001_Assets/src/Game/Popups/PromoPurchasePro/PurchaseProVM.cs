/*
 * Lets the user buy Pro. Start loads the SKU list and listens to the purchase service. BuySku
 * routes by platform: the iOS store id, the Google store id, or otherwise a PayPal page opened in
 * the browser. Completion is noticed either by the purchase service's success trigger or by the
 * app regaining focus after a selection. Both lead to LoadUserData, which asks the server for the
 * user until the rank equals the Pro value and then fires the success trigger. OnDestroy removes
 * the subscription made in Start.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.Assets;
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Framework.Purchases;
using Framework.Utils;
using Game.Common.Data;
using Game.Data;
using Game.Server;
using UnityEngine;

namespace Game.Popups.PromoPurchasePro
{

    public class PurchaseProVM : ObservableBehaviour
    {
        /// <summary>
        /// Rank value treated as Pro. It is compared with the cached user data and with each
        /// freshly loaded user.
        /// </summary>
        private const int ProRank = 2;

        private ObservableList<UBSKUDataModel> _skus;
        private ObservableAction<UBSKUDataModel> _buySku;
        private ObservableTrigger _purchaseSucceeded;
        
        private UBSKUDataModel _selectedSku;
        private IDataService _dataService;
        private IPurchasesService _purchaseService;
        private DeviceService _deviceService;

        public PurchaseProVM()
        {
            AddObservable(nameof(_skus), ref _skus);
            AddObservable(nameof(_buySku), ref _buySku).Value = BuySku;
            AddObservable(nameof(_purchaseSucceeded), ref _purchaseSucceeded);
        }

        void Start()
        {
            _dataService = Locator.Get<IDataService>();
            _purchaseService = Locator.Get<IPurchasesService>();
            // Undone in OnDestroy. Until Start runs, _purchaseService stays null.
            _purchaseService.Model.OnChange += OnPurchaseServiceModel;
            _deviceService = Locator.Get<DeviceService>();
            _skus.Value = _dataService.GameData.skus;
        }

        private void OnPurchaseServiceModel()
        {
            if (_purchaseService.Model.PurchaseSuccess_Trigger)
            {
                LoadUserData();
            }
        }


        private void BuySku(UBSKUDataModel sku)
        {
            // Remembered so that the next focus gain, such as returning from the PayPal browser
            // page, reloads the user. It is cleared there so the reload runs once per selection.
            _selectedSku = sku;


            if (_deviceService.IsIOS())
            {
                _purchaseService.BuySkuId(sku.ios_id);
            }
            else if (_deviceService.IsAndroid())
            {
                _purchaseService.BuySkuId(sku.google_id);
            }
            else
            {
                // Any platform that is neither iOS nor Android uses the web PayPal flow, with
                // amount and SKU id passed as text.
                InitiatePayPalPayment(sku.amount.ToString(), sku.id.ToString());
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            Debug.Log($"[Purchases] Application Focus: {hasFocus}");
            // Focus changes with no pending selection are ignored.
            if (hasFocus && _selectedSku != null)
            {
                _selectedSku = null;
                LoadUserData();
            }
        }

        private void LoadUserData()
        {
            Debug.Log("[Purchases] LoadUserData");
            // A user already at the Pro rank needs no server call, so success is signalled at
            // once. Otherwise the user is reloaded with the stored username and hashed password.
            if (Locator.Get<IDataService>().UserData.rank != ProRank) // Sometimes PayPal invokes app focus this would happen 
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                dictionary.Add("u", Locator.Get<IDataService>().UserData.username);
                dictionary.Add("p", Locator.Get<IDataService>().UserData.hashedPassword);
                var remoteCall = Locator.Get<IRemoteCaller>().Call<UserDataModel>(EndPoints.LoadUser, dictionary, OnUserLoaded);
                // The spinner stays up while the remote call is pending.
                Locator.Get<LoadingSpinnerService>().Add(remoteCall);
            }
            else
            {
                _purchaseSucceeded.Invoke();
            }
        }


        void OnUserLoaded(UserDataModel userData)
        {
            Debug.Log($"[Purchases] userData-rank:{userData?.rank}");
            // A null response or a non-Pro rank changes nothing and fires no trigger.
            if (userData != null && userData.rank == ProRank)
            {
                // Both cached copies of the rank are set. RaiseChange then notifies anything bound
                // to the user data.
                Locator.Get<IDataService>().PlayerBasicData.rank = ProRank;
                Locator.Get<IDataService>().UserData.rank = ProRank;
                Locator.Get<IDataService>().UserData.RaiseChange();
                _purchaseSucceeded.Invoke();
            }
        }
        

        private void InitiatePayPalPayment(string amount, string sku)
        {
            String envFlag = "production";


            // The link is built by plain concatenation relative to the API URL, carrying username,
            // SKU id, amount, a fixed environment flag and user id.
            String href = String.Concat(Locator.Get<Settings>().Environment.ApiUrl + "../paypal.php?user=" +
                                        _dataService.UserData.username, "&sku=", sku, "&amount=", amount, "&env=",
                envFlag, "&userid=", _dataService.UserData.id.ToString());
            Application.OpenURL(href);
        }

        private void OnDestroy()
        {
            // Guards the case where Start never ran, so nothing was subscribed.
            if (_purchaseService != null)
            {
                _purchaseService.Model.OnChange -= OnPurchaseServiceModel;
            }
        }
    }
}
