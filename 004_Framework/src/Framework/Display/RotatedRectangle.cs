/*
 * Models a rectangle by its centre, full width and height, and a rotation in degrees, and derives
 * world positions from it. Corner and edge-midpoint queries rotate a local offset about the centre
 * counter-clockwise (with y pointing up) and then add the centre. On top of the corners it
 * measures the axis-aligned bounds and the nearest corner-to-edge pair between two rectangles. A
 * separate sampling routine picks which side of another rectangle lies closest to this rectangle's
 * top midpoint and returns an angle for that side. The struct holds no other state, so every
 * result is recomputed from the five fields on each call.
 */
using System;
using System.Collections.Generic;
using Common.Data;
using UnityEngine;

namespace Framework.Display
{
    public struct RotatedRectangle
    {
        /// <summary>
        /// Centre of the rectangle; every corner and midpoint is an offset added to this point.
        /// </summary>
        public float x;
        public float y;
        /// <summary>
        /// Full extents, halved wherever an offset from the centre is built.
        /// </summary>
        public float width;
        public float height;

        /// <summary>
        /// Rotation in degrees, converted with Mathf.Deg2Rad before use.
        /// </summary>
        public float rotation;
        

        public override string ToString()
        {
            return $"RotatedRectangle -> x: {x}, y: {y}, width: {width}, height: {height}, rotation: {rotation}";
        }

        public RotatedRectangle(float x, float y, float width, float height, float rotation)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
            this.rotation = rotation;
        }

        /// <summary>
        /// Opposite corners mirror each other about the centre, so the axis-aligned bounds are the
        /// larger span of the two diagonals on each axis. Example: width 4, height 2, rotation 90
        /// puts TopLeft at (-1,-2) and BottomRight at (1,2) relative to the centre, giving bounds 2
        /// by 4.
        /// </summary>
        public Size GetBoundsSize()
        {
            Position topLeft = GetCornerPosition(Corner.TopLeft);
            Position topRight = GetCornerPosition(Corner.TopRight);
            Position bottomLeft = GetCornerPosition(Corner.BottomLeft);
            Position bottomRight = GetCornerPosition(Corner.BottomRight);
            
            float boundsWidth = Math.Max(Math.Abs(bottomRight.x - topLeft.x), Math.Abs(topRight.x - bottomLeft.x));
            float boundsHeight = Math.Max(Math.Abs(topLeft.y - bottomRight.y), Math.Abs(topRight.y - bottomLeft.y));
        
            return new Size(boundsWidth, boundsHeight);
        }

        
        /// <summary>
        /// Starts from the TopRight offset (+w/2,+h/2) and flips signs for the other corners; any
        /// value not matched, including TopRight, keeps both signs positive. The offset is then
        /// rotated and moved to the centre, so the result is in the same space as x and y.
        /// </summary>
        public Position GetCornerPosition(Corner corner)
        {
            Position cornerReference = new Position(width * 0.5f, height * 0.5f);
            if (corner == Corner.BottomRight)
            {
                cornerReference.y *= -1;
            }
            else if (corner == Corner.BottomLeft)
            {
                cornerReference.x *= -1;
                cornerReference.y *= -1;
            }
            else if (corner == Corner.TopLeft)
            {
                cornerReference.x *= -1;
            }
            
            float angleInRadians = rotation * Mathf.Deg2Rad;
            
            // Standard 2D rotation; both old values are saved first because x is overwritten
            // before y is computed from it.
            float oldX = cornerReference.x;
            float oldY = cornerReference.y;
            cornerReference.x = (float)(Math.Cos(angleInRadians) * oldX - Math.Sin(angleInRadians) * oldY);
            cornerReference.y = (float)(Math.Cos(angleInRadians) * oldY + Math.Sin(angleInRadians) * oldX);

            cornerReference.x += x;
            cornerReference.y += y;

            return cornerReference;
        }

        #region Calculate shortest distance pair from another rotated rectangle

