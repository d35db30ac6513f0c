/*
 * Holds the login screen's observable state: credentials restored from player prefs at
 * construction (the password as saved, which is an MD5 string), plus error and connection flags.
 */
using System;
using Framework.Common.Mvvm;
using Framework.Data;

namespace Game.Login
{
    [Serializable]
    public class LoginModel : ObservableModel
    {
        public LoginModel()
        {
            Username = PlayerPrefsProxy.GetString(LocalConstants.USERNAME, "");
            Password = PlayerPrefsProxy.GetString(LocalConstants.PASSWORD, "");
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public bool DidError { get; set; }
        public bool Connected { get; set; }
    }
}
