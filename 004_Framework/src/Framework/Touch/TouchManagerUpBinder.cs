/*
 * Fires the bound action on each valid release of the TouchManager beside it; cancelled or dragged
 * releases never reach the up delegate.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch
{
    [RequireComponent(typeof(TouchManager))]
    public class TouchManagerUpBinder : MonoBehaviour
    {
        [SerializeField] private ActionObserver _actionObserver;

        private void Start()
        {
            GetComponent<TouchManager>().SetTouchUpDelegate(OnTouchUp);
        }

        private void OnTouchUp()
        {
            if (enabled)
            {
                _actionObserver.Invoke();
            }
        }
    }
}
