/*
 * Data for one prompt: title, body, close behaviour, decision state, an optional skip checkbox and
 * a Yes callback. The constructors differ in what they set.
 */
using System;
using Framework.Common;
using Framework.Common.Mvvm;
using Framework.Text;

namespace Framework.Popups.Message
{
    public class MessagePromptModel : ObservableModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public bool DisableDefaultClose { get; set; }

        public Decisions Decision { get; set; }
        public bool Optional { get; set; }
        /// <summary>
        /// Flipped by MessagePromptVM; the delivery service's Yes wrapper reads it to decide
        /// whether to skip this prompt later.
        /// </summary>
        public bool OptionalCheck { get; set; }
        public Action OnYes { get; set; }

        public MessagePromptModel()
        {
            
        }
        
        /// <summary>
        /// Localizes through the located ILocalizationService, so that service must be registered
        /// first.
        /// </summary>
        public MessagePromptModel(LocalizableString title, LocalizableString message)
        {
            Title = Locator.Get<ILocalizationService>().Localize(title);
            Message = Locator.Get<ILocalizationService>().Localize(message);
        }
        
        public MessagePromptModel(string title, string message, bool disableDefaultClose = false, Decisions decision = Decisions.None)
        {
            Title = title;
            Message = message;
            DisableDefaultClose = disableDefaultClose;
            Decision = decision;
        }
        
        /// <summary>
        /// Decision becomes Pending only when a callback is given; with a null onYes it stays None.
        /// </summary>
        public MessagePromptModel(string title, string message, bool disableDefaultClose, Action onYes)
        {
            Title = title;
            Message = message;
            DisableDefaultClose = disableDefaultClose;
            if (onYes != null)
            {
                OnYes = onYes;
                Decision = Decisions.Pending;
            }
        }

        /// <summary>
        /// Decision is taken as passed, whether or not onYes is present.
        /// </summary>
        public MessagePromptModel(string title, string message, bool disableDefaultClose, Decisions decision, bool optional, Action onYes)
        {
            Title = title;
            Message = message;
            DisableDefaultClose = disableDefaultClose;
            Decision = decision;
            Optional = optional;
            if (onYes != null)
            {
                OnYes = onYes;
            }
        }

        /// <summary>
        /// The generator uses Pending for prompts that expect a choice and None otherwise; No and
        /// Yes are set by MessagePromptVM.
        /// </summary>
        public enum Decisions
        {
            None,
            Pending,
            No,
            Yes
        }
    }
}
