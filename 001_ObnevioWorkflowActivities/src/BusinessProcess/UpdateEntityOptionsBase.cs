using System;
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Each optional value is held as a flag plus a value, and only the flag decides whether the
    /// value is used. Attributes carry CloseProcess, the associate method and WarnOnEmpty; child
    /// elements carry the optional values.
    /// </summary>
    [PrimitiveSerializable]
    [MemberwiseSerializable]
    [UpdateEntityOptionsSummary] 
    [Serializable]
    public abstract class UpdateEntityOptionsBase : EntityOptionsBase
    {
        #region Members

        /// <summary>
        /// The property that appears in the UI.
        /// </summary>
        public const string AssociatedEntriesMethodPropertyName = "AssociateEntriesMethod";

        public const string WarnOnAssociateEntriesEmptyPropertyName = "WarnOnAssociateEntriesEmpty";

        /// <summary>
        /// The base XML element name for the status.
        /// </summary>
        public const string XmlElementStatus = "Status";

        /// <summary>
        /// The base XML xml attribute for the close process.
        /// </summary>
        public const string XmlAttributeCloseProcess = "CloseProcess";

        /// <summary>
        /// The base XML xml attribute for the associate method.
        /// </summary>
        public const string XmlAttributeAssociateMethod = "AssociateMethod";

        /// <summary>
        /// The base XML xml attribute for the warn on empty.
        /// </summary>
        public const string XmlAttributeWarnOnEmpty = "WarnOnEmpty";

        /// <summary>
        /// The base XML element name for the Process name.
        /// </summary>
        public const string XmlElementProcessName = "ProcessName";

        /// <summary>
        /// Where or not the entire entity is closed.
        /// </summary>
        private bool closeProcess;

        /// <summary>
        /// The status of the entity.
        /// </summary>
        private string status;

        /// <summary>
        /// Whether the status property has been set.
        /// </summary>
        private bool setStatus;

        /// <summary>
        /// Whether or not to fail execution if the EntryId list is empty.
        /// </summary>
        private bool warnOnAssociateEntriesEmpty;

        /// <summary>
        /// Whether the process name property has been set.
        /// </summary>
        private bool updateProcessName;

        /// <summary>
        /// Method of associating entries with the entity.
        /// </summary>
        private AssociateMethod associateEntriesMethod;

        /// <summary>
        /// New name of the process.
        /// </summary>
        private string processName;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public UpdateEntityOptionsBase()
        {
        }

        /// <summary>
        /// base(copy) copies the journal message, so every field at both levels is carried over.
        /// </summary>
        public UpdateEntityOptionsBase(UpdateEntityOptionsBase copy) : base(copy)
        {
            closeProcess = copy.closeProcess;
            status = copy.status;
            setStatus = copy.setStatus;
            processName = copy.processName;
            updateProcessName = copy.updateProcessName;
            warnOnAssociateEntriesEmpty = copy.warnOnAssociateEntriesEmpty;
            associateEntriesMethod = copy.associateEntriesMethod;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Method of associating entries with the process or task.
        /// </summary>
        [SREnumSummary(typeof(AssociateMethod),
            new object[] { AssociateMethod.Append, AssociateMethod.Remove, AssociateMethod.Replace },
            new string[] { "UpdateEntityProxyOptions_AppendEntries", "UpdateEntityProxyOptions_RemoveEntries", "UpdateEntityProxyOptions_ReplaceEntries" })]
        public AssociateMethod AssociateEntriesMethod
        {
            get { return associateEntriesMethod; }
            set { associateEntriesMethod = value; }
        }
        
        /// <summary>
        /// Whether or not the entire entity is closed.
        /// </summary>
        public bool CloseProcess
        {
            get { return closeProcess; }
            set { closeProcess = value; }
        }

        /// <summary>
        /// Whether or not <c>Status</c> is set.
        /// </summary>
        public bool SetStatus
        {
            get { return setStatus; }
            set { setStatus = value; }
        }
 
        /// <summary>
        /// Whether or not to fail execution if the EntryId list is empty.
        /// </summary>
        [SRBooleanSummary("UpdateEntityProxyOptions_WarnIfRemoveAllEntries", null)]
        public bool WarnOnAssociateEntriesEmpty
        {
            get { return warnOnAssociateEntriesEmpty; }
            set { warnOnAssociateEntriesEmpty = value; }
        }

        /// <summary>
        /// Whether or not <c>ProcessName</c> is set.
        /// </summary>
        public bool UpdateProcessName
        {
            get { return updateProcessName; }
            set { updateProcessName = value; }
        }

        /// <summary>
        /// The status of the entity.
        /// </summary>
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// New name of the process.
        /// </summary>
        public string ProcessName
        {
            get { return processName; }
            set { processName = value; }
        }

        #endregion

        #region Methods

        protected override EntityOptionsBase BaseClone()
        {
            // All fields here are value types or strings, so the memberwise copy needs no further
            // work at this level.
            return (UpdateEntityOptionsBase) base.BaseClone();
        }

        protected override bool BaseEquals(EntityOptionsBase otherValue)
        {
            // otherValue must be an UpdateEntityOptionsBase; any other type throws on this cast.
            UpdateEntityOptionsBase other = (UpdateEntityOptionsBase) otherValue;
            if (base.BaseEquals(other) &&
                setStatus == other.setStatus &&
                string.Equals(status, other.status) &&
                closeProcess == other.closeProcess &&
                updateProcessName == other.updateProcessName &&
                string.Equals(processName, other.processName) &&
                associateEntriesMethod == other.associateEntriesMethod &&
                warnOnAssociateEntriesEmpty == other.warnOnAssociateEntriesEmpty)
                return true;
            else
                return false;
        }

        protected override void BaseReadXmlAttributes(XmlReader reader, Version version, IServiceProvider provider)
        {
            // Base attributes are read first so the order matches BaseWriteXmlAttributes.
            base.BaseReadXmlAttributes(reader, version, provider);

            // A missing CloseProcess attribute uses XmlUtility's default. A missing method gives
            // Append, and a missing WarnOnEmpty gives false.
            closeProcess =
                    XmlUtility.GetAttributeAsBoolean(reader,
                    XmlAttributeCloseProcess);
            associateEntriesMethod =
                XmlUtility.GetAttributeAsEnum<AssociateMethod>(reader,
                XmlAttributeAssociateMethod, AssociateMethod.Append);
            warnOnAssociateEntriesEmpty =
                XmlUtility.GetAttributeAsBoolean(reader,
                XmlAttributeWarnOnEmpty, false);
        }

        protected override void BaseWriteXmlAttributes(XmlWriter writer, IServiceProvider provider)
        {
            base.BaseWriteXmlAttributes(writer, provider);

            XmlUtility.WriteAttributeString(writer, XmlAttributeCloseProcess, CloseProcess);
            // The enum is stored by member name, so renaming a member stops older XML from reading
            // back that value.
            writer.WriteAttributeString(XmlAttributeAssociateMethod,
                AssociateEntriesMethod.ToString());
            XmlUtility.WriteAttributeString(writer, XmlAttributeWarnOnEmpty, WarnOnAssociateEntriesEmpty);
        }

        protected override void BaseReadXmlElements(XmlReader reader, Version version, IServiceProvider provider)
        {
            base.BaseReadXmlElements(reader, version, provider);

            // Elements must appear as journal message, Status, ProcessName, since
            // ReadOptionalProperty only looks at the current node. This is the order BaseWriteXml
            // uses.
            ReadOptionalProperty(reader, version, provider, XmlElementStatus,
              out setStatus,
              out status);

            ReadOptionalProperty(reader, version, provider, XmlElementProcessName,
              out updateProcessName,
              out processName);
        }

        protected override void BaseWriteXml(XmlWriter writer, IServiceProvider provider)
        {
            base.BaseWriteXml(writer, provider);

            // Both elements are always written, with their flags carried in the "On" attribute.
            WriteOptionalProperty(writer, provider, XmlElementStatus, setStatus, status);
            WriteOptionalProperty(writer, provider, XmlElementProcessName, updateProcessName, processName);
        }
        

        #endregion

        /// <summary>
        /// Method of associating entries to an entity.
        /// </summary>
        public enum AssociateMethod
        {
            /// <summary>
            /// Keep all old entries and add new entries to the entity.
            /// </summary>
            Append,
            /// <summary>
            /// Remove identified entries from the entity.
            /// </summary>
            Remove,
            /// <summary>
            /// Remove all old entries from the entity and add new entries to the entity.
            /// </summary>
            Replace,
        }
    }
}
