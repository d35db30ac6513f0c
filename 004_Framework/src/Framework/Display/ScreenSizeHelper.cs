/*
 * Keeps static screen metrics for the UI in step with the device. Init stores the UI camera's
 * default size and depth; CheckIfScreenResized then recomputes the camera's orthographic size and
 * depth, the visible width and height in world units, the scaled safe area and the DPI-adjusted
 * physical size whenever screen or safe-area dimensions change, and finally notifies resize
 * subscribers. Init runs the check once and schedules it through TickerController, and the cached
 * sizes make repeated calls do nothing while nothing changes.
 */
using System;
using Framework.Console;
using Framework.Extensions;
using Framework.Ticker;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Framework.Display
{
    public static class ScreenSizeHelper
    {
        private const float TARGET_DPI = 300;

        private static float _defaultOrthographicSize;
        private static float _defaultCameraZ;
        
        private static int ScreenWidth;
        private static int ScreenHeight;
        private static int SafeAreaWidth;
        private static int SafeAreaHeight;

        public enum DeviceSizeEnum
        {
            NotSet,
            Small,
            Medium,
            Large
        }

        public static DeviceSizeEnum DeviceSize { get; private set; }
        public static bool IsLandscape { get; private set; }
        public static float Width { get; private set; }
        public static float Height { get; private set; }

        public static float AspectRatio { get; private set; }

        public static SafeArea SafeArea { get; private set; }

        public static float RealWidthInches { get; private set; }
        public static float RealHeightInches { get; private set; }
        
        public static int RealWidthPixels { get; private set; }
        public static int RealHeightPixels { get; private set; }

        public static Camera UICamera { get; private set; }

        

        /// <summary>
        /// Must run before CheckIfScreenResized is called from anywhere else, since that method
        /// uses UICamera and the stored defaults.
        /// </summary>
        public static void Init(Camera uiCamera)
        {
            Application.targetFrameRate = 60;
            QualitySettings.vSyncCount = 0;         

            GameConsole.AddCallback("Device", "Resolution", PrintResolution, "Show resolution parameters");
            
            UICamera = uiCamera;
            _defaultOrthographicSize = uiCamera.orthographicSize;
            _defaultCameraZ = uiCamera.transform.localPosition.z;
            
            CheckIfScreenResized();

            TickerController.AddTimeout(1, CheckIfScreenResized, true);
        }


        private static void PrintResolution()
        {
            Debug.Log($"[Resolution] Width: {Width}, Height: {Height}, RealWidthPixels: {RealWidthPixels}, RealHeightPixels: {RealHeightPixels}, RealWidthInches: {RealWidthInches}, RealHeightInches: {RealHeightInches}, Screen.dpi: {Screen.dpi}, AspectRatio: {AspectRatio}, SafeArea: {SafeArea}, DeviceSize: {DeviceSize}, ScaledTargetDPI: {TARGET_DPI}, Screen.width: {Screen.width}, Screen.height: {Screen.height}, Screen.safeArea: {Screen.safeArea}, SystemInfo.graphicsDeviceType: {SystemInfo.graphicsDeviceType}");
        }

        /// <summary>
        /// Starts with an empty handler so invoking it never needs a null check.
        /// </summary>
        private static event Action _onResizeDelegate = () => { };

        /// <summary>
        /// Removing first means adding the same method twice keeps a single subscription; removing
        /// a method that was never added does nothing.
        /// </summary>
        public static void SetResizeDelegate(Action method, bool add = true)
        {
            _onResizeDelegate -= method;
            if (add)
            {
                _onResizeDelegate += method;
            }
        }

        public static void CheckIfScreenResized()
        {
            // The cached values start at zero, so the first call recomputes for any non-zero
            // screen.
            if (ScreenWidth != Screen.width || ScreenHeight != Screen.height || SafeAreaWidth != (int) Screen.safeArea.width || SafeAreaHeight != (int) Screen.safeArea.height)
            {
                ScreenWidth = Screen.width;
                ScreenHeight = Screen.height;
                SafeAreaWidth = (int) Screen.safeArea.width;
                SafeAreaHeight = (int) Screen.safeArea.height;

                IsLandscape = Screen.width > Screen.height;

                AspectRatio = (float) Screen.width / Screen.height;

                // Example: default size 5 and aspect 0.4615 give 5 × 0.5625 / 0.4615 ≈ 6.09. Other
                // screens scale by full height over safe-area height, for instance 2340 / 2200 ≈
                // 1.064.
                if (!IsLandscape && AspectRatio < 0.5607477f)
                {
                    UICamera.orthographicSize = _defaultOrthographicSize * 2 * 0.5625f / AspectRatio * 0.5f;
                }
                else
                {
                    float scale = Screen.height / Screen.safeArea.height;
                    UICamera.orthographicSize = _defaultOrthographicSize  * scale;
                }

                // Keeps the ratio of orthographic size to camera Z equal to its value at Init.
                UICamera.transform.SetZ(UICamera.orthographicSize / (_defaultOrthographicSize / _defaultCameraZ));

                Height = UICamera.orthographicSize * 2;
                Width = Mathf.Ceil(Height * AspectRatio);

                // Height / Screen.height converts pixels into the same units as Width and Height.
                SafeArea = new SafeArea(Screen.safeArea, Height / Screen.height);

                // scales on devices that are too dense
                float scaledTargetDpi = Mathf.Min(TARGET_DPI, Screen.dpi) / Screen.dpi;
                // Above 300 DPI the pixel counts are scaled up: at 450 DPI the factor is 300/450,
                // so a 1080 pixel width becomes 1620, or 3.6 inches.
                RealWidthPixels = Mathf.RoundToInt(Screen.width / scaledTargetDpi);
                RealHeightPixels = Mathf.RoundToInt(Screen.height / scaledTargetDpi);
                
                RealWidthInches = RealWidthPixels / Screen.dpi;
                RealHeightInches = RealHeightPixels / Screen.dpi;

                // Set to Large on every recompute, whatever the measurements.
                DeviceSize = DeviceSizeEnum.Large;

                // Subscribers run only after every property above has been updated.
                _onResizeDelegate();
                PrintResolution();
            }
        }

        public static void ToggleFullscreen()
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
    }
}
