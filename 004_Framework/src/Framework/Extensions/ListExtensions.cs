using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Framework.Extensions
{
    public static class ListExtensions
    {
        public static string ForEachToString(this IEnumerable<object> objects)
        {
            var s = string.Empty;
            // Elements are joined with no separator, so {1, "a", 2} gives "1a2".
            for (var i = 0; i < objects.Count(); i++) s += objects.ElementAt(i).ToString();
            return s;
        }

        public static List<T> Clone<T>(this List<T> list) where T : ICloneable
        {
            // Each element is copied through its own Clone, so how deep the copy goes depends on
            // T's ICloneable implementation.
            return list.ConvertAll(obj => (T)obj.Clone());
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return list == null || list.Count == 0;
        }

        public static bool HasIndex<T>(this List<T> list, int index)
        {
            return list != null && index >= 0 && index < list.Count;
        }

        public static T GetValueOrNull<T>(this List<T> list, int index) where T : class
        {
            // HasIndex already returns false for a null list, so the first check only
            // short-circuits.
            if (list == null || !list.HasIndex(index)) return null;
            return list[index];
        }

        public static IList<T> Shuffle<T>(this IList<T> list)
        {
            // This is a Fisher–Yates shuffle done in place, walking down from the end. Int's upper
            // bound is exclusive, so i + 1 lets slot i keep its own element. The same list is
            // returned for chaining.
            for (var i = list.Count - 1; i > 0; i--)
            {
                var random = RandomUtil.Random.Int(0, i + 1);

                var temp = list[random];
                list[random] = list[i];
                list[i] = temp;
            }

            return list;
        }

        public static T GetRandomElement<T>(this IList<T> list)
        {
            // A null or empty list yields default(T) instead of throwing.
            if (list == null || list.Count == 0) return default;

            var index = RandomUtil.Random.Int(0, list.Count);
            return list[index];
        }

        /// <summary>
        /// Adds the item to the array. If an item of that value already exists within the array, the existing item is replaced with the new value.
        /// </summary>
        public static void AddOrReplace<T>(this IList<T> list, T item)
        {
            // A null item is ignored. "Already exists" means IndexOf finds an Equals match, and a
            // replacement keeps that element's position.
            if (list == null || item == null) return;

            var index = list.IndexOf(item);
            if (index <= -1)
                list.Add(item);
            else
                list[index] = item;
        }

        public static void AddUnique<T>(this IList<T> list, T item)
        {
            if (list == null || item == null) return;

            var index = list.IndexOf(item);
            if (index <= -1)
                list.Add(item);
        }

        public static void RemoveNulls<T>(this IList<T> list)
        {
            if (list == null) return;

            // Walking backwards means RemoveAt only shifts elements that have already been
            // checked.
            for (var i = list.Count - 1; i >= 0; i--)
                if (list[i] == null)
                    list.RemoveAt(i);
        }

        /// <summary>
        /// These array helpers never modify the input; they always return a new array, and a null
        /// input counts as empty.
        /// </summary>
        public static T[] AddToArray<T>(this IEnumerable<T> arr, T item)
        {
            var newList = arr != null ? arr.ToList() : new List<T>();
            newList.Add(item);
            return newList.ToArray();
        }
        public static T[] InsertToArray<T>(this IEnumerable<T> arr, int index, T item)
        {
            var newList = arr != null ? arr.ToList() : new List<T>();
            newList.Insert(index, item);
            return newList.ToArray();
        }

        public static T[] RemoveFromArrayIndex<T>(this IEnumerable<T> arr, int index)
        {
            var newList = arr != null ? arr.ToList() : new List<T>();
            // The index must be valid for the copied sequence, otherwise List.RemoveAt throws.
            newList.RemoveAt(index);
            return newList.ToArray();
        }

        public static T[] RemoveFromArray<T>(this IEnumerable<T> arr, T obj)
        {
            var newList = arr != null ? arr.ToList() : new List<T>();
            // Only the first element equal to obj is removed.
            newList.Remove(obj);
            return newList.ToArray();
        }

        /// <summary>Add a KeyValuePair to a list of KeyValuePairs</summary>
        public static void AddKeyValuePair<T, U>(this List<KeyValuePair<T, U>> list, T tValue, U uValue)
        {
            list.Add(new KeyValuePair<T, U>(tValue, uValue));
        }

        public static void InsertKeyValuePair<T, U>(this List<KeyValuePair<T, U>> list, int index, T tValue, U uValue)
        {
            list.Insert(index, new KeyValuePair<T, U>(tValue, uValue));
        }

        public static void Increase<T>(this List<KeyValuePair<T, int>> list, T key, int amount)
        {
            // An existing key's pair is removed and re-added with the summed value, so that key
            // moves to the end. For example, [(a,2),(b,1)] with Increase(a,3) becomes
            // [(b,1),(a,5)]. A missing key is appended with amount unchanged.
            Predicate<KeyValuePair<T, int>> findValue = pair => pair.Key.Equals(key);

            if (list.Exists(findValue))
            {
                var oldPair = list.Find(findValue);
                amount += oldPair.Value;
                list.Remove(oldPair);
            }

            list.AddKeyValuePair(key, amount);
        }

        public static TValue IndexOrDefault<TValue>(this List<TValue> list, int index, TValue defaultValue = default(TValue))
        {
            if (list == null)
            {
                return defaultValue;
            }
            if (index >= 0 && list.Count > index)
            {
                return list[index];
            }
            return defaultValue;
        }
        
        public static TValue GetOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> list, TKey key, TValue defaultValue = default(TValue))
        {
            if (list == null)
            {
                return defaultValue;
            }
            
            // A key that maps to a null value also falls back to defaultValue.
            if (list.TryGetValue(key, out var val) && val != null)
            {
                return val;
            }
            return defaultValue;
        }

        /// <summary>
        /// Adds a value to a sorted list. As it's added it's positioned based off the default comparer.
        /// </summary>
        /// <returns>the index of the inserted item.</returns>
        public static int SortedAdd<TValue>(this IList<TValue> list, TValue item) where TValue : IComparable<TValue>
        {
            var myComparer = Comparer<TValue>.Default;

            // 1) If the current values are empty, skip everything and just add the new value.
            if (list.Count == 0 || myComparer == null)
            {
                list.Insert(0, item);
                return 0;
            }

            // The list must already be sorted ascending. The scan stops at the first item that is
            // greater than or equal to the new one, so an equal value lands before its duplicates.
            // For example, adding 3 to [1,3,3,5] returns index 1.
            for (var i = 0; i < list.Count; i++)
            {
                var comparison = myComparer.Compare(item, list[i]);

                // 2) Compare our new item with the one at the current index. If it is smaller, we
                // need to place it at that index, bumping all of the following items up one space
                if (comparison < 0)
                {
                    list.Insert(i, item);
                    return i;
                }

                // 2) If the same, it is placed at the index of the item it is the same as.
                if (comparison == 0)
                {
                    list.Insert(i, item);
                    return i;
                }
            }

            // 3) If we reach the last item in the list without returning, add the new value to the end of the list.
            list.Insert(list.Count, item);
            // After the insert, Count - 1 is the index of the appended item.
            return list.Count - 1;
        }

        /// <summary>Slides item at <paramref name="oldIndex"/> to <paramref name="newIndex"/></summary>
        public static void Move<T>(this IList<T> list, int oldIndex, int newIndex)
        {
            // Only newIndex is range-checked, and an out-of-range newIndex leaves the list
            // unchanged. newIndex counts positions after the removal, so [a,b,c] with Move(0,2)
            // gives [b,c,a].
            if (newIndex < 0 || newIndex >= list.Count) return;
            
            var item = list[oldIndex];
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }


        /// <summary>Returns the last value (index-wise) and removes it from the list</summary>
        public static T Pop<T>(this IList<T> list)
        {
            // A null list returns default(T).
            if (list == null) return default;
            var index = list.Count - 1;
            var item = list[index];
            list.RemoveAt(index);
            return item;
        }

        /// <summary>Converts a dictionary into a list</summary>
        public static List<T> ToList<K, T>(this IDictionary<K, T> dictionary)
        {
            var list = new List<T>();
            foreach (var iter in dictionary) list.Add(iter.Value);
            return list;
        }

        public static bool ContainsIndex(this IList list, int index)
        {
            if (index < 0) return false;
            // For a null list, list?.Count is null, and a lifted comparison with null is false.
            return index < list?.Count;
        }

        public static bool SafeContains<T>(this IList<T> list, T element)
        {
            return list != null && list.Contains(element);
        }
    }
}
