/*
 * Converts values between .NET objects, DbType tags and strings for database use. GetDbType picks
 * a DbType from a value's runtime type, and ToDBString uses that choice to pick a string form:
 * Base64 for byte arrays and binary-serialized objects, a fixed invariant pattern for DateTime,
 * and invariant Convert.ToString for everything else. ConvertToDbType goes the other way, parsing
 * a stored string into a requested Type. ConvertToDefaultValue supplies a zero-like value for a
 * DbType. The methods hold no shared state.
 */
using System;
using System.Data;
using System.IO;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.Data;

/// <summary>
/// Defines an object that contains extension on <see cref="DbType"/>.
/// </summary>
public static class DbTypeExtensions
{
    /// <summary>
    /// Converts the specific value to a database type.
    /// </summary>
    /// <param name="value">The value to infer the database type.</param>
    /// <returns>Returns the <see cref="DbType"/> of the specific value.</returns>
    public static DbType GetDbType(this object value)
    {
        // Each test matches one exact runtime type, so a boxed int gives Int32 and never Int64.
        if (value is string)
        {
            return DbType.String;
        }

        if (value is byte[])
        {
            return DbType.Binary;
        }

        if (value is bool)
        {
            return DbType.Boolean;
        }

        if (value is byte)
        {
            return DbType.Byte;
        }

        if (value is DateTime)
        {
            return DbType.DateTime;
        }

        if (value is decimal)
        {
            return DbType.Decimal;
        }

        if (value is double)
        {
            return DbType.Double;
        }

        if (value is Guid)
        {
            return DbType.Guid;
        }

        if (value is short)
        {
            return DbType.Int16;
        }

        if (value is int)
        {
            return DbType.Int32;
        }

        if (value is long)
        {
            return DbType.Int64;
        }

        if (value is sbyte)
        {
            return DbType.SByte;
        }

        if (value is float)
        {
            return DbType.Single;
        }

        if (value is ushort)
        {
            return DbType.UInt16;
        }

        if (value is uint)
        {
            return DbType.UInt32;
        }

        if (value is ulong)
        {
            return DbType.UInt64;
        }

        // Any other serializable type is tagged Binary so that ToDBString can store it as
        // serialized bytes.
        if (value != null)
        {
            if (value.GetType().IsSerializable)
            {
                return DbType.Binary;
            }
        }

        // Null and non-serializable values fall back to String.
        return DbType.String;
    }

    /// <summary>
    /// Converts the specified string value to a specific database value type.
    /// If the conversion fails, returns null.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="type">The type to convert.</param>
    /// <returns>Returns the converted value.</returns>
    public static object ConvertToDbType(this string value, Type type)
    {
        // Null and empty input never reach parsing: a string target gets the input back unchanged,
        // an empty string for Guid gives Guid.Empty, a null Guid gives null, and every other type
        // gives null.
        if (string.IsNullOrEmpty(value))
        {
            if (type == typeof(string))
            {
                return value;
            }
            else if (value != null && type == typeof(Guid))
            {
                return Guid.Empty;
            }

            return null;
        }

        if (type == typeof(byte[]))
        {
            // The reverse of the Base64 text that ToDBString writes for binary values.
            return Convert.FromBase64String(value);
        }
        else if (type == typeof(Guid))
        {
            Guid guidResult;
            // A Guid that fails to parse becomes Guid.Empty rather than an exception.
            if (!GuidConverter.TryParseGuid(value, out guidResult))
            {
                return Guid.Empty;
            }

            return guidResult;
        }
        else if (type is IConvertible)
        {
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        // When no conversion to the target type exists, the InvalidCastException is caught and the
        // raw string is returned. A badly formatted number, such as "abc" for int, raises a
        // FormatException, which is not caught here.
        try
        {
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }
        catch (InvalidCastException)
        {
            return value;
        }
    }

    /// <summary>
    /// Converts the specified database type to a .NET object.
    /// </summary>
    /// <param name="type">The database type to convert.</param>
    /// <returns>Returns the converted object.</returns>
    public static object ConvertToDefaultValue(this DbType type)
    {
        switch (type)
        {
            // Text types default to an empty string rather than null.
            case DbType.AnsiString:
            case DbType.String:
            case DbType.AnsiStringFixedLength:
            case DbType.StringFixedLength:
            case DbType.Xml:
                return string.Empty;
            case DbType.Binary:
            case DbType.Object:
                return null;
            case DbType.Boolean:
                return false;
            case DbType.Byte:
                return (byte)0;
            case DbType.Currency:
            case DbType.Decimal:
            case DbType.VarNumeric:
                return decimal.Zero;
            case DbType.Date:
            case DbType.DateTime:
            case DbType.Time:
            case DbType.DateTime2:
                return default(DateTime);
            case DbType.Double:
                return (double)0;
            case DbType.Guid:
                return Guid.Empty;
            case DbType.Int16:
                return (short)0;
            case DbType.Int32:
                return 0;
            case DbType.Int64:
            case DbType.DateTimeOffset:
                return (long)0;
            case DbType.SByte:
                return (sbyte)0;
            case DbType.Single:
                return (float)0;
            case DbType.UInt16:
                return (ushort)0;
            case DbType.UInt32:
                return (uint)0;
            case DbType.UInt64:
                return (ulong)0;
        }

        // Any DbType not listed above also gives null.
        return null;
    }

    /// <summary>
    /// Converts an object to a database ready string representation.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>Returns the database value representation.</returns>
    public static string ToDBString(this object value)
    {
        if (value == null)
        {
            return null;
        }

        // Binary covers byte arrays and any other serializable type, as GetDbType decides.
        if (value.GetDbType() == DbType.Binary)
        {
            byte[] bytes = value as byte[];
            // A non-array value is binary-serialized into a compressed stream, and those bytes are
            // then Base64-encoded like a plain byte array.
            if (bytes == null && value.GetType().IsSerializable)
            {
                // See if it is serializable
                using (MemoryStream serializedData = BinarySerialize.SerializeToCompressedMemoryStream(value))
                {
                    bytes = serializedData.ToArray();
                }
            }

            if (bytes != null)
            {
                return Convert.ToBase64String(bytes);
            }
        }
        else if (value is DateTime)
        {
            // Uses a 24-hour clock, three-digit milliseconds and the invariant culture, so the
            // text is the same on every machine and sorts in time order.
            return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
        else
        {
            // Invariant culture keeps decimal separators the same on every machine, so "1.5" stays
            // "1.5" under any regional settings.
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        return null;
    }
}
