using System;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.BusinessProcess.Runtime
{
    [Serializable]
    public class UpdateEntityTaskOptions : EntityTaskOptionsBase, IObnevioTaskOptions
    {
        /// <summary>
        /// The XML element name
        /// </summary>
        public const string XmlElementName = "UpdateEntityTaskOptions";
        /// <summary>
        /// The XML element activity name
        /// </summary>
        public const string XmlElementActivityName = "Activity";

        /// <summary>
        /// Gets or sets the workflow id.
        /// </summary>
        /// <value>The workflow id.</value>
        public int WorkflowId
        {
            get{return workflowId;}
            set{workflowId = value;}
        }
        int workflowId;

        /// <summary>
        /// Gets or sets a value indicating whether [update process name].
        /// </summary>
        /// <value><c>true</c> if [update process name]; otherwise, <c>false</c>.</value>
        public bool UpdateProcessName
        {
            get { return updateProcessName; }
            set { updateProcessName = value; }
        }
        bool updateProcessName;

        /// <summary>
        /// Gets or sets a value indicating whether only [only set associated entries].
        /// </summary>
        /// <value>
        /// <c>true</c> if [only set associated entries]; otherwise, <c>false</c>.
        /// </value>
        public bool OnlySetAssociatedEntries
        {
            get { return onlySetAssociatedEntries; }
            set { onlySetAssociatedEntries = value; }
        }
        bool onlySetAssociatedEntries;


        /// <summary>
        /// Gets or sets a value indicating whether the task should warn if the entity cannot be found.
        /// </summary>
        /// <value><c>true</c> if [warn on empty]; otherwise, <c>false</c>.</value>
        public bool WarnOnEmpty
        {
            get{return warnOnEmpty;}
            set{warnOnEmpty = value;}
        }
        bool warnOnEmpty;

        /// <summary>
        /// Gets or sets the database id.
        /// </summary>
        /// <value>The database id.</value>
        public long DatabaseId
        {
            get{return databaseId;}
            set { databaseId = value; }
        }
        long databaseId;


        /// <summary>
        /// Gets or sets the associate method.
        /// </summary>
        /// <value>The associate method.</value>
        public UpdateEntityOptionsBase.AssociateMethod AssociateEntryMethod
        {
            get { return associateEntryMethod; }
            set { associateEntryMethod = value; }
        }
        UpdateEntityOptionsBase.AssociateMethod associateEntryMethod;

        /// <summary>
        /// Gets or sets the name of the process.
        /// </summary>
        /// <value>The name of the process.</value>
        public string ProcessName
        {
            get{return processName;}
            set{processName = value;}
        }
        string processName;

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
        /// Gets or sets the entity id.
        /// </summary>
        /// <value>The entity id.</value>
        public long EntityId
        {
            get { return entityId; }
            set { entityId = value; }
        }
     
        /// <summary>
        /// -1 is the default when no entity has been chosen.
        /// </summary>
        long entityId = -1;

        /// <summary>
        /// Gets or sets a value indicating whether [close entity].
        /// </summary>
        /// <value><c>true</c> if [close entity]; otherwise, <c>false</c>.</value>
        public bool CloseEntity
        {
            get { return closeEntity; }
            set { closeEntity = value; }
        }
        bool closeEntity;


        /// <summary>
        /// Gets or sets a value indicating whether [close client].
        /// </summary>
        /// <value><c>true</c> if [close client]; otherwise, <c>false</c>.</value>
        public bool DeleteEntityFromClientOnCompletion
        {
            get { return deleteEntityFromClientOnCompletion; }
            set { deleteEntityFromClientOnCompletion = value; }
        }
        bool deleteEntityFromClientOnCompletion;


        /// <summary>
        /// Gets or sets the name of the task.
        /// </summary>
        /// <value>
        /// The name of the task.
        /// </value>
        public string ActivityName
        {
            get { return activityName; }
            set { activityName = value; }
        }
        string activityName;
     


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
            this.WriteXmlBase(writer, provider);
            
            // Fields after the base part are written in the order ReadXml reads them; the last
            // four are read only if present.
            writer.WriteElementString("WarnOnEmpty", warnOnEmpty);
            writer.WriteElementString("AssociateMethod", associateEntryMethod);
            writer.WriteElementString("EntityId", entityId);
            writer.WriteElementString("CloseEntity", closeEntity);
            writer.WriteElementString("ProcessName", processName);
            writer.WriteElementString("UpdateProcessName", updateProcessName);
            writer.WriteElementString("DatabaseId", databaseId);
            writer.WriteElementString("DeleteEntityFromClientOnCompletion", deleteEntityFromClientOnCompletion);
            writer.WriteElementString("WorkflowId", WorkflowId);
            writer.WriteElementString(XmlElementActivityName, activityName);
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
         
            // Unlike the journal options, a wrong element here raises an error instead of being
            // skipped.
            if (reader.Name == XmlElementName)
            {
                reader.ReadStartElement(XmlElementName);
                
                // The base fields come first, inside this element, before any update-specific
                // field.
                this.ReadXmlBase(reader, version, provider);
                // These six elements are required and read by position, so each must be present in
                // this order.
                warnOnEmpty = reader.ReadElementContentAsBoolean();
                associateEntryMethod = reader.ReadElementContentAsEnum<UpdateEntityOptionsBase.AssociateMethod>();
                entityId = reader.ReadElementContentAsLong();
                closeEntity = reader.ReadElementContentAsBoolean();
                processName = reader.ReadElementContentAsString();
                updateProcessName = reader.ReadElementContentAsBoolean();
                // The remaining elements are each optional, so XML without them still loads and
                // the fields keep their defaults.
                if (reader.Name == "DatabaseId")
                {
                    databaseId = reader.ReadElementContentAsLong();
                }
                if (reader.Name == "DeleteEntityFromClientOnCompletion")
                {
                    deleteEntityFromClientOnCompletion = reader.ReadElementContentAsBoolean();
                }
                if (reader.Name == "WorkflowId")
                {
                    workflowId = reader.ReadElementContentAsInt();
                }
                // The optional checks only work in written order; if one were out of order it
                // would stop the reading and ReadEndElement would fail.
                if (reader.Name == XmlElementActivityName)
                {
                    activityName = reader.ReadElementContentAsString();
                }
                // Consumes the closing tag of UpdateEntityTaskOptions.
                reader.ReadEndElement();
            }
            else
            {
                XmlUtility.ThrowUnexpectedElementError(reader, XmlElementName, false);
            }
        }
    }
}
