using Framework.Display;
using UnityEngine;

namespace Framework.Extensions
{
    /// <summary>
    /// Extends Transform functionality from getting and setting values by simple extensions.
    /// </summary>
    public static class TransformExtension
    {
        /// <summary>
        /// Returns the transform.localPosition.z value.
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetZ(this Transform transform)
        {
            // The getters and setters below use localPosition, meaning relative to the parent.
            return transform.localPosition.z;
        }

        /// <summary>
        /// Set the z component of transform
        /// </summary>
        /// <param name="transform">A transform component.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="additive">Adds the value to actual position.</param>
        public static void SetZ(this Transform transform, float value, bool additive = false)
        {
            // Vector3 is a struct, so pos is a copy. The change takes effect only when it is
            // assigned back.
            var pos = transform.localPosition;
            if (additive)
            {
                // With additive, value is an offset. SetZ(2, true) at z = 5 gives z = 7.
                value += pos.z;
            }

            pos.z = value;
            transform.localPosition = pos;
        }

        /// <summary>
        /// Get the transform.position.z of an object in world space.
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetWorldZ(this Transform transform)
        {
            return transform.position.z;
        }

        /// <summary>
        /// Set the z component of transform in world space coordinates.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetWorldZ(this Transform transform, float value, bool additive = false)
        {
            // This goes through world space. Under a rotated or scaled parent, other local
            // components can change as well.
            var pos = transform.position;
            if (additive)
            {
                value += pos.z;
            }

            pos.z = value;
            transform.position = pos;
        }

        /// <summary>
        /// Get the x component of transform
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetX(this Transform transform)
        {
            return transform.localPosition.x;
        }

        /// <summary>
        /// Set the x component of transform
        /// </summary>
        /// <param name="transform">A transform component.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="additive">Adds the value to actual position.</param>
        public static void SetX(this Transform transform, float value, bool additive = false)
        {
            var pos = transform.localPosition;
            if (additive)
            {
                value += pos.x;
            }

            pos.x = value;
            transform.localPosition = pos;
        }

        /// <summary>
        /// Get the transform.position.x of an object in world space.
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetWorldX(this Transform transform)
        {
            return transform.position.x;
        }

        /// <summary>
        /// Set the x component of transform in world space coordinates.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetWorldX(this Transform transform, float value, bool additive = false)
        {
            var pos = transform.position;
            if (additive)
            {
                value += pos.x;
            }

            pos.x = value;
            transform.position = pos;
        }

        /// <summary>
        /// Get the y component of transform
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetY(this Transform transform)
        {
            return transform.localPosition.y;
        }

        /// <summary>
        /// Set the y component of transform
        /// </summary>
        /// <param name="transform">A transform component.</param>
        /// <param name="value">The value to set.</param>
        /// <param name="additive">Adds the value to actual position.</param>
        public static void SetY(this Transform transform, float value, bool additive = false)
        {
            var pos = transform.localPosition;
            if (additive)
            {
                value += pos.y;
            }

            pos.y = value;
            transform.localPosition = pos;
        }

        
        /// <summary>
        /// Get the transform.position.y of an object in world space.
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetWorldY(this Transform transform)
        {
            return transform.position.y;
        }

        /// <summary>
        /// Set the y component of transform in world space coordinates.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetWorldY(this Transform transform, float value, bool additive = false)
        {
            var pos = transform.position;
            if (additive)
            {
                value += pos.y;
            }

            pos.y = value;
            transform.position = pos;
        }

        /// <summary>
        /// Get transform.localEulerAngles vector
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static Vector3 GetRotation(this Transform transform)
        {
            // Unity returns these angles normalized to the 0..360 range.
            return transform.localEulerAngles;
        }
        /// <summary>
        /// Same value as GetRotationZ.
        /// </summary>
        public static float GetRotation2D(this Transform transform)
        {
            return transform.localEulerAngles.z;
        }
        public static float GetRotationX(this Transform transform)
        {
            return transform.localEulerAngles.x;
        }
        public static float GetRotationY(this Transform transform)
        {
            return transform.localEulerAngles.y;
        }
        public static float GetRotationZ(this Transform transform)
        {
            return transform.localEulerAngles.z;
        }

