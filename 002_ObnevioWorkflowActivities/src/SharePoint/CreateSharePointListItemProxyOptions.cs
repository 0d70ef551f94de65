/*
 * Holds the settings for creating a SharePoint list item: list name, subfolder, server URL,
 * default view URL, a document-library flag and an ordered list of field values. ReadXml and
 * WriteXml keep the same element order, so an object written by one can be read back by the other.
 * Clone gives a deep copy, including each field entry. GetActivityOptions turns the settings into
 * the activity's own options type, converting each field in order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// Configuration for Create SharePoint List Item activity.
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    [CombinedPropertiesSummary("ListName", "Folder", "Url", "FieldData")]
    public sealed class CreateSharePointListItemProxyOptions : ILfSerializable, ICloneable
    {
        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string XmlElementName = "Options";

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string XmlElementFields = "Fields";

        /// <summary>
        /// Name of the XML attribute.
        /// </summary>
        public const string XmlAttributeIsDocLibName = "IsDocLib";

        /// <summary>
        /// Name of the XML attribute.
        /// </summary>
        public const string XmlAttributeDefaultViewUrl = "DefaultViewUrl";

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string XmlElementListName = "ListName";

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string XmlElementFolderName = "FolderName";

        /// <summary>
        /// Name of the XML element.
        /// </summary>
        public const string XmlElementUrlName = "Url";

        /// <summary>
        /// fields starts as an empty list, so FieldData is non-null on a new instance and ReadXml
        /// can append to it straight away.
        /// </summary>
        private bool isDocumentLibrary;
        private string folderName;
        private string listName;
        private string url;
        private string defaultViewUrl;
        private List<SharePointFieldProxyData> fields = new List<SharePointFieldProxyData>();

        /// <summary>
        /// Default constructor
        /// </summary>
        public CreateSharePointListItemProxyOptions()
        {
        }

        /// <summary>
        /// Field data.
        /// </summary>
        [SRListSummary("SharePoint_ColumnValues", UseBullets = true)]
        public List<SharePointFieldProxyData> FieldData
        {
            get { return fields; }
            set { fields = value; }
        }

        /// <summary>
        /// Folder defined by user.
        /// </summary>
        [SRFormatSummary("Subfolder", UseCommonWorkflowResources = true)]
        public string Folder
        {
            get { return folderName; }
            set { folderName = value; }
        }

        /// <summary>
        /// List name defined by user.
        /// </summary>
        [SRFormatSummary("ListNameSummaryFormat")]
        public string ListName
        {
            get { return listName; }
            set { listName = value; }
        }

        /// <summary>
        /// SharePoint server url.
        /// </summary>
        [SRFormatSummary("URL", UseCommonWorkflowResources = true)]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Default view Url defined by user.
        /// </summary>
        public string DefaultViewUrl
        {
            get { return defaultViewUrl; }
            set { defaultViewUrl = value; }
        }

        /// <summary>
        /// Value is true if target list is a document library.
        /// </summary>
        public bool IsDocumentLibrary
        {
            get { return isDocumentLibrary; }
            set { isDocumentLibrary = value; }
        }

        /// <summary>
        /// The untyped interface call returns the same deep copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Creates a deep copy of this object.
        /// </summary>
        public CreateSharePointListItemProxyOptions Clone()
        {
            // MemberwiseClone copies the strings and the flag but shares the list reference, which
            // the next line replaces.
            CreateSharePointListItemProxyOptions copy = (CreateSharePointListItemProxyOptions)this.MemberwiseClone();
            copy.FieldData = new List<SharePointFieldProxyData>(this.fields.Count);
            foreach (SharePointFieldProxyData proxyData in this.fields)
            {
                // Each field entry is cloned, so editing the copy's fields does not reach the
                // original.
                copy.fields.Add(proxyData.Clone());
            }
            return copy;
        }

        /// <summary>
        /// Create activity equivalent options from proxy.
        /// </summary>
        public CreateSharePointListItemOptions GetActivityOptions()
        {
            // Every scalar setting is copied across, and FieldData is converted entry by entry in
            // its existing order.
            CreateSharePointListItemOptions options = new CreateSharePointListItemOptions();
            options.ListName = this.ListName;
            options.Folder = this.Folder;
            options.Url = this.Url;
            options.IsDocumentLibrary = this.IsDocumentLibrary;
            options.DefaultViewUrl = this.DefaultViewUrl;

            foreach (SharePointFieldProxyData proxydata in this.FieldData)
            {
                options.FieldData.Add(proxydata.GetActivityData());
            }

            return options;
        }

        /// <summary>
        /// Compares options for equality.
        /// </summary>
        public bool Equals(CreateSharePointListItemProxyOptions other)
        {
            // Only Folder, ListName and FieldData are compared. Two options that differ only in
            // Url, DefaultViewUrl or IsDocumentLibrary compare equal.
            if ((this.Folder != other.Folder) ||
                (this.ListName != other.ListName) ||
                (this.FieldData.Count != other.FieldData.Count))
                return false;

            // Fields are compared pairwise by position, so the same fields in a different order
            // compare unequal.
            for (int i = 0; i < this.FieldData.Count; i++)
            {
                if (!this.FieldData[i].Equals(other.FieldData[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the options from XML.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the Options element. Otherwise nothing is read and
            // the reader does not move.
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before Read() moves into the children. A missing attribute
                // gives false or an empty string.
                this.isDocumentLibrary = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsDocLibName, false);
                this.defaultViewUrl = XmlUtility.GetAttributeAsString(reader, XmlAttributeDefaultViewUrl, string.Empty);

                // Moves to the first child element, whose content is taken as the list name
                // whatever that child is called. ReadElementContentAsString then moves past it.
                reader.Read();
                this.listName = reader.ReadElementContentAsString();

                // FolderName and Url are optional, but they are recognized only in this order.
                if (reader.Name == XmlElementFolderName)
                {
                    this.folderName = reader.ReadElementContentAsString();
                }

                if (reader.Name == XmlElementUrlName)
                {
                    this.url = reader.ReadElementContentAsString();
                }

                if (reader.Name == XmlElementFields)
                {
                    // IsEmptyElement must be taken before Read() moves off the element. An empty
                    // Fields element has no end tag, so ReadEndElement must not be called for it.
                    bool isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Each pass reads one field entry. The loop stops at the Fields end tag or
                        // at end of input. Entries are appended to the existing list rather than
                        // replacing it.
                        do
                        {
                            SharePointFieldProxyData proxyData = new SharePointFieldProxyData();
                            proxyData.ReadXml(reader, version, provider);
                            this.fields.Add(proxyData);
                        }
                        while (reader.Name != XmlElementFields && reader.NodeType != XmlNodeType.None);
                        reader.ReadEndElement();
                    }
                }

                // Consumes the closing Options tag.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the options to XML.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes attributes, then ListName, FolderName, Url and Fields, the order ReadXml
            // expects.
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsDocLibName, this.IsDocumentLibrary);
            writer.WriteAttributeString(XmlAttributeDefaultViewUrl, this.defaultViewUrl);
            writer.WriteElementString(XmlElementListName, listName);
            // A null folder or URL is written as an empty element and read back as an empty
            // string, so null does not survive a round trip.
            writer.WriteElementString(XmlElementFolderName, this.folderName);
            writer.WriteElementString(XmlElementUrlName, this.url);
            // With no fields this writes an empty Fields element, which ReadXml detects through
            // IsEmptyElement.
            writer.WriteStartElement(XmlElementFields);

            foreach (SharePointFieldProxyData proxydata in this.FieldData)
                proxydata.WriteXml(writer, provider);

            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
