// Stand-in for the Unity engine (UnityEngine.QualitySettings): settings kept as values; the frame loop does not wait for a display.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
