/*
 * Wraps the target settings for deleting signatures in an XML element named
 * DeleteSignatureOptions, so they can be saved and loaded with the workflow, copied and compared.
 * Reading and writing hand the inner content to SignatureTargetProperties, and cloning gives the
 * copy its own target.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Signatures
{
    [PrimitiveSerializable]
    [Serializable]
    public class DeleteSignatureOptions : ILfSerializable, ICloneable, IEquatable<DeleteSignatureOptions>
    {
        public const string XmlElementName = "DeleteSignatureOptions";

        /// <summary>
        /// Starts non-null, so ReadXml, Clone and Equals can call into it on a new instance.
        /// </summary>
        private SignatureTargetProperties target = new SignatureTargetProperties();

        public SignatureTargetProperties Target
        {
            get { return target; }
            set { target = value; }
        }

        #region ILfSerializable members

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must sit on the DeleteSignatureOptions start element; any other element
            // is reported through XmlUtility instead of being read.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);

                this.target.ReadXml(reader, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            this.target.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion

        #region ICloneable members

        public DeleteSignatureOptions Clone()
        {
            var cloneValue = (DeleteSignatureOptions)this.MemberwiseClone();
            // MemberwiseClone alone would leave both objects sharing one target; replacing it with
            // the target's own clone lets the copy be edited independently.
            cloneValue.target = this.target.Clone();
            return cloneValue;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable members

        public bool Equals(DeleteSignatureOptions other)
        {
            if (other == null)
            {
                return false;
            }

            if (!this.target.Equals(other.target))
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
