using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.DeleteEntry
{
    /// <summary>Defines task options for <see cref="DeleteEntryTaskModule"/>.</summary>
    public sealed class DeleteEntryTaskOptions :  IObnevioTaskOptions, ITaskOptionsSerialize
    {
        #region Constants

        /// <summary>The XML element name.</summary>
        public const string XmlElementName = "DeleteEntryTaskOptions";

        #endregion

        #region Member Fields

        private ObnevioTaskProfile profile = new ObnevioTaskProfile();
        private ObnevioTaskEntry entry = new ObnevioTaskEntry();
        /// <summary>
        /// All three start non-null so ReadXml can fill them in place.
        /// </summary>
        private DeleteEntryOptions options = new DeleteEntryOptions();
        #endregion Member Fields

        #region Properties

        /// <summary>The profile for making the connection to the Obnevio Server.</summary>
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

        /// <summary>The options to configure the delete entry task.</summary>
        /// <value>A DeleteEntryOptions object.</value>
        public DeleteEntryOptions Options
        {
            get
            {
                return this.options;
            }
            set
            {
                this.options = value;
            }
        }

        /// <summary>The entry to delete.</summary>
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

        #endregion Properties

        #region ITaskOptionsSerialize Members

        /// <summary>
        /// Gets the name of the XML serialization element.
        /// </summary>
        public string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>Reads from Xml.</summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Read() moves into the children. Options are optional, but if present they must
                // come first, as WriteXml writes them.
                reader.Read();
                if (reader.Name == DeleteEntryOptions.XmlElementName)
                {
                    this.Options.ReadXml(reader, null, provider);
                }
                // Profile and Entry follow Options in a fixed order. Changing the order in
                // WriteXml breaks reading.
                this.Profile.ReadXml(reader, null, provider);
                this.Entry.ReadXml(reader, null, provider);
                reader.ReadEndElement();
            }
        }

        /// <summary>Writes to Xml.</summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // The write order, Options, Profile, then Entry, must match ReadXml.
            this.Options.WriteXml(writer, provider);
            this.Profile.WriteXml(writer, provider);
            this.Entry.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        #endregion ITaskOptionsSerialize Members

        /// <summary>
        /// Gets the type of the runtime object associated
        /// with this IObnevioTaskOptions object.
        /// </summary>
        /// <returns>The type of the runtime object.</returns>
        public Type GetModule()
        {
            return typeof(DeleteEntryTaskModule);
        }
    }
}
