/*
 * Platform queries for callers; every method returns false regardless of the device it runs on.
 */
using UnityEngine;

namespace Framework.Utils
{
    public class DeviceService
    {
        public bool IsMobile()
        {
            return false;
        }

        public bool IsAndroid()
        {
            return false;
        }

        public bool IsIOS()
        {
            return false;
        }

        public bool IsWebGL()
        {
            return false;
        }
    }
}
