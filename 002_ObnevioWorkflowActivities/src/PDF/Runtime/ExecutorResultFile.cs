using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.PDF.Field;

namespace Obnevio.Workflow.Activities.PDF.Runtime
{
    /// <summary>
    /// Represents the results of running an ExecutorProcess at runtime.
    /// This class persists state data needed by during the activity at runtime.
    /// </summary>
    /// <version> 8.2.0 </version>
    public class ExecutorResultFile
    {
        /// <summary>
        /// The name of the main element.
        /// </summary>
        /// <version> 8.2.0 </version>
        public const string XmlElementName = "PDFResult";

        /// <summary>
        /// The name of the PDF Fields group element.
        /// </summary>
        /// <version> 8.2.0 </version>
        public const string XmlElementGroups = "PDFGroups";

        /// <summary>
        /// The name of the Metadata section.
        /// </summary>
        /// <version> 8.2.0 </version>
        public const string XmlMetadataName = "MetadataResult";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <version> 8.2.0 </version>
        public ExecutorResultFile()
        {
        }

        /// <summary>
        /// Proxy Fields.
        /// </summary>
        /// <version> 8.2.0 </version>
        public PDFFieldProxyCollection Fields { get; set; }

        /// <summary>
        /// Metadata hashtable.
        /// </summary>
        /// <version> 8.2.0 </version>
        public Hashtable Metadata { get; set; }

        /// <summary>
        /// Groups from the ExecutorProcess.
        /// </summary>
        /// <version> 8.3.0 </version>
        public List<PDFFieldGroup> Groups { get; set; }

        /// <summary>
        /// Metadata options
        /// </summary>
        public PDFMetadataOptions Options { get; set; }
        
        /// <summary>
        /// Persists to serialized result XML.
        /// </summary>
        /// <param name="filepath">XML filepath to serialize.</param>
        /// <version> 8.2.0 </version>
        public void Save(string filepath)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // Character checking is turned off on both write and read, so text from the documents
            // that is not valid XML still round-trips. The reader settings in Load must match
            // this.
            settings.CheckCharacters = false;
            using (XmlWriter writer = XmlWriter.Create(filepath, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(XmlElementName);
                XmlUtility.WriteNullableObject(writer, null, Fields, "Fields");
                writer.WriteStartElement(XmlElementGroups);
                foreach(PDFFieldGroup group in Groups)
                {
                    group.WriteResultXml(writer);
                }
                writer.WriteEndElement();
                writer.WriteStartElement(XmlMetadataName);
                
                if (Metadata != null)
                {
                    // One MetadataName element followed by one MetedataValue element is written
                    // per entry. Load depends on this strict pairing.
                    foreach (DictionaryEntry entry in Metadata)
                    {
                        writer.WriteElementString("MetadataName", entry.Key.ToString());
                        writer.WriteElementString("MetedataValue", entry.Value.ToString());
                    }
                }

                // Only the metadata element is closed here. The root element is closed when the
                // writer is disposed.
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Loads results from the serialized result XML.
        /// </summary>
        /// <param name="filepath">The XML filepath to load results from.</param>
        /// <version> 8.2.0 </version>
        public void Load(string filepath)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;
            using (XmlReader reader = XmlReader.Create(filepath, settings))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Loads results from the serialized result XML.
        /// </summary>
        /// <param name="reader">The XmlReader to read results from.</param>
        /// <version> 8.2.0 </version>
        public void Load(XmlReader reader)
        {
            if(reader.ReadToFollowing(XmlElementName))
            {
                // Steps from the root start tag onto its first child, which Save always writes as
                // Fields.
                reader.Read();
                this.Fields = XmlUtility.ReadNullableObject<PDFFieldProxyCollection>(reader, null, null, "Fields");
            }
            // Groups is always replaced by a new list, even when the root element is not found.
            Groups = new List<PDFFieldGroup>();
            // Save writes an empty list as a self-closing PDFGroups element, which has no separate
            // end tag, so it is consumed here instead of going through the start/end reading
            // below.
            if (reader.IsEmptyElement)
            {
                XmlUtility.ReadEmptyElement(reader, null);
            }
            else
            {

                reader.ReadStartElement(XmlElementGroups);
                // Each ReadResultXml call must consume exactly one whole group, so the reader
                // stops at the PDFGroups end tag, the only node here with that name.
                while (reader.Name != XmlElementGroups)
                {
                    PDFFieldGroup readGroup = new PDFFieldGroup();
                    readGroup.ReadResultXml(reader);
                    Groups.Add(readGroup);
                }
                reader.ReadEndElement();
            }
            // An older file without a metadata section still loads, and Metadata is left
            // unchanged.
            if (reader.Name == XmlMetadataName)
            {
                // When Metadata was null or empty on save, the section is self-closing, and
                // Metadata then keeps whatever it held before Load.
                if (reader.IsEmptyElement)
                {
                    XmlUtility.ReadEmptyElement(reader, null);
                }
                else
                {
                    reader.ReadStartElement(XmlMetadataName);
                    Hashtable hash = new Hashtable();
                    while (reader.Name != XmlMetadataName)
                    {
                        // Entries are read by position: the first element of a pair is the key and
                        // the second is the value, whatever their element names. A key that
                        // appears twice keeps the last value.
                        string key = reader.ReadElementString();
                        string value = reader.ReadElementString();
                        // Values come back as strings whatever type they had when saved, because
                        // Save writes them with ToString.
                        hash[key] = value;
                    }
                    Metadata = hash;
                }
            }
        }
        

        /// <summary>
        /// Saves Metadata to an XML file
        /// </summary>
        public void SaveMetadata(string filepath)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.CheckCharacters = false;
            using (XmlWriter writer = XmlWriter.Create(filepath, settings))
            {
                writer.WriteStartDocument();
                // The options are wrapped in the same element name as the metadata section of a
                // result file, so LoadMetadata finds them with ReadToFollowing.
                writer.WriteStartElement(ExecutorResultFile.XmlMetadataName);
                if (Options != null)
                {
                    // With no options, an empty metadata element is written. Loading that file
                    // still creates a fresh PDFMetadataOptions.
                    Options.WriteXml(writer, null);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Loads Metadata from an XML file
        /// </summary>
        public void LoadMetadata(string filepath)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            settings.CheckCharacters = false;
            using (XmlReader reader = XmlReader.Create(filepath, settings))
            {
                LoadMetadata(reader);
            }
        }

        /// <summary>
        /// Loads Metadata from an XmlReader
        /// </summary>
        public void LoadMetadata(XmlReader reader)
        {
            if (reader.ReadToFollowing(ExecutorResultFile.XmlMetadataName))
            {
                // Steps from the metadata start tag onto the options content before ReadXml reads
                // it.
                reader.Read();
                this.Options = new PDFMetadataOptions();
                if (Options != null)
                {
                    Options.ReadXml(reader, null, null);
                }
            }
        }
    }
}
