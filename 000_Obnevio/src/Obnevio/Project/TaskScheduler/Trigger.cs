using System;
using System.Xml;

namespace Obnevio.Project.TaskScheduler
{
    /// <summary>When a scheduled starting rule fires: the timer segments (TimerSegments element) of the rule's XML.</summary>
    public class Trigger : ITimer
    {
        private readonly SegmentsTimer timer;

        private Trigger(TimerSegmentCollection segments)
        {
            this.timer = new SegmentsTimer(segments);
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
            return new Trigger(segments);
        }

        public DateTime? NextEventAfter(DateTime after)
        {
            return this.timer.NextEventAfter(after);
        }
    }
}
