/*
 * Serializable container for the queue of actions still waiting to run.
 */
using System;
using System.Collections.Generic;

namespace Framework.Common.Actions
{
    [Serializable]
    public class ActionsList
    {
        public List<BaseAction> PendingActions;
    }
}
