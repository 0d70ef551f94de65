/*
 * Describes a wait either as a specific date and time or as days, hours and minutes, all kept as
 * text that may hold tokens, and computes when it expires. The instance's GetExpiration hands off
 * to DurationInformationHelper, which resolves tokens against the activity, parses the result and
 * returns UTC. The class also clones itself, compares by value, and reads and writes a Duration
 * element with one attribute per property. Equality, hashing, the constructor defaults and the XML
 * defaults therefore all cover the same six properties.
 */
using System;
using System.Globalization;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A wait given either as days, hours and minutes from now or as a specific date and time; every
    /// part is text that may hold tokens, resolved when the expiration is computed.
    /// </summary>
    [Serializable]
    public class DurationInformation : ILfSerializable, ICloneable, IEquatable<DurationInformation>
    {
        public const string XmlElementName = "Duration";

        /// <summary>
        /// These defaults match what ReadXml assumes for missing attributes: a zero relative wait,
        /// no weekend skipping and no specific date.
        /// </summary>
        public DurationInformation()
            : this(false, "0", "0", "0", false, string.Empty)
        {
        }

        public DurationInformation(bool useSpecificDateTime, string days, string hours, string minutes, bool excludeWeekendsAndHolidays, string specifiedDateTime)
        {
            UseSpecificDateTime = useSpecificDateTime;
            Days = days;
            Hours = hours;
            Minutes = minutes;
            ExcludeWeekendsAndHolidays = excludeWeekendsAndHolidays;
            SpecifiedDateTime = specifiedDateTime;
        }

        public bool UseSpecificDateTime { get; set; }

        public string Days { get; set; }

        public string Hours { get; set; }

        public string Minutes { get; set; }

        public bool ExcludeWeekendsAndHolidays { get; set; }

        /// <summary>Stored in invariant form when it is a date; otherwise as typed (e.g. a token).</summary>
        public string SpecifiedDateTime { get; set; }

        /// <summary>
        /// The expiration in UTC; previous (a due date computed before) gives the date of a time-only
        /// value under <see cref="DurationInformationHelper.ExpirationFlags.UseSpecifiedDateIfTimeOnly"/>.
        /// </summary>
        public DateTime? GetExpiration(ITokenService tokens, IHolidayService holidayService, Activity activity, DurationInformationHelper.ExpirationFlags flags, DateTime? previous)
        {
            return DurationInformationHelper.GetExpiration(this, tokens, holidayService, activity, flags, previous);
        }

        public DurationInformation Clone()
        {
            // A shallow copy is enough because every property is a string or a bool.
            return (DurationInformation)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public bool Equals(DurationInformation other)
        {
            // The strings compare ordinally, so "1" and "01" are unequal even though they give the
            // same expiration.
            return other != null && UseSpecificDateTime == other.UseSpecificDateTime && Days == other.Days && Hours == other.Hours
                && Minutes == other.Minutes && ExcludeWeekendsAndHolidays == other.ExcludeWeekendsAndHolidays && SpecifiedDateTime == other.SpecifiedDateTime;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DurationInformation);
        }

        public override int GetHashCode()
        {
            // The four texts are joined so that equal objects hash alike, and the two flags are
            // folded into the low bits.
            return (Days + "|" + Hours + "|" + Minutes + "|" + SpecifiedDateTime).GetHashCode() ^ (UseSpecificDateTime ? 1 : 0) ^ (ExcludeWeekendsAndHolidays ? 2 : 0);
        }

        /// <summary>Reads the Duration element whole, leaving the reader after it.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            reader.MoveToContent();
            // XmlConvert.ToBoolean accepts only true, false, 1 and 0 (surrounding whitespace
            // allowed), and any other text throws.
            UseSpecificDateTime = XmlConvert.ToBoolean(reader.GetAttribute("UseSpecificDateTime") ?? "false");
            Days = reader.GetAttribute("Days") ?? "0";
            Hours = reader.GetAttribute("Hours") ?? "0";
            Minutes = reader.GetAttribute("Minutes") ?? "0";
            ExcludeWeekendsAndHolidays = XmlConvert.ToBoolean(reader.GetAttribute("ExcludeWeekendsAndHolidays") ?? "false");
            SpecifiedDateTime = reader.GetAttribute("SpecifiedDateTime") ?? string.Empty;
            // Skip moves past the element and anything inside it, leaving the reader on the next
            // node.
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Booleans are written through XmlConvert so that ReadXml parses them back.
            writer.WriteAttributeString("UseSpecificDateTime", XmlConvert.ToString(UseSpecificDateTime));
            writer.WriteAttributeString("Days", Days);
            writer.WriteAttributeString("Hours", Hours);
            writer.WriteAttributeString("Minutes", Minutes);
            writer.WriteAttributeString("ExcludeWeekendsAndHolidays", XmlConvert.ToString(ExcludeWeekendsAndHolidays));
            writer.WriteAttributeString("SpecifiedDateTime", SpecifiedDateTime);
            writer.WriteEndElement();
        }
    }

    /// <summary>Computes when a <see cref="DurationInformation"/> expires.</summary>
    public static class DurationInformationHelper
    {
        [Flags]
        public enum ExpirationFlags
        {
            None = 0,
            /// <summary>A date without a time expires at the end of that day.</summary>
            UseEndOfDayForDateOnly = 1,
            /// <summary>A time without a date falls on the date of the previous expiration (today if none).</summary>
            UseSpecifiedDateIfTimeOnly = 2,
        }

        public static DateTime GetExpiration(DurationInformation duration, ITokenService tokenService, IHolidayService holidayService, Activity activity, ExpirationFlags flags = ExpirationFlags.None)
        {
            // There is no earlier due date here, so a time-only value always lands on today.
            return GetExpiration(duration, tokenService, holidayService, activity, flags, null);
        }

        internal static DateTime GetExpiration(DurationInformation duration, ITokenService tokenService, IHolidayService holidayService, Activity activity, ExpirationFlags flags, DateTime? previous)
        {
            if (duration.UseSpecificDateTime)
            {
                string text = Resolve(tokenService, activity, duration.SpecifiedDateTime);
                // With NoCurrentDateDefault, a time-only string parses onto the year-one date
                // instead of today, which is how the time-only case is detected below; AssumeLocal
                // treats text without an offset as local time.
                const DateTimeStyles styles = DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AssumeLocal | DateTimeStyles.NoCurrentDateDefault;
                DateTime value;
                // The invariant culture is tried first so that stored invariant dates parse the
                // same everywhere, and the current culture serves typed input; text that fits
                // neither throws FormatException carrying the text.
                if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, styles, out value) && !DateTime.TryParse(text, CultureInfo.CurrentCulture, styles, out value))
                {
                    throw new FormatException(text);
                }
                // For example, "14:30" parses to 14:30 on the year-one date, so its date equals
                // DateTime.MinValue's date.
                if (value.Date == DateTime.MinValue.Date)
                {
                    // Time only: NoCurrentDateDefault left the date empty.
                    DateTime day = (flags & ExpirationFlags.UseSpecifiedDateIfTimeOnly) != 0 && previous.HasValue ? previous.Value.ToLocalTime().Date : DateTime.Today;
                    // With the flag and an earlier expiration, the time goes onto that
                    // expiration's local day; otherwise it goes onto today.
                    value = day + value.TimeOfDay;
                }
                else if (value.TimeOfDay == TimeSpan.Zero && (flags & ExpirationFlags.UseEndOfDayForDateOnly) != 0)
                {
                    // A date whose time is midnight becomes 23:59:59 of that day, one second
                    // before the next midnight; an explicit 00:00 is treated the same way.
                    value = value.Date.AddDays(1).AddSeconds(-1);
                }
                // The value is local at this point (AssumeLocal, and TryParse converts text with
                // an offset to local), so this gives UTC.
                return value.ToUniversalTime();
            }

            // The parts simply add: 0.5 days, 12 hours and 90 minutes give 25.5 hours.
            TimeSpan span = TimeSpan.FromDays(ToNumber(tokenService, activity, duration.Days))
                + TimeSpan.FromHours(ToNumber(tokenService, activity, duration.Hours))
                + TimeSpan.FromMinutes(ToNumber(tokenService, activity, duration.Minutes));
            // Skipping weekends and holidays needs the holiday service; without one, plain elapsed
            // time is added.
            if (duration.ExcludeWeekendsAndHolidays && holidayService != null)
            {
                // The service counts from local now, and its result is converted to UTC as in the
                // specific-date branch.
                return holidayService.CalculateDateTimeForDuration(span, DateTime.Now).ToUniversalTime();
            }
            return DateTime.UtcNow + span;
        }

        private static string Resolve(ITokenService tokenService, Activity activity, string text)
        {
            // Without a token service, or for empty text, the stored text is used as it is.
            return tokenService == null || string.IsNullOrEmpty(text) ? text : tokenService.ResolveTokens(activity, null, text, true);
        }

        /// <summary>An empty part counts as zero.</summary>
        private static double ToNumber(ITokenService tokenService, Activity activity, string text)
        {
            string value = Resolve(tokenService, activity, text);
            // This also covers a token that resolves to blanks.
            if (string.IsNullOrWhiteSpace(value))
            {
                return 0.0D;
            }
            double number;
            // NumberStyles.Any allows signs, group separators, currency symbols and exponents; the
            // invariant culture is tried before the current one, and text that fits neither
            // throws.
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number) && !double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                throw new FormatException(value);
            }
            return number;
        }
    }
}
