// Stand-in for the Unity engine (UnityEngine.Collider2D, BoxCollider2D, Physics2D, RaycastHit2D): shapes kept as values; there is no physics engine, so nothing is hit.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 _offset;

        public Vector2 offset { get => _offset; set => _offset = value; }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 _size = Vector2.one;

        public Vector2 size { get => _size; set => _size = value; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => new RaycastHit2D[0];
    }

    public struct RaycastHit2D
    {
        public Transform transform { get; set; }
    }
}
