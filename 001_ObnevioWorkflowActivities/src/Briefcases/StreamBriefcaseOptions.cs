using System;
using System.Linq;
using System.Xml;
using System.IO;
using System.Diagnostics.CodeAnalysis;

using Obnevio.Serialization;
using Obnevio.Workflow.Activities.Briefcases;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;

using RAX = Obnevio.RepositoryAccess;

namespace Obnevio.Workflow.Activities.Briefcases
{
    /// <summary>
    /// Represents options used while copying entries into another repository through a briefcase.
    /// </summary>
    public class StreamBriefcaseOptions : ILfSerializable, ICloneable
    {

        #region Serialized Members

        /// <summary>
        /// XML element name for Stream Briefcase Options.
        /// </summary>
        public const string XmlElementName = "StreamBriefcaseOptions";
        /// <summary>
        /// XML attribute name for Destination Profile Id.
        /// </summary>
        public const string XmlAttributeDestinationProfileId = "DestinationProfileId";

        #endregion
        #region Contructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public StreamBriefcaseOptions()
        {
        }
        #endregion

        ImportBriefcaseOptions importOptions = new ImportBriefcaseOptions();
        /// <summary>
        /// Options used while importing from a briefcase.
        /// </summary>
        public ImportBriefcaseOptions ImportOptions
        {
            get { return importOptions; }
            set { importOptions = value; }
        }

        ExportBriefcaseOptions exportOptions = new ExportBriefcaseOptions();
        /// <summary>
        /// Options used while exporting entries into a briefcase.
        /// </summary>
        public ExportBriefcaseOptions ExportOptions
        {
            get { return exportOptions; }
            set { exportOptions = value; }
        }

        Guid destinationProfileId = Guid.Empty;
        /// <summary>
        /// Profile id of the database that the entries should be stored into.
        /// </summary>
        public Guid DestinationProfileId
        {
            get { return destinationProfileId; }
            set { destinationProfileId = value; }
        }

        /// <summary>
        /// Entries to export.
        /// </summary>
        public EntryExportCollection Entries
        {
            // Entries are stored inside the export options and the destination path and volume
            // inside the import options, so what is written to XML is exactly what publishing
            // passes on.
            get { return exportOptions.Entries; }
            set { exportOptions.Entries = value; }
        }
        /// <summary>
        /// Entry path to import into.
        /// </summary>
        public Workflow.ComponentModel.EntryPath DestinationPath
        {
            get { return importOptions.DestinationPath; }
            set { importOptions.DestinationPath = value; }
        }

        /// <summary>
        /// Import entry path will be looked up in this volume.
        /// </summary>
        public ComponentModel.VolumeLookup DestinationVolume
        {
            get { return importOptions.DestinationVolume; }
            set { importOptions.DestinationVolume = value; }
        }

        #region ICloneable Members
        /// <summary>
        /// Return a new StreamBriefcaseOptions that is a deep copy of this one
        /// </summary>
        public StreamBriefcaseOptions Clone()
        {
            // MemberwiseClone copies the Guid; the nested options are cloned again so the copy
            // shares no mutable state with this one.
            StreamBriefcaseOptions clone = (StreamBriefcaseOptions)MemberwiseClone();
            clone.exportOptions = exportOptions.Clone();
            clone.importOptions = importOptions.Clone();
            return clone;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }
        #endregion

        #region ILfSerializable Members
        /// <summary>
        /// Loads the options from an XmlReader
        /// </summary>
        /// <param name="reader"> The xml reader </param>
        /// <param name="version"> The version with which the object was written </param>
        /// <param name="provider">The IServiceProvider that provides additional resources to deserialization</param>
        public void ReadXml(
            System.Xml.XmlReader reader,
            Version version,
            IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // The destination id is an attribute and must be read before ReadStartElement
                // moves the reader past the start tag.
                this.destinationProfileId = XmlUtility.GetAttributeAsGuid(reader, XmlAttributeDestinationProfileId);

                reader.ReadStartElement(XmlElementName);
                // Import options are read before export options; this order must match WriteXml or
                // loading fails.
                importOptions.ReadXml(reader, version, provider);
                exportOptions.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }

        /// <summary>
        /// Writes the current instance into the provided XmlWriter
        /// </summary>
        /// <param name="writer">The writer used to write the instance into</param>
        /// <param name="provider">The IServiceProvider that provides additional resources to serialization</param>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            XmlUtility.WriteAttributeString(writer, XmlAttributeDestinationProfileId, this.destinationProfileId);
            importOptions.WriteXml(writer, provider);
            exportOptions.WriteXml(writer, provider);
            writer.WriteEndElement();
        }
        #endregion
    }
}
