/*
 * Holds the delay settings and the per-run delay state. DelayOptions wraps a DurationInformation
 * and writes it inside an "Options" element, delegating the inner XML to the duration itself.
 * DelayRuntimeData carries the queue name and timer subscription id that LfDelayActivity creates
 * and matches while waiting.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using System.ComponentModel.Design;
using Obnevio.Workflow.UI;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Delay
{
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public class DelayOptions : ILfSerializable
    {
        public const string XmlElementName = "Options";

        /// <summary>
        /// Starts as a new instance, so Duration is non-null unless a caller assigns null.
        /// </summary>
        private DurationInformation duration = new DurationInformation();

        public DurationInformation Duration
        {
            get
            {
                return duration;
            }

            set
            {
                duration = value;
            }
        }

        #region ILfSerializable Members

        /// <summary>
        /// Reads only when the reader is positioned on the "Options" element. Otherwise nothing is
        /// consumed and the current duration is kept. Read steps past the start tag, and
        /// ReadEndElement consumes the closing tag after the duration has read its part.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.Read();

                duration.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            duration.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion
    }

    /// <summary>
    /// Queue Guid and timer subscription id of one running delay, stored so a later event or cancel
    /// can find both.
    /// </summary>
    [Serializable]
    public class DelayRuntimeData
    {
        private Guid queueName;
        private Guid timer;

        public Guid QueueName
        {
            get
            {
                return queueName;
            }

            set
            {
                queueName = value;
            }
        }

        public Guid Timer
        {
            get
            {
                return timer;
            }

            set
            {
                timer = value;
            }
        }
    }
}
