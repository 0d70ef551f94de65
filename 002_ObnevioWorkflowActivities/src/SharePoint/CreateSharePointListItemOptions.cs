/*
 * Holds the settings the create list item activity runs with, and writes them to and reads them
 * from a single Options element. WriteXml emits the IsDocLib and DefaultViewUrl attributes, then
 * the ListName, FolderName, Url and Fields children in that order. ReadXml expects the same order,
 * and takes FolderName, Url and Fields only when they are present. Clone gives a copy whose field
 * list can change without touching the original's.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// What the create list item activity runs with (made from its proxy options at publishing): the list or
    /// document library, the folder, the document's URL and the field values. Written as its proxy options are (CreateSharePointListItemProxyOptions).
    /// </summary>
    [Serializable]
    [MemberwiseSerializable]
    [PrimitiveSerializable]
    public sealed class CreateSharePointListItemOptions : ILfSerializable, ICloneable
    {
        private const string XmlElementName = "Options";
        private const string XmlElementFields = "Fields";
        private const string XmlAttributeIsDocLibName = "IsDocLib";
        private const string XmlAttributeDefaultViewUrl = "DefaultViewUrl";
        private const string XmlElementListName = "ListName";
        private const string XmlElementFolderName = "FolderName";
        private const string XmlElementUrlName = "Url";

        public string ListName { get; set; }

        public string Folder { get; set; }

        public string Url { get; set; }

        public string DefaultViewUrl { get; set; }

        public bool IsDocumentLibrary { get; set; }

        /// <summary>
        /// Starts as an empty list, and ReadXml clears and refills this same list in place.
        /// </summary>
        public List<SharePointFieldActivityData> FieldData { get; set; } = new List<SharePointFieldActivityData>();

        public CreateSharePointListItemOptions Clone()
        {
            // MemberwiseClone shares the field list, so the next line replaces it with a list of
            // cloned fields; the strings and the flag need no copying.
            CreateSharePointListItemOptions copy = (CreateSharePointListItemOptions)MemberwiseClone();
            copy.FieldData = FieldData.ConvertAll(field => field.Clone());
            return copy;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            // The attributes are read while the reader still sits on the Options start tag,
            // because after the Read below they are out of reach.
            IsDocumentLibrary = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsDocLibName, false);
            DefaultViewUrl = XmlUtility.GetAttributeAsString(reader, XmlAttributeDefaultViewUrl, string.Empty);
            reader.Read();
            // The first child is taken as the list name whatever its element name, so ListName
            // must come first.
            ListName = reader.ReadElementContentAsString();
            // Folder and Url keep their old values when their elements are absent; a null that was
            // written out as an empty element reads back as an empty string.
            if (reader.Name == XmlElementFolderName)
                Folder = reader.ReadElementContentAsString();
            if (reader.Name == XmlElementUrlName)
                Url = reader.ReadElementContentAsString();
            // Cleared first, so that fields from an earlier read of a reused instance do not stay.
            FieldData.Clear();
            if (reader.Name == XmlElementFields)
            {
                // An empty Fields element has no end tag, so only a non-empty one gets
                // ReadEndElement after its fields. IsEmptyElement has to be taken before Read,
                // because Read moves off the start tag.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    // Each field's ReadXml must leave the reader past its own element, or this
                    // loop would not advance.
                    while (reader.Name == SharePointFieldActivityData.XmlElementName)
                    {
                        SharePointFieldActivityData field = new SharePointFieldActivityData();
                        field.ReadXml(reader, version, provider);
                        FieldData.Add(field);
                    }
                    reader.ReadEndElement();
                }
            }
            // Consumes the Options end tag and leaves the reader on whatever follows.
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsDocLibName, IsDocumentLibrary);
            writer.WriteAttributeString(XmlAttributeDefaultViewUrl, DefaultViewUrl);
            writer.WriteElementString(XmlElementListName, ListName);
            writer.WriteElementString(XmlElementFolderName, Folder);
            writer.WriteElementString(XmlElementUrlName, Url);
            writer.WriteStartElement(XmlElementFields);
            foreach (SharePointFieldActivityData field in FieldData)
                field.WriteXml(writer, provider);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
