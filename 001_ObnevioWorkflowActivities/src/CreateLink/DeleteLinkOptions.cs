using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.CreateLink
{
    [Serializable()]
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    public sealed class DeleteLinkOptions : ILfSerializable, ICloneable
    {
        /// <summary>
        /// The name of the Options element.
        /// </summary>
        public const string XmlElementName = "Options";
        /// <summary>
        /// The name of the Warn attribute.
        /// </summary>
        public const string XmlAttributeWarn = "Warn";

        /// <summary>
        /// Replaced wholesale by the constructor overload or the DeleteLinkInfo setter, so it can
        /// become null; ReadXml, WriteXml and Clone then fail.
        /// </summary>
        private DeleteLinkInformation deleteLinkInfo = new DeleteLinkInformation();



        /// <summary>
        /// Defaults to true, matching the default ReadXml uses when the Warn attribute is absent.
        /// </summary>
        private bool warnIfDoesntExist = true;

        /// <summary>
        /// Constructs a new instance of <see cref="DeleteLinkOptions"/>.
        /// </summary>
        public DeleteLinkOptions()
        {

        }

        /// <summary>
        /// Constructs a new instance of <see cref="DeleteLinkOptions"/>.
        /// </summary>
        public DeleteLinkOptions(DeleteLinkInformation deleteLinkInfo)
        {
            this.deleteLinkInfo = deleteLinkInfo;
        }



        /// <summary>
        /// Gets or sets the link to delete.
        /// </summary>
        public DeleteLinkInformation DeleteLinkInfo
        {
            get
            {
                return deleteLinkInfo;
            }
            set
            {
                deleteLinkInfo = value;
            }
        }
        /// <summary>
        /// Gets or sets a value indicating if this instance will warn if the link isn't found on the targets.
        /// </summary>
        public bool WarnIfDoesntExist
        {
            get { return warnIfDoesntExist; }
            set { warnIfDoesntExist = value; }
        }

        /// <summary>
        /// Does nothing unless the reader is positioned on an Options element, leaving both fields
        /// unchanged. The Warn attribute must be read before Read moves off the start tag.
        /// </summary>
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, System.IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                warnIfDoesntExist = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeWarn, true);

                // Steps into the element's content so the link information starts at its own
                // element; an empty Options element would not have a matching end tag here.
                reader.Read();
                deleteLinkInfo.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
        }

        public void WriteXml(System.Xml.XmlWriter writer, System.IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Written as an attribute on the start tag, so it must come before the nested link
            // element is written.
            XmlUtility.WriteAttributeString(writer, XmlAttributeWarn, WarnIfDoesntExist);
            deleteLinkInfo.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a copy of this instance of the <see cref="Obnevio.Workflow.Activities.CreateLink.DeleteLinkOptions"/> class.
        /// </summary>
        public DeleteLinkOptions Clone()
        {
            DeleteLinkOptions options = new DeleteLinkOptions();
            // Deep copy of the link so the copy and this instance never share it; throws if the
            // link is null.
            options.DeleteLinkInfo = this.deleteLinkInfo.Clone();
            options.WarnIfDoesntExist = this.warnIfDoesntExist;
            return options;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