        /// <summary>
        /// Set the eulerAngleX component of a transform.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetRotationX(this Transform transform, float value, bool additive = false)
        {
            var rotation = transform.localEulerAngles;
            if (additive)
            {
                value += rotation.x;
            }

            rotation.x = value;
            if (rotation.y >= 180.0f && rotation.z >= 180.0f) // X past 90 reads back as (180 - x, y + 180, z + 180)
            {
                // This folds the y and z values from the read back into the 0..180 range. For
                // example, y = 200 gives (560) % 180 = 20.
                rotation.y = (transform.localEulerAngles.y+360.0f) % 180.0f;
                rotation.z = (transform.localEulerAngles.z+360.0f) % 180.0f;
            }

            transform.localEulerAngles = rotation;
        }

        /// <summary>
        /// Set the eulerAngleY component of a transform.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetRotationY(this Transform transform, float value, bool additive = false)
        {
            var rotation = transform.localEulerAngles;
            if (additive)
            {
                // Additive sums are not wrapped here. Unity normalizes them when they are read
                // back.
                value += rotation.y;
            }

            rotation.y = value;
            transform.localEulerAngles = rotation;
        }

        /// <summary>
        /// Set the eulerAngleZ component of a transform.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetRotationZ(this Transform transform, float value, bool additive = false)
        {
            var rotation = transform.localEulerAngles;
            if (additive)
            {
                value += rotation.z;
            }

            rotation.z = value;
            transform.localEulerAngles = rotation;
        }

        /// <summary>
        /// Set the world eulerAngleZ component of a transform.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetRotationWorldZ(this Transform transform, float value, bool additive = false)
        {
            // Uses eulerAngles, so value is the rotation in world space, not relative to the
            // parent.
            var rotation = transform.eulerAngles;
            if (additive)
            {
                value += rotation.z;
            }

            rotation.z = value;
            transform.eulerAngles = rotation;
        }

        /// <summary>
        /// Set the rotation of a transform along the z Axis. (Alias of SetRotationZ).
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="additive"></param>
        public static void SetRotation2D(this Transform transform, float value, bool additive = false)
        {
            transform.SetRotationZ(value, additive);
        }

        /// <summary>
        /// Set the position of a transform component in 2D space.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static void SetPosition2D(this Transform transform, float x, float y)
        {
            var pos = transform.localPosition;
            pos.x = x;
            pos.y = y;
            transform.localPosition = pos;
        }

        /// <summary>
        /// Sets the position and rotation of a transform component in 2D space
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="rotation"></param>
        public static void SetPositionAndRotation2D(this Transform transform, float x, float y, float rotation)
        {
            transform.SetPosition2D(x, y);
            // Rotation is set absolutely, never added.
            transform.SetRotationZ(rotation);
        }

        /// <summary>
        /// Gets the transform.localscale.x.
        /// </summary>
        public static float GetScale(this Transform transform)
        {
            return transform.localScale.x;
        }

        /// <summary>
        /// Set the localscale of an object on axis X,Y and Z.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        /// <param name="multiply"></param>
        public static void SetScale(this Transform transform, float value, bool multiply = false)
        {
            // One uniform value is applied to all three axes.
            var scale = transform.localScale;

            if (multiply)
            {
                // Multiply uses only the x scale. For scale (2, 3, 1), SetScale(2, true) gives (4,
                // 4, 4).
                value *= scale.x;
            }

            scale.x = scale.y = scale.z = value;
            transform.localScale = scale;
        }

        /// <summary>
        /// Gets the transform.localscale.x.
        /// </summary>
        public static float GetScaleX(this Transform transform)
        {
            return transform.localScale.x;
        }

        /// <summary>
        /// Sets the transform localscale.x value.
        /// </summary>
        public static void SetScaleX(this Transform transform, float value, bool multiply = false)
        {
            var scale = transform.localScale;

            if (multiply)
            {
                value *= scale.x;
            }

            scale.x = value;
            transform.localScale = scale;
        }

        /// <summary>
        /// Gets the transform.localscale.y.
        /// </summary>
        public static float GetScaleY(this Transform transform)
        {
            return transform.localScale.y;
        }

        /// <summary>
        /// Sets the transform localscale.y value.
        /// </summary>
        public static void SetScaleY(this Transform transform, float value, bool multiply = false)
        {
            var scale = transform.localScale;

            if (multiply)
            {
                value *= scale.y;
            }

            scale.y = value;
            transform.localScale = scale;
        }

