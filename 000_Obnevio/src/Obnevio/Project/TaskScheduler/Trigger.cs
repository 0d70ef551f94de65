using System;
using System.Xml;

namespace Obnevio.Project.TaskScheduler
{
    /// <summary>
    /// When a scheduled starting rule fires: the timer segments (TimerSegments element) of the rule's XML, from its begin
    /// date up to its end date (if it has one), unless it is disabled. The schedule editor edits the first segment: the
    /// days, the time of day (the begin date's), and a repetition (interval and duration in minutes, -1 for none).
    /// </summary>
    public class Trigger : ITimer
    {
        private readonly TimerSegmentCollection segments;
        private readonly SegmentsTimer timer;

        private Trigger(TimerSegmentCollection segments)
        {
            this.segments = segments;
            this.timer = new SegmentsTimer(segments);
        }

        /// <summary>A new schedule: every day at the next whole hour, from now on, without repetition.</summary>
        public Trigger()
            : this(new TimerSegmentCollection())
        {
            DateTime begin = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
            this.segments.Add(new TimerSegment { StartAt = begin.TimeOfDay, EndAt = begin.TimeOfDay, DaysOfTheWeek = (TimerDays)127 });
            this.BeginDate = begin;
            this.EndDate = begin;
        }

        /// <summary>Reads the rule's XML; a rule without timer segments has no schedule and is refused.</summary>
        public static Trigger Create(string ruleXml)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(ruleXml);
            XmlElement segmentsElement = document.GetElementsByTagName("TimerSegments")[0] as XmlElement;
            TimerSegmentCollection segments = new TimerSegmentCollection();
            if (segmentsElement != null)
                segments.ReadXml(segmentsElement);
            if (segments.Count == 0)
                throw new FormatException("The starting rule names no timer segments.");
            Trigger trigger = new Trigger(segments);
            XmlElement root = document.DocumentElement;
            if (root.HasAttribute("BeginDate"))
                trigger.BeginDate = XmlConvert.ToDateTime(root.GetAttribute("BeginDate"), XmlDateTimeSerializationMode.RoundtripKind);
            if (root.HasAttribute("EndDate"))
            {
                trigger.HasEndDate = true;
                trigger.EndDate = XmlConvert.ToDateTime(root.GetAttribute("EndDate"), XmlDateTimeSerializationMode.RoundtripKind);
            }
            trigger.Disabled = root.GetAttribute("Disabled") == "true";
            return trigger;
        }

        /// <summary>The rule's XML for the trigger (read back by <see cref="Create"/>), marked with the version that wrote it.</summary>
        public static string Save(Trigger trigger, string version)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = (XmlElement)document.AppendChild(document.CreateElement("Trigger"));
            root.SetAttribute("Version", version);
            root.SetAttribute("BeginDate", XmlConvert.ToString(trigger.BeginDate, XmlDateTimeSerializationMode.RoundtripKind));
            if (trigger.HasEndDate)
                root.SetAttribute("EndDate", XmlConvert.ToString(trigger.EndDate, XmlDateTimeSerializationMode.RoundtripKind));
            root.SetAttribute("Disabled", trigger.Disabled ? "true" : "false");
            trigger.segments.WriteXml(root);
            return document.OuterXml;
        }

        /// <summary>The first time the trigger fires; its time of day is the first segment's start.</summary>
        public DateTime BeginDate
        {
            get { return this.beginDate; }
            set
            {
                this.beginDate = value;
                TimeSpan length = this.segments[0].EndAt - this.segments[0].StartAt;
                this.segments[0].StartAt = value.TimeOfDay;
                this.segments[0].EndAt = value.TimeOfDay + length;
            }
        }
        private DateTime beginDate;

        public bool HasEndDate { get; set; }

        /// <summary>After this time (when <see cref="HasEndDate"/>) the trigger no longer fires.</summary>
        public DateTime EndDate { get; set; }

        public bool Disabled { get; set; }

        public TimerDays DaysOfTheWeek
        {
            get { return this.segments[0].DaysOfTheWeek; }
            set { this.segments[0].DaysOfTheWeek = value; }
        }

        /// <summary>Minutes between the firings of a day; -1 when it fires once a day.</summary>
        public int IntervalMinutes
        {
            get { return this.segments[0].Interval > TimeSpan.Zero ? (int)this.segments[0].Interval.TotalMinutes : -1; }
            set { this.segments[0].Interval = value > 0 ? TimeSpan.FromMinutes(value) : TimeSpan.Zero; }
        }

        /// <summary>Minutes from the first to the last firing of a day; -1 when it fires once a day.</summary>
        public int DurationMinutes
        {
            get { return this.IntervalMinutes < 0 ? -1 : (int)(this.segments[0].EndAt - this.segments[0].StartAt).TotalMinutes; }
            set { this.segments[0].EndAt = this.segments[0].StartAt + TimeSpan.FromMinutes(Math.Max(0, value)); }
        }

        public DateTime? NextEventAfter(DateTime after)
        {
            if (this.Disabled)
                return null;
            DateTime? next = this.timer.NextEventAfter(after < this.BeginDate ? this.BeginDate.AddTicks(-1) : after);
            return next.HasValue && this.HasEndDate && next.Value > this.EndDate ? null : next;
        }
    }
}
