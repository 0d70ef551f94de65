/*
 * Reads columns through GetReaderValue, which turns a database NULL into a C# null before any
 * conversion is tried. Each ...Null reader converts a non-null value with Convert. Most plain
 * readers apply ?? to their ...Null counterpart with the type's default; the Int16, decimal,
 * double and float readers test for null themselves. Guid values may arrive as a Guid, a byte
 * array or text, and ToGuid handles all three for both column reads and GetOracleBytes.
 */
using System;
using System.Data.Common;

namespace Obnevio.Workflow.Database
{
    /// <summary>
    /// Reads a column of the current row by position, converting whatever numeric type the
    /// database returns. The plain readers give the type's default for a NULL; the ...Null readers
    /// give null.
    /// </summary>
    public static class CommandReader
    {
        public static object GetReaderValue(DbDataReader reader, int index)
        {
            // IsDBNull is checked first, so callers never see DBNull and no Convert call below is
            // handed it.
            return reader.IsDBNull(index) ? null : reader.GetValue(index);
        }

        public static string GetReaderString(DbDataReader reader, int index)
        {
            // A NULL column becomes an empty string, so this reader never returns null.
            return GetReaderStringNull(reader, index) ?? string.Empty;
        }

        public static string GetReaderStringNull(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            // Convert.ToString formats non-string columns, so a numeric 5 is returned as "5".
            return value == null ? null : Convert.ToString(value);
        }

        public static char GetReaderChar(DbDataReader reader, int index)
        {
            string value = GetReaderString(reader, index);
            // Only the first character is kept, so "AB" gives 'A', while NULL and an empty string
            // both give '\0'.
            return value.Length == 0 ? '\0' : value[0];
        }

        public static bool GetReaderBoolean(DbDataReader reader, int index)
        {
            return GetReaderBooleanNull(reader, index) ?? false;
        }

        public static bool? GetReaderBooleanNull(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            // Convert.ToBoolean also accepts numbers and text, so a numeric 1 gives true, 0 gives
            // false, and "True" gives true.
            return value == null ? (bool?)null : Convert.ToBoolean(value);
        }

        public static byte GetReaderByte(DbDataReader reader, int index)
        {
            return GetReaderByteNull(reader, index) ?? 0;
        }

        public static byte? GetReaderByteNull(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            // Convert.ToByte throws OverflowException for values outside 0 to 255, so a stored 300
            // fails here rather than wrapping.
            return value == null ? (byte?)null : Convert.ToByte(value);
        }

        public static short GetReaderInt16(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            // There is no nullable Int16 reader, so NULL gives 0 and cannot be told apart from a
            // stored 0.
            return value == null ? (short)0 : Convert.ToInt16(value);
        }

        public static int GetReaderInt32(DbDataReader reader, int index)
        {
            return GetReaderInt32Null(reader, index) ?? 0;
        }

        public static int? GetReaderInt32Null(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            // Convert.ToInt32 rounds fractional values to the nearest even integer, so 2.5 gives 2
            // and 3.5 gives 4, and it throws OverflowException outside the int range.
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        public static long GetReaderInt64(DbDataReader reader, int index)
        {
            return GetReaderInt64Null(reader, index) ?? 0L;
        }

        public static long? GetReaderInt64Null(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            return value == null ? (long?)null : Convert.ToInt64(value);
        }

        public static decimal GetReaderDecimal(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            return value == null ? 0m : Convert.ToDecimal(value);
        }

        public static double GetReaderDouble(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            return value == null ? 0d : Convert.ToDouble(value);
        }

        public static float GetReaderFloat(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            return value == null ? 0f : Convert.ToSingle(value);
        }

        public static DateTime GetReaderDateTime(DbDataReader reader, int index)
        {
            // NULL becomes DateTime.MinValue, so callers of this reader test for that value
            // instead of null.
            return GetReaderDateTimeNull(reader, index) ?? DateTime.MinValue;
        }

        public static DateTime? GetReaderDateTimeNull(DbDataReader reader, int index)
        {
            object value = GetReaderValue(reader, index);
            return value == null ? (DateTime?)null : Convert.ToDateTime(value);
        }

        public static Guid GetReaderGuid(DbDataReader reader, int index)
        {
            return GetReaderGuidNull(reader, index) ?? Guid.Empty;
        }

        public static Guid? GetReaderGuidNull(DbDataReader reader, int index)
        {
            return ToGuid(GetReaderValue(reader, index));
        }

        /// <summary>
        /// The bytes of a Guid output parameter.
        /// </summary>
        public static byte[] GetOracleBytes(DbParameter parameter)
        {
            // A DBNull parameter value is treated like null, and the result uses
            // Guid.ToByteArray's byte order.
            Guid? value = ToGuid(parameter.Value is DBNull ? null : parameter.Value);
            return value.HasValue ? value.Value.ToByteArray() : null;
        }

        private static Guid? ToGuid(object value)
        {
            if (value == null)
                return null;
            // A provider that already returns Guid needs no conversion.
            if (value is Guid)
                return (Guid)value;
            byte[] bytes = value as byte[];
            // A byte array must hold exactly 16 bytes, or the Guid constructor throws; any other
            // value is turned into text and parsed, which throws FormatException on text that is
            // not a Guid.
            return bytes != null ? new Guid(bytes) : new Guid(Convert.ToString(value));
        }
    }
}
