/*
 * Keeps an ordered list of back-button handlers and offers each back press to them from front to
 * back until one returns true. A handler's place in the list is decided once, when it registers,
 * from its id's index in PriorityIds.
 */
using System.Collections.Generic;

namespace Framework.Touch.BackButton
{
    public class BackButtonService
    {
        private List<IBackButtonHandler> _handlers = new List<IBackButtonHandler>();
        private string[] _priorityIds = new string[0];
        public string[] PriorityIds
        {
            set
            {
                _priorityIds = value;
            }
        }


        /// <summary>
        /// Inserts the handler before the first one whose id has a lower index in PriorityIds, so
        /// higher indexes are asked first; unlisted ids get -1 and go last. Example: with ids
        /// ["menu","popup"] and list [menu], registering popup (index 1) lands before menu (index
        /// 0). Setting PriorityIds later does not reorder handlers already registered.
        /// </summary>
        public void Register(IBackButtonHandler handler)
        {
            int insertIndex = _handlers.Count;
            
            if (_handlers.Count > 0)
            {
                int priority = System.Array.IndexOf(_priorityIds, handler.GetId());

                for (int i = 0; i < _handlers.Count; i++)
                {
                    if (System.Array.IndexOf(_priorityIds, _handlers[i].GetId()) < priority)
                    {
                        insertIndex = i;
                        break;
                    }
                }
            }

            _handlers.Insert(insertIndex, handler);
        }

        public void Unregister(IBackButtonHandler handler)
        {
            _handlers.Remove(handler);
        }

        public void Raise()
        {
            for (int i = 0; i < _handlers.Count; i++)
            {
                if (_handlers[i].OnBackButton())
                {
                    return;
                }
            }
        }
    }
}
