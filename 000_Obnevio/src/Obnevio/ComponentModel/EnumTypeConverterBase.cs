/*
 * Turns enum values into display names, and display names back into values, wherever a
 * TypeConverter is used. ConvertTo finds the field named by the value and returns its display
 * name. ConvertFrom scans the enum's public static fields for a matching display name. Anything
 * neither of them handles falls through to EnumConverter, and the lookups run on the Type a
 * derived class supplies.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Obnevio.ComponentModel
{
    /// <summary>
    /// Converts the members of an enum to and from the display names their
    /// <see cref="DisplayNameAttribute"/>s give (the member name where there is none).
    /// </summary>
    public abstract class EnumTypeConverterBase<T> : EnumConverter
    {
        protected EnumTypeConverterBase()
            : base(typeof(T))
        {
        }

        protected abstract Type Type { get; }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && this.Type.IsInstanceOfType(value))
            {
                // Enum.GetName gives null for a value that is not a single named member, such as a
                // combination of flags. No field is then found, and the base conversion runs.
                FieldInfo field = this.Type.GetField(Enum.GetName(this.Type, value) ?? string.Empty);
                if (field != null)
                    return DisplayName(field);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                foreach (FieldInfo field in this.Type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // The comparison ignores case under the current culture, and the first field
                    // whose display name matches wins.
                    if (string.Equals(DisplayName(field), text, StringComparison.CurrentCultureIgnoreCase))
                        return field.GetValue(null);
                }
            }
            return base.ConvertFrom(context, culture, value);
        }

        private static string DisplayName(FieldInfo field)
        {
            DisplayNameAttribute attribute = (DisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(DisplayNameAttribute));
            // An attribute with an empty name counts as absent.
            return attribute != null && !string.IsNullOrEmpty(attribute.DisplayName) ? attribute.DisplayName : field.Name;
        }
    }
}
