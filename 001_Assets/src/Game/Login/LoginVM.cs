/*
 * Binds the login screen to LoginService: named actions call the service, and the model's fields
 * are published as observables.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Game.Login
{
    public class LoginVM : ViewModelService<LoginModel, LoginService>
    {
        protected override void OnServiceInitialized()
        {
            SetAction("Quit", Quit);
            SetAction("SignIn", SignIn);
            SetAction("SignInAsGuest", () => { S.SignInAsGuest(); });
            SetAction("SignOut", () => { S.SignOut(); });
        }

        protected override void SetObservables()
        {
            Set("Username", M?.Username);
            Set("Password", M?.Password);
            Set("DidError", M?.DidError);
            Set("Connected", M?.Connected);
        }

        /// <summary>
        /// Reads the credentials from the bound observables, which hold the view's current input,
        /// rather than from the model.
        /// </summary>
        void SignIn()
        {
            S.SignIn(Get<string>("Username"), Get<string>("Password"));
        }

        void Quit()
        {
            Application.Quit();
        }
    }
}
