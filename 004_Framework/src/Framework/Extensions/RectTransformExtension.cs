/*
 * Per-component getters and setters for RectTransform anchored position, sizeDelta, edge offsets,
 * anchors and pivot, plus world-space overlap and center tests. Each setter copies the Vector2
 * property, changes one component and assigns it back, because the property returns a copy.
 * Overlaps reduces both rects' world corners to bounds through MathExtensions and a static corner
 * buffer that every call shares.
 */
using UnityEngine;

namespace Framework.Extensions
{
    public static class RectTransformExtension
    {
        public static Vector2 GetAnchored(this RectTransform rectTransform)
        {
            return rectTransform.anchoredPosition;
        }

        public static void SetAnchored(this RectTransform rectTransform, Vector2 value)
        {
            rectTransform.anchoredPosition = value;
        }

        public static float GetAnchoredX(this RectTransform rectTransform)
        {
            return rectTransform.anchoredPosition.x;
        }

        public static void SetAnchoredX(this RectTransform rectTransform, float value)
        {
            var anchored = rectTransform.anchoredPosition;
            anchored.x = value;
            rectTransform.anchoredPosition = anchored;
        }

        public static float GetAnchoredY(this RectTransform rectTransform)
        {
            return rectTransform.anchoredPosition.y;
        }

        public static void SetAnchoredY(this RectTransform rectTransform, float value)
        {
            var anchored = rectTransform.anchoredPosition;
            anchored.y = value;
            rectTransform.anchoredPosition = anchored;
        }

        public static Vector2 GetSize(this RectTransform rectTransform)
        {
            // Returns sizeDelta, not the rendered size; the two match only when the anchors
            // coincide on that axis.
            return rectTransform.sizeDelta;
        }

        public static void SetSize(this RectTransform rectTransform, float valueX, float valueY)
        {
            // Both components are replaced, so reading the old size only reuses the struct.
            var size = rectTransform.sizeDelta;
            size.x = valueX;
            size.y = valueY;
            rectTransform.sizeDelta = size;
        }

        public static float GetSizeWidth(this RectTransform rectTransform)
        {
            return rectTransform.sizeDelta.x;
        }

        public static void SetSizeWidth(this RectTransform rectTransform, float value)
        {
            var size = rectTransform.sizeDelta;
            size.x = value;
            rectTransform.sizeDelta = size;
        }

        public static float GetSizeHeight(this RectTransform rectTransform)
        {
            return rectTransform.sizeDelta.y;
        }

        public static void SetSizeHeight(this RectTransform rectTransform, float value)
        {
            var size = rectTransform.sizeDelta;
            size.y = value;
            rectTransform.sizeDelta = size;
        }

        public static float GetRectTop(this RectTransform rectTransform)
        {
            // Negated so that a positive value means an inset below the top anchor: offsetMax.y
            // -20 reads as 20.
            return -rectTransform.offsetMax.y;
        }

        public static void SetRectTop(this RectTransform rectTransform, float value)
        {
            var offset = rectTransform.offsetMax;
            // Stores the negation, so SetRectTop(20) gives offsetMax.y -20 and round-trips with
            // GetRectTop.
            offset.y = -value;
            rectTransform.offsetMax = offset;
        }

        public static float GetRectBottom(this RectTransform rectTransform)
        {
            return rectTransform.offsetMin.y;
        }

        public static void SetRectBottom(this RectTransform rectTransform, float value)
        {
            var offset = rectTransform.offsetMin;
            offset.y = value;
            rectTransform.offsetMin = offset;
        }

        public static float GetRectLeft(this RectTransform rectTransform)
        {
            return rectTransform.offsetMin.x;
        }

        public static void SetRectLeft(this RectTransform rectTransform, float value)
        {
            var offset = rectTransform.offsetMin;
            offset.x = value;
            rectTransform.offsetMin = offset;
        }

        public static float GetRectRight(this RectTransform rectTransform)
        {
            // Negated like GetRectTop: offsetMax.x -10 reads as a right inset of 10.
            return -rectTransform.offsetMax.x;
        }

        public static void SetRectRight(this RectTransform rectTransform, float value)
        {
            var offset = rectTransform.offsetMax;
            // Stores the negation, so SetRectRight(10) gives offsetMax.x -10.
            offset.x = -value;
            rectTransform.offsetMax = offset;
        }

