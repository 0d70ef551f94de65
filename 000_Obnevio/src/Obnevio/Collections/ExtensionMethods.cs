using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Obnevio.Collections
{
    /// <summary>Helpers on collections and dictionaries.</summary>
    public static class ExtensionMethods
    {
        public static bool HasSameContents<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            return HasSameContents(first, second, true, false);
        }

        public static bool HasSameContents<T>(this IEnumerable<T> first, IEnumerable<T> second, bool useEqualComparer)
        {
            return HasSameContents(first, second, useEqualComparer, false);
        }

        /// <summary>
        /// True when both are null, or hold the same number of items that match pairwise (in any order
        /// when ignoreOrder is set). Items match through Equals when useEqualComparer is set;
        /// otherwise they must be the same instance, except values and strings, which match by value.
        /// </summary>
        public static bool HasSameContents<T>(this IEnumerable<T> first, IEnumerable<T> second, bool useEqualComparer, bool ignoreOrder)
        {
            bool byValue = useEqualComparer || typeof(T).IsValueType || typeof(T) == typeof(string);
            return HasSameContents(first, second, ignoreOrder,
                byValue ? (Func<T, T, bool>)EqualityComparer<T>.Default.Equals : (a, b) => ReferenceEquals(a, b));
        }

        /// <summary>As above, with items matched by the given comparison.</summary>
        public static bool HasSameContents<T>(this IEnumerable<T> first, IEnumerable<T> second, bool ignoreOrder, Func<T, T, bool> itemEquals)
        {
            if (first == null || second == null)
                return first == null && second == null;
            List<T> left = first.ToList();
            List<T> right = second.ToList();
            if (left.Count != right.Count)
                return false;
            if (!ignoreOrder)
            {
                for (int i = 0; i < left.Count; i++)
                {
                    if (!itemEquals(left[i], right[i]))
                        return false;
                }
                return true;
            }
            foreach (T item in left)
            {
                int index = right.FindIndex(other => itemEquals(item, other));
                if (index < 0)
                    return false;
                right.RemoveAt(index);
            }
            return true;
        }

        public static bool IsEmpty<T>(this IEnumerable<T> items)
        {
            return !items.Any();
        }

        public static int GetCount<T>(this IEnumerable<T> items)
        {
            return items.Count();
        }

        /// <summary>The first item, or <paramref name="defaultValue"/> when there is none.</summary>
        public static T GetFirstOrDefault<T>(this IEnumerable<T> items, T defaultValue)
        {
            foreach (T item in items)
                return item;
            return defaultValue;
        }

        /// <summary>True when every value is null or empty (also for no values).</summary>
        public static bool Contains(this IEnumerable<string> values, string value, StringComparison comparison)
        {
            return values.Any(item => string.Equals(item, value, comparison));
        }

        public static bool OnlyHasEmptyValues(this IEnumerable<string> values)
        {
            return values.All(string.IsNullOrEmpty);
        }

        /// <summary>Removes each of the items from the collection (those it does not hold are passed over).</summary>
        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
                collection.Remove(item);
        }

        /// <summary>True when the list holds the same assembly (name, version and key).</summary>
        public static bool IsIn(this AssemblyName assemblyName, IEnumerable<AssemblyName> assemblies)
        {
            return assemblies.Any(other => TypeGetter.IsSameAssembly(assemblyName, other));
        }

        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
        {
            return new ReadOnlyDictionary<TKey, TValue>(dictionary);
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return GetValue(dictionary, key, default(TValue));
        }

        /// <summary>The value of the key, or the default when the dictionary does not hold the key.</summary>
        public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : defaultValue;
        }

        /// <summary>Adds the pairs; a key the dictionary holds already keeps its value (KeepFirst).</summary>
        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IEnumerable<KeyValuePair<TKey, TValue>> pairs, DuplicateKeyResolution resolution)
        {
            foreach (KeyValuePair<TKey, TValue> pair in pairs)
            {
                if (!dictionary.ContainsKey(pair.Key))
                    dictionary.Add(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>What AddRange does with a key the dictionary holds already.</summary>
    public enum DuplicateKeyResolution
    {
        KeepFirst,
    }
}
