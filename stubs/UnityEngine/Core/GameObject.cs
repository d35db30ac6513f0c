// Stand-in for the Unity engine (UnityEngine.GameObject): components, hierarchy activation, lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        private bool _activeSelf = true;
        // An asset (a prefab loaded from a bundle): kept out of the scene's lookups; Instantiate makes scene copies.
        internal bool IsAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Register(this);
            AttachComponent(typeof(Transform), false);
            foreach (var t in components) AddComponent(t);
        }

        // Used by the cloner: a bare object with the given transform type, no lifecycle yet.
        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            _activeSelf = active;
            Engine.Register(this);
            AttachComponent(transformType, false);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in the
        /// Tag Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool CompareTag(string t) => tag == t;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => !_destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (_activeSelf == value || _destroyed) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            if (before != activeInHierarchy) Lifecycle.HierarchyActiveChanged(this, activeInHierarchy);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType) => AttachComponent(componentType, true);

        internal Component AttachComponent(Type type, bool runLifecycle)
        {
            if (type == typeof(Transform) && _components.Count > 0) return transform;
            if (type == typeof(RectTransform) && _components.Count > 0 && transform is Transform old && !(old is RectTransform))
            {
                var rt = (RectTransform)Create(type);
                rt.CopyFrom(old);
                _components[0] = rt;
                old._destroyed = true;
                return rt;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var required in rc.Types)
                    if (required != null && !required.IsAbstract && GetComponent(required) == null) AttachComponent(required, runLifecycle);
            var c = Create(type);
            _components.Add(c);
            if (runLifecycle) Lifecycle.ComponentAdded(c);
            return c;
        }

        private Component Create(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            c.name = name;
            SerializedFields.FillSerializableFields(c);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (!_components.Contains(c)) return;
            Lifecycle.ComponentRemoved(c);
            _components.Remove(c);
            c._destroyed = true;
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            foreach (var child in transform.Children.ToList()) child.gameObject.DestroyNow();
            Lifecycle.GameObjectDestroyed(this);
            foreach (var c in _components) c._destroyed = true;
            transform.DetachFromParent();
            _destroyed = true;
            Engine.Unregister(this);
        }

        internal IEnumerable<Component> Components => _components;

        public T GetComponent<T>() { foreach (var c in _components) if (c is T t && !c._destroyed) return t; return default; }
        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public T[] GetComponents<T>() => _components.Where(c => !c._destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        private IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var child in transform.Children.ToList())
                foreach (var g in child.gameObject.SelfAndDescendants(includeInactive)) yield return g;
        }
        private IEnumerable<GameObject> SelfAndAncestors()
        {
            for (var t = transform; t != null; t = t.parent) yield return t.gameObject;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
            => SelfAndDescendants(includeInactive).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive)
            => SelfAndAncestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in _components.OfType<MonoBehaviour>().ToList()) Lifecycle.Call(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                var root = Engine.Roots().FirstOrDefault(g => g.name == parts[0] && g.activeInHierarchy);
                var found = root == null ? null : parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
                return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
            }
            return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
