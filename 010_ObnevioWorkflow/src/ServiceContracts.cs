using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Web;
using Obnevio.Workflow.ComponentModel.DataContracts;

namespace Obnevio.Workflow
{
    /// <summary>
    /// The queued service through which clients (the subscriber among them) tell the server about
    /// satisfied conditions, deleted or moved entries and activity notifications.
    /// </summary>
    [ServiceContract(Namespace = "urn:obnevio:workflow")]
    public interface INotificationService
    {
        [OperationContract(IsOneWay = true)]
        void NotifyCondition(int workflowId, long conditionId, object data);

        [OperationContract(IsOneWay = true)]
        void NotifyEntryDeleted(int workflowId, int entryId, string repository, object data);

        [OperationContract(IsOneWay = true)]
        void NotifyActivity(WorkflowNotificationDetails notificationDetails);

        [OperationContract(IsOneWay = true)]
        void NotifyEntryMoved(long conditionId, int oldParentId, int newParentId, object data);
    }

    /// <summary>
    /// A notification for a waiting activity of one workflow instance, delivered to the queue it
    /// listens on.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowNotificationDetails
    {
        [DataMember]
        public int WorkflowId { get; set; }

        [DataMember]
        public Guid InstanceId { get; set; }

        [DataMember]
        public string QueueName { get; set; }

        [DataMember]
        public string NotificationType { get; set; }

        [DataMember]
        public string NotificationMessage { get; set; }

        [DataMember]
        public string NotificationError { get; set; }

        [DataMember]
        public bool TerminatingError { get; set; }

        [DataMember]
        public string Xml { get; set; }

        [DataMember]
        public bool ManualOverride { get; set; }

        [DataMember]
        public Dictionary<string, object> Tokens { get; set; }
    }

    /// <summary>
    /// What a waiting activity finds in its queue for a <see cref="WorkflowNotificationDetails"/>.
    /// </summary>
    [Serializable]
    public class NotificationEventData
    {
        public string NotificationType { get; set; }

        public string NotificationMessage { get; set; }

        public string NotificationError { get; set; }

        public bool TerminatingError { get; set; }

        public string NotificationXml { get; set; }

        public bool IsManualOverride { get; set; }

        public Dictionary<string, object> Tokens { get; set; }
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts.Creation
{
    /// <summary>
    /// The queued service that starts workflow instances.
    /// </summary>
    [ServiceContract(Namespace = "urn:obnevio:workflow")]
    public interface ICreationService
    {
        [OperationContract(IsOneWay = true, Name = "CreateWorkflowFromData")]
        void CreateWorkflow(InstanceCreationData instanceCreationData);

        [OperationContract(IsOneWay = true)]
        void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails);

        [OperationContract(IsOneWay = true, Name = "CreateWorkflowWithId")]
        void CreateWorkflow(WorkflowCreationDetails workflowCreationDetails, Guid instanceId);
    }
}

namespace Obnevio.Workflow.Activities.DataContracts
{
    /// <summary>
    /// The queued service through which subscribers send their trace logs to the server.
    /// </summary>
    [ServiceContract(Namespace = "urn:obnevio:workflow")]
    public interface ISubscriberTracingService
    {
        [OperationContract(IsOneWay = true)]
        void Trace(string subscriberName, string repositoryId, int traceType, long sequenceNumber, object traceLog, object data);
    }

    /// <summary>
    /// The REST interface of the web management service: creating and queuing workflow instances.
    /// </summary>
    [ServiceContract(Namespace = "urn:obnevio:workflow")]
    public interface IWebAPICommon
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "instances")]
        InstanceCreationResultData CreateInstance(Stream stream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "workflows/{workflowName}/instances")]
        InstanceCreationResultData CreateWorkflowInstance(string workflowName, Stream stream);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "workflows/{workflowName}/queue")]
        InstanceCreationResultData QueueWorkflowInstance(string workflowName, Stream stream);
    }
}
