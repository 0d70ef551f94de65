using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.BusinessProcess;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.DownloadEntry.Runtime
{
    /// <summary>
    /// Specifies options for a
    /// <see cref="T:Obnevio.Workflow.Activities.DownloadEntry.Runtime.DownloadEntryTaskExecutor" />.
    /// </summary>
    [Serializable]
    public class DownloadEntryTaskOptions : ITaskOptionsSerialize, IExternalProcessOptions
    {
        /// <summary>
        /// The XML element tag for serializing
        /// DownloadEntryTaskOptions.
        /// </summary>
        public const string XmlElementTag = "DownloadEntryTaskOptions";

        /// <summary>
        /// Written to the Version attribute; ReadXml does not check it.
        /// </summary>
        private const byte XmlVersion = 0x00;

        /// <summary>
        /// Destination path the entry is downloaded to.
        /// </summary>
        public string DownloadEntryDestination { get; set; }

        /// <summary>
        /// Explicit interface member so external-process code reaches the destination through its
        /// general StoragePath.
        /// </summary>
        string IExternalProcessOptions.StoragePath
        {
            get { return DownloadEntryDestination; }
            set { DownloadEntryDestination = value; }
        }

        /// <summary>
        /// Specify the options when exporting the entry.
        /// </summary>
        public ExportedEntryOptions Options { get; set; }

        /// <summary>
        /// Obnevio Connection Profile to connect to the Obnevio Server or Repository
        /// </summary>
        public ConnectionProfile ConnectionProfile { get; set; }
        /// <summary>
        /// Information to identify an entry to Obnevio API.
        /// </summary>
        public EntryInformation82 EntryInformation { get; set; }
        private bool useSSLForProfile;

        /// <summary>
        /// Gets or sets a value indicating the default value for the
        /// <see cref="P:Obnevio.Connection.ConnectionProfile.UseSSL" /> property created by CreateConnectionProfile
        /// </summary>
        public bool UseSSLForProfile
        {
            get { return useSSLForProfile; }
            set { useSSLForProfile = value; }
        }

        /// <summary>
        /// Retrieves the XML element tag
        /// </summary>
        public string ElementName
        {
            get { return XmlElementTag; }
        }

        /// <summary>
        /// Method for serializing this object
        /// </summary>
        /// <param name="writer">
        /// Object that represents a fast, non-cached, forward-only
        /// way to generate streams or files containing XML data that conforms to the World Wide Web
        /// Consortium (W3C) Extensible Markup Language (XML) 1.0 specification and the Namespaces in
        /// XML specification. This class does check to ensure that the names of the XML local names
        /// and any prefixes are valid XML names as defined by an XML schema type of Name.
        /// </param>
        /// <param name="provider">
        /// Object that provides mechanisms for retrieving an <see cref="T:System.Type">Type</see> or services implemented by this application.
        /// </param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementTag);
            
            XmlUtility.WriteAttributeString(writer, "Version", XmlVersion);
            XmlUtility.WriteAttributeString(writer, "UseSSLForProfile", useSSLForProfile);
            writer.WriteElementString("Destination", DownloadEntryDestination); 

            writer.WriteStartElement("Options");
            if (Options != null)
            {
                Options.SaveOptions(writer);
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Profile");
            if(ConnectionProfile != null)
            { 
                // Profiles are always written outside regression runs. Under a
                // RegressionServiceContainer they are written only when that container asks for
                // them, otherwise Profile stays empty.
                if (provider == null || !(provider is RegressionServiceContainer) || ((RegressionServiceContainer)provider).SerializeConnectionProfiles)
                {
                    ConnectionProfile.WriteXml(writer);
                }
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Entry");
            if (EntryInformation != null)
            {
                EntryInformation.WriteXml(writer);
            }
            writer.WriteEndElement();

            writer.WriteEndElement(); // DownloadEntryTaskOptions
        }

        /// <summary>
        /// Method for Deserializing this object
        /// </summary>
        /// <param name="reader">
        /// Object that represents a reader that provides fast, non-cached,
        /// forward-only access to XML data.
        /// </param>
        /// <param name="version">
        /// For internal use only! This is the version of the serialized object
        /// </param>
        /// <param name="provider">
        /// Object that provides mechanisms for retrieving an <see cref="T:System.Type">Type</see> or services implemented by this application.
        /// </param>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementTag)
            {
                // When the attribute is missing, the value falls back to
                // ConnectionManager.CreateWithSSL.
                this.useSSLForProfile = XmlUtility.GetAttributeAsBoolean(reader, "UseSSLForProfile", ConnectionManager.CreateWithSSL);
                reader.Read();

                // Destination is optional, but the three elements after it are read by position
                // and must always be present in the order Options, Profile, Entry, as WriteXml
                // emits them.
                if (reader.Name == "Destination")
                {
                    DownloadEntryDestination = reader.ReadElementContentAsString();
                }

                // IsEmptyElement is captured before Read, since WriteXml emits an empty Options
                // element when there are no options, and an empty element has no end tag to
                // consume.
                bool isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    this.Options = new ExportedEntryOptions();
                    Options.LoadOptions(reader);
                    reader.ReadEndElement();
                }

                isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    this.ConnectionProfile = new ConnectionProfile();
                    ConnectionProfile.ReadXml(reader);
                    reader.ReadEndElement();
                }

                isEmpty = reader.IsEmptyElement;
                reader.Read();
                if (!isEmpty)
                {
                    this.EntryInformation = new EntryInformation82();
                    this.EntryInformation.ReadXml(reader);
                    reader.ReadEndElement();
                }

                // Consumes the closing DownloadEntryTaskOptions tag.
                reader.ReadEndElement(); //Read end of Activity

                //update UseSSL
                if (this.ConnectionProfile != null)
                    this.ConnectionProfile.UseSSL = this.UseSSLForProfile;
            }
        }
    }
}
