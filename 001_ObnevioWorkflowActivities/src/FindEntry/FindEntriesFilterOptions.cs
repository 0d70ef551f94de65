/*
 * Holds which entry types a find-entries filter accepts and whether document and folder shortcuts
 * are resolved. It round-trips them as the attributes of an empty Filter element.
 * FilterOptionsSummaryAttribute reads these same three values to describe the filter.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.FindEntry.Runtime;
using System;
using System.Workflow.ComponentModel.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.FindEntry
{
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [Serializable]
    public class FindEntriesFilterOptions : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "Filter";
        public const string XmlAttributeDocShortcuts = "ResolveDocumentShortcuts";
        public const string XmlAttributeFolderShortcuts = "ResolveFolderShortcuts";
        public const string XmlAttributeTypes = "Types";

        private bool resolveDocumentShortcuts;
        private bool resolveFolderShortcuts;
        private FindEntriesTypeOptions typeOptions;

        public bool ResolveDocumentShortcuts
        {
            get { return resolveDocumentShortcuts; }
            set { this.resolveDocumentShortcuts = value; }
        }

        public bool ResolveFolderShortcuts
        {
            get { return resolveFolderShortcuts; }
            set { this.resolveFolderShortcuts = value; }
        }

        public FindEntriesTypeOptions Types
        {
            get { return typeOptions; }
            set { this.typeOptions = value; }
        }

        /// <summary>
        /// Acts only when IsStartElement finds a Filter start tag, after MoveToContent has skipped
        /// whitespace and comments. On any other node the object keeps its current values, nothing
        /// is thrown and no element is read, unlike AdvancedQuery.ReadXml. The element is expected
        /// to be empty, matching what WriteXml produces.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.IsStartElement(XmlElementName))
            {
                this.resolveDocumentShortcuts = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeDocShortcuts);
                this.resolveFolderShortcuts = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeFolderShortcuts);
                this.typeOptions = XmlUtility.GetAttributeAsEnum<FindEntriesTypeOptions>(reader, XmlAttributeTypes);
                XmlUtility.ReadEmptyElement(reader);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeDocShortcuts, this.resolveDocumentShortcuts);
            XmlUtility.WriteAttributeString(writer, XmlAttributeFolderShortcuts, this.resolveFolderShortcuts);
            // Types goes out as the enum's ToString text, so GetAttributeAsEnum must parse that
            // same text when it is read back.
            writer.WriteAttributeString(XmlAttributeTypes, this.typeOptions.ToString());

            writer.WriteEndElement();
        }

        #region ICloneable Members

        /// <summary>
        /// A memberwise copy is fully independent because all three fields are value types.
        /// </summary>
        public FindEntriesFilterOptions Clone()
        {
            return this.MemberwiseClone() as FindEntriesFilterOptions;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
