/*
 * Replaces the UI Image mesh with a 3 by 3 grid of quads whose outer rows and columns are
 * AngleSize thick, mapping the four quadrants of the sprite onto the corners and stretching the
 * sprite's centre across the middle strips. GenerateCustomSlicedSprite fills static scratch arrays
 * with the grid and UV boundaries, including the sprite's atlas limits in s_uvLimits, and AddQuad
 * reads those limits, so it depends on that setup having run first. Each corner can be turned off,
 * in which case that quad samples only the sprite's centre.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework.Display
{
    public class RoundedCornersImage : Image
    {
        /// <summary>
        /// Shared by all instances and overwritten on every rebuild; they only carry values between
        /// GenerateCustomSlicedSprite and the AddQuad calls it makes.
        /// </summary>
        private static readonly Vector2[] s_VertScratch = new Vector2[4];
        private static readonly Vector2[] s_UVScratch = new Vector2[4];
        private static readonly Vector4 s_DefaultTangent = new Vector4(1.0f, 0.0f, 0.0f, -1.0f);
        private static readonly Vector2 s_halfVector2 = new Vector2(0.5f, 0.5f);
        private static readonly Vector2[] s_uvLimits = new Vector2[2];

        #region Custom Sliced Sprites

        /// <summary>
        /// Thickness in rect units of the corner rows and columns of the grid.
        /// </summary>
        [SerializeField] public float AngleSize = 20f;
        public bool topLeft = true;
        public bool topRight = true;
        public bool bottomRight = true;
        public bool bottomLeft = true;

        /// <summary>
        /// The base Image mesh is not generated, so the Image type setting has no effect on the
        /// geometry.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            GenerateCustomSlicedSprite(toFill);
        }

        private void GenerateCustomSlicedSprite(VertexHelper toFill)
        {
            if (sprite != null && sprite.packed)
            {
                // For a packed sprite the limits are its texture rect as fractions of the atlas
                // texture; otherwise the whole 0 to 1 range is used.
                s_uvLimits[0] = new Vector2(sprite.textureRect.x / sprite.texture.width, sprite.textureRect.y / sprite.texture.height);
                s_uvLimits[1] = s_uvLimits[0] + new Vector2(sprite.textureRect.width / sprite.texture.width, sprite.textureRect.height / sprite.texture.height);
            }
            else
            {
                s_uvLimits[0] = Vector2.zero;
                s_uvLimits[1] = Vector2.one;
            }

            // Stored in each vertex's normal slot by AddQuad: width, height and the
            // height-to-width ratio.
            var size = new Vector3(rectTransform.rect.width, rectTransform.rect.height, rectTransform.rect.height / rectTransform.rect.width);

            s_VertScratch[0] = Vector2.zero;
            s_VertScratch[3] = new Vector2(rectTransform.rect.width, rectTransform.rect.height);

            // Inner boundaries sit AngleSize in from each edge; once the loop below adds the rect
            // origin, the four values per axis are min, min+AngleSize, max-AngleSize and max.
            s_VertScratch[1].x = AngleSize;
            s_VertScratch[1].y = AngleSize;
            s_VertScratch[2].x = rectTransform.rect.width - AngleSize;
            s_VertScratch[2].y = rectTransform.rect.height - AngleSize;

            for (int i = 0; i < 4; ++i)
            {
                s_VertScratch[i].x += rectTransform.rect.x;
                s_VertScratch[i].y += rectTransform.rect.y;
            }

            // UV boundaries 0, 0.5, 0.5, 1 give the middle column and row a zero-width UV range,
            // so they repeat the sprite's centre line.
            s_UVScratch[0] = Vector2.zero;
            s_UVScratch[1] = s_halfVector2;
            s_UVScratch[2] = s_halfVector2;
            s_UVScratch[3] = Vector2.one;

            toFill.Clear();

            for (int x = 0; x < 3; ++x)
            {
                int x2 = x + 1;
                for (int y = 0; y < 3; ++y)
                {
                    int y2 = y + 1;
                    int xx, yy, xx2, yy2;
                    // x 0 is the left column and y 0 the bottom row, since the grid starts at the
                    // rect's minimum corner; a disabled corner gets UV index 1 on both ends,
                    // collapsing its UV range to the sprite's centre point.
                    if ((x == 0 && y == 2 && !topLeft) || (x == 2 && y == 2 && !topRight) || (x == 2 && y == 0 && !bottomRight) || (x == 0 && y == 0 && !bottomLeft))
                    {
                        int centerUvIndex = 1;
                        xx2 = yy2 = yy = xx = centerUvIndex;
                    }
                    else
                    {
                        xx = x;
                        yy = y;
                        xx2 = x2;
                        yy2 = y2;
                    }

                    AddQuad(toFill, new Vector2(s_VertScratch[x].x, s_VertScratch[y].y), new Vector2(s_VertScratch[x2].x, s_VertScratch[y2].y), color, new Vector2(s_UVScratch[xx].x, s_UVScratch[yy].y),
                        new Vector2(s_UVScratch[xx2].x, s_UVScratch[yy2].y), rectTransform.rect, size);
                }
            }
        }


        /// <summary>
        /// Emits one quad as four vertices in the order min-min, min-max, max-max, max-min and two
        /// triangles over them. UV0 carries the grid mapping passed in, while UV1 is the vertex
        /// position as a fraction of rect mapped into s_uvLimits; for example with rect x -50 and
        /// width 100, a vertex at x -30 has fraction 0.2, giving UV1.x 0.2 for an unpacked sprite.
        /// </summary>
        static void AddQuad(VertexHelper vertexHelper, Vector2 posMin, Vector2 posMax, Color32 color,
            Vector2 uvMin, Vector2 uvMax, Rect rect, Vector3 size)
        {
            int startIndex = vertexHelper.currentVertCount;

            float percUVMinX = (posMin.x - rect.x) / rect.width;
            float percUVMinY = (posMin.y - rect.y) / rect.height;
            Vector2 newUVMin = new Vector2(
                Mathf.Lerp(s_uvLimits[0].x, s_uvLimits[1].x, percUVMinX),
                Mathf.Lerp(s_uvLimits[0].y, s_uvLimits[1].y, percUVMinY));

            float percUVMaxX = (posMax.x - rect.x) / rect.width;
            float percUVMaxY = (posMax.y - rect.y) / rect.height;
            Vector2 newUVMax = new Vector2(
                Mathf.Lerp(s_uvLimits[0].x, s_uvLimits[1].x, percUVMaxX),
                Mathf.Lerp(s_uvLimits[0].y, s_uvLimits[1].y, percUVMaxY));

            vertexHelper.AddVert(new Vector3(posMin.x, posMin.y, 0), color, new Vector2(uvMin.x, uvMin.y),
                newUVMin, size, s_DefaultTangent);
            vertexHelper.AddVert(new Vector3(posMin.x, posMax.y, 0), color,
                new Vector2(uvMin.x, uvMax.y), new Vector2(newUVMin.x, newUVMax.y), size,
                s_DefaultTangent);
            vertexHelper.AddVert(new Vector3(posMax.x, posMax.y, 0), color,
                new Vector2(uvMax.x, uvMax.y), newUVMax, size, s_DefaultTangent);
            vertexHelper.AddVert(new Vector3(posMax.x, posMin.y, 0), color,
                new Vector2(uvMax.x, uvMin.y), new Vector2(newUVMax.x, newUVMin.y), size,
                s_DefaultTangent);

            vertexHelper.AddTriangle(startIndex, startIndex + 1, startIndex + 2);
            vertexHelper.AddTriangle(startIndex + 2, startIndex + 3, startIndex);
        }

        #endregion Custom Sliced Sprites
    }
}
