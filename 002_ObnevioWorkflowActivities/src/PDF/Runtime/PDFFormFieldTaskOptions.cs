using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Collections;

using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Serialization;
using System.Xml;
using System.Xml.Schema;
using Obnevio.Connection;


namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    /// <summary>
    /// Task options based on Processor parameters.
    /// </summary>
    [Serializable()]
    public class PDFFormFieldTaskOptions : ITaskOptionsSerialize, IExternalProcessOptions
    {
       
        #region serialization fields
        public const string XmlElementTag = "PDFTaskOptions";
        /// <summary>
        /// Written as the Version attribute; ReadXml never checks it.
        /// </summary>
        const byte XmlVersion = 0;
        Hashtable metadataTable = new Hashtable();
        private string advancedFont;
        private bool useAdvancedFont;
        bool readStandardMetadata;
        bool useSSLForProfile;

        /// <summary>
        /// Gets or sets the path of the target PDF.
        /// </summary>
        public string TargetPDFDestination { get; set; }

        #region IExternalProcessOptions Members

        /// <summary>
        /// Gets or sets the fully qualified path of the file to which the results are written.
        /// </summary>
        string IExternalProcessOptions.StoragePath
        {
            get { return this.ResultPath; }
            set { this.ResultPath = value; }
        }
        #endregion

        /// <summary>
        /// Gets or sets the fully qualified path of the directory where the task results are written.
        /// </summary>
        public string ResultPath { get; set; }

        /// <summary>
        /// Gets or sets the type of this PDFFormField task.
        /// </summary>
        public PDFFormFieldTaskType TaskType { get; set; }

        /// <summary>
        /// Gets or sets the PDF fields to which the task operates.
        /// </summary>
        public PDFFieldProxyCollection PDFFields { get; set; }
        public List<PDFFieldGroup> PDFGroups { get; set; }
        public bool FlattenFields { get; set; }
        public bool GenerateAppearances { get; set; }
        /// <summary>
        /// Gets or sets the Metadata tokens and their values.
        /// </summary>
        public Hashtable MetadataTable
        {
            get { return metadataTable; }
            set { metadataTable = value; }
        }

        /// <summary>
        /// Gets or set whether to read the standard metadata.
        /// </summary>
        public bool ReadStandardMetadata
        {
            get { return readStandardMetadata; }
            set { readStandardMetadata = value; }
        }
        
        /// <summary>
        /// Gets or sets whether or not to replace Non-Breaking spaces in PDF documents in the 
        /// retrieval of text.
        /// </summary>
        public bool ReplaceNonBreakingSpaces { get; set; }
        
        /// <summary>
        /// Gets or sets whether the advanced font should be used when rendering PDF
        /// form fields.
        /// </summary>
        public bool UseAdvancedFont
        {
            get { return useAdvancedFont; }
            set { useAdvancedFont = value; }
        }
        
        /// <summary>
        /// Gets or sets the alternative font path for field 
        /// text display during runtime execution
        /// </summary>
        public string AdvancedFont
        {
            get { return advancedFont; }
            set { advancedFont = value; }
        }

        /// <summary>
        /// Gets or set the Password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets the password as a byte array.
        /// </summary>
        public byte[] PasswordBytes
        {
            get
            {
                if (Password != null)
                {
                    return System.Text.Encoding.ASCII.GetBytes(this.Password);
                }

                return null;
            }
        }

        /// <summary>
        /// Wether or not to use SSL for the profile.
        /// </summary>
        public bool UseSSLForProfile
        {
            get { return useSSLForProfile; }
            set { this.useSSLForProfile = value; }
        }

        /// <summary>
        /// Written inside the Entry element; an empty element on read leaves this null.
        /// </summary>
        public EntryInformation82 EntryInformation { get; set; }
        public Obnevio.Connection.ConnectionProfile ConnectionProfile { get; set; }

        public string ElementName
        {
            get { return PDFFormFieldTaskOptions.XmlElementTag; }
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementTag);
            // The attribute order does not matter on read, but the child element order below must
            // match ReadXml exactly, which reads by position.
            XmlUtility.WriteAttributeString(writer, "Version", XmlVersion);
            XmlUtility.WriteAttributeString(writer, "ReplaceNonBreaking", this.ReplaceNonBreakingSpaces);
            XmlUtility.WriteAttributeString(writer, "UseFont", this.UseAdvancedFont);
            // Written with the plain writer, so a null font produces no attribute and reading it
            // back gives null.
            writer.WriteAttributeString("Font", this.advancedFont);
            XmlUtility.WriteAttributeString(writer, "ReadStandardMetadata", readStandardMetadata);
            XmlUtility.WriteAttributeString(writer, "UseSSLForProfile", this.useSSLForProfile);

            writer.WriteElementString("Destination", this.TargetPDFDestination);
            writer.WriteElementString("ResultPath", this.ResultPath);
            XmlUtility.WriteElementString(writer, "TaskType", this.TaskType);
            XmlUtility.WriteElementString(writer, "FlattenFields", this.FlattenFields);
            XmlUtility.WriteElementString(writer, "GenerateAppearances", this.GenerateAppearances);
            // The password is stored as plain element text in the options XML.
            writer.WriteElementString("Password", this.Password);
         
            
            // Write PDFFields proxy object
            writer.WriteStartElement("PdfFields");
            if (this.PDFFields != null)
            {
                this.PDFFields.WriteXml(writer, provider);
            }
            writer.WriteEndElement();

            //write PDF field groups
            writer.WriteStartElement("Groups");
            if (this.PDFGroups != null)
            {
                foreach (PDFFieldGroup group in this.PDFGroups)
                {
                    group.WriteXml(writer, provider);
                }
            }
            writer.WriteEndElement();

            // Write Profile
            writer.WriteStartElement("Profile");
            // A profile is written unless the provider is a regression container that asks for
            // profiles to be left out; an empty Profile element is still written so the read order
            // holds.
            if (this.ConnectionProfile != null && 
                (provider == null || !(provider is Obnevio.Workflow.ComponentModel.RegressionServiceContainer) ||
                ((Obnevio.Workflow.ComponentModel.RegressionServiceContainer)provider).SerializeConnectionProfiles))
            {
                this.ConnectionProfile.WriteXml(writer);
            }
            writer.WriteEndElement();

            // Write Entry
            writer.WriteStartElement("Entry");
            if (this.EntryInformation != null)
            {
                this.EntryInformation.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Metadata");
            // Keys and values are written through XmlUtility as objects, while ReadXml reads them
            // back as strings, so non-string entries become strings after a round trip.
            if (this.MetadataTable != null && this.MetadataTable.Count > 0)
            {
                foreach (DictionaryEntry tokenPair in this.MetadataTable)
                {
                    writer.WriteStartElement("KeyPair");
                    XmlUtility.WriteElementString(writer, "MetadataName", tokenPair.Key);
                    // The element name is spelled this way in stored XML; ReadXml reads by
                    // position, not by name, so renaming it only breaks other readers.
                    XmlUtility.WriteElementString(writer, "MetedataValue", tokenPair.Value);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement(); //close Metadata

            writer.WriteEndElement(); //close options
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Any other element is silently ignored, leaving all properties unchanged except the
            // SSL copy into the profile at the end.
            if (reader.Name == PDFFormFieldTaskOptions.XmlElementTag)
            {
                this.ReplaceNonBreakingSpaces = XmlUtility.GetAttributeAsBoolean(reader, "ReplaceNonBreaking", false);
                readStandardMetadata = XmlUtility.GetAttributeAsBoolean(reader, "ReadStandardMetadata", false);
                this.UseAdvancedFont = XmlUtility.GetAttributeAsBoolean(reader, "UseFont", false);
                // A missing attribute falls back to the connection manager default rather than
                // false.
                this.useSSLForProfile = XmlUtility.GetAttributeAsBoolean(reader, "UseSSLForProfile", ConnectionManager.CreateWithSSL);
                this.advancedFont = reader.GetAttribute("Font");
                
                //Advance the xml stream to the first element.
                reader.Read();
                //We don't have to care about the attributes because we are already inside 
                //PDFFormFieldOptions
                this.TargetPDFDestination = reader.ReadElementContentAsString();
                // Elements are read strictly in the order WriteXml writes them, with no name
                // checks; a reordered or missing element misreads every later field.
                this.ResultPath = reader.ReadElementContentAsString();
                this.TaskType = XmlUtility.ReadElementContentAsEnum<PDFFormFieldTaskType>(reader);
                this.FlattenFields = reader.ReadElementContentAsBoolean();
                // GenerateAppearances is optional so older XML without it still loads, defaulting
                // to true.
                if (reader.Name == "GenerateAppearances")
                {
                    this.GenerateAppearances = XmlUtility.ReadElementContentAsBoolean(reader, true);
                }
                else
                {
                    this.GenerateAppearances = true;
                }
                this.Password = reader.ReadElementContentAsString();

                //read pdfFields.
                bool isEmpty = reader.IsEmptyElement;
                // Moves past the PdfFields start tag, or over the whole element when it is empty,
                // in which case PDFFields keeps its previous value.
                reader.Read(); //<PDFField>
                if (!isEmpty)
                {
                    PDFFields = new PDFFieldProxyCollection();
                    PDFFields.ReadXml(reader, null, provider);
                    reader.ReadEndElement();
                }

                //read pdf field groups.
                isEmpty = reader.IsEmptyElement;
                reader.Read(); //<PDFFieldGroup>
                // Groups always become a new list, empty when the element is empty, unlike
                // PDFFields, Profile and Entry.
                PDFGroups = new List<PDFFieldGroup>();
                if (!isEmpty)
                {
                    // The loop stops at the first element not named PDFFieldGroup; each group must
                    // advance the reader or this never ends.
                    while (reader.Name == "PDFFieldGroup")
                    {
                        PDFFieldGroup group = new PDFFieldGroup();
                        group.ReadXml(reader, null, provider);
                        this.PDFGroups.Add(group);
                    }
                    reader.ReadEndElement(); //close the pdffieldgroup
                }

                // Read Profile
                isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    this.ConnectionProfile = new Obnevio.Connection.ConnectionProfile();
                    this.ConnectionProfile.ReadXml(reader);
                    reader.ReadEndElement();
                }

                // Read Entry
                isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    this.EntryInformation = new EntryInformation82();
                    this.EntryInformation.ReadXml(reader);
                    reader.ReadEndElement();
                }

                // Metadata is optional so XML written before it existed still loads.
                if (reader.Name == "Metadata")
                {
                    isEmpty = reader.IsEmptyElement;
                    reader.Read();
                    if (!isEmpty)
                    {
                        // Each KeyPair is read until the Metadata end tag; a repeated name
                        // overwrites the earlier value, and entries are added to the existing
                        // table, which is not cleared first.
                        while (reader.Name != "Metadata")
                        {
                            reader.ReadStartElement();
                            string metadataName = reader.ReadElementString();
                            string metadataValue = reader.ReadElementString();
                            // A HashTable is declared to hold the tokens from the Metadata
                            this.MetadataTable[metadataName] = metadataValue;
                            reader.ReadEndElement();
                        }
                        
                        reader.ReadEndElement();
                    }
                }

                // Closes the options element; it assumes the reader stands on its end tag after
                // Metadata.
                reader.ReadEndElement(); //close options
            }

            // The SSL flag is copied onto the profile after reading so the attribute overrides
            // whatever the profile itself stored.
            if (ConnectionProfile != null)
            {
                ConnectionProfile.UseSSL = this.UseSSLForProfile;
            }
        }
        #endregion
    }

    
}
