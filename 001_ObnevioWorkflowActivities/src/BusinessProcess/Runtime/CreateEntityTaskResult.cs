using System;
using System.Linq;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    [Serializable]
    public class CreateEntityTaskResult : ILfSerializable
    {
        /// <summary>
        /// The XML element name
        /// </summary>
        public const string XmlElementName = "CreateEntityTaskResult";

        BusinessProcessEntityReference reference;

        /// <summary>
        /// Constructs a <see cref="CreateEntityTaskResult" />.
        /// </summary>
        public CreateEntityTaskResult()
        {
            // The reference is never null, so ReadXml and WriteXml can call it without checks.
            reference = new BusinessProcessEntityReference();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateEntityTaskResult"/> class.
        /// </summary>
        /// <param name="reference">The reference.</param>
        public CreateEntityTaskResult(BusinessProcessEntityReference reference)
        {
            this.reference = reference;
            // A null argument is replaced with an empty reference to keep the never-null rule.
            if (reference == null) { this.reference = new BusinessProcessEntityReference(); }
        }


        /// <summary>
        /// Gets the reference.
        /// </summary>
        /// <value>The reference.</value>
        public BusinessProcessEntityReference Reference
        {
            get
            {
                return reference;
            }
        }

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
                // Reads into the existing reference object rather than replacing it.
                reference.ReadXml(reader, version, provider);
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
            writer.WriteEndElement();
        }
    }
}
