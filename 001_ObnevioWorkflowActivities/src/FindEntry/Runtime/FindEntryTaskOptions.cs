/*
 * Holds the find-entry task settings: the lookup key, whether it is an ID, whether to follow
 * shortcuts, the extra columns and fields, the connection profile and which messages to log.
 * GetModule names FindEntryTaskModule as the module that runs them. WriteXml and ReadXml store the
 * settings as children of one FindEntryTaskOptions element, and ReadXml depends on WriteXml's
 * child order.
 */
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.RetrieveFieldValue.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Xml;

namespace Obnevio.Workflow.Activities.FindEntry.Runtime
{
    [Serializable]
    public sealed class FindEntryTaskOptions : IObnevioTaskOptions, ITaskOptionsSerialize
    {
        private const string XmlElementName = "FindEntryTaskOptions";
        private const string XmlElementMessages = "MessagesToLog";

        ObnevioTaskProfile profile = new ObnevioTaskProfile();
        AdditionalColumnOptions columnOptions = new AdditionalColumnOptions();
        FieldsOptions fieldOptions = new FieldsOptions();
        private String value;
        private bool findById;
        private bool resolveShortcuts;
        /// <summary>
        /// Both flags are on by default, and a task read without a MessagesToLog element keeps this
        /// default.
        /// </summary>
        FindEntryMessagesToLog messagesToLog = FindEntryMessagesToLog.LogEntryNotFound | FindEntryMessagesToLog.LogFoundEntry;
        public FindEntryMessagesToLog MessagesToLog
        {
            get { return messagesToLog; }
            set { messagesToLog = value; }
        }

        public AdditionalColumnOptions ColumnOptions
        {
            get
            {
                return columnOptions;
            }
            set
            {
                columnOptions = value;
            }
        }

        public FieldsOptions FieldOptions
        {
            get { return fieldOptions; }
            set { fieldOptions = value; }
        }

        public ObnevioTaskProfile Profile 
        {
            get { return profile; } 
            set { profile = value; } 
        }
        /// <summary>
        /// Holds either an entry ID as text or an entry path, depending on FindById.
        /// </summary>
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public bool FindById
        {
            get { return findById; }
            set { findById = value; }
        }

        public bool ResolveShortcuts
        {
            get { return resolveShortcuts; }
            set { resolveShortcuts = value; }
        }

        public string ElementName
        {
            get { return XmlElementName; }
        }

        public Type GetModule()
        {
            return typeof(FindEntryTaskModule);
        }

        #region ITaskOptionsSerialize Members

        /// <summary>
        /// Column and field options are written only when non-null; Profile is written
        /// unconditionally, so it must not be null.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            if (ColumnOptions != null)
            {
                ColumnOptions.WriteXml(writer, provider);
            }
            if (FieldOptions != null)
            {
                FieldOptions.WriteXml(writer, provider);
            }
            Profile.WriteXml(writer, provider);

            XmlUtility.WriteElementString(writer, "ResolveShortcuts", resolveShortcuts);
            XmlUtility.WriteElementString(writer, "FindById", findById);
            writer.WriteElementString("Value", value);
            XmlUtility.WriteElementString(writer, XmlElementMessages, messagesToLog);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Read moves from the start tag to the first child element.
                reader.Read();

                // The two option blocks are optional and are recognized by element name.
                if (reader.Name == "ExtraColumns")
                {
                    ColumnOptions = new AdditionalColumnOptions();
                    ColumnOptions.ReadXml(reader, version, provider);
                }
                if (reader.Name == "FieldOptions")
                {
                    FieldOptions = new FieldsOptions();
                    FieldOptions.ReadXml(reader, version, provider);
                }

                Profile.ReadXml(reader, null, provider);
                
                // These three elements are read by position without name checks, so they must
                // follow the profile in the order WriteXml writes them.
                resolveShortcuts = reader.ReadElementContentAsBoolean();
                findById = reader.ReadElementContentAsBoolean();

                value = reader.ReadElementContentAsString();

                // MessagesToLog is optional, so tasks saved without it still load.
                if (reader.Name == XmlElementMessages)
                {
                    messagesToLog = XmlUtility.ReadElementContentAsEnum<FindEntryMessagesToLog>(reader, XmlElementMessages, messagesToLog);
                }
                reader.ReadEndElement();
            }
        }
        #endregion

    }
}
