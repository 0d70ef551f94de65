using System;

using System.Collections.Generic;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

#pragma warning disable 1591
namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    /// <summary>
    /// Describes the user configurable run-time options for sign document signature task.
    /// </summary>
    [Serializable]
    [Obnevio.ComponentModel.PrimitiveSerializableAttribute]
    public class SignDocumentSignatureTaskOptions
        : IObnevioTaskOptions, ITaskOptionsSerialize, ICloneable, ILfSerializable
    {
        #region Const Variables
        /// <summary>
        /// These names form the stored XML layout, so renaming any of them breaks reading options
        /// that were already saved.
        /// </summary>
        public const string XmlElementName = "SignDocumentSignatureTaskOptions";

        public const string XmlAttributeThumbprint = "Thumbprint";
        public const string XmlAttributeStore = "Store";

        public const string XmlElementTargetSignatureIds = "TargetSignatureIds";
        public const string XmlElementTargetSignatureId = "TargetSignatureId";
       
        #endregion

        #region Private Variables
        private SignDocumentOptions proxyOptions = new SignDocumentOptions();

        /// <summary>
        /// The profile to send to WFE.
        /// </summary>
        private ObnevioTaskProfile taskProfile = new ObnevioTaskProfile();

        /// <summary>
        /// The entry to process.
        /// </summary>
        private ObnevioTaskEntry taskEntry = new ObnevioTaskEntry();

        /// <summary>
        /// The signature image file.
        /// </summary>
        private WorkflowFileData signatureImage = new WorkflowFileData();

        private string certificateThumbprint;
        private string certificateStore;

        private HashSet<int> targetSignatureIds = new HashSet<int>();
        #endregion

        #region Public Properties        

        /// <summary>
        /// The image to show with the signature.
        /// </summary>
        public WorkflowFileData SignatureImage
        {
            get { return signatureImage; }
            set { signatureImage = value; }
        }

        public SignDocumentOptions ProxyOptions
        {
            get { return proxyOptions; }
            set { proxyOptions = value; }
        }

        /// <summary>
        /// The taskProfile to Sign.
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get { return taskProfile; }
            set { taskProfile = value; }
        }

        /// <summary>
        /// The task entry to Sign.
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get { return taskEntry; }
            set { taskEntry = value; }
        }

        /// <summary>
        /// The thumbprint to use for the certificate.
        /// </summary>
        public string CertificateThumbprint
        {
            get { return certificateThumbprint; }
            set { certificateThumbprint = value; }
        }

        /// <summary>
        /// The certificate store to use. Values can be My, TrustedPeople, Root, AddressBook, CertificationAuthority, Disallowed, TrustedPublisher
        /// </summary>
        public string CertificateStore
        {
            get { return certificateStore; }
            set { certificateStore = value; }
        }

        /// <summary>
        /// Gets or sets the target signatures for signing in this task.
        /// </summary>
        public HashSet<int> TargetSignatureIds
        {
            get { return targetSignatureIds; }
            set { targetSignatureIds = value; }
        }

        public Type GetModule()
        {
            return typeof(SignDocumentSignatureTaskModule);
        }

        #region ILfSerializable implementation

        /// <summary>
        /// The element name associated with the class. This presumes the type is a singleton.
        /// </summary>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>
        /// Read the saved XML data.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        /// <param name="version">The version of Obnevio this XML was created by.</param>
        /// <param name="provider">The IServiceProvider for deserialization context, like an IWorkflowTypeResolver.</param>
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            // The attributes must be read before ReadStartElement moves the reader past the start
            // tag.
            if (reader.Name == XmlElementName)
            {
                certificateThumbprint = reader.GetAttribute(XmlAttributeThumbprint);
                certificateStore = reader.GetAttribute(XmlAttributeStore);

                reader.ReadStartElement(XmlElementName);

                // Read in the child element
                proxyOptions.ReadXml(reader, version, provider);
                taskEntry.ReadXml(reader, version, provider);
                taskProfile.ReadXml(reader, version, provider);
                signatureImage.ReadXml(reader, version, provider);
                // The ids element is always written, even when empty, so the read that follows
                // finds it.
                targetSignatureIds = SignatureUtilities.ReadSignatureIds(XmlElementTargetSignatureIds, reader, version, provider);
                
                reader.ReadEndElement();
            }
            else
            {
                Obnevio.Serialization.XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Write out the XML data.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        /// <param name="provider">The IServiceProvider for deserialization context, like an IWorkflowTypeResolver.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            writer.WriteAttributeString(XmlAttributeThumbprint, certificateThumbprint);
            writer.WriteAttributeString(XmlAttributeStore, certificateStore);
            proxyOptions.WriteXml(writer, provider);

            taskEntry.WriteXml(writer, provider);
            taskProfile.WriteXml(writer, provider);
            signatureImage.WriteXml(writer, provider);
            // An empty set still writes an empty TargetSignatureIds element, which
            // ReadSignatureIds handles.
            writer.WriteStartElement(XmlElementTargetSignatureIds);

            foreach (int signatureId in targetSignatureIds)
            {
                XmlUtility.WriteElementString(writer, XmlElementTargetSignatureId, signatureId);
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        #endregion

        #endregion


        /// <summary>Returns a new Object that is a copy of this instance.</summary>
        /// <returns>A new object with all values copied from the original object.</returns>
        public SignDocumentSignatureTaskOptions Clone()
        {
            // proxyOptions and signatureImage are copied separately. Profile, Entry and
            // TargetSignatureIds remain shared with the original.
            SignDocumentSignatureTaskOptions clone = (SignDocumentSignatureTaskOptions)this.MemberwiseClone();
            clone.proxyOptions = proxyOptions.Clone();
            clone.signatureImage = signatureImage.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
#pragma warning restore 1591
