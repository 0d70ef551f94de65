/*
 * Holds the query timeout setting of a data activity: a mode and, for the activity-specified mode,
 * a seconds value kept as text. It round-trips as one empty XML element with two attributes,
 * compares equal when both fields match, clones memberwise and renders itself as display text.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Data
{   
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable] //Our proxies must be serializable
    public sealed class QueryOptionsData : ILfSerializable, IEquatable<QueryOptionsData>, ICloneable
    {
        public const string XmlElementName = "QueryOptions";

        private QueryTimeoutOption timeoutOption;
        /// <summary>
        /// Kept as a string; InProcessDataExecutor parses it only when the mode is
        /// ActivitySpecified. The default of 30 matches the fallback used in ReadXml.
        /// </summary>
        private string activityTimeoutInSeconds = "30";

        public QueryOptionsData() { }

        public QueryTimeoutOption TimeoutOption
        {
            get { return timeoutOption; }
            set { timeoutOption = value; }
        }

        public string ActivityTimeoutInSeconds
        {
            get { return activityTimeoutInSeconds; }
            set { activityTimeoutInSeconds = value; }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Missing attributes fall back to DBMSDefault and "30", so an element with no
                // attributes reads the same as a fresh instance.
                timeoutOption = XmlUtility.GetAttributeAsEnum<QueryTimeoutOption>(reader, "TimeoutOption", QueryTimeoutOption.DBMSDefault);
                activityTimeoutInSeconds = XmlUtility.GetAttributeAsString(reader, "Timeout", "30");
                // Consumes the element as empty, leaving the reader past it for the caller's next
                // read.
                XmlUtility.ReadEmptyElement(reader, null);
            }
            else
            {
                // Any other element name is reported as an error rather than skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "TimeoutOption", timeoutOption);
            writer.WriteAttributeString("Timeout", activityTimeoutInSeconds);
            writer.WriteEndElement();
        }

        public bool Equals(QueryOptionsData other)
        {
            if (other == null)
            {
                return false;
            }
            if (timeoutOption == other.timeoutOption
                && activityTimeoutInSeconds == other.activityTimeoutInSeconds)
            {
                return true;
            }
            return false;
        }

        public QueryOptionsData Clone()
        {
            // Both fields are an enum and an immutable string, so the shallow copy shares nothing
            // that can change.
            return (QueryOptionsData)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public override string ToString()
        {
            if (timeoutOption == QueryTimeoutOption.ActivitySpecified)
            {
                // Only the exact text "1" takes the singular unit. "30" shows as 30 plus the
                // plural seconds word, and "01" also uses the plural.
                if (activityTimeoutInSeconds != "1")
                {
                    return string.Format("{0} {1}",
                        activityTimeoutInSeconds, Obnevio.Workflow.CommonWorkflowStrings.Duration_Seconds);
                }
                return string.Format("{0} {1}",
                    activityTimeoutInSeconds, Obnevio.Workflow.CommonWorkflowStrings.Duration_Second);
            }
            // Every other mode shows the enum's display name instead of a number.
            return AttributeHelper.GetEnumDisplayName(timeoutOption);
        }
    }
}
