/*
 * Exposes _isMobile and _platform observables. The constructor registers _platform as Editor and
 * immediately sets it to Windows, while _isMobile stays false.
 */
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Utils
{
    public class DeviceVM : ObservableBehaviour
    {
        private Observable<Platform> _platform;
        private Observable<bool> _isMobile;
        
        public DeviceVM()
        {
            AddObservable("_isMobile", ref _isMobile, false);
            AddObservable("_platform", ref _platform, Platform.Editor);

            _platform.Value = Platform.Windows;
        }
    }
}
