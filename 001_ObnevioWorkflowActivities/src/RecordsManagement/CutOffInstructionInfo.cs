/*
 * Holds one cutoff instruction as flat fields: ids, an interval, two enum settings and two
 * strings. It copies them to and from a single XML element. ReadXml fills every property from
 * attributes of the reader's current CutoffInstructionInfo element, and WriteXml writes the same
 * nine attributes back, so both methods must keep using the same names. Those names differ from
 * the ones RecordsManagementCutoffInstructionOptions uses, for example CalendarCycleId against
 * CalendarCycle, so XML in one format cannot be read as the other.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    using static RecordsManagementCutoffInstructionOptions;

    [Serializable]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public class CutoffInstructionInfo : ICloneable, ILfSerializable
    {

        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public RARetentionType RetentionType { get; set; }

        public int CalendarCycleId { get; set; }

        public int Interval { get; set; }

        public RARetentionTriggerAction TriggerAction { get; set; }

        public int TriggerLocationId { get; set; }

        public int TriggerLinkTypeId { get; set; }

        /// <summary>
        /// Element and attribute names shared by ReadXml and WriteXml; renaming one stops ReadXml
        /// from finding values in XML saved under the old name.
        /// </summary>
        private const string XmlElementName = "CutoffInstructionInfo";
        private const string XmlAttributeId = "Id";
        private const string XmlAttributeName = "Name";
        private const string XmlAttributeDescription = "Description";
        private const string XmlAttributeRetentionType = "RetentionType";
        private const string XmlAttributeCalendarCycleId = "CalendarCycleId";
        private const string XmlAttributeInterval = "Interval";
        private const string XmlAttributeTriggerAction = "TriggerAction";
        private const string XmlAttributeTriggerLocationId = "TriggerLocationId";
        private const string XmlAttributeTriggerLinkTypeId = "TriggerLinkTypeId";

        public override string ToString()
        {
            // A null Name is shown as an empty string, so display code never receives null.
            return Name ?? string.Empty;
        }
        #region ICloneable Members
        /// <summary>
        /// Every property is an int, an enum or a string, so this memberwise copy shares nothing
        /// mutable with the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
        #endregion
        #region ILfSerializable
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must already be on the CutoffInstructionInfo start element; any other
            // element name raises the unexpected-element error instead of reading.
            if (reader.Name == XmlElementName)
            {
                // The third argument of each call is the default for that attribute: 0 for ids and
                // Interval, an empty string for text, Unknown and None for the two enums.
                Id = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId, 0);
                Name = XmlUtility.GetAttributeAsString(reader, XmlAttributeName, string.Empty);
                Description = XmlUtility.GetAttributeAsString(reader, XmlAttributeDescription, string.Empty);
                RetentionType = XmlUtility.GetAttributeAsEnum(reader, XmlAttributeRetentionType, RARetentionType.Unknown);
                CalendarCycleId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeCalendarCycleId, 0);
                Interval = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeInterval, 0);
                TriggerAction = XmlUtility.GetAttributeAsEnum(reader, XmlAttributeTriggerAction, RARetentionTriggerAction.None);
                TriggerLocationId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeTriggerLocationId, 0);
                TriggerLinkTypeId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeTriggerLinkTypeId, 0);

                // WriteXml writes all data as attributes and no child content, so the element is
                // consumed as an empty element.
                XmlUtility.ReadEmptyElement(reader);
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, Id);
            // Name and Description are written through XmlWriter directly, while the ints and
            // enums go through the XmlUtility overloads.
            writer.WriteAttributeString(XmlAttributeName, Name);
            writer.WriteAttributeString(XmlAttributeDescription, Description);
            XmlUtility.WriteAttributeString(writer, XmlAttributeRetentionType, RetentionType);
            XmlUtility.WriteAttributeString(writer, XmlAttributeCalendarCycleId, CalendarCycleId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeInterval, Interval);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTriggerAction, TriggerAction);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTriggerLocationId, TriggerLocationId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeTriggerLinkTypeId, TriggerLinkTypeId);
            writer.WriteEndElement();
        }

        #endregion
    }
}
