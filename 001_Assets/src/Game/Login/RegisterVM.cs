/*
 * Handles the registration form. On submit it trims the three fields, checks that all are filled
 * and that the email contains '@' and '.', then posts the username, MD5-hashed password and email
 * to the register endpoint while the loading spinner runs. A response with an error code for a
 * used username or email shows a localized error. A success response signs out, stores the new
 * credentials in LoginService, shows a success prompt and fires the success trigger.
 */
using System;
using System.Collections.Generic;
using Framework.Assets;
using Framework.Common;
using Framework.Common.Data;
using Framework.Common.Mvvm;
using Framework.Data;
using Framework.Mvvm;
using Framework.Popups.Message;
using Framework.Utils;
using Game.Data;
using Game.Languages;
using Game.Lobby;
using Game.Server;
using UnityEngine;


namespace Game.Login
{
    public class RegisterVM : ObservableBehaviour
    {
        ObservableAction _onSubmit;
		Observable<string> _username;
        Observable<string> _password;
        Observable<string> _email;
        ObservableTrigger _success;

        public RegisterVM()
        {
            AddObservable("_onSubmit", ref _onSubmit);
            AddObservable("_username", ref _username);
            AddObservable("_password", ref _password);
            AddObservable("_email", ref _email);
            AddObservable("_success", ref _success);
        }

        void Start()
        {
            // The submit action is assigned in Start rather than in the constructor, so it is only
            // set once the behaviour has started.
            _onSubmit.Value = OnSubmit;
        }

        void OnSubmit()
        {            
            // Trimmed values are written back, so the form shows them and the later credential
            // copy uses them; a null field becomes empty.
            _username.Value = (_username.Value ?? "").Trim();
            _password.Value = (_password.Value ?? "").Trim();
            _email.Value = (_email.Value ?? "").Trim();
            
            if (_username.Value != "" && _password.Value != "" && _email.Value != "")
            {
                if (_email.Value.Contains("@") && _email.Value.Contains("."))
                {
                    Dictionary<string, string> parameters = new Dictionary<string, string> {
                        { "username", _username.Value },
                        { "password", _password.Value.MD5String() },
                        { "email", _email.Value },
                    };
                    var call = Locator.Get<IRemoteCaller>().Call<Dictionary<string, string>>(EndPoints.RegisterEndPoint, parameters, OnRegisterDataResponse, null, false);
                    // The returned call handle is given to the spinner service right after the
                    // request starts.
                    Locator.Get<LoadingSpinnerService>().Add(call);
                }
                else
                {
                    var model = new MessagePromptModel(Words.error.Localize(), Words.useProperEmail.Localize());
                    Locator.Get<MessagePromptDeliveryService>().Deliver(model);
                }
            }
            else
            {
                var model = new MessagePromptModel(Words.error.Localize(), Words.fillAllRegistrationFields.Localize());
                Locator.Get<MessagePromptDeliveryService>().Deliver(model);
            }
        }
        
        void OnRegisterDataResponse(Dictionary<string, string> response)
        {
            if (response != null)
            {
                // A null response, or any error_code other than the two handled values, shows no
                // prompt.
                if (response.ContainsKey("error_code"))
                {
                    if (response["error_code"] == "username_already_used")
                    {
                        var model = new MessagePromptModel(Words.error.Localize(), Words.usernameAlreadyUsed.Localize());
                        Locator.Get<MessagePromptDeliveryService>().Deliver(model);
                    }
                    else if (response["error_code"] == "email_already_used")
                    {
                        var model = new MessagePromptModel(Words.error.Localize(), Words.emailAlreadyUsed.Localize());
                        Locator.Get<MessagePromptDeliveryService>().Deliver(model);
                    }
                }
                else
                {
                    // Signs out first, then hands over the username and password observables,
                    // which hold the trimmed plain text rather than the hash sent to the server.
                    Locator.Get<LoginService>().SignOut();
                    Locator.Get<LoginService>().SetUsernameAndPassword(_username, _password);
                    var model = new MessagePromptModel(Words.SUCCESS, Words.REGISTRATION_SUCCESS);
                    Locator.Get<MessagePromptDeliveryService>().Deliver(model);
                    _success.Invoke();
                }
            }
        }
	}
}
