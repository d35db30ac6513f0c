/*
 * Exposes the service's Deliver as a bindable action, and republishes the current message along
 * with a MessageReady trigger set from whether a message is present.
 */
using Framework.Mvvm;

namespace Framework.Popups.Message
{
    /// <summary>
    /// Dispatches messages prompts
    /// </summary>
    public class MessagePromptDeliveryVM : ViewModelService<MessagePromptDeliveryModel, MessagePromptDeliveryService>
    {
        protected override void OnServiceInitialized()
        {
            SetAction<MessagePromptModel>(nameof(S.Deliver), (message) => S.Deliver(message));
        }

        protected override void SetObservables()
        {
            Set(nameof(M.Message), M?.Message);
            // Message is non-null only during Deliver's change notification.
            SetTrigger("MessageReady", M?.Message != null);
        }
    }
}
