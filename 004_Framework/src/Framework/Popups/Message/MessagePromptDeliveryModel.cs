/*
 * Holds the prompt being delivered right now and the unique ids of optional prompts that the user
 * asked to skip.
 */
using System;
using System.Collections.Generic;
using Framework.Common.Mvvm;

namespace Framework.Popups.Message
{
    [Serializable]
    public class MessagePromptDeliveryModel : ObservableModel
    {
        public MessagePromptModel Message;
        public List<string> SkipOptionalUniqueIds = new List<string>();
    }
}
