/*
 * Builds one prompt in Awake from serialized localizable title and body. It exposes the prompt and
 * a deliver action as observables. Deliver hands this same instance to
 * MessagePromptDeliveryService. _decision copies the prompt's Decision each time the _message
 * observable reports a change.
 */
using Framework.Common;
using Framework.Mvvm;
using Framework.Text;
using UnityEngine;

namespace Framework.Popups.Message
{
    /// <summary>
    /// Helper to generate a message prompt
    /// </summary>
    public class MessagePromptModelGenerator : ObservableBehaviour
    {
        [SerializeField]
        private LocalizableString _title;
        
        [SerializeField]
        private LocalizableString _body;

        [SerializeField]
        private bool _hasDecision;

        private Observable<MessagePromptModel> _message;
        private ObservableAction _deliver;
        private Observable<MessagePromptModel.Decisions> _decision;
        
        public MessagePromptModelGenerator()
        {
            AddObservable(nameof(_message), out _message);
            AddObservable(nameof(_deliver), out _deliver);
            _deliver.Value = Deliver;
            AddObservable(nameof(_decision), out _decision);
        }

        private void Awake()
        {
            // Text is localized once here, and the decision starts Pending only when _hasDecision
            // is set.
            _message.Value = new MessagePromptModel(_title.Localize(), _body.Localize(), false,
                _hasDecision ? MessagePromptModel.Decisions.Pending : MessagePromptModel.Decisions.None);
            // The listener is added after the initial value is set.
            _message.AddListener(OnMessageChange);
        }

        private void OnMessageChange(MessagePromptModel m)
        {
            _decision.Value = m.Decision;
        }

        private void Deliver()
        {
            Locator.Get<MessagePromptDeliveryService>().Deliver(_message.Value);
        }

        private void OnDestroy()
        {
            // Releases the observable and its listener when the object goes away.
            _message.Dispose();
        }
    }
}
