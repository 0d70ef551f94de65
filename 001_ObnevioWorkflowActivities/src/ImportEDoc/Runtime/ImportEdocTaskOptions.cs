using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Resources;


namespace Obnevio.Workflow.Activities.ImportEDoc.Runtime
{
    /// <summary>
    /// Runtime options handed to ImportEdocTaskModule; the XML order written is profile, entry,
    /// file, advanced options.
    /// </summary>
    public class ImportEdocTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        public const string XmlElementName = "ImportEdocOptions";

        /// <summary>
        /// Fields start non-null so a fresh instance can be written without any setup.
        /// </summary>
        private WorkflowFileData electronicDocument = new WorkflowFileData();

        /// <summary>
        /// Gets and sets the profile with which this object communicates with a Obnevio repository.
        /// </summary>
        public ObnevioTaskProfile Profile
        {
            get
            {
                return this.profile;
            }
            set
            {
                this.profile = value;
            }
        }

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();

        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        private AdvancedOptions additionalOptions = new AdvancedOptions();

        /// <summary>
        /// Gets and sets additional options for the activity.
        /// </summary>
        public AdvancedOptions AdditionalOptions
        {
            get
            {
                return this.additionalOptions;
            }
            set
            {
                this.additionalOptions = value;
            }
        }

        /// <summary>
        /// Returns the element name of this object in its serialized XML representation.
        /// </summary>
        public string ElementName
        {
            get
            {
                return ImportEdocTaskOptions.XmlElementName;
            }
        }

        /// <summary>
        /// Gets or sets the electronic document object, which represents a file on the 
        /// local machine.
        /// </summary>
        public WorkflowFileData ElectronicDocument
        {
            get
            {
                return this.electronicDocument;
            }
            set
            {
                this.electronicDocument = value;
            }
        }

        /// <summary>
        /// Get and sets the entry that is requested by this task activity.
        /// </summary>
        public ObnevioTaskEntry Entry
        {
            get
            {
                return this.entry;
            }
            set
            {
                this.entry = value;
            }
        }

        /// <summary>
        /// Returns a type representing the concrete type that will be used to execute this task.
        /// </summary>
        /// <returns>
        /// A new instance of the type returned by this method will be created by the Task Runtime Service to
        /// execute a task using the data on this object.
        /// </returns>
        public Type GetModule()
        {
            return typeof(ImportEdocTaskModule);
        }

        /// <summary>
        /// Writes this object to its XML representation using the specified writer.
        /// </summary>
        /// <param name="writer">The XmlWriter to use to write the XML of this object.</param>
        /// <param name="provider">The Service provider that has the services needed to do the
        /// serialization. </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(ImportEdocTaskOptions.XmlElementName);
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            this.ElectronicDocument.WriteXml(writer, provider);
            this.AdditionalOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the XML representation of this object in the specified reader and 
        /// populates the values of this object with the values in the XML.
        /// </summary>
        /// <param name="reader">The XmlReader to read and populate the lh object.</param>
        /// <param name="version">Its a version that is being read.</param>
        /// <param name="provider">The service provider.</param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Reads must follow the same order WriteXml uses; only AdvancedOptions is optional, so
            // data written without it still reads.
            if (reader.Name == ImportEdocTaskOptions.XmlElementName)
            {
                // Moves past the start element onto the first child before the nested readers run.
                reader.Read();
                this.Profile.ReadXml(reader, null, provider);

                this.Entry.ReadXml(reader, null, provider);

                // Read Electronic document.
                this.ElectronicDocument = WorkflowFileData.ReadWorkflowFileData(reader, version, provider, true);

                // When the element is absent the existing AdditionalOptions are kept, and their
                // conflict mode keeps its default.
                if (reader.Name == "AdvancedOptions")
                {
                    this.AdditionalOptions.ReadXml(reader, version, provider);
                }
                reader.ReadEndElement();
            }
            else
            {
                // Any other element name throws rather than being skipped.
                XmlUtility.ThrowUnexpectedElementError(reader, ImportEdocTaskOptions.XmlElementName, false);
            }
        }
    }
}
