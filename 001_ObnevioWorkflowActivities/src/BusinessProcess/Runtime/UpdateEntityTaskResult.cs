using System;
using System.Linq;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    [Serializable]
    public class UpdateEntityTaskResult : ILfSerializable
    {
        /// <summary>
        /// The XML element name
        /// </summary>
        public const string XmlElementName = "UpdateEntityTaskResult";

        BusinessProcessEntityReference reference;

        /// <summary>
        /// Constructs a <see cref="UpdateEntityTaskResult" />.
        /// </summary>
        public UpdateEntityTaskResult()
        {
            reference = new BusinessProcessEntityReference();
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateEntityTaskResult"/> class.
        /// </summary>
        /// <param name="reference">The reference.</param>
        public UpdateEntityTaskResult(BusinessProcessEntityReference reference)
        {
            this.reference = reference;
            // A null argument is replaced with an empty reference so the reference is never null.
            if (reference == null) { this.reference = new BusinessProcessEntityReference(); }
        }

         /// <summary>   
        /// Contains information about the entry will be created or updated
        /// </summary>
        /// <value>The reference to entry.</value>
        public BusinessProcessEntityReference Reference
        {
            get
            {
                return reference;
            }
        }

        /// <summary>
        /// Gets or sets the time stamp of this entity.
        /// </summary>
        /// <value>The time stamp.</value>
        public DateTime TimeStamp { get; set; }


        /// <summary>
        /// Written and read after the reference; TimeStamp is not part of the XML.
        /// </summary>
        public string OldStatus { get; set; }

         /// <summary>
        /// Read into the object from xml reader
        /// </summary>
        /// <param name="reader">xml reader</param>
        /// <param name="version">version, reserved for backward compatibility checking, not finished</param>
        /// <param name="provider">provider</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                reference.ReadXml(reader, version, provider);

                // OldStatus is required right after the reference; XML without it fails here.
                OldStatus = reader.ReadElementContentAsString();

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Write this object to xml writer
        /// </summary>
        /// <param name="writer">xml writer</param>
        /// <param name="provider">provider</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            reference.WriteXml(writer, provider);
            writer.WriteElementString("OldStatus", OldStatus);
            writer.WriteEndElement();
        }
    }
}