        /// <summary>
        /// Returns the distance from pt to the nearest point of segment p1-p2 and reports that
        /// point through closest, by projecting pt onto the line and clamping the projection
        /// parameter t to the range 0 to 1.
        /// </summary>
        float FindDistanceToSegment(Position pt, Position p1, Position p2, out Position closest)
        {
            float dx = p2.x - p1.x;
            float dy = p2.y - p1.y;
            // A zero-length segment, as produced by a rectangle of zero width or height, would
            // divide by zero in the projection, so it is measured as a single point.
            if ((dx == 0f) && (dy == 0f))
            {
                // It's a point not a line segment.
                closest = p1;
                dx = pt.x - p1.x;
                dy = pt.y - p1.y;
                return MathF.Sqrt(dx * dx + dy * dy);
            }

            // Calculate the t that minimizes the distance.
            float t = ((pt.x - p1.x) * dx + (pt.y - p1.y) * dy) / (dx * dx + dy * dy);

            // See if this represents one of the segment's
            // end points or a point in the middle.
            if (t < 0)
            {
                closest = new Position(p1.x, p1.y);
                dx = pt.x - p1.x;
                dy = pt.y - p1.y;
            }
            else if (t > 1)
            {
                closest = new Position(p2.x, p2.y);
                dx = pt.x - p2.x;
                dy = pt.y - p2.y;
            }
            else
            {
                // Example: pt (2,3) with p1 (0,0) and p2 (4,0) gives t = 8/16 = 0.5, closest (2,0)
                // and a distance of 3.
                closest = new Position(p1.x + t * dx, p1.y + t * dy);
                dx = pt.x - closest.x;
                dy = pt.y - closest.y;
            }

            return MathF.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Tests each corner of each rectangle against all four edges of the other, 32 checks in
        /// total, and keeps the pair with the smallest distance; p1 is the corner and p2 the
        /// matching point on the other rectangle's edge. For two separated convex rectangles the
        /// minimum gap is reached at a corner of one of them, which is why corner-to-edge tests
        /// suffice there. Ties keep the first pair found because the comparison is strict.
        /// </summary>
        public Segment ShortestDistanceFromAnotherRectangle(RotatedRectangle otherRectangle)
        {
            // Corners are listed in walking order around the outline so that index s and (s + 1) %
            // 4 are adjacent; the wrap from TopLeft back to BottomLeft closes the fourth edge.
            Position[] cornersRectangle1 = new[]
            {
                GetCornerPosition(Corner.BottomLeft),
                GetCornerPosition(Corner.BottomRight),
                GetCornerPosition(Corner.TopRight),
                GetCornerPosition(Corner.TopLeft),
            };

            Position[] cornersRectangle2 = new[]
            {
                otherRectangle.GetCornerPosition(Corner.BottomLeft),
                otherRectangle.GetCornerPosition(Corner.BottomRight),
                otherRectangle.GetCornerPosition(Corner.TopRight),
                otherRectangle.GetCornerPosition(Corner.TopLeft),
            };

            float bestDistance = float.MaxValue;
            Segment bestSegment = new Segment();

            // Check the distance from each point
            // in rectangle 1 to the lines in rectangle 2.
            for (int p = 0; p < 4; p++)
            {
                for (int s = 0; s < 4; s++)
                {
                    float distance = FindDistanceToSegment(cornersRectangle1[p], cornersRectangle2[s], cornersRectangle2[(s + 1) % 4], out Position closestPoint);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        bestSegment.p1 = cornersRectangle1[p];
                        bestSegment.p2 = closestPoint;
                    }
                }
            }

            // Check the distance from each point
            // in rectangle 2 to the lines in rectangle 1.
            for (int p = 0; p < 4; p++)
            {
                for (int s = 0; s < 4; s++)
                {
                    float distance = FindDistanceToSegment(cornersRectangle2[p], cornersRectangle1[s], cornersRectangle1[(s + 1) % 4], out Position closestPoint);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        bestSegment.p1 = cornersRectangle2[p];
                        bestSegment.p2 = closestPoint;
                    }
                }
            }

