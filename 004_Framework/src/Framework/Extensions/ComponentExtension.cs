/*
 * Component shortcuts: get-or-add and destroy act on the owning GameObject, and a parent walk
 * refills a caller's list instead of allocating an array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Extensions
{
    public static class ComponentExtension
    {
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetOrAddComponent<T>();
        }

        public static void SafeDestroy(this Component component)
        {
            if (component != null)
            {
                // Destroys the whole GameObject, not just this component.
                Object.Destroy(component.gameObject);
            }
        }

        public static void GetComponentsInParentsNoGC<T>(this Component component, List<T> results) where T : Component
        {
            results.Clear();
            // Goes from this object up to the root, adding the first T found on each level,
            // inactive objects included.
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                T found = t.GetComponent<T>();
                if (found != null)
                {
                    results.Add(found);
                }
            }
        }
    }
}
