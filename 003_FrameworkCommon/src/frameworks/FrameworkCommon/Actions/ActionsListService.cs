/*
 * Keeps a list of pending actions and runs them one at a time, selected by type. Callers queue
 * actions with Add, and each Execute<T> call runs and removes the earliest queued action whose
 * runtime type is T or derives from T.
 */
using System.Collections.Generic;

namespace Framework.Common.Actions
{
    public class ActionsListService
    {
        private ActionsList _model;

        public ActionsListService()
        {
            _model = new ActionsList();
            _model.PendingActions = new List<BaseAction>();

            // execute all pending actions
            while (_model?.PendingActions.Count > 0)
            {
                Execute<BaseAction>();
            }
        }

        public void Add(BaseAction action)
        {
            _model.PendingActions.Add(action);
        }
        
        /// <summary>
        /// Execute only one action which is based on the type selected.
        /// </summary>
        public void Execute<T>()
        {
            if (_model?.PendingActions.Count > 0)
            {
                for (int i = 0; i < _model.PendingActions.Count; i++)
                {
                    if (typeof(T).IsAssignableFrom(_model.PendingActions[i].GetType()))
                    {
                        _model.PendingActions[i].Execute();
                        _model.PendingActions.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
