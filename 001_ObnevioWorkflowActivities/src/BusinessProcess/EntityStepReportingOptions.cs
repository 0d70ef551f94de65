/*
 * Holds an entity step's reporting settings: the step name, whether the activity name is used in
 * its place, the reporting id, whether that id is regenerated on publish, and whether metrics are
 * gathered. All five values are stored as attributes of a single Reporting element. Reading also
 * steps over optional Resolution and Instructions children and discards their text. Writing
 * produces an element with attributes only.
 */
using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [Serializable]
    [PrimitiveSerializable]
    public class EntityStepReportingOptions : ICloneable, ILfSerializable
    {
        public const string XmlElementName = "Reporting";

        public const string XmlElementStepName = "StepName";

        public const string XmlAttributeUseActivityName = "UseActivityName";
        public const string XmlAttributeStepName = "StepName";
        public const string XmlAttributeReportingId = "ReportingId";
        public const string XmlAttributeRegenerateOnPublish = "Regenerate";
        public const string XmlAttributeMetrics = "Metrics";

        public const string XmlElementResolution = "Resolution";
        public const string XmlElementInstructions = "Instructions";

        /// <summary>
        /// The only field without an initializer, so it is null until it is set or read from XML.
        /// </summary>
        private string reportingId;
        /// <summary>
        /// The flags default to true: a new instance gathers metrics, uses the activity name as the
        /// step name, and regenerates its reporting id on publish.
        /// </summary>
        private bool gatherMetric = true;
        private bool useActivityNameAsStepName = true;
        private string stepName = String.Empty;
        private bool regenerateReportingIdWhenPublished = true;

        public EntityStepReportingOptions()
        { }

        public bool GatherMetrics
        {
            get { return gatherMetric; }
            set { gatherMetric = value; }
        }

        /// <summary>
        /// The validator checks this text for tokens only when UseActivityNameAsStepName is false.
        /// </summary>
        [SRPropertyToken("StepNameToken")]
        public string StepName
        {
            get { return stepName; }
            set { stepName = value; }
        }

        public bool UseActivityNameAsStepName
        {
            get { return useActivityNameAsStepName; }
            set { useActivityNameAsStepName = value; }
        }

        public string ReportingId
        {
            get { return reportingId; }
            set { reportingId = value; }
        }

        public bool RegenerateReportingIdWhenPublished
        {
            get { return regenerateReportingIdWhenPublished; }
            set { regenerateReportingIdWhenPublished = value; }
        }

        #region ICloneable Members

        public EntityStepReportingOptions Clone()
        {
            // All fields are strings or bools, so a shallow copy fully separates the clone.
            return (EntityStepReportingOptions)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        /// <summary>
        /// Compares all five values, with the strings compared ordinally; other must not be null.
        /// </summary>
        public bool Equals(EntityStepReportingOptions other)
        {
            return this.regenerateReportingIdWhenPublished == other.regenerateReportingIdWhenPublished &&
                    String.Equals(this.reportingId, other.reportingId) &&
                    String.Equals(this.stepName, other.stepName) &&
                    this.gatherMetric == other.gatherMetric &&
                    this.useActivityNameAsStepName == other.useActivityNameAsStepName;
        }

        #region ILfSerializable Members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Every attribute must be read here, while the reader is still on the start
                // element, because ReadStartElement below moves past it.
                this.regenerateReportingIdWhenPublished = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeRegenerateOnPublish);
                this.useActivityNameAsStepName = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeUseActivityName);
                // XmlReader.GetAttribute returns null for a missing attribute, so StepName and
                // ReportingId become null when those attributes are absent.
                this.stepName = reader.GetAttribute(XmlAttributeStepName);
                this.reportingId = reader.GetAttribute(XmlAttributeReportingId);
                this.gatherMetric = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeMetrics);

                // The element WriteXml produces has no content, so WriteEndElement closes it in
                // short form. Such an empty element has no end tag, so it is consumed here and
                // reading stops.
                if (reader.IsEmptyElement)
                {
                    XmlUtility.ReadEmptyElement(reader);
                    return;
                }

                reader.ReadStartElement(XmlElementName);

                // Resolution and Instructions children are read only to step past them, in this
                // order, each only when the reader is on it. Their values are thrown away.
                if (reader.Name == XmlElementResolution)
                    reader.ReadElementContentAsString();

                if (reader.Name == XmlElementInstructions)
                    reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
            else
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRegenerateOnPublish, this.regenerateReportingIdWhenPublished);
            XmlUtility.WriteAttributeString(writer, XmlAttributeUseActivityName, this.useActivityNameAsStepName);
            // XmlWriter writes a null value as an empty attribute, so a null reportingId written
            // here reads back as an empty string.
            writer.WriteAttributeString(XmlAttributeStepName, this.stepName);
            writer.WriteAttributeString(XmlAttributeReportingId, this.reportingId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeMetrics, this.gatherMetric);
            writer.WriteEndElement();
        }

        #endregion
    }
}
