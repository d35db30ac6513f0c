// Stand-in for the Unity engine (UnityEngine.SpriteRenderer): sprite, tint, draw mode and size kept as values; nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private static Material _defaultMaterial;

        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private SpriteDrawMode _drawMode;
        [SerializeField] private Vector2 _size = Vector2.one;

        // A new SpriteRenderer uses Unity's shared Sprites-Default material.
        public SpriteRenderer()
        {
            sharedMaterial = _defaultMaterial ??= new Material(Shader.Find("Sprites/Default")) { name = "Sprites-Default" };
        }

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }
        public SpriteDrawMode drawMode { get => _drawMode; set => _drawMode = value; }
        public Vector2 size { get => _size; set => _size = value; }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
}
