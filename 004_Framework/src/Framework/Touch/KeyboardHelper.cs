using UnityEngine;

namespace Framework.Touch
{
    public static class KeyboardHelper
    {
        /// <summary>
        /// Command keys count as well, so shortcuts match on macOS as well as on Windows and Linux.
        /// </summary>
        public static bool IsControlOrCommandPressed()
        {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ||
                   Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
        }

        public static bool IsShiftPressed()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }

        public static bool IsAltPressed()
        {
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        }
    }
}
