// Stand-in for the Unity engine: the message methods (Awake, OnEnable, Start, OnDisable, OnDestroy ...) called by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, bool), MethodInfo> _methods = new Dictionary<(Type, string, bool), MethodInfo>();
        // Messages that take an argument; the frame messages take none.
        private static readonly HashSet<string> _withArgument = new HashSet<string> { "OnApplicationFocus", "OnApplicationPause" };

        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            if (_methods.TryGetValue((type, name, withArgument), out var m)) return m;
            int most = withArgument ? 1 : 0;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= most).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return _methods[(type, name, withArgument)] = m;
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name, false) != null;

        internal static object Call(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name, arg != null || _withArgument.Contains(name));
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) { Awake(mb); if (mb.enabled) Enable(mb); }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (mb._awoken) return;
            mb._awoken = true;
            Engine.AddBehaviour(mb);
            Call(mb, "Awake");
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb._onEnabled || mb._destroyed) return;
            mb._onEnabled = true;
            Call(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb._onEnabled) return;
            mb._onEnabled = false;
            Call(mb, "OnDisable");
        }

        // Awake/OnEnable down a hierarchy that became active (or was created active), OnDisable on one that became inactive.
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            var objects = new List<GameObject>();
            Collect(go, objects);
            if (active)
            {
                foreach (var g in objects)
                    foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                    {
                        if (!g.activeInHierarchy || mb._destroyed) continue;
                        Awake(mb);
                        if (mb.enabled) Enable(mb);
                    }
            }
            else
            {
                foreach (var g in objects)
                    foreach (var mb in g._components.OfType<MonoBehaviour>().ToList())
                    {
                        mb.StopAllCoroutines();
                        Disable(mb);
                    }
            }
        }

        private static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.transform.Children.ToList())
                if (child.gameObject.activeSelf) Collect(child.gameObject, into);
        }

        internal static void ComponentRemoved(Component c)
        {
            if (!(c is MonoBehaviour mb)) return;
            mb.StopAllCoroutines();
            Disable(mb);
            if (mb._awoken) Call(mb, "OnDestroy");
            Engine.RemoveBehaviour(mb);
        }

        internal static void GameObjectDestroyed(GameObject go)
        {
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToList())
            {
                mb.StopAllCoroutines();
                Disable(mb);
            }
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToList())
            {
                if (mb._awoken) Call(mb, "OnDestroy");
                Engine.RemoveBehaviour(mb);
            }
        }
    }
}
