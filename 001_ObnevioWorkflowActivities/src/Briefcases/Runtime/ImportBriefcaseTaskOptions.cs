/*
 * Holds the settings for one briefcase import task (source file, destination folder path, volume
 * lookup, profile and cipher) and names ImportBriefcaseModule as the module that runs them.
 * ReadXml reads the child elements in the same fixed order WriteXml writes them: import path,
 * destination path, volume, then profile.
 */
using System;
using System.Workflow.ComponentModel;
using System.Xml;
using System.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.Briefcases.Runtime
{
    /// <summary>
    /// Task options for importing briefcases
    /// </summary>
    public class ImportBriefcaseTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "ImportBriefcaseTaskOptions";
        public const string XmlAttributeCipher = "Cipher";

        /// <summary>
        /// Every property except BriefcaseCipher is created here, so ReadXml can fill the existing
        /// objects and the module can use them without null checks.
        /// </summary>
        public ImportBriefcaseTaskOptions()
        {
            ImportPath = new WorkflowFileData();
            DestinationPath = new EntryPath();
            DestinationVolume = new VolumeLookup();
            Profile = new ObnevioTaskProfile();
        }

        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        public WorkflowFileData ImportPath
        {
            get;
            set;
        }

        public EntryPath DestinationPath
        {
            get;
            set;
        }

        public VolumeLookup DestinationVolume
        {
            get;
            set;
        }

        public ObnevioTaskProfile Profile
        {
            get;
            set;
        }

        public string BriefcaseCipher{
            get;
            set;
        }

        /// <summary>
        /// Returns the module assembly qualified type name
        /// </summary>
        public Type GetModule()
        {
            return typeof(ImportBriefcaseModule);
        }
        /// <summary>
        /// Writes the options to xml
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The cipher goes on the start tag before any child is written; ImportBriefcaseModule
            // treats a null cipher and an empty one the same way.
            writer.WriteAttributeString(XmlAttributeCipher, this.BriefcaseCipher);
            this.ImportPath.WriteXml(writer, provider);
            this.DestinationPath.WriteXml(writer, provider);
            this.DestinationVolume.WriteXml(writer, provider);
            this.Profile.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        public void ReadXml(System.Xml.XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Read from the start tag before ReadStartElement moves on to the first child; a
                // missing attribute gives null.
                this.BriefcaseCipher = reader.GetAttribute(XmlAttributeCipher);
                reader.ReadStartElement(XmlElementName);
                this.ImportPath.ReadXml(reader, provider);
                // The child readers get a null version, whatever version was passed in.
                this.DestinationPath.ReadXml(reader, null, provider);
                this.DestinationVolume.ReadXml(reader, null, provider);
                this.Profile.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

       
    }
}
