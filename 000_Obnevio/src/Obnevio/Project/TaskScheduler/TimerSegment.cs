using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace Obnevio.Project.TaskScheduler
{
    /// <summary>The days of the week a timer segment runs on.</summary>
    [Flags]
    public enum TimerDays
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64
    }

    /// <summary>
    /// One window of the day in which a timer fires: at StartAt, then every Interval up to EndAt
    /// (times of day, local time), on the days named. StartAt equal to EndAt fires once a day.
    /// </summary>
    public class TimerSegment
    {
        public TimeSpan StartAt { get; set; }

        public TimeSpan EndAt { get; set; }

        public TimeSpan Interval { get; set; }

        public TimerDays DaysOfTheWeek { get; set; }

        /// <summary>The first time this segment fires after the given time; null when it never fires.</summary>
        public DateTime? NextEventAfter(DateTime after)
        {
            for (DateTime day = after.Date.AddDays(-1); day <= after.Date.AddDays(7); day = day.AddDays(1))
            {
                if ((this.DaysOfTheWeek & (TimerDays)(1 << (int)day.DayOfWeek)) == 0)
                    continue;
                for (TimeSpan time = this.StartAt; time <= this.EndAt || time == this.StartAt; time += this.Interval)
                {
                    if (day + time > after)
                        return day + time;
                    if (this.Interval <= TimeSpan.Zero)
                        break;
                }
            }
            return null;
        }
    }

    /// <summary>The segments of a timer, kept in XML as the element "TimerSegments".</summary>
    public class TimerSegmentCollection : List<TimerSegment>
    {
        public void WriteXml(XmlElement parent)
        {
            XmlElement segments = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement("TimerSegments"));
            foreach (TimerSegment segment in this)
            {
                XmlElement element = (XmlElement)segments.AppendChild(parent.OwnerDocument.CreateElement("TimerSegment"));
                element.SetAttribute("StartAt", XmlConvert.ToString(segment.StartAt));
                element.SetAttribute("EndAt", XmlConvert.ToString(segment.EndAt));
                element.SetAttribute("Interval", XmlConvert.ToString(segment.Interval));
                element.SetAttribute("Days", ((int)segment.DaysOfTheWeek).ToString(CultureInfo.InvariantCulture));
            }
        }

        public void ReadXml(XmlElement segmentsElement)
        {
            foreach (XmlElement element in segmentsElement.GetElementsByTagName("TimerSegment"))
            {
                this.Add(new TimerSegment
                {
                    StartAt = XmlConvert.ToTimeSpan(element.GetAttribute("StartAt")),
                    EndAt = XmlConvert.ToTimeSpan(element.GetAttribute("EndAt")),
                    Interval = XmlConvert.ToTimeSpan(element.GetAttribute("Interval")),
                    DaysOfTheWeek = (TimerDays)int.Parse(element.GetAttribute("Days"), CultureInfo.InvariantCulture)
                });
            }
        }
    }

    /// <summary>When a timer action fires.</summary>
    public interface ITimer
    {
        DateTime? NextEventAfter(DateTime after);
    }

    /// <summary>A timer that fires at the earliest next time of any of its segments.</summary>
    public class SegmentsTimer : ITimer
    {
        private readonly TimerSegmentCollection segments;

        public SegmentsTimer(TimerSegmentCollection segments)
        {
            this.segments = segments;
        }

        public DateTime? NextEventAfter(DateTime after)
        {
            DateTime? next = null;
            foreach (TimerSegment segment in this.segments)
            {
                DateTime? time = segment.NextEventAfter(after);
                if (time.HasValue && (!next.HasValue || time < next))
                    next = time;
            }
            return next;
        }
    }
}
