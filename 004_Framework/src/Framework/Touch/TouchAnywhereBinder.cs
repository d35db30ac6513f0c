/*
 * Publishes a bool observable that each frame is true while any touch, key or mouse button is
 * down. It checks both Unity's Input and the extended input module's own input and pointer-down
 * state.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Touch
{
    public class TouchAnywhereBinder : ObservableBehaviour
    {
        private Observable<bool> _isPressed;

        public TouchAnywhereBinder()
        {
            AddObservable("_isPressed", ref _isPressed);
        }

        private void Update()
        {
            _isPressed.Value = Input.touchCount > 0 ||
                               Input.anyKey ||
                               ExtendedStandaloneInputModule.Instance.input.touchCount > 0 ||
                               ExtendedStandaloneInputModule.Instance.PointerDown;
        }
    }
}
