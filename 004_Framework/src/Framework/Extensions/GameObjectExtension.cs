/*
 * Null-tolerant GameObject helpers: get-or-add a component, destroy, check for destruction, and
 * change active state only when it differs.
 */
using UnityEngine;

namespace Framework.Extensions
{
    public static class GameObjectExtension
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static void SafeDestroy(this GameObject gameObject)
        {
            if (gameObject != null)
            {
                Object.Destroy(gameObject);
            }
        }

        public static bool IsDestroyed(this GameObject gameObject)
        {
            // Unity's == override makes this true for destroyed objects as well as for null
            // references.
            return gameObject == null;
        }

        public static void SetSafeActive(this GameObject gameObject, bool active)
        {
            // Skipping an unchanged state avoids a redundant SetActive call.
            if (gameObject != null && gameObject.activeSelf != active)
            {
                gameObject.SetActive(active);
            }
        }
    }
}
