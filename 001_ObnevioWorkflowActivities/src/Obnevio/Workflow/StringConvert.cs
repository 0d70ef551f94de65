using System;
using System.Globalization;

namespace Obnevio.Workflow
{
    /// <summary>Dates and times as the date and time fields' masks take them (MM/dd/yyyy hh:mm tt).</summary>
    public static class StringConvert
    {
        internal const string DateFormat = "MM/dd/yyyy", TimeFormat = "hh:mm tt";

        public static string GetDateString(DateTime value)
        {
            return value.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public static string GetTimeString(DateTime value)
        {
            return value.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        public static string GetShortDateTimeString(DateTime value)
        {
            return DateTimeUtility.MakeDateTime(GetDateString(value), GetTimeString(value));
        }
    }

    /// <summary>The date and the time parts of a date-time field's text ("MM/dd/yyyy hh:mm tt").</summary>
    public static class DateTimeUtility
    {
        /// <summary>The text before the first space: the date.</summary>
        public static string ExtractDatePart(string dateTime)
        {
            if (string.IsNullOrEmpty(dateTime))
                return string.Empty;
            int space = dateTime.IndexOf(' ');
            return space < 0 ? dateTime : dateTime.Substring(0, space);
        }

        /// <summary>The text after the first space: the time; empty when there is none.</summary>
        public static string ExtractTimePart(string dateTime)
        {
            if (string.IsNullOrEmpty(dateTime))
                return string.Empty;
            int space = dateTime.IndexOf(' ');
            return space < 0 ? string.Empty : dateTime.Substring(space + 1).Trim();
        }

        public static string MakeDateTime(string date, string time)
        {
            return string.IsNullOrEmpty(time) ? date : date + " " + time;
        }
    }
}
