using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;

namespace Obnevio
{
    /// <summary>
    /// Reads attributes of types, members and enum values, and the display names they give
    /// (DisplayNameAttribute and its localized subclasses).
    /// </summary>
    public static class AttributeHelper
    {
        /// <summary>
        /// The first T on the target: a member (type, property...) is read directly, an enum value
        /// through its field, any other object through its type. Null when there is none.
        /// </summary>
        public static T GetAttribute<T>(object target) where T : Attribute
        {
            if (target == null)
                return null;
            MemberInfo member = target as MemberInfo;
            if (member != null)
                return GetAttribute<T>(member, true);
            if (target is Enum)
                return GetEnumValueAttribute<T>(target);
            return GetAttribute<T>(target.GetType(), true);
        }

        public static T GetAttribute<T>(MemberInfo member, bool inherit) where T : Attribute
        {
            object[] attributes = member.GetCustomAttributes(typeof(T), inherit);
            return attributes.Length > 0 ? (T)attributes[0] : null;
        }

        /// <summary>The first T on the field of an enum value; null for values that are not a single member.</summary>
        public static T GetEnumValueAttribute<T>(this object enumValue) where T : Attribute
        {
            T[] attributes = GetEnumValueAttributes<T>(enumValue == null ? null : enumValue.GetType(), enumValue);
            return attributes.Length > 0 ? attributes[0] : null;
        }

        public static T[] GetEnumValueAttributes<T>(Type enumType, object enumValue) where T : Attribute
        {
            if (enumValue != null && enumType != null && enumType.IsEnum && Enum.IsDefined(enumType, enumValue))
            {
                FieldInfo field = enumType.GetField(Enum.GetName(enumType, enumValue));
                if (field != null)
                    return (T[])field.GetCustomAttributes(typeof(T), false);
            }
            return new T[0];
        }

        /// <summary>The display name of an enum value; values without one give the enum converter's text.</summary>
        public static string GetEnumDisplayName(this Enum value)
        {
            return value == null ? string.Empty : GetDisplayName(value.GetType(), value);
        }

        /// <summary>As GetEnumDisplayName, with resources read in the invariant culture.</summary>
        public static string GetEnumInvariantDisplayName(Enum value)
        {
            CultureInfo previous = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                return GetEnumDisplayName(value);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }

        public static string GetDisplayName(Type enumType, object enumValue)
        {
            DisplayNameAttribute[] names = GetEnumValueAttributes<DisplayNameAttribute>(enumType, enumValue);
            if (names.Length > 0)
                return names[0].DisplayName;
            if (enumValue == null)
                return string.Empty;
            TypeConverter converter = TypeDescriptor.GetConverter(enumType);
            if (converter != null && converter.CanConvertTo(typeof(string)))
                return converter.ConvertToString(enumValue);
            return enumValue.ToString();
        }

        /// <summary>The display name of a type, or the default when it has none.</summary>
        public static string GetDisplayName(Type type, string defaultName)
        {
            return GetDisplayName((object)type, defaultName);
        }

        public static string GetDisplayName<T>(T value)
        {
            return GetDisplayName((object)value);
        }

        /// <summary>The display name of an enum value, a member or an object's type; its ToString when there is none.</summary>
        public static string GetDisplayName(object value)
        {
            return value == null ? string.Empty : GetDisplayName(value, value.ToString());
        }

        /// <summary>The display name of an enum value, a member or an object's type; the default when there is none.</summary>
        public static string GetDisplayName(object value, string defaultName)
        {
            if (value == null)
                return defaultName;
            Enum enumValue = value as Enum;
            if (enumValue != null)
            {
                DisplayNameAttribute[] names = GetEnumValueAttributes<DisplayNameAttribute>(value.GetType(), value);
                return names.Length > 0 ? names[0].DisplayName : defaultName;
            }
            DisplayNameAttribute attribute = GetAttribute<DisplayNameAttribute>(value);
            return attribute != null ? attribute.DisplayName : defaultName;
        }
    }
}
