/*
 * Carries the settings of a briefcase import: the source file, the destination path and volume, a
 * cipher string and a flag for publishing tokens on the parent. It supports deep copying and
 * round-trips through one XML element. The two scalar values are stored as attributes, and the
 * three objects write themselves as child elements in a fixed order.
 */
using System;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Briefcases
{
    [Serializable]
    [PrimitiveSerializable]
    public class ImportBriefcaseOptions : ILfSerializable, ICloneable
    {
        #region Constructors

        public ImportBriefcaseOptions()
        {

        }

        #endregion Constructors

        #region Variables

        /// <summary>
        /// The three objects start non-null because ReadXml calls into them directly rather than
        /// creating them.
        /// </summary>
        private WorkflowFileData importPath = new WorkflowFileData(null);
        
        private EntryPath destinationPath = new EntryPath();

        private VolumeLookup destinationVolume = new VolumeLookup();

        #endregion

        #region Serialization

        public const string XmlElementName = "ImportBriefcaseOptions";
        public const string XmlAttributeCipher = "Cipher";
        public const string XmlAttributePublishTokensOnParent = "TokensOnParent";

        public WorkflowFileData ImportPath
        {
            get { return this.importPath; }
            set { this.importPath = value; }
        }

        public EntryPath DestinationPath
        {
            get { return this.destinationPath; }
            set { this.destinationPath = value; }
        }

        public VolumeLookup DestinationVolume
        {
            get { return this.destinationVolume; }
            set { this.destinationVolume = value; }
        }

        private string cipher;
        public string BriefcaseCipher
        {
            get { return this.cipher; }
            set { this.cipher = value; }
        }


        private bool publishTokensOnParent;
        public bool PublishTokensOnParent
        {
            get { return this.publishTokensOnParent; }
            set { this.publishTokensOnParent = value; }
        }


        public ImportBriefcaseOptions Clone()
        {
            // MemberwiseClone copies the cipher string and the flag. The three objects are then
            // cloned, so the copy shares none of them with the original.
            ImportBriefcaseOptions options = (ImportBriefcaseOptions)this.MemberwiseClone();
            options.destinationVolume = this.destinationVolume.Clone();
            options.destinationPath = this.destinationPath.Clone();
            options.importPath = this.importPath.Clone();
            return options;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // The reader must be positioned on the ImportBriefcaseOptions element. Any other
            // element name goes to XmlUtility.ThrowUnexpectedElementError.
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before ReadStartElement moves past the start tag. A missing
                // TokensOnParent attribute yields false.
                this.cipher = reader.GetAttribute(XmlAttributeCipher);
                this.publishTokensOnParent = XmlUtility.GetAttributeAsBoolean(reader, XmlAttributePublishTokensOnParent, false);

                reader.ReadStartElement(XmlElementName);

                // Children are read in the order WriteXml writes them: volume, then path, then
                // import file.
                destinationVolume.ReadXml(reader, version, provider);
                destinationPath.ReadXml(reader, version, provider);
                importPath.ReadXml(reader, version, provider);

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
            writer.WriteAttributeString(XmlAttributeCipher, this.cipher);
            XmlUtility.WriteAttributeString(writer, XmlAttributePublishTokensOnParent, this.publishTokensOnParent);

            destinationVolume.WriteXml(writer, provider);
            destinationPath.WriteXml(writer, provider);
            importPath.WriteXml(writer, provider);
            
            writer.WriteEndElement();
        }

        #endregion Serialization
    }
}
