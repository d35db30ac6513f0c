/*
 * Follows the press's movement: it can drag the object by each frame's delta and fires the bound
 * action on every move. Dragging the object turns on disablePointerExitHandler, because otherwise
 * the pointer leaving mid-drag would cancel the press.
 */
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch
{
    [RequireComponent(typeof(TouchManager))]
    public class TouchManagerMoveBinder : MonoBehaviour
    {
        [SerializeField] private bool _movePosition;
        [SerializeField] private ActionObserver _actionObserver;

        private TouchManager _touchManager;

        private void Start()
        {
            _touchManager = GetComponent<TouchManager>();
            _touchManager.SetTouchMoveDelegate(OnTouchMove);
            if (_movePosition)
            {
                _touchManager.disablePointerExitHandler = true;
            }
        }

        protected virtual void OnTouchMove()
        {
            if (enabled)
            {
                if (_movePosition)
                {
                    transform.position +=  _touchManager.deltaMovementPosition.ToVector3();
                }

                // Invokes only when an action is bound, so the binder can also be used just to
                // move the object.
                if (_actionObserver.IsSet())
                {
                    _actionObserver.Invoke();
                }
            }
        }
    }
}
