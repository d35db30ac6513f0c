/*
 * Recolours the vertices of a UI graphic with a four-corner gradient stretched over the mesh's
 * bounding box. ModifyMesh first scans the vertex stream for the minimum and maximum x and y. For
 * each vertex it then interpolates the top and bottom colours along x and blends the two along y.
 * Finally it combines the result with the vertex's own colour according to the chosen blend mode.
 * In every mode, alpha is the gradient alpha scaled by the original alpha.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace Framework.Display
{
    public class UIGradient : BaseMeshEffect
    {
        [SerializeField]
        private Color32 _topLeftColor = new Color32(255, 255, 255, 255);

        [SerializeField]
        private Color32 _topRightColor = new Color32(255, 255, 255, 255);

        [SerializeField]
        private Color32 _bottomLeftColor = new Color32(255, 255, 255, 255);

        [SerializeField]
        private Color32 _bottomRightColor = new Color32(255, 255, 255, 255);

        [SerializeField, Header("How Vertex colors should blend")]
        private BlendMode blendMode;

        /// <summary>
        /// Reused between rebuilds, so reading the stream does not create a new list each time.
        /// </summary>
        private List<UIVertex> _vertexStream = new List<UIVertex>(4 * 9);

        private const float divisor = 0.003921569f; // 1/255

        public override void ModifyMesh(VertexHelper helper)
        {
            // An inactive or disabled effect leaves the mesh as it is.
            if (!isActiveAndEnabled)
            {
                return;
            }

            _vertexStream.Clear();
            helper.GetUIVertexStream(_vertexStream);

            // An empty mesh returns before the bounds are read from the first vertex.
            if (_vertexStream.Count == 0)
            {
                return;
            }

            UIVertex vertex = _vertexStream[0];

            float minX = vertex.position.x;
            float minY = vertex.position.y;
            float maxX = vertex.position.x;
            float maxY = vertex.position.y;

            // The bounds start at the first vertex and widen over the rest.
            for (int i = 1; i < _vertexStream.Count; i++)
            {
                vertex = _vertexStream[i];
                Vector3 position = vertex.position;
                if (minX > position.x)
                {
                    minX = position.x;
                }

                if (minY > position.y)
                {
                    minY = position.y;
                }

                if (maxX < position.x)
                {
                    maxX = position.x;
                }

                if (maxY < position.y)
                {
                    maxY = position.y;
                }
            }

            float width = maxX - minX;
            float height = maxY - minY;
            for (int i = 0; i < helper.currentVertCount; i++)
            {
                vertex = new UIVertex();
                helper.PopulateUIVertex(ref vertex, i);

                Color32 originalColor = vertex.color;

                // These are 0 at the left or bottom edge and 1 at the right or top, so a vertex at
                // the centre gets the average of all four corner colours.
                float xLerp = (vertex.position.x - minX) / width;
                float yLerp = (vertex.position.y - minY) / height;

                Color32 topLerpColor = Color32.Lerp(_topLeftColor, _topRightColor, xLerp);
                Color32 bottomLerpColor = Color32.Lerp(_bottomLeftColor, _bottomRightColor, xLerp);

                Color32 newColor = Color32.Lerp(bottomLerpColor, topLerpColor, yLerp);

                // Any other blend value leaves the vertex colour unchanged, though the vertex is
                // still written back.
                switch (blendMode)
                {
                    case BlendMode.None:
                        vertex.color = ApplyNoBlend(originalColor, newColor);
                        break;
                    case BlendMode.Multiply:
                        vertex.color = ApplyMultiply(originalColor, newColor);
                        break;
                    case BlendMode.Additive:
                        vertex.color = ApplyAdditive(originalColor, newColor);
                        break;
                }

                helper.SetUIVertex(vertex, i);
            }
        }

        /// <summary>
        /// Uses the gradient colour as it is; alpha 255 over an original alpha of 128 gives about
        /// 128.
        /// </summary>
        private Color32 ApplyNoBlend(Color32 originalColor, Color32 newColor)
        {
            float originalAlpha = originalColor.a * divisor;

            return new Color32(
                (newColor.r),
                (newColor.g),
                (newColor.b),
                (byte)(newColor.a * originalAlpha)
            );
        }

        /// <summary>
        /// Scales each gradient channel by the original channel; 200 over 128 gives 100, because
        /// the byte cast truncates.
        /// </summary>
        private Color32 ApplyMultiply(Color32 originalColor, Color32 newColor)
        {
            float originalRedPercent = originalColor.r * divisor;
            float originalGreenPercent = originalColor.g * divisor;
            float originalBluePercent = originalColor.b * divisor;
            float originalAlpha = originalColor.a * divisor;

            return new Color32(
                (byte)(newColor.r * originalRedPercent),
                (byte)(newColor.g * originalGreenPercent),
                (byte)(newColor.b * originalBluePercent),
                (byte)(newColor.a * originalAlpha)
            );
        }

        /// <summary>
        /// Adds the channels and caps each at 255, so 200 plus 100 gives 255.
        /// </summary>
        private Color32 ApplyAdditive(Color32 originalColor, Color32 newColor)
        {
            byte originalRed = originalColor.r;
            byte originalGreen = originalColor.g;
            byte originalBlue = originalColor.b;
            float originalAlpha = originalColor.a * divisor;

            return new Color32(
                (byte)(Mathf.Min(newColor.r + originalRed, 255)),
                (byte)(Mathf.Min(newColor.g + originalGreen, 255)),
                (byte)(Mathf.Min(newColor.b + originalBlue, 255)),
                (byte)(newColor.a * originalAlpha)
            );
        }

        public enum BlendMode
        {
            None,
            Multiply,
            Additive
        }
    }
}
