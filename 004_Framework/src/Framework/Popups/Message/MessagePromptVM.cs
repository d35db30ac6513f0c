/*
 * View model for a single prompt. It republishes the prompt's fields as observables and exposes
 * actions to record a decision and toggle the optional checkbox. Each action writes to the model
 * and raises a change.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Popups.Message
{
    /// <summary>
    /// View for normal prompts to display anything. 
    /// </summary>
    public class MessagePromptVM : ViewModel<MessagePromptModel>
    {
        protected MessagePromptVM()
        {
            SetAction<MessagePromptModel.Decisions>("_decide", Decide);
            SetAction("_toggleOptionalCheck", ToggleOptionalCheck);
        }

        protected override void SetObservables()
        {
            Set("_title", M?.Title);
            Set("_message", M?.Message);
            Set("_disableDefaultClose", M?.DisableDefaultClose);
            Set("_decision", M?.Decision);
            Set("_optional", M?.Optional);
            Set("_optionalCheck", M?.OptionalCheck);
        }

        private void Decide(MessagePromptModel.Decisions decision)
        {
            Debug.Log($"Message Prompt Decision was: {decision}");
            // The decision is stored and announced before OnYes runs, so bound views see it first.
            // Choices other than Yes only record.
            Model.Decision = decision;
            Model.RaiseChange();

            if (decision == MessagePromptModel.Decisions.Yes && Model.OnYes != null)
                Model.OnYes.Invoke();
        }

        private void ToggleOptionalCheck()
        {
            // The delivery service's wrapped OnYes reads this value when Yes is chosen.
            Model.OptionalCheck = !Model.OptionalCheck;
            Model.RaiseChange();
        }
    }
}
