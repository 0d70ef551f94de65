using System;
using System.Xml;
using Obnevio.Serialization;
using System.Globalization;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Signatures
{
    /// <summary>
    /// One signature's details as read from the repository. Serialized as a DocumentSignature
    /// element whose attributes hold the id, version, flags and date, and whose child elements are
    /// Comment, Signer (carrying the SID attribute) and IssuedTo, in that order.
    /// </summary>
    [Serializable]
    [PrimitiveSerializable]
    public class DocumentSignatureInformation : ILfSerializable, ICloneable
    {
        /// <summary>
        /// Default element name.
        /// </summary>
        public const string XmlElementName = "DocumentSignature";

        /// <summary>
        /// Default XML attribute name for indicating whether a signature is valid.
        /// </summary>
        public const string XmlAttributeIsValid = "IsValid";

        /// <summary>
        /// Default XML attribute for indicating whether the document has been modified since signing.
        /// </summary>
        public const string XmlAttributeIsModified = "IsModified";

        /// <summary>
        /// Default XML attribute name for the timestamp indicating when the signature was made.
        /// </summary>
        public const string XmlAttributeSignedOn = "SignedOn";

        /// <summary>
        /// Default XML attribute name for the ID number of the signature.
        /// </summary>
        public const string XmlAttributeId = "Id";

        /// <summary>
        /// Default XML attribute name for the document version that the signature correlates to.
        /// </summary>
        public const string XmlAttributeVersion = "Version";

        /// <summary>
        /// Default XML attribute name for indicating that the signature is a counter signature.
        /// </summary>
        public const string XmlAttributeIsCounterSig = "IsCounterSig";

        /// <summary>
        /// Default XML element name for the reason.
        /// </summary>
        public const string XmlElementComment = "Comment";

        /// <summary>
        /// Default XML element name for the signer.
        /// </summary>
        public const string XmlElementSigner = "Signer";

        /// <summary>
        /// Default XML attribute name for the security ID of the signer.
        /// </summary>
        public const string XmlAttributeSID = "SID";

        /// <summary>
        /// Default XML element name for the name of the certificate holder.
        /// </summary>
        public const string XmlElementIssuedTo = "IssuedTo";

        /// <summary>
        /// Default XML element name for the image of the signature (when appearance when set).
        /// </summary>
        public const string XmlElementImage = "Image";

        /// <summary>
        /// Default XML attribute name for the MIME type of the signature image.
        /// </summary>
        public const string XmlAttributeMIMEType = "MimeType";

        /// <summary>
        /// -1 marks an id or version that has not been set. Both are written and read back
        /// unchanged, so -1 round-trips as is.
        /// </summary>
        private int signatureId = -1;
        private int documentVersion = -1;
        private bool isCounterSignature = false;
        private string comment = null;
        private string signerSID = null;
        private string signerName = null;
        private string issuedTo = null;
        /// <summary>
        /// Stays default(DateTime) until assigned. ReadXml passes DateTime.MinValue as the fallback
        /// for the SignedOn attribute.
        /// </summary>
        private DateTime signedOn = default(DateTime);
        private bool isValid = false;
        private bool isModified = false;

        public int DocumentVersion
        {
            get
            {
                return this.documentVersion;
            }
            set
            {
                this.documentVersion = value;
            }
        }

        public int SignatureId
        {
            get
            {
                return this.signatureId;
            }
            set
            {
                this.signatureId = value;
            }
        }

        public bool IsCounterSignature
        {
            get
            {
                return this.isCounterSignature;
            }
            set
            {
                this.isCounterSignature = value;
            }
        }

        public string Comment
        {
            get
            {
                return this.comment;
            }
            set
            {
                this.comment = value;
            }
        }

        public string SignerSID
        {
            get
            {
                return this.signerSID;
            }
            set
            {
                this.signerSID = value;
            }
        }

        public string SignerName
        {
            get
            {
                return this.signerName;
            }
            set
            {
                this.signerName = value;
            }
        }

        public string IssuedTo
        {
            get
            {
                return this.issuedTo;
            }
            set
            {
                this.issuedTo = value;
            }
        }

        public DateTime SignedOn
        {
            get
            {
                return this.signedOn;
            }
            set
            {
                this.signedOn = value;
            }
        }

        public bool IsValid
        {
            get
            {
                return this.isValid;
            }
            set
            {
                this.isValid = value;
            }
        }

        public bool IsModified
        {
            get
            {
                return isModified;
            }
            set
            {
                this.isModified = value;
            }
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // All attributes are read while the reader is still on the start tag. ReadStartElement
            // moves into the content, and after that they are no longer reachable.
            if (reader.Name == XmlElementName)
            {
                this.SignatureId = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeId);
                this.documentVersion = XmlUtility.GetAttributeAsInt32(reader, XmlAttributeVersion);
                this.IsCounterSignature = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsCounterSig);
                this.isValid = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsValid);
                this.isModified = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributeIsModified);
                this.signedOn = XmlUtility.GetAttributeAsInvariantDateTime(reader, XmlAttributeSignedOn,
                    DateTimeStyles.AllowWhiteSpaces, DateTime.MinValue);
                reader.ReadStartElement(DocumentSignatureInformation.XmlElementName);
                // Child elements are read by position, not by name, so they must follow the order
                // WriteXml emits: Comment, Signer, IssuedTo.
                this.Comment = reader.ReadElementContentAsString();
                // The SID attribute is taken while the reader sits on the Signer start tag. The
                // content read on the next line moves past it.
                this.SignerSID = reader.GetAttribute(DocumentSignatureInformation.XmlAttributeSID);
                this.signerName = reader.ReadElementContentAsString();
                this.issuedTo = reader.ReadElementContentAsString();
                // Image is optional and is consumed without being kept. Reading it lets
                // ReadEndElement find the closing DocumentSignature tag.
                if (reader.Name == XmlElementImage)
                {
                    String base64image = reader.ReadElementContentAsString();
                    // Currently I have not seen a use for this. When getting signature
                    // information through LFSO.
                }
                reader.ReadEndElement();
            }
            else
            {
                // Any element other than DocumentSignature is rejected rather than skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, DocumentSignatureInformation.XmlElementName, false);
            }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // The order of child elements here is the order ReadXml depends on. Change both
            // together.
            writer.WriteStartElement(DocumentSignatureInformation.XmlElementName);
            XmlUtility.WriteAttributeString(writer, XmlAttributeId, SignatureId);
            XmlUtility.WriteAttributeString(writer, XmlAttributeVersion, this.documentVersion);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsCounterSig, this.IsCounterSignature);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsValid, this.isValid);
            XmlUtility.WriteAttributeString(writer, XmlAttributeIsModified, this.isModified);
            XmlUtility.WriteAttributeString(writer, XmlAttributeSignedOn, this.SignedOn);
            writer.WriteElementString(DocumentSignatureInformation.XmlElementComment, this.Comment);
            writer.WriteStartElement(DocumentSignatureInformation.XmlElementSigner);
            // The attribute must be written before WriteValue, because attributes cannot follow
            // element content.
            writer.WriteAttributeString(DocumentSignatureInformation.XmlAttributeSID, this.SignerSID);
            writer.WriteValue(this.SignerName);
            writer.WriteEndElement();
            writer.WriteElementString(DocumentSignatureInformation.XmlElementIssuedTo, this.IssuedTo);
            writer.WriteEndElement();
        }

        public DocumentSignatureInformation Clone()
        {
            // A shallow copy is enough, since every field is a value type or an immutable string.
            return (DocumentSignatureInformation)this.MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
