using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// Client versions, by the version numbers clients send when they connect.
    /// </summary>
    [DataContract]
    public enum WcfClientVersion
    {
        [EnumMember] Unknown = 0,
        [EnumMember] LF10_0 = 9000,
        [EnumMember] LF10_2 = 9020,
        [EnumMember] LF10_4 = 9100,
    }

    /// <summary>
    /// What an operation sees of the call that runs it: the command's parameters, the caller, the
    /// uploads it still waits for and the download it leaves.
    /// </summary>
    public class WcfOperationContext
    {
        private List<MissingParameterData> pendingUploads = new List<MissingParameterData>();

        public WcfOperationContext(OperationCommand command, IPrincipal principal)
        {
            Command = command;
            Principal = principal;
            OperationId = command.OperationId == Guid.Empty ? Guid.NewGuid() : command.OperationId;
            ClientVersion = WcfClientVersion.LF10_4;
        }

        public OperationCommand Command { get; private set; }

        public Guid OperationId { get; private set; }

        public ParameterSet Parameters
        {
            get { return Command.Parameters; }
        }

        public IPrincipal Principal { get; set; }

        /// <summary>The caller's name; null when the operation has no caller identity.</summary>
        public string UserName
        {
            get { return Principal == null || Principal.Identity == null ? null : Principal.Identity.Name; }
        }

        public WcfOperationBase Operation { get; set; }

        public WcfClientVersion ClientVersion { get; set; }

        public List<MissingParameterData> PendingUploads
        {
            get { return pendingUploads; }
            set { pendingUploads = value ?? new List<MissingParameterData>(); }
        }

        public ItemDownloadBase PendingDownload { get; set; }
    }

    /// <summary>
    /// What an operation returns: a value for the client, an error, or the default success.
    /// </summary>
    public sealed class WcfOperationResult
    {
        internal const string ValueName = "Value";

        private static readonly WcfOperationResult defaultSuccess = new WcfOperationResult(null);

        public WcfOperationResult()
        {
        }

        private WcfOperationResult(object value)
        {
            Value = value;
        }

        public static WcfOperationResult DefaultSuccess
        {
            get { return defaultSuccess; }
        }

        public object Value { get; private set; }

        /// <summary>The error an operation answers with instead of throwing it (the client receives it as a fault).</summary>
        public Exception Error { get; set; }

        public static WcfOperationResult Create(object value)
        {
            return new WcfOperationResult(value);
        }
    }

    /// <summary>
    /// Base of the operations the workflow server runs for its clients. Initialize reads and checks
    /// the parameters (and the caller's permission); once every upload the operation waits for has
    /// arrived, Execute runs it.
    /// </summary>
    public abstract class WcfOperationBase
    {
        protected abstract KnownOperation Operation { get; }

        public KnownOperation OperationType
        {
            get { return Operation; }
        }

        public virtual void Initialize(WcfOperationContext context)
        {
        }

        public virtual bool IsReadyForExecute(WcfOperationContext context)
        {
            return context.PendingUploads.Count == 0;
        }

        public abstract WcfOperationResult Execute(WcfOperationContext context);

        /// <summary>
        /// Takes an upload the client sent for one of the pending parameters.
        /// </summary>
        public void AcceptUpload(WcfOperationContext context, MissingParameterData data)
        {
            ProcessUploadedParameter(context, data);
        }

        /// <summary>
        /// Called after Execute, whether it succeeded or threw.
        /// </summary>
        public void AfterExecute(bool success, WcfOperationContext context)
        {
            OnAfterExecute(success, context);
        }

        protected virtual void ProcessUploadedParameter(WcfOperationContext context, MissingParameterData data)
        {
            context.PendingUploads.RemoveAll(p => string.Equals(p.ParameterName, data.ParameterName, StringComparison.OrdinalIgnoreCase));
        }

        protected virtual void OnAfterExecute(bool success, WcfOperationContext context)
        {
        }
    }

    [DataContract]
    public enum AuditObjectType
    {
        [EnumMember] Unknown = 0,
        [EnumMember] Workflow,
        [EnumMember] Template,
        [EnumMember] StartingRule,
        [EnumMember] Schedule,
    }

    [DataContract]
    public enum AuditEventType
    {
        [EnumMember] Unknown = 0,
        [EnumMember] AddWorkflow,
        [EnumMember] EditWorkflow,
        [EnumMember] DeleteWorkflow,
        [EnumMember] Delete,
    }

    /// <summary>
    /// Names the kind of object and the event an audited operation records.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class OperationAuditAttribute : Attribute
    {
        public OperationAuditAttribute(AuditObjectType objectType, AuditEventType eventType)
        {
            this.ObjectType = objectType;
            this.EventType = eventType;
        }

        public AuditObjectType ObjectType { get; private set; }

        public AuditEventType EventType { get; private set; }
    }

    /// <summary>
    /// An operation on a workflow or template whose changes are written to the server log and to
    /// the audit events (AuditHelper).
    /// </summary>
    public abstract class AuditedOperation : WcfOperationBase
    {
        private AuditObjectType objectType;

        protected int ObjectId { get; set; }

        protected string ObjectName { get; set; }

        protected int Version { get; set; }

        protected AuditEventType EventType { get; set; }

        protected virtual AuditObjectType ObjectType
        {
            get { return objectType; }
            set { objectType = value; }
        }

        protected abstract WcfOperationResult AuditedExecute(WcfOperationContext context);

        public sealed override WcfOperationResult Execute(WcfOperationContext context)
        {
            // The operation's OperationAudit attribute names what is audited unless the operation set it.
            OperationAuditAttribute audit = (OperationAuditAttribute)Attribute.GetCustomAttribute(GetType(), typeof(OperationAuditAttribute));
            if (audit != null && EventType == AuditEventType.Unknown)
            {
                EventType = audit.EventType;
            }
            if (audit != null && ObjectType == AuditObjectType.Unknown)
            {
                ObjectType = audit.ObjectType;
            }
            WcfOperationResult result = AuditedExecute(context);
            string user = context.Principal == null ? string.Empty : context.Principal.Identity.Name;
            WfLog.Log(string.Format("Audit: {0} {1} '{2}' (id {3}, version {4}) by {5}.", EventType, ObjectType, ObjectName, ObjectId, Version, user));
            AuditHelper.AuditEvent(user, EventType, ObjectId, ObjectName, ObjectType, Version, null);
            return result;
        }
    }

    /// <summary>
    /// Creates the operations and downloads of one area of the server; the WCF subsystem asks each
    /// factory in turn.
    /// </summary>
    public abstract class CommunicationServiceFactory
    {
        public virtual bool CanCreateDownload(KnownTransfer transferType)
        {
            return false;
        }

        public virtual bool CanCreateOperation(KnownOperation operation)
        {
            return false;
        }

        public virtual ItemDownloadBase CreateDownload(ItemData data)
        {
            throw new NotSupportedException(data.ItemType.ToString());
        }

        public virtual WcfOperationBase CreateOperation(OperationCommand data)
        {
            throw new NotSupportedException(data.Operation.ToString());
        }
    }

    /// <summary>
    /// A group of <see cref="CommunicationServiceFactory"/> objects.
    /// </summary>
    public abstract class AbstractCommunicationFactory
    {
        public abstract IEnumerable<CommunicationServiceFactory> CreateFactories();
    }
}
