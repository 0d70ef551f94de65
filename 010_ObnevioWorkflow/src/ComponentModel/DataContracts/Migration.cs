/*
 * Data contracts that report a migration, plus the stored definition of how a custom activity type
 * is migrated. A MigrationResultData holds one MigrationWorkflowResultData per workflow, and each
 * of those collects MigrationAlertData entries that combine flags, a message and the item the
 * alert is about. An alert built from an exception takes that exception's message and is flagged
 * Error, or Warning if asked. ActivityMigrationDefinitionData reads and writes a single
 * ActivityMigrationDefinition XML element that carries three attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts.Migration
{
    /// <summary>The answer to a migration: the migrated file's and the log's names and each workflow's alerts.</summary>
    [DataContract]
    [Serializable]
    public class MigrationResultData
    {
        [DataMember] public string MigratedXmlFileId { get; set; }
        [DataMember] public string MigrationLogFile { get; set; }
        /// <summary>
        /// The list starts out empty so that AddWorkflowResult can add to it straight away; if null
        /// is assigned through the setter, AddWorkflowResult throws.
        /// </summary>
        [DataMember] public List<MigrationWorkflowResultData> Workflows { get; set; } = new List<MigrationWorkflowResultData>();

        public void AddWorkflowResult(MigrationWorkflowResultData result)
        {
            Workflows.Add(result);
        }
    }

    [DataContract]
    [Serializable]
    public class MigrationWorkflowResultData
    {
        [DataMember] public string WorkflowName { get; set; }
        [DataMember] public List<MigrationAlertData> Alerts { get; set; } = new List<MigrationAlertData>();

        public void AddAlert(MigrationAlertData alert)
        {
            Alerts.Add(alert);
        }
    }

    /// <summary>
    /// Values combine, so Warning plus UnknownActivityType is 2 | 4 = 6.
    /// </summary>
    [Flags]
    [DataContract]
    public enum MigrationAlertDataFlags
    {
        [EnumMember] None = 0,
        [EnumMember] Error = 1,
        [EnumMember] Warning = 2,
        [EnumMember] UnknownActivityType = 4,
        [EnumMember] KnownCustomActivityType = 8,
        [EnumMember] DefaultMigrator = 16,
        [EnumMember] ScriptActivity = 32,
        [EnumMember] ObsoleteProperty = 64,
        // The names the .wfx migration gives the same alerts.
        [EnumMember] CustomActivity = UnknownActivityType,
        /// <summary>
        /// Each alias has the same value as the name it points to, so a stored value cannot show
        /// which of the two names was used.
        /// </summary>
        [EnumMember] UpdatedActivity = KnownCustomActivityType,
        [EnumMember] ActivityWithUnknownAssembly = DefaultMigrator,
        [EnumMember] ObsoletePropertiesFound = ObsoleteProperty,
    }

    /// <summary>An error, a warning or a notice about one item of a migrated workflow.</summary>
    [DataContract]
    [Serializable]
    public class MigrationAlertData
    {
        public MigrationAlertData(Exception error)
            : this(error, false)
        {
        }

        /// <summary>
        /// Reads error.Message, so a null error throws here; Item is left null.
        /// </summary>
        public MigrationAlertData(Exception error, bool isWarning)
            : this(isWarning ? MigrationAlertDataFlags.Warning : MigrationAlertDataFlags.Error, error.Message, null)
        {
        }

        public MigrationAlertData(MigrationAlertDataFlags flags, string message, string item)
        {
            Flags = flags;
            Message = message;
            Item = item;
        }

        [DataMember] public MigrationAlertDataFlags Flags { get; set; }
        [DataMember] public string Message { get; set; }
        /// <summary>The activity type, activity or property the alert is about.</summary>
        [DataMember] public string Item { get; set; }
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// A custom activity migration definition (external object ActivityMigrationDefinition): the
    /// activity type a migrated workflow names, the type it becomes, and the migrator to use.
    /// </summary>
    public class ActivityMigrationDefinitionData : ILfSerializable
    {
        public string OldTypeName { get; set; }
        public string NewTypeName { get; set; }
        public string MigratorTypeName { get; set; }

        /// <summary>
        /// Takes the attributes of the element the reader stands on, and any missing attribute
        /// becomes null. Skip then moves the reader past the whole element, child nodes included,
        /// so the caller continues after it.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            OldTypeName = reader.GetAttribute("OldTypeName");
            NewTypeName = reader.GetAttribute("NewTypeName");
            MigratorTypeName = reader.GetAttribute("MigratorTypeName");
            reader.Skip();
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement("ActivityMigrationDefinition");
            writer.WriteAttributeString("OldTypeName", OldTypeName);
            writer.WriteAttributeString("NewTypeName", NewTypeName);
            // The attribute is left out when it is null, so ReadXml gets null back for it.
            if (MigratorTypeName != null)
                writer.WriteAttributeString("MigratorTypeName", MigratorTypeName);
            writer.WriteEndElement();
        }
    }
}
