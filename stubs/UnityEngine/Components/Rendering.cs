// Stand-in for the Unity engine (UnityEngine.Rendering): the rendering types the game names; there is no graphics device.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
    }

    public enum GraphicsDeviceType
    {
        Direct3D11 = 2,
        Null = 4,
        OpenGLES2 = 8,
        OpenGLES3 = 11,
        Metal = 16,
        OpenGLCore = 17,
        Direct3D12 = 18,
        Vulkan = 21
    }
}