        public static float GetAnchorMinX(this RectTransform rectTransform)
        {
            return rectTransform.anchorMin.x;
        }

        public static void SetAnchorMinX(this RectTransform rectTransform, float value)
        {
            var anchor = rectTransform.anchorMin;
            anchor.x = value;
            rectTransform.anchorMin = anchor;
        }

        public static float GetAnchorMinY(this RectTransform rectTransform)
        {
            return rectTransform.anchorMin.y;
        }

        public static void SetAnchorMinY(this RectTransform rectTransform, float value)
        {
            var anchor = rectTransform.anchorMin;
            anchor.y = value;
            rectTransform.anchorMin = anchor;
        }

        public static float GetAnchorMaxX(this RectTransform rectTransform)
        {
            return rectTransform.anchorMax.x;
        }

        public static void SetAnchorMaxX(this RectTransform rectTransform, float value)
        {
            var anchor = rectTransform.anchorMax;
            anchor.x = value;
            rectTransform.anchorMax = anchor;
        }

        public static float GetAnchorMaxY(this RectTransform rectTransform)
        {
            return rectTransform.anchorMax.y;
        }

        public static void SetAnchorMaxY(this RectTransform rectTransform, float value)
        {
            var anchor = rectTransform.anchorMax;
            anchor.y = value;
            rectTransform.anchorMax = anchor;
        }

        public static float GetPivotX(this RectTransform rectTransform)
        {
            return rectTransform.pivot.x;
        }

        public static void SetPivotX(this RectTransform rectTransform, float value)
        {
            var pivot = rectTransform.pivot;
            pivot.x = value;
            rectTransform.pivot = pivot;
        }

        public static float GetPivotY(this RectTransform rectTransform)
        {
            return rectTransform.pivot.y;
        }

        public static void SetPivotY(this RectTransform rectTransform, float value)
        {
            var pivot = rectTransform.pivot;
            pivot.y = value;
            rectTransform.pivot = pivot;
        }

        /// <summary>
        /// One corner array reused by every Overlaps call, so it is not allocated per call.
        /// </summary>
        static private Vector3[] _cornersBuffer = new Vector3[4];

        public static bool Overlaps(this RectTransform rectTransform, RectTransform otherRectTransform)
        {
            var corners = _cornersBuffer;

            // Each rect's corners are reduced to scalar bounds before the next GetWorldCorners
            // call overwrites the shared buffer.
            rectTransform.GetWorldCorners(corners);

            // World corners include rotation, so rotated rects are compared by their axis-aligned
            // bounding boxes.
            var minY = MathExtensions.MinOf4(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
            var maxY = MathExtensions.MaxOf4(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
            var minX = MathExtensions.MinOf4(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
            var maxX = MathExtensions.MaxOf4(corners[0].x, corners[1].x, corners[2].x, corners[3].x);

            otherRectTransform.GetWorldCorners(corners);

            var otherMinY = MathExtensions.MinOf4(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
            var otherMaxY = MathExtensions.MaxOf4(corners[0].y, corners[1].y, corners[2].y, corners[3].y);
            var otherMinX = MathExtensions.MinOf4(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
            var otherMaxX = MathExtensions.MaxOf4(corners[0].x, corners[1].x, corners[2].x, corners[3].x);

            // The comparisons are strict, so rects that only touch do not overlap: maxX 100
            // against otherMinX 100 gives false.
            return otherMaxX > minX && otherMinX < maxX && otherMaxY > minY && otherMinY < maxY;
        }

        public static Vector2 GetPositionWithPivotOffset(this RectTransform rectTransform)
        {
            // The pivot's distance from the center, scaled by local width and height: pivot (0, 0)
            // with size 100 by 50 gives (-50, -25).
            var offset = new Vector2(rectTransform.rect.width * (rectTransform.pivot.x - .5f),
                rectTransform.rect.height * (rectTransform.pivot.y - .5f));

            // Subtracting that offset yields the rect's center: position (200, 300) with the
            // offset above gives (250, 325).
            return new Vector2(rectTransform.position.x - offset.x, rectTransform.position.y - offset.y);
        }
    }
}
