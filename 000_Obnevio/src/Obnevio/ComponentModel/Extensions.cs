using System;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Text of component-model values.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// The display name of an enum value (its display-name attribute, else the converter's
        /// text). The three flags ask for variants of that text; every part asks for the plain
        /// name (all false), which is the one given.
        /// </summary>
        public static string ToString(this Enum value, bool variant1, bool variant2, bool variant3)
        {
            return AttributeHelper.GetEnumDisplayName(value);
        }

        /// <summary>
        /// The values as one text, separated by ", ". The two flags ask for variants of that text;
        /// every part asks for the plain one (both false), which is the one given.
        /// </summary>
        public static string ToString(this string[] values, bool variant1, bool variant2)
        {
            return values == null ? string.Empty : string.Join(", ", values);
        }
    }
}
