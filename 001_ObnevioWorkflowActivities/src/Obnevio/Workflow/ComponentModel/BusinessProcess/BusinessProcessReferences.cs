/*
 * Holds a workflow's business-process settings and the instance, step and definition records it
 * keeps, each attached to activities through a dependency property registered in its own class.
 * The ILfSerializable classes each write one XML element and read it back in the same order.
 * Numbers and flags are written as attributes and text values as child elements. ReadXml must
 * start with the reader on the class's own element and ends after its closing tag.
 * BusinessProcessStepReference has no XML methods, so it travels only as an attached property
 * value.
 */
using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.ComponentModel.BusinessProcess
{
    /// <summary>What a workflow that runs as a business process does, as its options set.</summary>
    [Flags]
    public enum WorkflowBusinessProcessFlags
    {
        /// <summary>
        /// The values are distinct powers of two, so options combine bitwise; for example
        /// RecordEntity | JournalProcessStep is 1 + 8 = 9. None is the value ReadXml falls back to
        /// when the Flags attribute is absent.
        /// </summary>
        None = 0,
        RecordEntity = 1,
        CreateEntityFlag = 2,
        SendJournalFlag = 4,
        JournalProcessStep = 8,
        JournalStatusUpdate = 16,
        JournalStepCompletion = 32,
        SetStartingMilestone = 64,
        SetCompletedMilestone = 128,
        SetCanceledMilestone = 256,
        UpdateStatusOnCompleted = 512,
        UpdateStatusOnCanceled = 1024,
        UpdateHistoryUponStatusChange = 2048,
        CustomInstanceName = 4096,
        LinkInstanceToEntry = 8192,
        DeleteUponCompletion = 16384,
        DeleteEntityFromClientOnCompletion = 32768,
        DeleteFolderOnEnd = 65536,
        CancelActivityUponTaskExpiration = 131072,
        SupressNotifications = 262144,
        RemoteExecution = 524288,
        ShareConnection = 1048576,
        PropertyValuesRequireConnection = 2097152,
        ClientTriggerType = 4194304,
        ApprovalType = 8388608
    }

    /// <summary>The root of a workflow that carries business-process options.</summary>
    public interface ISupportBusinessProcessOptions
    {
        WorkflowBusinessProcessOptions Options { get; }

        /// <summary>The name of the root's property that holds <see cref="Options"/>.</summary>
        string OptionsPropertyName { get; }
    }

    /// <summary>
    /// The business-process options of a workflow, kept on its root: whether it runs as a
    /// business process, its repository process and profile, its milestones and its flags.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(LfSerializableConverter))]
    public class WorkflowBusinessProcessOptions : ILfSerializable
    {
        /// <summary>
        /// WriteXml writes this name and ReadXml checks for it, so renaming it makes earlier saved
        /// XML fail the check.
        /// </summary>
        public const string XmlElementName = "WorkflowBusinessProcessOptions";

        /// <summary>
        /// Registered as an attached property whose value type and owner type are both this class,
        /// so any activity can carry one set of options.
        /// </summary>
        public static readonly DependencyProperty WorkflowBusinessProcessOptionsProperty = DependencyProperty.RegisterAttached("WorkflowBusinessProcessOptions", typeof(WorkflowBusinessProcessOptions), typeof(WorkflowBusinessProcessOptions));

        public bool Enabled { get; set; }

        public WorkflowBusinessProcessFlags Flags { get; set; }

        /// <summary>The id (a guid) of the workflow's connection profile the process is recorded with.</summary>
        public string ConnectionProfileId { get; set; }

        /// <summary>The id of the repository's business process.</summary>
        public int LfProcessId { get; set; }

        public string CustomInstanceName { get; set; }

        public string StartingMilestone { get; set; }

        public string CompletedMilestone { get; set; }

        public string CanceledMilestone { get; set; }

        /// <summary>
        /// Attributes must come before the child elements, because an XmlWriter accepts attributes
        /// only while the start tag is still open. Null strings are written as empty elements, so
        /// reading them back gives "" rather than null.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "Enabled", this.Enabled);
            XmlUtility.WriteAttributeString(writer, "Flags", this.Flags);
            XmlUtility.WriteAttributeString(writer, "LfProcessId", this.LfProcessId);
            writer.WriteElementString("ConnectionProfileId", this.ConnectionProfileId ?? string.Empty);
            writer.WriteElementString("CustomInstanceName", this.CustomInstanceName ?? string.Empty);
            writer.WriteElementString("StartingMilestone", this.StartingMilestone ?? string.Empty);
            writer.WriteElementString("CompletedMilestone", this.CompletedMilestone ?? string.Empty);
            writer.WriteElementString("CanceledMilestone", this.CanceledMilestone ?? string.Empty);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the attributes while the reader is still on the start element, then steps inside
        /// and reads the five children by name in the order WriteXml writes them. A missing or
        /// reordered child makes ReadElementContentAsString fail instead of being skipped.
        /// </summary>
        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // A wrong element is reported through XmlUtility before any property is touched.
            if (reader.Name != XmlElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
            // Absent attributes fall back to defaults (false, None, 0), so older XML without them
            // still loads.
            this.Enabled = reader.GetAttributeAsBoolean("Enabled", false);
            this.Flags = XmlUtility.GetAttributeAsEnum<WorkflowBusinessProcessFlags>(reader, "Flags", WorkflowBusinessProcessFlags.None);
            this.LfProcessId = XmlUtility.GetAttributeAsInt32(reader, "LfProcessId", 0);
            // Moves off the start tag onto the first child element, which the reads by name below
            // expect.
            reader.Read();
            this.ConnectionProfileId = reader.ReadElementContentAsString("ConnectionProfileId", string.Empty);
            this.CustomInstanceName = reader.ReadElementContentAsString("CustomInstanceName", string.Empty);
            this.StartingMilestone = reader.ReadElementContentAsString("StartingMilestone", string.Empty);
            this.CompletedMilestone = reader.ReadElementContentAsString("CompletedMilestone", string.Empty);
            this.CanceledMilestone = reader.ReadElementContentAsString("CanceledMilestone", string.Empty);
            // Consumes the closing tag so the caller's reader stands just past this element.
            reader.ReadEndElement();
        }
    }

    /// <summary>
    /// The business-process instance a workflow records: its ids in the repository and in the
    /// workflow database, the profile it was made with, its name and status.
    /// </summary>
    [Serializable]
    public class BusinessProcessEntityReference : ILfSerializable
    {
        public const string XmlElementName = "BusinessProcessEntityReference";

        /// <summary>
        /// Lets an activity carry the instance it recorded, so later steps can find its EntityId
        /// and DatabaseId.
        /// </summary>
        public static readonly DependencyProperty EntityReferenceProperty = DependencyProperty.RegisterAttached("EntityReference", typeof(BusinessProcessEntityReference), typeof(BusinessProcessEntityReference));

        public long EntityId { get; set; }

        public long DatabaseId { get; set; }

        /// <summary>The id (a guid) of the workflow's connection profile.</summary>
        public string ProfileId { get; set; }

        public string EntityName { get; set; }

        public string EntityStatus { get; set; }

        /// <summary>
        /// Only the name and status are set; EntityId and DatabaseId stay 0 and ProfileId stays
        /// null until they are assigned.
        /// </summary>
        public static BusinessProcessEntityReference Create(string entityName, string status)
        {
            return new BusinessProcessEntityReference { EntityName = entityName, EntityStatus = status };
        }

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "EntityId", this.EntityId);
            XmlUtility.WriteAttributeString(writer, "DatabaseId", this.DatabaseId);
            // Unlike the options class, ProfileId is written here as an attribute rather than a
            // child element.
            writer.WriteAttributeString("ProfileId", this.ProfileId ?? string.Empty);
            writer.WriteElementString("EntityName", this.EntityName ?? string.Empty);
            writer.WriteElementString("EntityStatus", this.EntityStatus ?? string.Empty);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
            // A missing attribute parses as "0" and gives 0, while text that is not a number
            // throws FormatException.
            this.EntityId = long.Parse(reader.GetAttribute("EntityId") ?? "0");
            this.DatabaseId = long.Parse(reader.GetAttribute("DatabaseId") ?? "0");
            // A missing attribute leaves ProfileId null, but WriteXml writes a null ProfileId as
            // "", so after a round trip it reads back as "".
            this.ProfileId = reader.GetAttribute("ProfileId");
            reader.Read();
            this.EntityName = reader.ReadElementContentAsString("EntityName", string.Empty);
            this.EntityStatus = reader.ReadElementContentAsString("EntityStatus", string.Empty);
            reader.ReadEndElement();
        }
    }

    /// <summary>A step of a business-process instance that an activity has started.</summary>
    [Serializable]
    public class BusinessProcessStepReference
    {
        /// <summary>
        /// Lets an activity carry the step it started, together with the ids of the instance the
        /// step belongs to.
        /// </summary>
        public static readonly DependencyProperty StepReferenceProperty = DependencyProperty.RegisterAttached("StepReference", typeof(BusinessProcessStepReference), typeof(BusinessProcessStepReference));

        public long StepId { get; set; }

        /// <summary>The qualified name of the activity whose step it is.</summary>
        public string QualifiedName { get; set; }

        public DateTime StartTime { get; set; }

        public long EntityId { get; set; }

        public long DatabaseId { get; set; }

        public string ProfileId { get; set; }
    }

    /// <summary>The business process (the workflow's definition of it) an instance is created from.</summary>
    [Serializable]
    public class BusinessProcessDefinition : ILfSerializable
    {
        public const string XmlElementName = "BusinessProcessDefinition";

        /// <summary>The repository's business process id.</summary>
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>The workflow's id in the workflow database.</summary>
        public int DatabaseId { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Name is written as the element's own text content, after the three attributes, instead
        /// of as a child element.
        /// </summary>
        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            XmlUtility.WriteAttributeString(writer, "Id", this.Id);
            XmlUtility.WriteAttributeString(writer, "DatabaseId", this.DatabaseId);
            XmlUtility.WriteAttributeString(writer, "Version", this.Version);
            writer.WriteString(this.Name ?? string.Empty);
            writer.WriteEndElement();
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name != XmlElementName)
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, true);
            this.Id = XmlUtility.GetAttributeAsInt32(reader, "Id", 0);
            this.DatabaseId = XmlUtility.GetAttributeAsInt32(reader, "DatabaseId", 0);
            this.Version = XmlUtility.GetAttributeAsInt32(reader, "Version", 0);
            // Reads the text content and moves past the end tag in one call, so no ReadEndElement
            // follows. An empty element gives "".
            this.Name = reader.ReadElementContentAsString();
        }
    }

    /// <summary>A trustee given access to a business-process instance; the list of them is written as the task options carry it.</summary>
    [Serializable]
    public class BusinessProcessEntityTrustee : ILfSerializable
    {
        public const string XmlElementName = "BusinessProcessEntityTrustee";

        public void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            // Writes an empty element that carries no data, so a trustee keeps nothing across a
            // save and load.
            writer.WriteElementString(XmlElementName, string.Empty);
        }

        public void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Skips the whole element and anything inside it, leaving the reader on the next node.
            reader.Skip();
        }
    }
}
