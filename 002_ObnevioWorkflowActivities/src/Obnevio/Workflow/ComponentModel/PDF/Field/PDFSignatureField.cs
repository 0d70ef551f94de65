/*
 * Represents a signature field and checks the signature it holds. FillFieldValueCore has
 * PDFSignatureFieldData.FillData ask iTextSharp to verify the field's signature, record the
 * signing date, reason and signer name, flag whether the document changed after signing, and
 * validate the signer's certificate chain against the local machine's trusted root certificates.
 * Those roots are loaded on the first chain check and cached in a static list shared by every
 * signature field. The resulting data object can be shallow-cloned and round-trips through XML via
 * WriteXml and ReadXml in a fixed element order.
 */
using System;
using Obnevio.DocumentServices;
using iTextSharp.text.pdf;
using System.Collections;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.X509;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.PDF.Field
{
    [Serializable]
    public class PDFSignatureField : PDFField
    {
        #region Static fields

        /// <summary>
        /// Null until the Certificates getter first runs; after that it holds the trusted roots in
        /// the BouncyCastle form that PdfPkcs7.VerifyCertificates expects.
        /// </summary>
        private static System.Collections.Generic.List<Org.BouncyCastle.X509.X509Certificate> AllCertificates;

        #endregion

        #region Static properties

        private static System.Collections.Generic.List<Org.BouncyCastle.X509.X509Certificate> Certificates
        {
            get
            {
                // Lazy load: the store is read on the first signature check and reused for later
                // ones, so roots added to the store afterwards are not in this cached list.
                if (AllCertificates == null)
                {
                    ReadAllCertificates();
                }

                return AllCertificates;
            }
        }

        #endregion

        #region Constructors

        public PDFSignatureField(string fieldName, float[] fieldPositions, AcroFields.Item item) :
            base(fieldName, fieldPositions, item)
        {
            this.Type = PDFFieldType.Signature;
        }

        #endregion

        #region Inherited methods

        protected override bool FillFieldValueCore(AcroFields acroFields)
        {
            PDFSignatureFieldData fieldData = new PDFSignatureFieldData();
            fieldData.FillData(acroFields, this.Name);
            this.FieldData = fieldData;

            return true;
        } // End method FillFieldValueCore

        #endregion

        #region Static methods

        /// <summary>
        /// Reads the local machine's trusted root store and converts each certificate to a
        /// BouncyCastle certificate, the form PdfPkcs7.VerifyCertificates takes. Any earlier list
        /// is replaced.
        /// </summary>
        private static void ReadAllCertificates()
        {
            X509Store certStore = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
            certStore.Open(OpenFlags.ReadOnly);
            X509CertificateCollection certs = certStore.Certificates;

            X509CertificateParser certParser = new X509CertificateParser();

            AllCertificates = new System.Collections.Generic.List<Org.BouncyCastle.X509.X509Certificate>();
            // Each certificate is re-parsed from its raw DER bytes because the .NET and
            // BouncyCastle certificate types are unrelated classes.
            foreach (X509Certificate2 cert in certs)
            {
                Org.BouncyCastle.X509.X509Certificate bouncyCert = certParser.ReadCertificate(cert.GetRawCertData());
                AllCertificates.Add(bouncyCert);
            }
        }

        #endregion

        #region Public nested types

        /// <summary>
        /// A type containing all the data in a PDFSignatureField.
        /// </summary>
        public class PDFSignatureFieldData : ICloneable, ILfSerializable
        {
            #region Fields

            public const string XmlElementName = "PdfSignatureFieldData";

            private DateTime signDate;
            private string signReason = string.Empty;
            private string signer = string.Empty;
            private bool isValid;
            private bool isModified;

            #endregion

            #region Internal Properties

            internal DateTime SignDate
            {
                get { return this.signDate; }
            } // End property SignDate

            internal string SignReason
            {
                get { return this.signReason; }
            } // End property SignReason

            internal string Signer
            {
                get { return this.signer; }
            } // End property Signer

            internal bool IsValid
            {
                get { return this.isValid; }
            } // End property IsValid

            internal bool IsModified
            {
                get { return this.isModified; }
            } // End property IsModified

            #endregion

            #region Internal Constructors

            internal PDFSignatureFieldData()
            {

            } // End Constructor

            #endregion

            #region Internal Methods

            internal void FillData(AcroFields acroFields, string fieldName)
            {
                PdfPkcs7 pk = acroFields.VerifySignature(fieldName);

                // When VerifySignature returns null, only isValid is set; the date, signer and
                // reason keep their defaults (DateTime's default value and empty strings), and
                // isModified stays false.
                if (pk == null)
                {
                    this.isValid = false;
                }
                else
                {
                    // The UTC time is kept for the certificate check, which judges validity at the
                    // moment of signing, while the stored SignDate is converted to local time.
                    DateTime signDateUtc = pk.SignDate.ToUniversalTime();
                    this.signDate = pk.SignDate.ToLocalTime();
                    this.signReason = pk.Reason;
                    this.signer = pk.SignName;
                    // Counts as modified if the signature does not cover the whole file, such as
                    // when later revisions were appended, or if the signed content no longer
                    // matches the signature's digest.
                    this.isModified = !acroFields.SignatureCoversWholeDocument(fieldName) || !pk.Verify();

                    Org.BouncyCastle.X509.X509Certificate[] certificates = pk.Certificates;
                    bool verified = pk.Verify();
                    // VerifyCertificates returns null when it finds no problem with the chain;
                    // otherwise it returns the failing certificate and a message, so IsValid is
                    // true only for a null result.
                    Object[] valid = PdfPkcs7.VerifyCertificates(certificates, PDFSignatureField.Certificates, null, signDateUtc);
                    this.isValid = valid == null;
                }

            } // End method FillData

            #endregion

            #region ICloneable Members

            /// <summary>
            /// Returns a deep copy of this object.
            /// </summary>
            /// <returns></returns>
            public PDFSignatureFieldData Clone()
            {
                // A member-wise copy is a full copy here because every field is a value type or an
                // immutable string.
                return (PDFSignatureFieldData)this.MemberwiseClone();
            } // End method Clone

            object ICloneable.Clone()
            {
                return this.Clone();
            } // End method ICloneable.Clone

            #endregion

            #region ILfSerializable Members

            /// <summary>
            /// Reads from an xml element writen by WriteXml. 
            /// </summary>
            /// <param name="reader">The reader.</param>
            /// <param name="version">The version</param>
            /// <param name="provider">A service provider.</param>
            public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
            {
                // Ignored unless the reader is positioned on a PdfSignatureFieldData element, in
                // which case nothing is read.
                if (string.Equals(reader.Name, XmlElementName, StringComparison.OrdinalIgnoreCase))
                {
                    reader.Read();

                    this.signDate = PropertySerializer.Deserialize<DateTime>(reader, "SignDate");
                    // Signer, SignReason, IsValid and IsModified are read by position after
                    // SignDate, matching WriteXml's order, so the two methods must change
                    // together.
                    this.signer = reader.ReadElementContentAsString();
                    this.signReason = reader.ReadElementContentAsString();
                    this.isValid = reader.ReadElementContentAsBoolean();
                    this.isModified = reader.ReadElementContentAsBoolean();

                    reader.ReadEndElement(); // PdfSignatureFieldData
                }
            }

            /// <summary>
            /// Writes an xml element that can be read back in with ReadXml.
            /// </summary>
            /// <param name="writer">The writer.</param>
            /// <param name="provider">A service provider.</param>
            public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
            {
                writer.WriteStartElement(XmlElementName);

                // SignDate goes through PropertySerializer while the other values are plain
                // elements; ReadXml reads them back in this same order.
                PropertySerializer.Serialize<DateTime>(this.signDate, writer, "SignDate");
                writer.WriteElementString("Signer", this.signer);
                writer.WriteElementString("SignReason", this.signReason);
                XmlUtility.WriteElementString(writer, "IsValid", this.isValid);
                XmlUtility.WriteElementString(writer, "IsModified", this.isModified);

                writer.WriteEndElement(); // PdfSignatureFieldData
            }

            #endregion

        } // End nested type PDFSignatureFieldData

        #endregion
    } // End class PDFSignatureField
} // End namespace Obnevio.Workflow.ComponentModel.PDF.Field
