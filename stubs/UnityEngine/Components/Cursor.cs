// Stand-in for the Unity engine (UnityEngine.Cursor): there is no window, so the pointer's image is not changed.
namespace UnityEngine
{
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }
}
