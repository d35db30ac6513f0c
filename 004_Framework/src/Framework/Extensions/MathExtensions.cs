/*
 * Stateless math helpers for Unity types: vector conversions, trigonometry on a 0..1 parameter,
 * quaternion smoothing, four-value min/max, non-negative modulo and arc length.
 * RectTransformExtension.Overlaps uses MinOf4 and MaxOf4 to bound sets of corners.
 */
using UnityEngine;

namespace Framework.Extensions
{
    public static class MathExtensions
    {
        public static Vector3 ToVector3(this Vector2 v, float z = 0)
        {
            return new Vector3(v.x, v.y, z);
        }

        public static Vector2 ToVector2(this Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }

        public static float Cos(this float val)
        {
            // Maps val from 0..1 onto -90..90 degrees before converting to radians: val 0 gives 0,
            // val 0.5 gives 1, val 1 gives 0 again.
            return Mathf.Cos((val * 180f - 90f) * Mathf.PI / 180f);
        }

        public static float Sin(this float val)
        {
            // Same mapping as Cos, so val 0 gives -1, 0.5 gives 0 and 1 gives 1.
            return Mathf.Sin((val * 180f - 90f) * Mathf.PI / 180f);
        }

        public static Quaternion SmoothDamp(this Quaternion rot, Quaternion target, ref Quaternion deriv, float time)
        {
            // A zero frame time would make dtInv infinite below, so rot is returned and deriv is
            // left untouched.
            if (Time.deltaTime == 0f) return rot;
            float dot = Quaternion.Dot(rot, target);
            // q and -q are the same rotation; flipping target into rot's hemisphere makes the
            // component-wise damping take the shorter path.
            float multi = dot > 0f ? 1f : -1f;
            target.x *= multi;
            target.y *= multi;
            target.z *= multi;
            target.w *= multi;
            var result = new Vector4(
                Mathf.SmoothDamp(rot.x, target.x, ref deriv.x, time),
                Mathf.SmoothDamp(rot.y, target.y, ref deriv.y, time),
                Mathf.SmoothDamp(rot.z, target.z, ref deriv.z, time),
                Mathf.SmoothDamp(rot.w, target.w, ref deriv.w, time)
            ).normalized;

            // Compute angular velocity
            var dtInv = 1f / Time.deltaTime;
            // deriv is overwritten with the per-second change after normalization, so the next
            // call damps from the velocity actually applied.
            deriv.x = (result.x - rot.x) * dtInv;
            deriv.y = (result.y - rot.y) * dtInv;
            deriv.z = (result.z - rot.z) * dtInv;
            deriv.w = (result.w - rot.w) * dtInv;
            return new Quaternion(result.x, result.y, result.z, result.w);
        }

        public static float MinOf4(float a, float b, float c, float d)
        {
            float min1 = a;
            if (min1 > b) min1 = b;
            if (min1 > c) min1 = c;
            if (min1 > d) min1 = d;
            return min1;
        }

        public static float MaxOf4(float a, float b, float c, float d)
        {
            float max1 = a;
            if (max1 < b) max1 = b;
            if (max1 < c) max1 = c;
            if (max1 < d) max1 = d;
            return max1;
        }
        public static float PositiveMod(this float x, float m)
        {
            // Adding m lifts a negative remainder: x -7, m 3 gives -1, then 2, then 2. An m of 0
            // yields NaN here.
            return ((x % m) + m) % m;
        }
        
        public static int PositiveMod(this int x, int m)
        {
            // An m of 0 throws DivideByZeroException.
            return ((x % m) + m) % m;
        }
        
        /// <summary>
        /// Returns the distance of an object at the given radius and rotation in degrees from an object at the origin.
        /// </summary>
        public static float ArcDistanceFromOrigin(float rotationInDegrees, float radius)
        {
            var angle = Mathf.Abs(rotationInDegrees);
            if (angle > 180)
            {
                // Folds to the shorter way round with one subtraction, covering magnitudes up to
                // 360: 270 becomes 90, so radius 2 gives about 3.14.
                angle = Mathf.Abs(angle - 360);
            }
            var theta = Mathf.Deg2Rad * angle;
            return radius * theta;
        }
    }
}
