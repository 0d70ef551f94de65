/*
 * Holds the settings for the get-signatures task: the retrieval flags in the proxy options, the
 * task entry and profile, and the path of the listing file to write. GetModule names
 * GetDocumentSignatureTaskModule as the runner, and that module copies SignatureListingFile into
 * its result. XML has a fixed child order: a File element first, then the proxy options, entry and
 * profile. ReadXml reads them back positionally, so both methods must change together.
 */
using System;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using System.Xml;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Activities.Signatures.Runtime
{
    [Serializable]
    [PrimitiveSerializable]
    public class GetDocumentSignatureTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize, ICloneable
    {

        #region data members

        private GetDocumentSignatureOptions proxyOptions = new GetDocumentSignatureOptions();
        private ObnevioTaskProfile taskProfile = new ObnevioTaskProfile();
        private ObnevioTaskEntry taskEntry = new ObnevioTaskEntry();
        /// <summary>
        /// Empty until set; the module builds its file reference from this path.
        /// </summary>
        private string signatureListingFile = string.Empty;


        #endregion
        #region propeties

        /// <summary>
        /// The element name differs from the class name. ReadXml compares the reader's name against
        /// it, so changing it would stop previously written XML from being read.
        /// </summary>
        public const string XmlElementName = "GetSignatureTaskOptions";
        public const string XmlElementFile = "File";

        public GetDocumentSignatureOptions ProxyOptions
        {
            get { return proxyOptions; }
            set { this.proxyOptions = value; }
        }

        public ObnevioTaskProfile Profile
        {
            get { return taskProfile; }
            set { this.taskProfile = value; }
        }

        public ObnevioTaskEntry Entry
        {
            get { return taskEntry; }
            set { this.taskEntry = value; }
        }

        public string SignatureListingFile
        {
            get { return signatureListingFile; }
            set { this.signatureListingFile = value; }
        }

        #endregion

        #region IObnevioTaskOptions Members

        public Type GetModule()
        {
            return typeof(GetDocumentSignatureTaskModule);
        }

        #endregion

        #region ILfSerializable Members

        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }


        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);

                // Reads the text of the first child, which WriteXml writes as the File element,
                // and moves the reader to the next sibling, where the proxy options begin.
                this.signatureListingFile = reader.ReadElementContentAsString();
                proxyOptions.ReadXml(reader, version, provider);
                taskEntry.ReadXml(reader, version, provider);
                taskProfile.ReadXml(reader, version, provider);


                reader.ReadEndElement();//XmlElementName
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }

        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Written first because ReadXml expects the file path before any other child.
            writer.WriteElementString(XmlElementFile, signatureListingFile);
            proxyOptions.WriteXml(writer, provider);
            taskEntry.WriteXml(writer, provider);
            taskProfile.WriteXml(writer, provider);



            writer.WriteEndElement();//XmlElementName
        }
        #endregion

        #region ICloneable Members

        public GetDocumentSignatureTaskOptions Clone()
        {
            // The clone gets its own proxy options but shares the profile and entry with the
            // original; the path string is immutable.
            GetDocumentSignatureTaskOptions options = (GetDocumentSignatureTaskOptions)this.MemberwiseClone();
            options.proxyOptions = proxyOptions.Clone();
            return options;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        #endregion
    }
}
