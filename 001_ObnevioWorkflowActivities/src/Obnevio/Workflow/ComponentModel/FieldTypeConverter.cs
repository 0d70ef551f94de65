/*
 * Maps field types between the repository's LFFieldType and the workflow's FieldType, and from
 * FieldType to the .NET type of the values and to the token meta type. ToSystemType and ToMetaType
 * both go through ToLfsoType first, so the many FieldType variants collapse onto repository types
 * before a .NET type is chosen. A change to ToLfsoType therefore changes all three results. Types
 * with no mapping come out as Unknown, or as string for the .NET type.
 */
using System;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A template field's type between the repository's (LFFieldType), the workflow's (FieldType),
    /// the value's .NET type and its token meta type.
    /// </summary>
    public static class FieldTypeConverter
    {
        public static FieldType ToWorkflowType(LFFieldType type)
        {
            switch (type)
            {
                // Boolean fields are carried as text in the workflow, so they become String.
                case LFFieldType.String:
                case LFFieldType.StringSingleLine:
                case LFFieldType.Boolean:
                    return FieldType.String;
                case LFFieldType.List: return FieldType.List;
                case LFFieldType.Number: return FieldType.Number;
                // All fractional kinds become Decimal, which ToLfsoType sends to Number, so a
                // round trip does not restore Dollars, Double or FPNumber.
                case LFFieldType.Dollars:
                case LFFieldType.Double:
                case LFFieldType.FPNumber:
                    return FieldType.Decimal;
                case LFFieldType.Long: return FieldType.Long;
                case LFFieldType.Short: return FieldType.Short;
                case LFFieldType.Date: return FieldType.Date;
                case LFFieldType.DateTime: return FieldType.DateTime;
                case LFFieldType.Time: return FieldType.Time;
                case LFFieldType.Blob: return FieldType.Blob;
                case LFFieldType.None: return FieldType.None;
                // Anything else, including Unknown itself, becomes FieldType.Unknown.
                default: return FieldType.Unknown;
            }
        }

        public static LFFieldType ToLfsoType(FieldType type)
        {
            switch (type)
            {
                // The mapping is many-to-one, so going back through ToWorkflowType gives the main
                // variant; for example, Alpha returns as String.
                case FieldType.String:
                case FieldType.Alpha:
                case FieldType.Text:
                    return LFFieldType.String;
                case FieldType.StringListing:
                case FieldType.List:
                    return LFFieldType.List;
                case FieldType.Number:
                // Decimal goes to Number, so ToSystemType handles its values as decimal.
                case FieldType.Decimal:
                    return LFFieldType.Number;
                case FieldType.Integer:
                case FieldType.Long:
                case FieldType.LongInteger:
                    return LFFieldType.Long;
                case FieldType.Short:
                case FieldType.ShortInteger:
                    return LFFieldType.Short;
                case FieldType.Date:
                case FieldType.DayMonthYear:
                case FieldType.DatePicker:
                    return LFFieldType.Date;
                case FieldType.DateTime:
                case FieldType.ShortDateTime:
                case FieldType.DatePickerWithTime:
                    return LFFieldType.DateTime;
                case FieldType.Time:
                case FieldType.TimePicker:
                    return LFFieldType.Time;
                case FieldType.Blob:
                case FieldType.Binary:
                case FieldType.Picture:
                case FieldType.Signature:
                    return LFFieldType.Blob;
                case FieldType.None: return LFFieldType.None;
                // FieldType values without a case, including Unknown, map to LFFieldType.Unknown.
                default: return LFFieldType.Unknown;
            }
        }

        /// <summary>The .NET type of the field's values (text for a type it does not know).</summary>
        public static Type ToSystemType(FieldType type)
        {
            // Switching on the repository type keeps this method in step with ToLfsoType; for
            // example, DatePickerWithTime becomes LFFieldType.DateTime and then System.DateTime.
            switch (ToLfsoType(type))
            {
                case LFFieldType.Number: return typeof(decimal);
                case LFFieldType.Long: return typeof(long);
                case LFFieldType.Short: return typeof(short);
                case LFFieldType.Date:
                case LFFieldType.DateTime:
                case LFFieldType.Time:
                    return typeof(DateTime);
                case LFFieldType.Blob: return typeof(byte[]);
                // String, List, None and Unknown all end up here.
                default: return typeof(string);
            }
        }

        public static TokenMetaTypes ToMetaType(FieldType type)
        {
            // The meta type depends only on the .NET type, so field types that share a .NET type
            // share a meta type.
            return Token.ConvertToStandardMetaType(ToSystemType(type));
        }
    }
}
