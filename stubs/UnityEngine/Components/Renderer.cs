// Stand-in for the Unity engine (UnityEngine.Renderer, MeshRenderer): materials, sorting and bounds kept as values; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool _enabled = true;
        [SerializeField] private Material _sharedMaterial;
        [SerializeField] private int _sortingOrder;
        [SerializeField] private string _sortingLayerName = "Default";
        [SerializeField] private bool _hasBounds;
        [SerializeField] private Vector3 _boundsCenter;
        [SerializeField] private Vector3 _boundsSize;
        private Material _instance;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public Material sharedMaterial { get => _sharedMaterial; set => _sharedMaterial = value; }
        // As in Unity, reading material gives this renderer its own copy of the shared material (once).
        public Material material
        {
            get
            {
                if (_sharedMaterial != null && !ReferenceEquals(_sharedMaterial, _instance))
                {
                    _instance = new Material(_sharedMaterial);
                    _instance.name = _sharedMaterial.name + " (Instance)";
                    _sharedMaterial = _instance;
                }
                return _sharedMaterial;
            }
            set => _sharedMaterial = _instance = value;
        }
        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }
        public string sortingLayerName { get => _sortingLayerName; set => _sortingLayerName = value ?? "Default"; }
        // Bounds set by the game, else an empty box at the object's position.
        public Bounds bounds
        {
            get => new Bounds(_hasBounds ? _boundsCenter : transform.position, _hasBounds ? _boundsSize : Vector3.zero);
            set { _boundsCenter = value.center; _boundsSize = value.size; _hasBounds = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }
}
