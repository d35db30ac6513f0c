/*
 * Exposes fullscreen state, device size and two screen actions as named observables, polling
 * Screen.fullScreen every frame and writing only when it differs.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Display
{
    public class ScreenSizeHelperVM : ObservableBehaviour
    {
        private Observable<bool> _fullScreen;
        
        private Observable<ScreenSizeHelper.DeviceSizeEnum> _deviceSize;
        
        private ObservableAction _checkIfScreenResized;
        private ObservableAction _toggleFullscreen;

        protected ScreenSizeHelperVM()
        {
            AddObservable("_fullScreen", ref _fullScreen, false);
            AddObservable("_deviceSize", ref _deviceSize, ScreenSizeHelper.DeviceSizeEnum.NotSet);

            // The action calls ScreenSizeHelper directly, which needs ScreenSizeHelper.Init to
            // have run.
            AddObservable("_checkIfScreenResized", ref _checkIfScreenResized).Value = ScreenSizeHelper.CheckIfScreenResized;
            AddObservable("_toggleFullscreen", ref _toggleFullscreen).Value = ToggleFullscreen;
        }

        private void Awake()
        {
            CheckFullscreen();
            // Device size is read once here and not refreshed later.
            _deviceSize.Value = ScreenSizeHelper.DeviceSize;
        }

        private void Update()
        {
            CheckFullscreen();
        }

        private void CheckFullscreen()
        {
            if (_fullScreen.Value != Screen.fullScreen)
                _fullScreen.Value = Screen.fullScreen;
        }

        private void ToggleFullscreen()
        {
            ScreenSizeHelper.ToggleFullscreen();
        }
    }
}
