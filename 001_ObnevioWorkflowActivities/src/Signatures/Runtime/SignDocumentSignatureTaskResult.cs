using System;

using Obnevio;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

#pragma warning disable 1591
namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    /// <summary>
    /// Describes the task results of a SignDocumentSignatureTaskModule.
    /// </summary>
    [Serializable]
    public class SignDocumentSignatureTaskResult : ITaskOptionsSerialize, ILfSerializable, ICloneable
    {
        #region Const Variables
        /// <summary>
        /// The element name for the results.
        /// </summary>
        public const string XmlElementName = "SignDocumentSignatureTaskResult";

        /// <summary>
        /// The element name for the Signature ID.
        /// </summary>
        public const string XmlElementId = "SignatureId";
        #endregion

        #region Private Variables
        /// <summary>
        /// -1 means that no signature was recorded.
        /// </summary>
        private int signatureId = -1;
        #endregion

        #region Constructor
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public SignDocumentSignatureTaskResult()
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The Signature ID returned by the Signing Task
        /// </summary>
        public int SignatureId
        {
            get { return signatureId; }
            set { signatureId = value; }
        }
        #endregion

        #region ILfSerializable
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
        /// Write out the XML data.
        /// </summary>
        /// <param name="writer">The XML writer.</param>
        /// <param name="provider">The IServiceProvider for deserialization context, like an IWorkflowTypeResolver.</param>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteElementString(writer, XmlElementId, signatureId);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Read the saved XML data.
        /// </summary>
        /// <param name="reader">The XML reader.</param>
        /// <param name="version">The version of Obnevio this XML was created by.</param>
        /// <param name="provider">The IServiceProvider for deserialization context, like an IWorkflowTypeResolver.</param>
        public void ReadXml(System.Xml.XmlReader reader, System.Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                // Expects exactly one SignatureId child element, as written by WriteXml.
                this.signatureId = reader.ReadElementContentAsInt();
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Gets a deep copy of the object.
        /// </summary>
        /// <returns>A new, unconnected copy of the task options.</returns>
        public SignDocumentSignatureTaskResult Clone()
        {
            // A shallow copy is enough because the class holds only an int.
            return (SignDocumentSignatureTaskResult)MemberwiseClone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

    }
}
#pragma warning restore 1591
