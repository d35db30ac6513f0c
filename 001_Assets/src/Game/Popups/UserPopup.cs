/*
 * Deletes the account. It turns off auto-login and clears the stored username and password both in
 * player prefs and in the login model. It then sends a delete-account request with no response
 * handler.
 */
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Game.Login;
using Game.Server;

namespace Game.Popups
{
    public class UserPopup : ObservableBehaviour
    {
        private ObservableAction _deleteAccount;

        public UserPopup()
        {
            AddObservable("_deleteAccount", ref _deleteAccount).Value = DeleteAccount;
        }

        private void DeleteAccount()
        {
            PlayerPrefsProxy.SetInt(LocalConstants.AUTO_LOGIN, 0);
            PlayerPrefsProxy.SetString(LocalConstants.USERNAME, "");
            PlayerPrefsProxy.SetString(LocalConstants.PASSWORD, "");
            Locator.Get<LoginService>().Model.Username = "";
            Locator.Get<LoginService>().Model.Password = "";

            Locator.Get<IRemoteCaller>().Call<object>(EndPoints.DeleteAccount, EndPoints.GetRequestBase(null, null), null);
        }
    }
}
