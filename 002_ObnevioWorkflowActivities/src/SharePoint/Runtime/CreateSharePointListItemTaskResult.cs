/*
 * Wraps the list item reference that the create list item task returns. It is written as a
 * CreateSharePointListItemTaskResult element around the reference's own XML, and read back into
 * the same reference object.
 */
using System;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
    /// <summary>The result of the create list item task: the reference to the item (or document) made.</summary>
    [Serializable]
    public class CreateSharePointListItemTaskResult : ILfSerializable, ICloneable
    {
        public const string XmlElementName = "CreateSharePointListItemTaskResult";

        /// <summary>
        /// Starts with an empty reference so that ReadXml has an object to fill.
        /// </summary>
        public CreateSharePointListItemTaskResult()
            : this(new SharePointListItemReference())
        {
        }

        public CreateSharePointListItemTaskResult(SharePointListItemReference reference)
        {
            Reference = reference;
        }

        public SharePointListItemReference Reference { get; set; }

        public CreateSharePointListItemTaskResult Clone()
        {
            // Clones the reference too, so the copy and the original do not share it.
            return new CreateSharePointListItemTaskResult(Reference.Clone());
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            // ReadStartElement moves onto the reference's element, and ReadEndElement afterwards
            // consumes this element's end tag.
            reader.ReadStartElement(XmlElementName);
            Reference.ReadXml(reader, version, provider);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            Reference.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
    }
}