            return bestSegment;
        }
        #endregion

        /// <summary>
        /// Same counter-clockwise rotation as GetCornerPosition, but using Unity's Mathf and
        /// Vector2 types.
        /// </summary>
        Vector2 RotatePoint(Vector2 point, float angle)
        {
            float rad = angle * Mathf.Deg2Rad;
            float sin = Mathf.Sin(rad);
            float cos = Mathf.Cos(rad);
            return new Vector2(
                point.x * cos - point.y * sin,
                point.x * sin + point.y * cos
            );
        }

        /// <summary>
        /// Edge midpoints in world space: a half-height or half-width offset along one local axis,
        /// rotated and moved to the centre.
        /// </summary>
        public Vector2 GetTopPoint()
        {
            return RotatePoint(new Vector2(0, height * 0.5f), rotation) + new Vector2(x, y);
        }

        public Vector2 GetBottomPoint()
        {
            return RotatePoint(new Vector2(0, -height * 0.5f), rotation) + new Vector2(x, y);
        }

        public Vector2 GetLeftPoint()
        {
            return RotatePoint(new Vector2(-width * 0.5f, 0), rotation) + new Vector2(x, y);
        }

        public Vector2 GetRightPoint()
        {
            return RotatePoint(new Vector2(width * 0.5f, 0), rotation) + new Vector2(x, y);
        }

        /// <summary>
        /// Samples evenly spaced points along each side of otherRectangle, finds the one nearest to
        /// this rectangle's top midpoint, and returns a per-side angle offset plus the other
        /// rectangle's rotation. With returnMidPoint the sampled point is replaced by that side's
        /// midpoint. The angle is not wrapped, so it can exceed 360.
        /// </summary>
        public (float angle, Vector2 point) FindApproximatedClosestPointFromTopPoint(RotatedRectangle otherRectangle,
            bool returnMidPoint)
        {
            Vector2 topPoint = GetTopPoint();

            var directions = new Dictionary<string, Vector2[]>();

            float w = otherRectangle.width;
            float h = otherRectangle.height;
            float r = otherRectangle.rotation;
            float otherX = otherRectangle.x;
            float otherY = otherRectangle.y;

            // Each side gets one sample per 12.5 units of its length, at least one, spread so no
            // sample sits on a corner. Example: width 50 gives 4 samples at local x -15, -5, 5 and
            // 15; width 10 gives 1 sample at the midpoint.
            directions["top"] = new Vector2[Mathf.Max(1, (int)(w / 12.5f))];
            directions["bottom"] = new Vector2[Mathf.Max(1, (int)(w / 12.5f))];
            for (int i = 0; i < directions["bottom"].Length; i++)
            {
                directions["top"][i] = RotatePoint(
                                           new Vector2(-w / 2 + w / (directions["top"].Length + 1) * (i + 1), h * 0.5f),
                                           r) +
                                       new Vector2(otherX, otherY);
                directions["bottom"][i] = RotatePoint(new Vector2(-w / 2 + w / (directions["bottom"].Length + 1) * (i + 1), -h * 0.5f), r) +
                                          new Vector2(otherX, otherY);
            }

            directions["left"] = new Vector2[Mathf.Max(1, (int)(h / 12.5f))];
            directions["right"] = new Vector2[Mathf.Max(1, (int)(h / 12.5f))];
            for (int i = 0; i < directions["left"].Length; i++)
            {
                directions["left"][i] = RotatePoint(new Vector2(-w * 0.5f, -h / 2 + h / (directions["left"].Length + 1) * (i + 1)), r) +
                                        new Vector2(otherX, otherY);
                directions["right"][i] = RotatePoint(new Vector2(+w * 0.5f, -h / 2 + h / (directions["right"].Length + 1) * (i + 1)), r) +
                                         new Vector2(otherX, otherY);
            }

            // determine the effective rotation based on the shortest vector
            float bestDistance = float.MaxValue;
            string bestDirection = null;
            Vector2 bestPoint = default(Vector2);

            // Strict comparison means a later sample only wins when it is strictly closer.
            foreach (var direction in directions)
            {
                foreach (Vector2 candidatePoint in direction.Value)
                {
                    float distance = Vector2.Distance(topPoint, candidatePoint);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        bestDirection = direction.Key;
                        bestPoint = candidatePoint;
                    }
                }
            }

            float effectiveRotation;
            // The offsets are 180 for top, 0 for bottom, 270 for left and 90 for right; the final
            // else also covers the case where no side was chosen.
            if (bestDirection == "top")
            {
                effectiveRotation = 180 + otherRectangle.rotation; // Rotate by 180 degrees
                bestPoint = returnMidPoint ? otherRectangle.GetTopPoint() : bestPoint;
            }
            else if (bestDirection == "bottom")
            {
                effectiveRotation = 0 + otherRectangle.rotation; // No rotation needed
                bestPoint = returnMidPoint ? otherRectangle.GetBottomPoint() : bestPoint;
            }
            else if (bestDirection == "left")
            {
                effectiveRotation = 270 + otherRectangle.rotation; // Rotate by 270 degrees
                bestPoint = returnMidPoint ? otherRectangle.GetLeftPoint() : bestPoint;
            }
            else // right
            {
                effectiveRotation = 90 + otherRectangle.rotation; // Rotate by 90 degrees
                bestPoint = returnMidPoint ? otherRectangle.GetRightPoint() : bestPoint;
            }

            return (effectiveRotation, bestPoint);
        }

        /// <summary>
        /// GetCornerPosition compares members by name, so their order carries no meaning there;
        /// TopRight is the default value and also the case with no sign flip.
        /// </summary>
        public enum Corner
        {
            TopRight,
            BottomRight,
            TopLeft,
            BottomLeft
        }
    }
}
