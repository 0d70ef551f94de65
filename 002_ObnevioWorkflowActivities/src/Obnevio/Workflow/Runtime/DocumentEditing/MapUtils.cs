using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obnevio.Workflow.Runtime.DocumentEditing
{
    /// <summary>
    /// Extension helpers for turning a delimited option string into a map and reading enum values
    /// out of option maps.
    /// </summary>
    public static class MapUtils
    {
        /// <summary>
        /// Returns the Option Map according to the input parameters.
        /// </summary>
        /// <remarks>
        /// This is in the runtime because the ConvertStringOptionMap method in the designer does not handle nesting char values.
        /// </remarks>
        /// <param name="value">The value.</param>
        /// <param name="keyComparer">The keyComparer.</param>
        /// <param name="itemSplit">The split for each item.</param>
        /// <param name="keyValueSplit">The split for each key value pair.</param>
        /// <returns>A map of string:value.</returns>
        public static Dictionary<string, string> SplitToOptionsMap(this string value, StringComparer keyComparer, char itemSplit = ';', char keyValueSplit = '=')
        {
            // The comparer decides key matching; pass StringComparer.OrdinalIgnoreCase to make
            // "Type" and "type" the same option.
            Dictionary<string, string> optionsMap = new Dictionary<string, string>(keyComparer);
            if (string.IsNullOrEmpty(value))
            {
                return optionsMap;
            }
            // Empty items are dropped, so "a=1;;b=2" yields two entries, and items without the
            // key-value separator are silently ignored.
            string[] items = value.Split(new[] { itemSplit }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in items)
            {
                // Only the first separator splits, so "Text=a=b" gives key "Text" and value "a=b";
                // keys and values are not trimmed, so " a=1" keeps the leading space in its key.
                int split = item.IndexOf(keyValueSplit);
                if (split != -1)
                {
                    string key = item.Substring(0, split);
                    string temp = item.Substring(split + 1);

                    // The indexer means a repeated key keeps its last value rather than throwing.
                    optionsMap[key] = temp;
                }
            }
            return optionsMap;
        }

        /// <summary>
        /// This ifs the IDictionary for an enum value if not found or fails to convert in the target.
        /// </summary>
        /// <typeparam name="TEnum">The type of the enumeration.</typeparam>
        /// <param name="target">The target.</param>
        /// <param name="itemName">The itemName.</param>
        /// <param name="defaultValue">The defaultValue.</param>
        /// <param name="throwIfNotConvertible">Whether or not to throw an exception if the value is not convertible to the enum.</param>
        /// <param name="ignoreCase">Whether or not to ignoreCase to the enum.</param>
        /// <returns>The enum from the IDictionary or the value specified.</returns>
        public static TEnum? GetEnumFromObjectMap<TEnum>(this IDictionary<string, object> target, string itemName, TEnum? defaultValue = default(TEnum?), bool throwIfNotConvertible = false, bool ignoreCase = false) where TEnum : struct
        {
            object obj;
            if (!target.TryGetValue(itemName, out obj))
            {
                return defaultValue;
            }
            // A value already stored as the enum is returned directly, avoiding a string round
            // trip.
            if (obj is TEnum)
            {
                return (TEnum)obj;
            }
            TEnum value;
            // Enum.TryParse also accepts numeric strings, including numbers not defined in the
            // enum, so "99" converts without error.
            if (Enum.TryParse(Convert.ToString(obj, CultureInfo.InvariantCulture), ignoreCase, out value))
            {
                return value;
            }
            if (throwIfNotConvertible)
            {
                throw WER.NewInvalidOperationException();
            }
            return defaultValue;
        }

        /// <summary>
        /// This ifs the IDictionary for an enum value if not found or fails to convert in the target.
        /// </summary>
        /// <typeparam name="TEnum">The type of the enumeration.</typeparam>
        /// <param name="target">The target.</param>
        /// <param name="itemName">The itemName.</param>
        /// <param name="defaultValue">The defaultValue.</param>
        /// <param name="throwIfNotConvertible">Whether or not to throw an exception if the value is not convertible to the enum.</param>
        /// <param name="ignoreCase">Whether or not to ignoreCase to the enum.</param>
        /// <returns>The enum from the IDictionary or the value specified.</returns>
        public static TEnum GetEnumFromObjectMap<TEnum>(this IDictionary<string, string> target, string itemName, TEnum defaultValue, bool throwIfNotConvertible = false, bool ignoreCase = false) where TEnum : struct
        {
            string obj;
            if (!target.TryGetValue(itemName, out obj))
            {
                return defaultValue;
            }
            TEnum value;
            // Convert.ToString on a string returns it as is, so the parse sees the raw option
            // text; with ignoreCase false, "qr" does not match QR and yields the default.
            if (Enum.TryParse(Convert.ToString(obj, CultureInfo.InvariantCulture), ignoreCase, out value))
            {
                return value;
            }
            if (throwIfNotConvertible)
            {
                throw WER.NewInvalidOperationException();
            }
            return defaultValue;
        }
    }
}
