// Stand-in for the Unity engine (UnityEngine.UI): Graphic, Image, RawImage and the mesh helpers. Nothing is drawn:
// color, material, sprite and texture are kept; the mesh callbacks are there for the subclasses to override.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        private static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;

        // Unity's UI/Default material when none is set.
        public virtual Material material
        {
            get => m_Material != null ? m_Material : s_DefaultUI ??= new Material(Shader.Find("UI/Default"));
            set => m_Material = value;
        }
        /// <summary>
        /// Setting the color only stores it here, unlike Unity, where a changed color also marks
        /// the vertices dirty so that the mesh is rebuilt.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// These three hooks do nothing in this stub. In Unity, UpdateGeometry fills the mesh
        /// through OnPopulateMesh, which by default builds a quad over the rect in the graphic's
        /// color, and hands that mesh to the CanvasRenderer.
        /// </summary>
        protected virtual void UpdateGeometry() { }
        protected virtual void UpdateMaterial() { }
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        // Size of the sprite in canvas units (100 pixels per unit for the canvas, as Unity's default).
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            var pixelsPerUnit = m_Sprite.pixelsPerUnit / 100f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width / pixelsPerUnit, m_Sprite.rect.height / pixelsPerUnit);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> _vertices = new List<UIVertex>();
        private readonly List<int> _indices = new List<int>();

        public int currentVertCount => _vertices.Count;

        public void Clear() { _vertices.Clear(); _indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) => vertex = _vertices[i];
        public void SetUIVertex(UIVertex vertex, int i) => _vertices[i] = vertex;

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0, Vector2 uv1, Vector3 normal, Vector4 tangent)
            => _vertices.Add(new UIVertex { position = position, color = color, uv0 = new Vector4(uv0.x, uv0.y, 0f, 0f), uv1 = new Vector4(uv1.x, uv1.y, 0f, 0f), normal = normal, tangent = tangent });

        public void AddTriangle(int idx0, int idx1, int idx2) { _indices.Add(idx0); _indices.Add(idx1); _indices.Add(idx2); }

        // One vertex per triangle corner, as Unity's stream.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in _indices) stream.Add(_vertices[i]);
        }
    }
}
