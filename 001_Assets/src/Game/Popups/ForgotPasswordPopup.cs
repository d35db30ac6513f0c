/*
 * Collects an email address and requests a password reset for it. The address only has to be
 * non-empty and contain an at sign and a dot; anything else shows an error prompt.
 */
using Framework.Common;
using Framework.Data;
using Framework.Mvvm;
using Framework.Popups.Message;
using Game.Languages;
using Game.Server;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.Popups
{
    public class ForgotPasswordPopup : ObservableBehaviour
    {
        private Observable<string> _emailString;
        private ObservableAction _submit;
        private ObservableTrigger _didSubmit;

        public ForgotPasswordPopup()
        {
            AddObservable("_emailString", ref _emailString);
            AddObservable("_submit", ref _submit).Value = Submit;
            AddObservable("_didSubmit", ref _didSubmit);
        }
        
        private void Submit()
        {
            if (!string.IsNullOrEmpty(_emailString.Value) && _emailString.Value.Contains("@") && _emailString.Value.Contains("."))
            {
                _emailString.Value = _emailString.Value.Trim();
                var data = EndPoints.GetRequestBase("email", _emailString.Value);
                // No response handler is passed, and _didSubmit fires right away without waiting
                // for the server.
                Locator.Get<IRemoteCaller>().Call<object>(EndPoints.ForgotPassword, data);
                _didSubmit.Invoke();
            }
            else
            {
                MessagePromptModel messagePromptModel = new MessagePromptModel(Words.error, Words.useProperEmail);
                Locator.Get<MessagePromptDeliveryService>().Deliver(messagePromptModel);
            }
        }
        
    }
}
