namespace Obnevio.Workflow.BusinessProcess
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Xml;

    /// <summary>
    /// Extensions
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Attempts to obtain a boolean attribute value, returns a default value on failure.
        /// </summary>
        /// <param name="element">The element containing the attribute value being sought.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="defaultValue">The default value to be returned in the absence of the attribute or when parsing fails.</param>
        /// <returns>If the attribute value is present and parsing succeeds, the value parsed from the attribute value; otherwise, the default value.</returns>
        public static bool GetAttributeAsBoolean(this XmlElement element, string attributeName, bool? defaultValue)
        {
            // With a default, missing, empty or unparsable values return it; without one (null),
            // they throw InvalidOperationException.
            try
            {
                bool value = false;
                string attributeValue = element.GetAttribute(attributeName);
                // bool.TryParse accepts "true" and "false" in any letter case, with surrounding
                // whitespace.
                if ((string.IsNullOrEmpty(attributeValue) == false) && bool.TryParse(attributeValue, out value))
                {
                    return value;
                }

                if (defaultValue.HasValue == false)
                {
                    // Thrown inside the try so the catch below rethrows it unchanged when no
                    // default was given.
                    throw new InvalidOperationException();
                }
            }
            catch
            {
                if (defaultValue.HasValue == false)
                {
                    throw;
                }
            }

            return defaultValue.Value;
        }

        /// <summary>
        /// Attempts to obtain a Int32 attribute value, returns a default value on failure.
        /// </summary>
        /// <param name="element">The element containing the attribute value being sought.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="defaultValue">The default value to be returned in the absence of the attribute or when parsing fails.</param>
        /// <returns>If the attribute value is present and parsing succeeds, the value parsed from the attribute value; otherwise, the default value.</returns>
        public static int GetAttributeAsInt32(this XmlElement element, string attributeName, int? defaultValue)
        {
            try
            {
                int value;
                string attributeValue = element.GetAttribute(attributeName);
                // NumberStyles.Any also accepts thousands separators, currency symbol, exponent
                // and parentheses, e.g. "(1,234)" parses as -1234.
                if ((string.IsNullOrEmpty(attributeValue) == false) && int.TryParse(attributeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }

                if (defaultValue.HasValue == false)
                {
                    throw new InvalidOperationException();
                }
            }
            catch
            {
                if (defaultValue.HasValue == false)
                {
                    throw;
                }
            }

            return defaultValue.Value;
        }

        /// <summary>
        /// Attempts to obtain a Int64 attribute value, returns a default value on failure.
        /// </summary>
        /// <param name="element">The element containing the attribute value being sought.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="defaultValue">The default value to be returned in the absence of the attribute or when parsing fails.</param>
        /// <returns>If the attribute value is present and parsing succeeds, the value parsed from the attribute value; otherwise, the default value.</returns>
        public static long GetAttributeAsInt64(this XmlElement element, string attributeName, long? defaultValue)
        {
            try
            {
                long value;
                string attributeValue = element.GetAttribute(attributeName);
                if ((string.IsNullOrEmpty(attributeValue) == false) && long.TryParse(attributeValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }

                if (defaultValue.HasValue == false)
                {
                    throw new InvalidOperationException();
                }
            }
            catch
            {
                if (defaultValue.HasValue == false)
                {
                    throw;
                }
            }

            return defaultValue.Value;
        }

        /// <summary>
        /// Attempts to obtain a DateTime attribute value, returns a default value on failure.
        /// </summary>
        /// <param name="element">The element containing the attribute value being sought.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="defaultValue">The default value to be returned in the absence of the attribute or when parsing fails.</param>
        /// <param name="assumeUniversal">When true, a value without zone information is taken as UTC and the result is returned as UTC.</param>
        /// <returns>If the attribute value is present and parsing succeeds, the value parsed from the attribute value; otherwise, the default value.</returns>
        public static DateTime GetAttributeAsInvariantDateTime(this XmlElement element, string attributeName, DateTime? defaultValue, bool assumeUniversal)
        {
            try
            {
                DateTime value;
                string attributeValue = element.GetAttribute(attributeName);
                // Without AssumeUniversal a value with no zone comes back as Kind Unspecified, and
                // one with an offset is converted to local time.
                DateTimeStyles style = assumeUniversal ? (DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal) : DateTimeStyles.None;

                if ((string.IsNullOrEmpty(attributeValue) == false) && DateTime.TryParse(attributeValue, CultureInfo.InvariantCulture, style, out value))
                {
                    return value;
                }

                if (defaultValue.HasValue == false)
                {
                    throw new InvalidOperationException();
                }
            }
            catch
            {
                if (defaultValue.HasValue == false)
                {
                    throw;
                }
            }

            return defaultValue.Value;
        }

        /// <summary>
        /// Sets a boolean attribute
        /// </summary>
        /// <param name="element">The element containing the attribute</param>
        /// <param name="attributeName">Name of the attribute</param>
        /// <param name="value">The value to set</param>
        public static void SetAttribute(this XmlElement element, string attributeName, bool value)
        {
            // bool.ToString gives "True"; lower-casing writes "true", which GetAttributeAsBoolean
            // reads back.
            element.SetAttribute(attributeName, value.ToString().ToLowerInvariant());
        }

        /// <summary>
        /// Sets an Int32 attribute
        /// </summary>
        /// <param name="element">The element containing the attribute</param>
        /// <param name="attributeName">Name of the attribute</param>
        /// <param name="value">The value to set</param>
        public static void SetAttribute(this XmlElement element, string attributeName, int value)
        {
            element.SetAttribute(attributeName, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets an Int64 attribute
        /// </summary>
        /// <param name="element">The element containing the attribute</param>
        /// <param name="attributeName">Name of the attribute</param>
        /// <param name="value">The value to set</param>
        public static void SetAttribute(this XmlElement element, string attributeName, long value)
        {
            element.SetAttribute(attributeName, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sets an invariant DateTime attribute
        /// </summary>
        /// <param name="element">The element containing the attribute</param>
        /// <param name="attributeName">Name of the attribute</param>
        /// <param name="value">The value to set</param>
        public static void SetAttribute(this XmlElement element, string attributeName, DateTime value)
        {
            // Invariant culture gives e.g. "01/31/2024 13:05:00": no zone and no fractional
            // seconds, so round-tripping loses sub-second precision and Kind.
            element.SetAttribute(attributeName, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attempts to obtain an enumeration value, returns a default value on failure.
        /// </summary>
        /// <typeparam name="T">The type of enumeration to be obtained.</typeparam>
        /// <param name="element">The element containing the attribute value being sought.</param>
        /// <param name="attributeName">The name of the attribute.</param>
        /// <param name="defaultValue">The default value to be returned in the absence of the attribute or when parsing fails.</param>
        /// <returns>If the attribute value is present and parsing succeeds, the enum parsed from the attribute value; otherwise, the default value.</returns>
        public static T GetAttributeAsEnum<T>(this XmlElement element, string attributeName, T defaultValue)
        {
            try
            {
                string attributeValue = element.GetAttribute(attributeName);
                // For a Nullable enum an empty attribute gives null and the default value is
                // ignored.
                bool nullable = typeof(T).IsGenericType && (typeof(T).GetGenericTypeDefinition() == typeof(Nullable<>));
                if (nullable)
                {
                    if (string.IsNullOrEmpty(attributeValue) == false)
                    {
                        Type enumType = typeof(T).GetGenericArguments()[0];
                        // Enum.Parse is case-sensitive and also accepts numeric strings and comma
                        // lists, so "7" parses even if no member has that value.
                        return (T)Enum.Parse(enumType, attributeValue);
                    }
                    else
                    {
                        return default(T);
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(attributeValue) == false)
                    {
                        return (T)Enum.Parse(typeof(T), attributeValue);
                    }
                }
            }
            catch
            {
                // For a non-nullable enum T the default is never null, so parse failures always
                // return the default rather than rethrowing.
                if (defaultValue == null)
                {
                    throw;
                }
            }

            // Reached when parsing failed, or when a non-nullable attribute was empty.
            if (defaultValue != null)
            {
                return defaultValue;
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Retrieves the display name from the provided enum.
        /// </summary>
        /// <param name="value">The enumerated value.</param>
        /// <returns>The display name of the specified enumerated value or the enumerated value's name if the enumeration
        /// value contains no DisplayName attribute.</returns>
        public static string GetEnumDisplayName(this Enum value)
        {
            Type type = value.GetType();
            return GetDisplayName(type, value);
        }

        /// <summary>
        /// Retrieves the display name from the provided enum. If one is not found, then the enum's name is returned instead.
        /// </summary>
        /// <param name="enumType">The enum type that contains the value.</param>
        /// <param name="enumValue">The enumerated value.</param>
        /// <returns>The display name of the specified enum value or the enum's name if the enumeration value contains no
        /// DisplayName attribute.</returns>
        public static string GetDisplayName(Type enumType, object enumValue)
        {
            // A DisplayName attribute takes priority over the converter and the member name.
            DisplayNameAttribute[] displayNameAttrArr = GetEnumValueAttributes<DisplayNameAttribute>(enumType, enumValue);
            if (displayNameAttrArr.Length > 0)
            {
                return displayNameAttrArr[0].DisplayName;
            }

            // The enum converter also handles values that are not defined members, such as
            // combined flags, e.g. "Read, Write".
            TypeConverter converter = TypeDescriptor.GetConverter(enumType);
            if (converter != null && converter.CanConvertTo(typeof(string)))
            {
                return converter.ConvertToString(enumValue);
            }

            if (enumValue == null)
            {
                return string.Empty;
            }

            return enumValue.ToString(); // use the enum value's name since we can't find a special name
        }

        /// <summary>
        /// Returns the array of T attributes for the the provided enum type and enum value.
        /// </summary>
        /// <typeparam name="T">The type of attribute to look for.</typeparam>
        /// <param name="enumType">The enum type to inspect.</param>
        /// <param name="enumValue">The value whose attributes are being sought.</param>
        /// <returns>The attribute requested or an empty array if no attributes were found.</returns>
        public static T[] GetEnumValueAttributes<T>(Type enumType, object enumValue)
        {
            // Undefined values, including combined flags, have no single field, so they get an
            // empty array.
            if (enumValue != null && enumType.IsEnum && Enum.IsDefined(enumType, enumValue))
            {
                string enumName = Enum.GetName(enumType, enumValue);
                System.Reflection.FieldInfo fieldInfo = enumType.GetField(enumName);
                if (fieldInfo != null)
                {
                    return ConvertObjectArrToTArr<T>(fieldInfo.GetCustomAttributes(typeof(T), false));
                }
            }

            // if we've made it this far, then we weren't able to find attributes--return an empty array
            return new T[0];
        }

        /// <summary>
        /// Converts an object array to an array of T
        /// </summary>
        /// <typeparam name="T">The type that the object's in the passed in array should be</typeparam>
        /// <param name="objectArray">The array being converted</param>
        /// <returns>An array containing all elements of type T</returns>
        private static T[] ConvertObjectArrToTArr<T>(object[] objectArray)
        {
            // CopyTo throws if an element is not of type T; GetCustomAttributes filtered by
            // typeof(T) keeps this from happening.
            T[] returnArray = new T[objectArray.Length];
            objectArray.CopyTo(returnArray, 0);

            return returnArray;
        }

        /// <summary>
        /// Utility method used to create child element with the given name.
        /// </summary>
        /// <param name="parentElement">The element who will be the parent of the child element.</param>
        /// <param name="childName">The name of the child element.</param>
        /// <returns>The newly created child element.</returns>
        public static XmlElement AppendElement(this XmlElement parentElement, string childName)
        {
            // The element is created in the parent's owner document; a parent that is not in a
            // document throws here.
            XmlElement element = parentElement.OwnerDocument.CreateElement(childName);
            parentElement.AppendChild(element);
            return element;
        }

        /// <summary>
        /// Writes an enum to an attribute by calling WriteString on its ToString value.
        /// </summary>
        /// <param name="writer">The XmlWriter to write to.</param>
        /// <param name="attributeName">The enum attribute whose value will be written to the element</param>
        /// <param name="value">The enum value to write out</param>
        public static void WriteAttributeString(this XmlElement writer, string attributeName, Enum value)
        {
            writer.SetAttribute(attributeName, value.ToString());
        }
    }
}
