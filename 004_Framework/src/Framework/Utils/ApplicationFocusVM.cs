/*
 * Publishes an _isActive observable that is true while the application has focus and is not
 * paused. Start seeds it from Application.isFocused, and Unity's focus and pause callbacks keep it
 * current afterwards.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Utils
{
    public class ApplicationFocusVM : ObservableBehaviour
    {
        private Observable<bool> _isActive;

        public ApplicationFocusVM()
        {
            AddObservable("_isActive", ref _isActive, true);
        }

        private void Start()
        {
            _isActive.Value = Application.isFocused;
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            _isActive.Value = hasFocus;
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            _isActive.Value = !pauseStatus;
        }
    }
}
