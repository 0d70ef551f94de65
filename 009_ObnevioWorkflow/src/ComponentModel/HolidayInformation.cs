/*
 * Holds one holiday rule read from a sequence of child elements, each giving one value as text; no
 * writer is defined here. ReadXml fills only the properties whose elements appear, and the rest
 * keep their defaults. The constructor sets Duration to 1 and CustomFormula to empty.
 */
using System;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A holiday as the server keeps it in its external objects: the content of the "Holiday"
    /// element, one child element per value. Month and Occurrence count from 0.
    /// </summary>
    public class HolidayInformation
    {
        /// <summary>
        /// The members are 0 to 2 in declared order, and Enum.Parse also accepts those numbers as
        /// text.
        /// </summary>
        public enum WeekendAction
        {
            Ignore,
            NextBusinessDay,
            PreviousBusinessDay
        }

        /// <summary>
        /// The members number 0 to 4 in order, so the parsed text "One" gives the value 4 and
        /// "Zero" gives 0.
        /// </summary>
        public enum StartType
        {
            Zero,
            Absolute,
            First,
            Last,
            One
        }

        public HolidayInformation()
        {
            this.Duration = 1;
            this.CustomFormula = string.Empty;
        }

        public string Name { get; set; }

        public bool Official { get; set; }

        public int Duration { get; set; }

        public bool Ignore { get; set; }

        public WeekendAction Weekend { get; set; }

        public StartType Start { get; set; }

        public int DayOfMonth { get; set; }

        public int Month { get; set; }

        public int DayOfWeek { get; set; }

        public int Occurrence { get; set; }

        public string TiedToWhich { get; set; }

        public int TieDirection { get; set; }

        public int TiedDayOfWeek { get; set; }

        public DateTime Date { get; set; }

        public bool IsCustomFormula { get; set; }

        public string CustomFormula { get; set; }

        /// <summary>Reads the value elements up to the end of the enclosing element (which is left unread).</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be past the enclosing start tag. MoveToContent skips
            // whitespace and comments, and the loop stops at the first end tag, which is the
            // enclosing one.
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                string name = reader.LocalName;
                // Reads the text and moves on to the next sibling. An element with child elements
                // throws.
                string text = reader.ReadElementContentAsString();
                // Unknown element names fall through the switch, so their content is read and
                // dropped.
                switch (name)
                {
                    case "Name": this.Name = text; break;
                    // XmlConvert.ToBoolean accepts only "true", "false", "1" and "0".
                    case "Official": this.Official = XmlConvert.ToBoolean(text); break;
                    case "Duration": this.Duration = XmlConvert.ToInt32(text); break;
                    case "Ignore": this.Ignore = XmlConvert.ToBoolean(text); break;
                    // Enum.Parse is case-sensitive: "NextBusinessDay" or "1" parses, but
                    // "nextbusinessday" throws.
                    case "Weekend": this.Weekend = (WeekendAction)Enum.Parse(typeof(WeekendAction), text); break;
                    case "Start": this.Start = (StartType)Enum.Parse(typeof(StartType), text); break;
                    case "DayOfMonth": this.DayOfMonth = XmlConvert.ToInt32(text); break;
                    case "Month": this.Month = XmlConvert.ToInt32(text); break;
                    case "DayOfWeek": this.DayOfWeek = XmlConvert.ToInt32(text); break;
                    case "Occurrence": this.Occurrence = XmlConvert.ToInt32(text); break;
                    case "TiedToWhich": this.TiedToWhich = text; break;
                    case "TieDirection": this.TieDirection = XmlConvert.ToInt32(text); break;
                    case "TiedDayOfWeek": this.TiedDayOfWeek = XmlConvert.ToInt32(text); break;
                    // Unspecified mode gives a DateTime whose Kind is Unspecified.
                    case "Date": this.Date = XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.Unspecified); break;
                    case "IsCustomFormula": this.IsCustomFormula = XmlConvert.ToBoolean(text); break;
                    case "CustomFormula": this.CustomFormula = text; break;
                }
            }
        }
    }
}
