/*
 * Extension methods and option enums for laying out Unity UI RectTransforms and for reading and
 * combining Rect bounds. Anchor and the Pivot family map enum choices to normalized 0, 0.5 or 1
 * coordinates. The ToWorldRect overloads chain down to the Vector2 version, which places a size
 * around a point by its pivot; GetWorldPositionedRect and Union build bounds through Rect's edge
 * setters.
 */
using UnityEngine;

namespace Framework.Extensions
{
    public static class RectExtension
    {
        public static void SetSizeDelta(this RectTransform rect)
        {
            // Copies the rendered size into sizeDelta. The two only match once both anchors on an
            // axis coincide, because rendered size is anchor span times parent size plus
            // sizeDelta.
            rect.sizeDelta = new Vector2(rect.rect.width, rect.rect.height);
        }

        public enum XAnchorArgs
        {
            /// <summary>
            /// NA falls through to the default branch in Anchor, leaving that axis as it was.
            /// </summary>
            NA,
            LEFT,
            MIDDLE,
            RIGHT,
            STRETCH
        }

        public enum XPivotArgs
        {
            LEFT,
            MIDDLE,
            RIGHT
        }

        public enum YAnchorArgs
        {
            NA,
            TOP,
            MIDDLE,
            BOTTOM,
            STRETCH
        }

        public enum YPivotArgs
        {
            TOP,
            MIDDLE,
            BOTTOM
        }

