namespace Obnevio.Workflow.Activities.PDF.Field
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    using Obnevio.ComponentModel;
    using Obnevio.Serialization;

    /// <summary>
    /// Represents a PDF Signature
    /// </summary>
    [Serializable]
    [MemberwiseSerializable] // Activity datasource serialization with LfConnectionCache
    [PrimitiveSerializable] // State Persistence with LfConnectionCache
    public sealed class PDFSignatureValue : ICloneable, ILfSerializable
    {
        /// <summary>
        /// Name of the element this value is written under; ReadXml skips input not positioned on
        /// it.
        /// </summary>
        public const string XmlElementName = "Signature";
        private DateTime signDate;
        /// <summary>
        /// Text fields start empty, not null, but the full constructor and the setters can still
        /// set null.
        /// </summary>
        private string signReason = string.Empty;
        private string signer = string.Empty;
        private bool isValid;
        private bool isModified;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFSignatureValue"/> class.
        /// </summary>
        public PDFSignatureValue()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFSignatureValue"/> class.
        /// </summary>
        /// <param name="signDate">The sign date.</param>
        /// <param name="signer">The signer.</param>
        /// <param name="signReason">The signature reason.</param>
        /// <param name="isValid">if set to <c>true</c> the signature is valid.</param>
        /// <param name="isModified">The is modified.</param>
        public PDFSignatureValue(DateTime signDate, string signer, string signReason, bool isValid, bool isModified)
        {
            this.signDate = signDate;
            this.signer = signer;
            this.signReason = signReason;
            this.isValid = isValid;
            this.isModified = isModified;
        }

        /// <summary>
        /// Gets or sets the sign date.
        /// </summary>
        /// <value>The sign date.</value>
        public DateTime SignDate
        {
            get { return this.signDate; }
            set { this.signDate = value; }
        }

        /// <summary>
        /// Gets or sets the sign reason.
        /// </summary>
        /// <value>The sign reason.</value>
        public string SignReason
        {
            get { return this.signReason; }
            set { this.signReason = value; }
        }

        /// <summary>
        /// Gets or sets the signer.
        /// </summary>
        /// <value>The signer.</value>
        public string Signer
        {
            get { return this.signer; }
            set { this.signer = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid
        {
            get { return this.isValid; }
            set { this.isValid = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modified.
        /// </summary>
        /// <value><c>true</c> if this  instance is modified; otherwise, <c>false</c>.</value>
        public bool IsModified
        {
            get { return this.isModified; }
            set { this.isModified = value; }
        }

        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        /// <returns>A <see cref="PDFSignatureValue"/> instance.</returns>
        public PDFSignatureValue Clone()
        {
            // A shallow copy is complete here, since every field is a value type or an immutable
            // string.
            return (PDFSignatureValue)this.MemberwiseClone();
        }

        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (String.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
            {
                // Child elements are read by position, not by name, so the order must match
                // WriteXml.
                reader.Read();

                // The date is read as UTC.
                this.signDate = XmlUtility.ReadElementContentAsUTCDateTime(reader);
                this.signer = reader.ReadElementContentAsString();
                this.signReason = reader.ReadElementContentAsString();
                this.isValid = reader.ReadElementContentAsBoolean();
                // The modified flag is optional, so older data without it still loads, leaving it
                // false.
                if (reader.Name == "IsModified")
                {
                    this.isModified = reader.ReadElementContentAsBoolean();
                }

                // Expects the element to have children; this holds for everything WriteXml writes.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(PDFSignatureValue.XmlElementName);

            // The element order here is the order ReadXml relies on.
            XmlUtility.WriteElementString(writer, "Date", this.signDate);
            writer.WriteElementString("Signer", this.signer);
            writer.WriteElementString("Reason", this.signReason);
            XmlUtility.WriteElementString(writer, "IsValid", this.isValid);
            XmlUtility.WriteElementString(writer, "IsModified", this.isModified);
            
            writer.WriteEndElement();
        }
    }
}
