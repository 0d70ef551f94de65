using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    /// <summary>
    /// Options used to configure the behavior of the <see cref="RunTime.RecordsManagementTaskModule"/>.
    /// </summary>
    public class RecordsManagementTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        private const string XmlElementName = "RecordsManagementTaskOptions";
        private const string EntriesXmlElementName = "Entries";

        /// <summary>
        /// Gets or sets the Records Management options to apply.
        /// </summary>
        public RecordsManagementOptions Options { get; set; } = new RecordsManagementOptions();

        /// <summary>
        /// Gets or sets the profile of the Obnevio Server that this activity will run against.
        /// </summary>
        public ObnevioTaskProfile Profile { get; set; } = new ObnevioTaskProfile();

        /// <summary>
        /// Gets or sets the entries the options are applied to.
        /// </summary>
        public IList<ObnevioTaskEntry> Entries { get; set; } = new List<ObnevioTaskEntry>();

        /// <summary>
        /// Gets the element name associated with this object's XML serialization.
        /// </summary>
        public string ElementName => XmlElementName;

        /// <inheritdoc/>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Steps into the element; Options, Profile and Entries must follow in this exact
                // order with none omitted.
                reader.ReadStartElement();

                this.Options.ReadXml(reader, version, provider);
                this.Profile.ReadXml(reader, version, provider);
                // Replaces the Entries list rather than adding to the default one.
                this.Entries = XmlUtility.ReadList<ObnevioTaskEntry>(reader, EntriesXmlElementName, version, provider);

                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName);
            }
        }

        /// <inheritdoc/>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);

            // The write order mirrors ReadXml, which reads the three parts positionally without
            // checking names.
            this.Options.WriteXml(writer, provider);
            this.Profile.WriteXml(writer, provider);
            XmlUtility.WriteList(writer, this.Entries, EntriesXmlElementName, provider);

            writer.WriteEndElement();
        }

        /// <inheritdoc/>
        public Type GetModule() => typeof(Activities.RecordsManagement.RunTime.RecordsManagementTaskModule);
    }
}
