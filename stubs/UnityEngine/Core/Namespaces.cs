// Stand-in for the Unity engine: namespaces that the scripts import but take nothing from here.
namespace UnityEngine.U2D { internal static class NamespaceMarker { } }
namespace UnityEngine.Assertions { internal static class NamespaceMarker { } }
