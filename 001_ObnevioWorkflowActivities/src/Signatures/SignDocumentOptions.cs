using System;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Objects;
using Obnevio.Serialization;
using System.Xml;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// Options for the SignDocument activity.
    /// </summary>
    [Serializable()]
    [PrimitiveSerializable]
    public class SignDocumentOptions : ILfSerializable, ICloneable, IEquatable<SignDocumentOptions>
    {
        #region internal xml constants
        /// <summary>
        /// Element name on both read and write; reading any other element throws.
        /// </summary>
        public const string XmlElementName = "SignatureOptions";
        /// <summary>
        /// Written even when the id is null, in which case XmlWriter omits the value as empty.
        /// </summary>
        public const string XmlAttributeId = "CertificateId";
        #endregion

        /// <summary>
        /// Both parts start non-null, so readers and the proxy can use them without null checks.
        /// </summary>
        private SignatureSigningProperties properties = new SignatureSigningProperties();
        private SignatureTargetProperties target = new SignatureTargetProperties();

        private string internalCertificateId;

        /// <summary>
        /// Gets or sets the id of the certificate element to use when signing the document.
        /// </summary>
        public string InternalCertificateId
        {
            get { return this.internalCertificateId; }
            set 
            {
                this.internalCertificateId = value; 
            }
        }

        /// <summary>
        /// Signing Properties
        /// </summary>
        public SignatureSigningProperties Properties
        {
            get { return this.properties; }
            set { this.properties = value; }
        }

        /// <summary>
        /// Target properties
        /// </summary>
        public SignatureTargetProperties Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

        #region ILfSerializable Members

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == SignDocumentOptions.XmlElementName)
            {
                // The attribute must be read before ReadStartElement moves the reader past the
                // start tag.
                this.internalCertificateId = reader.GetAttribute(SignDocumentOptions.XmlAttributeId);
                reader.ReadStartElement(SignDocumentOptions.XmlElementName);

                // The signing properties must come before the target, mirroring WriteXml; swapping
                // either side breaks round trips.
                this.properties.ReadXml(reader, version, provider);
                this.target.ReadXml(reader, version, provider);

                // Expects the reader to be on the closing tag once both children have consumed
                // their content.
                reader.ReadEndElement();
            }
            else Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeId, this.internalCertificateId);

            // Order must match ReadXml: signing properties, then target.
            this.properties.WriteXml(writer, provider);
            this.target.WriteXml(writer, provider);

            writer.WriteEndElement();
        }

        #endregion

        #region Methods
        #region ICloneable Members

        /// <summary>
        /// Creates a copy of the options, including copies of the signing and target properties.
        /// </summary>
        /// <returns></returns>
        public SignDocumentOptions Clone()
        {
            // The memberwise copy shares the certificate id string, which is immutable; the two
            // mutable parts are cloned separately so the copy can be edited independently.
            SignDocumentOptions options = (SignDocumentOptions)this.MemberwiseClone();
            options.properties = this.properties.Clone();
            options.target = this.target.Clone();

            return options;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion

        #region IEquatable<SignDocumentOptions> Members
        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other"/> parameter; otherwise, false.
        /// </returns>
        public bool Equals(SignDocumentOptions other)
        {
            // No GetHashCode override is shown, so equal options may hash differently in
            // dictionaries.
            if (other == null) return false;

            if (!string.Equals(this.internalCertificateId, other.internalCertificateId)) return false;
            if (!this.target.Equals(other.target)) return false;
            if (!this.properties.Equals(other.properties)) return false;

            return true;
        }

        #endregion
        #endregion
    }
}