        /// <summary>
        /// Gets the transform.localscale.z.
        /// </summary>
        public static float GetScaleZ(this Transform transform)
        {
            return transform.localScale.z;
        }

        /// <summary>
        /// Sets the transform localscale.z value.
        /// </summary>
        public static void SetScaleZ(this Transform transform, float value, bool multiply = false)
        {
            var scale = transform.localScale;

            if (multiply)
            {
                value *= scale.z;
            }

            scale.z = value;
            transform.localScale = scale;
        }

        /// <summary>
        /// Gets the width of an object in world space.
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static float GetWidth(this Transform transform)
        {
            // GetBounds is in the object's own local space, so only this transform's x scale is
            // applied. Parent scales are not included. For example, bounds 2 at scale 3 gives 6.
            return transform.GetBounds().width*transform.GetScaleX();
        }

        /// <summary>
        /// Sets the width of an object in world space.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        public static void SetWidth(this Transform transform, float value, bool additive = false)
        {
            // Bounds width is unscaled, so the needed x scale is value / width. For example, width
            // 4 and value 10 give scale 2.5.
            var width = transform.GetBounds().width;
            
            if (additive)
            {
                // Additive adds to the unscaled width. With width 4, SetWidth(2, true) gives scale
                // 1.5.
                value += width;
            }
            
            // no need to complexify things...
            if (Mathf.Abs(width)<0.001f)
            {
                // An almost zero width would make the division explode, so the scale is set to 0
                // instead.
                transform.SetScaleX(0);
                return;
            }

            transform.SetScaleX(value/width);
        }

        /// <summary>
        /// Gets the height of an object in world space.
        /// </summary>
        public static float GetHeight(this Transform transform)
        {
            return transform.GetBounds().height*transform.GetScaleY();
        }

        /// <summary>
        /// Sets the height of an object in world space.
        /// </summary>
        /// <param name="transform"></param>
        /// <param name="value"></param>
        public static void SetHeight(this Transform transform, float value, bool additive = false)
        {
            // Same rule as SetWidth, applied to height and the y scale.
            var height = transform.GetBounds().height;

            if (additive)
            {
                value += height;
            }

            // no need to complexify things...
            if (Mathf.Abs(height) < 0.001f)
            {
                transform.SetScaleY(0);
                return;
            }

            transform.SetScaleY(value / height);
        }

        /// <summary>
        /// Gets the bounds of an object including children, in the given coordinate space.
        /// </summary>
        public static Rect GetBounds(this Transform transform, Transform targetCoordinateSpace = null)
        {
            // A null or destroyed target fails Unity's bool check, so the transform itself is
            // used.
            targetCoordinateSpace = targetCoordinateSpace ? targetCoordinateSpace : transform; // defaults to local space

            Rect rect = new Rect();

            // The first match wins, in this order: BoundsOverride, RectTransform, SpriteRenderer,
            // any Renderer. With none of them, rect stays zero-sized and only children can
            // contribute.
            if (transform.gameObject.GetComponent<BoundsOverride>())
            {
                rect = transform.gameObject.GetComponent<BoundsOverride>().rect;
            }
            else if (transform.gameObject.GetComponent<RectTransform>())
            {
                rect = transform.gameObject.GetComponent<RectTransform>().rect;
            }
            else if (transform.gameObject.GetComponent<SpriteRenderer>())
            {
                var spriteRenderer = transform.gameObject.GetComponent<SpriteRenderer>();

                if (spriteRenderer.sprite)
                {
                    var sprite = spriteRenderer.sprite;
                    // Sprite size in units is pixels / pixelsPerUnit. For example, 200 px at 100
                    // ppu is 2 units.
                    var width = sprite.textureRect.width / sprite.pixelsPerUnit;
                    var height = sprite.textureRect.height / sprite.pixelsPerUnit;

                    // Offsetting by the pivot places the pivot at the local origin.
                    rect = new Rect(-sprite.pivot.x/sprite.pixelsPerUnit,-sprite.pivot.y/sprite.pixelsPerUnit, width, height);
                }
            }
            else if (transform.gameObject.GetComponent<Renderer>())
            {
                // Renderer.bounds is an axis-aligned box in world space. It is made relative to
                // the position and divided by lossyScale to get local units.
                Bounds bounds = transform.gameObject.GetComponent<Renderer>().bounds;

                rect = new Rect(bounds.min.x - transform.position.x, bounds.min.y - transform.position.y, bounds.max.x - bounds.min.x, bounds.max.y - bounds.min.y);

                rect.x /= transform.lossyScale.x;
                rect.width /= transform.lossyScale.x;
                rect.y /= transform.lossyScale.y;
                rect.height /= transform.lossyScale.y;
            }

            Rect localRect = transform.LocalToLocal(targetCoordinateSpace, rect);
            // A zero-size own rect is not merged, so it cannot stretch the result toward the
            // origin.
            bool valueGiven = localRect.width > 0 && localRect.height > 0; // did our rect get anything?

            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);

