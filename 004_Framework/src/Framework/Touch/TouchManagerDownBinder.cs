/*
 * Fires the bound action whenever the TouchManager on the same object starts a press, as long as
 * this component is enabled.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch
{
    [RequireComponent(typeof(TouchManager))]
    public class TouchManagerDownBinder : MonoBehaviour
    {
        [SerializeField] private ActionObserver _actionObserver;

        private void Start()
        {
            GetComponent<TouchManager>().SetTouchDownDelegate(OnTouchDown);
        }

        protected virtual void OnTouchDown()
        {
            if (enabled)
            {
                _actionObserver.Invoke();
            }
        }
    }
}
