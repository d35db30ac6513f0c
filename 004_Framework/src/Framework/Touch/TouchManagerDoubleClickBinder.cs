/*
 * Fires the bound action on a release that TouchManager marked as a double click. isDoubleClick is
 * set before the up delegate runs, so the check sees the current release.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch
{
    [RequireComponent(typeof(TouchManager))]
    public class TouchManagerDoubleClickBinder : MonoBehaviour
    {
        [SerializeField] private ActionObserver _actionObserver;

        private TouchManager _touchManager;

        private void Start()
        {
            _touchManager = GetComponent<TouchManager>();
            _touchManager.SetTouchUpDelegate(OnTouchUp);
        }

        private void OnTouchUp()
        {
            if (enabled && _touchManager && _touchManager.isDoubleClick)
            {
                _actionObserver.Invoke();
            }
        }
    }
}
