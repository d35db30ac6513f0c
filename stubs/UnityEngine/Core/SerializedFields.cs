// Stand-in for the Unity engine: the serializer's part that the game sees — serialized fields ([Serializable] classes,
// lists and arrays never left null) and Instantiate's deep copy of a hierarchy with references inside it remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        /// <summary>
        /// Unity's serializer stops nesting at a depth of 10; this stub stops after 7.
        /// </summary>
        private const int MaxDepth = 7;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            if (_fields.TryGetValue(type, out var list)) return list;
            var result = new List<FieldInfo>();
            // A [SerializeReference] field of interface or abstract type fails IsSerializable and
            // is dropped here; Unity serializes such fields polymorphically.
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true)) && IsSerializable(f.FieldType))
                        result.Add(f);
            return _fields[type] = result.ToArray();
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            // A list or array of lists or arrays passes here; Unity does not serialize a container
            // nested directly in another.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        private static bool IsPlainClass(Type t) => !t.IsValueType && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray
            && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));

        // After construction: [Serializable] class fields, lists and arrays get empty values, as Unity's serializer leaves them.
        internal static void FillSerializableFields(object target, int depth = 0)
        {
            if (depth > MaxDepth) return;
            foreach (var f in Of(target.GetType()))
            {
                var ft = f.FieldType;
                var value = f.GetValue(target);
                // A null [SerializeReference] field of a class type is filled here too; Unity
                // leaves such fields null.
                if (value == null)
                {
                    if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (IsPlainClass(ft)) value = Activator.CreateInstance(ft, true);
                    else continue;
                    f.SetValue(target, value);
                }
                if (IsPlainClass(ft) && !f.IsDefined(typeof(SerializeReference), true)) FillSerializableFields(value, depth + 1);
            }
        }

        // Copies a serialized value; references to objects inside the copied hierarchy are remapped.
        internal static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out var mapped) ? mapped : uo;
            var t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (depth > MaxDepth) return null;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), t.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var item in list) copy.Add(CopyValue(item, t.GetGenericArguments()[0], map, depth + 1));
                return copy;
            }
            if (!IsSerializable(t)) return null;
            // Each occurrence gets its own copy, [SerializeReference] fields included; Unity keeps
            // an object shared by several such fields shared in the copy.
            var result = Activator.CreateInstance(t, true);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in Of(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map, depth));
        }
    }

    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go: return CloneHierarchy(go, parent, worldPositionStays);
                case Component c:
                    var copyGo = CloneHierarchy(c.gameObject, parent, worldPositionStays);
                    return copyGo._components[c.gameObject._components.IndexOf(c)];
                default:
                    var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                    SerializedFields.CopyFields(original, copy, new Dictionary<Object, Object>());
                    copy.name = original.name + "(Clone)";
                    if (copy is ScriptableObject) { Lifecycle.Call(copy, "Awake"); Lifecycle.Call(copy, "OnEnable"); }
                    return copy;
            }
        }

        private static GameObject CloneHierarchy(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<Object, Object>();
            var copy = CreateCopies(original, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Transform || !(pair.Key is Component)) continue;
                SerializedFields.CopyFields(pair.Key, pair.Value, map);
                if (pair.Key is Behaviour b) ((Behaviour)pair.Value).SetEnabledSilently(b.enabled);
            }
            copy.name = original.name + "(Clone)";
            var t = copy.transform;
            CopyLocal(original.transform, t);
            if (parent != null)
            {
                if (worldPositionStays) { var p = t.position; var r = t.rotation; t.SetParentQuiet(parent); t.position = p; t.rotation = r; }
                else t.SetParentQuiet(parent);
            }
            if (copy.activeInHierarchy) Lifecycle.HierarchyActiveChanged(copy, true);
            return copy;
        }

        private static void CopyLocal(Transform from, Transform to)
        {
            if (to is RectTransform rt && from is RectTransform o)
            {
                rt.anchorMin = o.anchorMin; rt.anchorMax = o.anchorMax; rt.pivot = o.pivot;
                rt.sizeDelta = o.sizeDelta; rt.anchoredPosition3D = o.anchoredPosition3D;
            }
            else to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
        }

        private static GameObject CreateCopies(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform.GetType(), original.activeSelf)
            {
                layer = original.layer, tag = original.tag
            };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var c in original._components.Skip(1))
            {
                var cc = copy.AttachComponent(c.GetType(), false);
                map[c] = cc;
            }
            foreach (Transform child in original.transform.Children.ToList())
            {
                var childCopy = CreateCopies(child.gameObject, map);
                var ct = childCopy.transform;
                ct.SetParentQuiet(copy.transform);
                CopyLocal(child, ct);
            }
            return copy;
        }
    }
}
