using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    [Serializable]
    public class CreateEntityTaskOptions : EntityTaskOptionsBase, IObnevioTaskOptions
    {
        /// <summary>
        /// The XML element name
        /// </summary>
        public const string XmlElementName = "CreateEntityTaskOptions";
        /// <summary>
        /// The XML attribute parent database identifier
        /// </summary>
        public const string XmlAttributeParentDatabaseId = "ParentDatabaseId";
        /// <summary>
        /// The XML attribute initiator name
        /// </summary>
        public const string XmlAttributeInitiatorName = "InitiatorName";
        /// <summary>
        /// The XML attribute initiator sid
        /// </summary>
        public const string XmlAttributeInitiatorSID = "InitiatorSID";

        string sourceId;
        string entityName;
        bool noActivitiesToExecute;
        Guid workflowInstanceId;
        long parentDatabaseId;
        string submitterName;
        string submitterSID;
        /// <summary>
        /// -1 is the default when no parent entity has been set.
        /// </summary>
        long parentEntityId = -1;


        /// <summary>
        /// Gets the name of the element.
        /// </summary>
        /// <value>The name of the element.</value>
        public override string ElementName
        {
            get
            {
                return XmlElementName;
            }
        }

        /// <summary>
        /// Gets or sets the name of the entity.
        /// </summary>
        /// <value>The name of the entity.</value>
        public string EntityName
        {
            get { return this.entityName; }
            set { this.entityName = value; }
        }

        /// <summary>
        /// Gets or sets the parent entity.
        /// </summary>
        /// <value>The parent entity.</value>
        public long ParentEntityId
        {
            get { return this.parentEntityId; }
            set { this.parentEntityId = value; }
        }
        /// <summary>
        /// Gets or sets the parent database identifier.
        /// </summary>
        /// <value>The parent database identifier.</value>
        public long ParentDatabaseId
        {
            get { return this.parentDatabaseId; }
            set { this.parentDatabaseId = value; }
        }

        /// <summary>
        /// Gets or sets the source id.
        /// </summary>
        /// <value>The source id.</value>
        public string SourceId
        {
            get { return this.sourceId; }
            set { this.sourceId = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [no activities to execute].
        /// </summary>
        /// <value><c>true</c> if [no activities to execute]; otherwise, <c>false</c>.</value>
        public bool NoActivitiesToExecute
        {
            get { return noActivitiesToExecute; }
            set { noActivitiesToExecute = value; }
        }

        /// <summary>
        /// Gets or sets the name of the submitter who launches this workflow
        /// </summary>
        /// <value>The name of the submitter who launches the workflow</value>
        public string SubmitterName
        {
            get { return submitterName; }
            set { submitterName = value; }
        }

        /// <summary>
        /// Gets or sets the SID of the submitter who launches the workflow
        /// </summary>
        /// <value>The SID of the submitter who launches the workflow</value>
        public string SubmitterSID
        {
            get { return submitterSID; }
            set { submitterSID = value; }
        }

        /// <summary>
        /// Gets or sets the definition.
        /// </summary>
        /// <value>The definition.</value>
        public BusinessProcessDefinition Definition
        {
            get { return this.definition; }
            set { this.definition = value; }
        }
        BusinessProcessDefinition definition = new BusinessProcessDefinition();

        /// <summary>
        /// Gets or sets the instance id.
        /// </summary>
        /// <value>The instance id.</value>
        public Guid InstanceId
        {
            get { return this.workflowInstanceId; }
            set { this.workflowInstanceId = value; }
        }



        /// <summary>
        /// Gets the type for <see cref="EntityTaskModule" />.
        /// </summary>
        /// <returns>A <see cref="System.Type" /> for <see cref="EntityTaskModule" />.</returns>
        public override Type GetModule()
        {
            return typeof(EntityTaskModule);
        }

        /// <summary>
        /// Writes the XML.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <param name="provider">The provider.</param>
        public override void WriteXml(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlElementName);
            // Attributes must be written before any child element, so these come before
            // WriteXmlBase.
            writer.WriteAttributeString(XmlAttributeParentDatabaseId, parentDatabaseId);
            writer.WriteAttributeString("InstanceId",  workflowInstanceId);
            writer.WriteAttributeString(XmlAttributeInitiatorName, submitterName);
            writer.WriteAttributeString(XmlAttributeInitiatorSID, submitterSID);
            this.WriteXmlBase(writer, provider);
            writer.WriteElementString("SourceId", sourceId);
            writer.WriteElementString("ParentEntityId", ParentEntityId);
            writer.WriteElementString("EntityName", EntityName);
            writer.WriteElementString("NoActivitiesToExecute", NoActivitiesToExecute);
            this.definition.WriteXml(writer, provider);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the XML.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="version">The version.</param>
        /// <param name="provider">The provider.</param>
        public override void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.Name == XmlElementName)
            {
                // Attributes are read before ReadStartElement moves past the start tag; missing
                // ones give 0, Guid.Empty or null.
                parentDatabaseId = reader.GetAttributeAsInt64(XmlAttributeParentDatabaseId, 0);
                workflowInstanceId = reader.GetAttributeAsGuid("InstanceId", Guid.Empty);
                submitterName = reader.GetAttribute(XmlAttributeInitiatorName);
                submitterSID = reader.GetAttribute(XmlAttributeInitiatorSID);
                reader.ReadStartElement(XmlElementName);
                // The base fields come first, then SourceId, ParentEntityId, EntityName,
                // NoActivitiesToExecute and the definition, all required and read by position.
                this.ReadXmlBase(reader, version, provider);
                sourceId = reader.ReadElementContentAsString();
                ParentEntityId = reader.ReadElementContentAsLong();
                this.entityName = reader.ReadElementContentAsString();
                noActivitiesToExecute = reader.ReadElementContentAsBoolean();
                this.definition.ReadXml(reader, version, provider);
                reader.ReadEndElement();
            }
            else
            {
                // Raises an error when the reader is not on CreateEntityTaskOptions.
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
    }
}
