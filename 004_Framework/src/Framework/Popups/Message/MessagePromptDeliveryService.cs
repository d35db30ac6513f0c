/*
 * Publishes prompts by setting one on the model only while a change is raised. The overloads build
 * a MessagePromptModel from strings and callbacks. The unique-id overload bypasses prompts the
 * user opted out of.
 */
using System;
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;

namespace Framework.Popups.Message
{
    /// <summary>
    /// Prepares messages prompts to be delivered and delivers them
    /// </summary>
    public class MessagePromptDeliveryService : ModelService<MessagePromptDeliveryModel>
    {
        public void Deliver(MessagePromptModel message)
        {
            // Listeners must read Message during RaiseChange, because it is cleared right after
            // and later change events see null.
            Model.Message = message;
            Model.RaiseChange();
            Model.Message = null;
        }
        
        public void Deliver(string message)
        {
            Deliver(new MessagePromptModel("", message, false));
        }
        
        public void Deliver(string title, string message)
        {
            Deliver(new MessagePromptModel(title, message, false));
        }

        public void Deliver(string message, Action onYes)
        {
            Deliver(new MessagePromptModel("", message, false, onYes));
        }

        /// <param name="uniqueId">Unique id allows for this message to be optional</param>
        public void Deliver(string uniqueId, string message, bool optional, Action onYes)
        {
            // For a skipped id, no prompt is shown and the callback runs as if Yes had been
            // chosen.
            if (Model.SkipOptionalUniqueIds.Contains(uniqueId))
            {
                onYes.SafeCall();
                return;
            }
            
            // Starts Pending with the optional flag, so the view can offer the skip checkbox.
            MessagePromptModel prompt = new MessagePromptModel("", message, false, MessagePromptModel.Decisions.Pending, optional, null);
            // The wrapper records the id only when the checkbox is ticked at the moment Yes is
            // chosen. A later call with the same id then skips straight to onYes.
            prompt.OnYes = () =>
            {
                if (prompt.OptionalCheck)
                {
                    Model.SkipOptionalUniqueIds.AddUnique(uniqueId);
                }

                onYes.SafeCall();
            };
            Deliver(prompt);
        }
    }
}