        /// <summary>
        ///     Sets the horizontal and vertical anchors to the provided positions
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="xAnchor"></param>
        /// <param name="yAnchor"></param>
        public static void Anchor(this RectTransform rect, XAnchorArgs xAnchor = XAnchorArgs.NA,
            YAnchorArgs yAnchor = YAnchorArgs.NA)
        {
            // The X and Y switches are independent, so one call can re-anchor a single axis or
            // both.
            switch (xAnchor)
            {
                case XAnchorArgs.LEFT:
                    // sizeDelta takes the current width before the anchors collapse to one point,
                    // so the width survives. Parent 400 wide, anchors 0..1, sizeDelta.x -20 gives
                    // width 380; afterwards 0 * 400 + 380 is still 380.
                    rect.sizeDelta = new Vector2(rect.rect.width, rect.sizeDelta.y);
                    rect.anchorMin = new Vector2(0f, rect.anchorMin.y);
                    rect.anchorMax = new Vector2(0f, rect.anchorMax.y);
                    break;
                case XAnchorArgs.MIDDLE:
                    rect.sizeDelta = new Vector2(rect.rect.width, rect.sizeDelta.y);
                    rect.anchorMin = new Vector2(0.5f, rect.anchorMin.y);
                    rect.anchorMax = new Vector2(0.5f, rect.anchorMax.y);
                    break;
                case XAnchorArgs.RIGHT:
                    rect.sizeDelta = new Vector2(rect.rect.width, rect.sizeDelta.y);
                    rect.anchorMin = new Vector2(1f, rect.anchorMin.y);
                    rect.anchorMax = new Vector2(1f, rect.anchorMax.y);
                    break;
                case XAnchorArgs.STRETCH:
                    // With anchors spread 0..1 and sizeDelta 0, the width equals the parent's
                    // width.
                    rect.sizeDelta = new Vector2(0, rect.sizeDelta.y);
                    rect.anchorMin = new Vector2(0, rect.anchorMin.y);
                    rect.anchorMax = new Vector2(1, rect.anchorMax.y);
                    break;
                default:
                    break;
            }
            switch (yAnchor)
            {
                case YAnchorArgs.TOP:
                    // Same width-keeping step as the X switch, applied to height.
                    rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.rect.height);
                    rect.anchorMin = new Vector2(rect.anchorMin.x, 1f);
                    rect.anchorMax = new Vector2(rect.anchorMax.x, 1f);
                    break;
                case YAnchorArgs.MIDDLE:
                    rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.rect.height);
                    rect.anchorMin = new Vector2(rect.anchorMin.x, 0.5f);
                    rect.anchorMax = new Vector2(rect.anchorMax.x, 0.5f);
                    break;
                case YAnchorArgs.BOTTOM:
                    rect.sizeDelta = new Vector2(rect.sizeDelta.x, rect.rect.height);
                    rect.anchorMin = new Vector2(rect.anchorMin.x, 0f);
                    rect.anchorMax = new Vector2(rect.anchorMax.x, 0f);
                    break;
                case YAnchorArgs.STRETCH:
                    // Anchors 0..1 and sizeDelta 0 make the height equal the parent's height.
                    rect.sizeDelta = new Vector2(rect.sizeDelta.x, 0);
                    rect.anchorMin = new Vector2(rect.anchorMin.x, 0);
                    rect.anchorMax = new Vector2(rect.anchorMax.x, 1);
                    break;
                default:
                    break;
            }
        }

        public static void Pivot(this RectTransform rect, XPivotArgs x, YPivotArgs y)
        {
            // Each option maps to a normalized pivot coordinate: LEFT 0, MIDDLE 0.5, RIGHT 1. The
            // default branch handles values cast from integers outside the enum.
            var usedX = 0f;
            switch (x)
            {
                case XPivotArgs.LEFT:
                    usedX = 0f;
                    break;
                case XPivotArgs.MIDDLE:
                    usedX =  0.5f;
                    break;
                case XPivotArgs.RIGHT:
                    usedX = 1f;
                    rect.pivot = new Vector2(1f, rect.anchorMin.y);
                    break;
                default:
                    usedX = 0.5f;
                    break;
            }

            var usedY = 0f;
            switch (y)
            {
                // TOP maps to 1 because pivot y grows upward.
                case YPivotArgs.TOP:
                    usedY = 1f;
                    break;
                case YPivotArgs.MIDDLE:
                    usedY = 0.5f;
                    break;
                case YPivotArgs.BOTTOM:
                    usedY = 0f;
                    break;
                default:
                    usedY = 0.5f;
                    break;
            }
            
            // Only pivot is assigned here; anchoredPosition is not adjusted.
            rect.pivot = new Vector2(usedX, usedY);
        }
        public static void PivotX(this RectTransform rect, XPivotArgs x)
        {
            var usedX = 0f;
            switch (x)
            {
                case XPivotArgs.LEFT:
                    usedX = 0f;
                    break;
                case XPivotArgs.MIDDLE:
                    usedX =  0.5f;
                    break;
                case XPivotArgs.RIGHT:
                    usedX = 1f;
                    break;
                default:
                    usedX = 0.5f;
                    break;
            }
            // Keeps the current pivot y and replaces only x.
            rect.pivot = new Vector2(usedX, rect.pivot.y);
        }
        public static void PivotY(this RectTransform rect, YPivotArgs y)
        {
            var usedY = 0f;
            switch (y)
            {
                case YPivotArgs.TOP:
                    usedY = 1f;
                    break;
                case YPivotArgs.MIDDLE:
                    usedY = 0.5f;
                    break;
                case YPivotArgs.BOTTOM:
                    usedY = 0f;
                    break;
                default:
                    usedY = 0.5f;
                    break;
            }
            
            // Keeps the current pivot x and replaces only y.
            rect.pivot = new Vector2(rect.pivot.x, usedY);
        }

        public static float GetLeft(this RectTransform rectTransform)
        {
            // Raw offsetMin.x: the left edge's distance from the left anchor, positive to the
            // right.
            return rectTransform.offsetMin.x;
        }

        public static float GetRight(this RectTransform rectTransform)
        {
            // offsetMax.x is returned unsigned, so an edge inset 10 from the right anchor reads
            // -10, unlike GetRectRight in RectTransformExtension.
            return rectTransform.offsetMax.x;
        }

        public static float GetTop(this RectTransform rectTransform)
        {
            // Raw offsetMax.y, so an inset from the top anchor is negative, unlike GetRectTop.
            return rectTransform.offsetMax.y;
        }

        public static float GetBottom(this RectTransform rectTransform)
        {
            return rectTransform.offsetMin.y;
        }

        public static void SetLeft(this RectTransform rectTransform, float value)
        {
            var offset = rectTransform.offsetMin;
            offset.x = value;
            // Writing offsetMin moves only the left edge; the right edge stays where it was.
            rectTransform.offsetMin = offset;
        }

        public static void SetTop(this RectTransform rectTransform, float value)
        {
            var offset = rectTransform.offsetMax;
            offset.y = value;
            // A positive value moves the top edge above its anchor.
            rectTransform.offsetMax = offset;
        }

        public static Rect ToWorldRect(this RectTransform rect)
        {
            return rect.ToWorldRect(Vector2.zero);
        }

        public static Rect ToWorldRect(this RectTransform rect, Rect viewport)
        {
            var result = rect.ToWorldRect(Vector2.zero);
            var position = result.position;
            // Keeps the result's top at y + height and drops its y by viewport.height: y 10,
            // height 30, viewport height 100 gives y -60 with height still 30.
            position.y = result.position.y + result.height - viewport.height;
            result.position = position;
            return result;
        }

        public static Rect ToWorldRect(this RectTransform rect, Vector2 extraSpace)
        {
            var position = rect.position;
            // Width and height are local rect units combined with a world position, so they are
            // not multiplied by the transform's scale.
            var size = new Vector2(rect.rect.width, rect.rect.height) + extraSpace;
            var pivot = rect.pivot;
            return ((Vector2)position).ToWorldRect(size, pivot);
        }

        public static Rect ToWorldRect(this Vector2 wp, Vector2 size, Vector2 pivot)
        {
            // Subtracts the pivot's share of the size: point (100, 50), size (40, 20) and pivot
            // (0.5, 0.5) give a min of (80, 40); pivot (0, 1) gives (100, 30).
            return new Rect(new Vector2(wp.x - size.x * pivot.x, wp.y - size.y * pivot.y), size);
        }

        public static Rect GetWorldPositionedRect(this RectTransform transform)
        {
            var worldCorners = new Vector3[4];
            // The four world corners already include rotation and scale, so the Rect built from
            // them is their axis-aligned bounding box.
            transform.GetWorldCorners(worldCorners);

            // Rect's edge setters keep the opposite edge fixed, so setting min and then max on a
            // zero Rect yields the intended bounds.
            return new Rect
            {
                yMin = Mathf.Min(
                    worldCorners[0].y,
                    worldCorners[1].y,
                    worldCorners[2].y,
                    worldCorners[3].y),
                yMax = Mathf.Max(
                    worldCorners[0].y,
                    worldCorners[1].y,
                    worldCorners[2].y,
                    worldCorners[3].y),
                xMin = Mathf.Min(
                    worldCorners[0].x,
                    worldCorners[1].x,
                    worldCorners[2].x,
                    worldCorners[3].x),
                xMax = Mathf.Max(
                    worldCorners[0].x,
                    worldCorners[1].x,
                    worldCorners[2].x,
                    worldCorners[3].x),
            };
        }

        public static float Bottom(this Rect rect)
        {
            // These accessors assume y grows upward, so Bottom is min.y and Top is max.y.
            return rect.min.y;
        }

        public static float Right(this Rect rect)
        {
            return rect.max.x;
        }

        public static float Left(this Rect rect)
        {
            return rect.min.x;
        }

        public static float Top(this Rect rect)
        {
            return rect.max.y;
        }

        public static Vector2 BottomLeft(this Rect rect)
        {
            return rect.min;
        }

        public static Vector2 BottomRight(this Rect rect)
        {
            return new Vector2(rect.xMax, rect.yMin);
        }

        public static Vector2 TopLeft(this Rect rect)
        {
            return new Vector2(rect.xMin, rect.yMax);
        }

        public static Vector2 TopRight(this Rect rect)
        {
            return rect.max;
        }

        public static Rect Union(this Rect rect1, Rect rect2)
        {
            // Each of the two rects contributes its outer edge on every side, and the setters
            // build the box as in GetWorldPositionedRect.
            return new Rect
            {
                xMin = Mathf.Min(rect1.xMin, rect2.xMin),
                yMin = Mathf.Min(rect1.yMin, rect2.yMin),
                xMax = Mathf.Max(rect1.xMax, rect2.xMax),
                yMax = Mathf.Max(rect1.yMax, rect2.yMax),
            };
        }
    }
}