                // Only activeSelf is checked, so an inactive child and its whole subtree are
                // skipped.
                if (child.gameObject.activeSelf)
                {
                    // Passing targetCoordinateSpace keeps every child rect in the same space
                    // before they are combined.
                    Rect childRect = child.GetBounds(targetCoordinateSpace);

                    if (childRect.width > 0 && childRect.height > 0) // does our child have an actual value?
                    {
                        localRect = valueGiven ? localRect.Union(childRect) : childRect;
                        valueGiven = true;
                    }
                }
            }

            return localRect;
        }

        /// <summary>
        /// Scale and translate a transform to fit within a size.
        /// Use this to fit arbitrary graphics within known sizes
        /// i.E. make FitWithinSizes(200,200) fit an object of arbitrary size to 200 width and height.
        /// </summary>
        public static void FitWithinSizes(this Transform from, float width, float height)
        {
            // The bounds are unscaled local bounds, so factor becomes the absolute scale.
            var bounds = from.GetBounds();

            float wFactor = width / bounds.width;
            float hFactor = height / bounds.height;
            // The smaller factor keeps the aspect ratio. For example, 400x100 into 200x200 gives
            // factors 0.5 and 2, and 0.5 is used.
            float factor = Mathf.Min(wFactor, hFactor);

            from.localScale = new Vector3(factor, factor, factor);
            // This moves the bounds centre onto the parent's origin. Assigning a Vector2 sets the
            // local z to 0.
            from.localPosition = new Vector2(-factor * bounds.center.x, -factor * bounds.center.y);
        }

        /// <summary>
        /// Converts rectangle between two local spaces
        /// </summary>
        public static Rect LocalToLocal(this Transform from, Transform to, Rect rect)
        {
            if (from == to)
            {
                // Between identical spaces the rect is returned unchanged.
                return rect;
            }

            // Maps points from the local space of from, through world space, into the local space
            // of to.
            var m = to.worldToLocalMatrix*from.localToWorldMatrix;

            // All four corners are transformed and their min and max taken. Under rotation the
            // result is the enclosing axis-aligned box, which can be larger than the rect.
            Vector2 bottomLeft = m.MultiplyPoint(new Vector2(rect.xMin, rect.yMin));
            Vector2 bottomRight = m.MultiplyPoint(new Vector2(rect.xMax, rect.yMin));
            Vector2 topLeft = m.MultiplyPoint(new Vector2(rect.xMin, rect.yMax));
            Vector2 topRight = m.MultiplyPoint(new Vector2(rect.xMax, rect.yMax));

            return new Rect {
                xMin = Mathf.Min(bottomLeft.x, bottomRight.x, topLeft.x, topRight.x),
                yMin = Mathf.Min(bottomLeft.y, bottomRight.y, topLeft.y, topRight.y),
                xMax = Mathf.Max(bottomLeft.x, bottomRight.x, topLeft.x, topRight.x),
                yMax = Mathf.Max(bottomLeft.y, bottomRight.y, topLeft.y, topRight.y)
            };
        }

        /// <summary>
        /// Destroy all children of a transform.
        /// </summary>
        /// <param name="transform"></param>
        public static Transform Clear(this Transform transform)
        {
            // Object.Destroy is deferred to the end of the frame, so the children are still
            // present while this loop enumerates them.
            foreach (Transform child in transform)
            {
                Object.Destroy(child.gameObject);
            }

            return transform;
        }

        /// <summary>
        /// Destroy immediate all children of a transform.
        /// </summary>
        /// <param name="transform"></param>
        public static Transform ClearImmediate(this Transform transform)
        {
            // DestroyImmediate removes a child at once, so the loop runs backwards to keep the
            // remaining indices valid.
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.DestroyImmediate(transform.GetChild(i).gameObject);
            }

            return transform;
        }
    }
}
