using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Obnevio.Workflow.Connection
{
    /// <summary>
    /// The workflow management service: the session a client (designer, subscriber, the invoke
    /// workflow activity) holds with the workflow server.
    /// </summary>
    [ServiceContract(Namespace = "urn:obnevio:workflow", SessionMode = SessionMode.Allowed)]
    public interface IManageWorkflow
    {
        [OperationContract]
        ConnectionResults Connect(ConnectionOptions options);

        [OperationContract]
        void Disconnect();

        [OperationContract]
        void Ping();

        [OperationContract]
        OperationResult ExecuteCommand(OperationCommand data);
    }

    /// <summary>
    /// Downloads from the workflow server.
    /// </summary>
    [ServiceContract(Namespace = "urn:obnevio:workflow")]
    public interface IWorkflowServerApi
    {
        [OperationContract]
        TransferData TransferDataFromServer(ItemData data);
    }

    /// <summary>
    /// What a client tells the server when it connects.
    /// </summary>
    [DataContract]
    public class ConnectionOptions
    {
        /// <summary>The application name the subscriber connects with.</summary>
        public const string SubscriberApplicationName = "Obnevio Workflow Subscriber";

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string MachineName { get; set; }

        [DataMember]
        public WcfClientVersion ClientVersion { get; set; }
    }

    /// <summary>
    /// What the server answers to a connect: the session and the addresses of its queues.
    /// </summary>
    [DataContract]
    public class ConnectionResults
    {
        [DataMember]
        public Guid SessionId { get; set; }

        [DataMember]
        public string ServerName { get; set; }

        [DataMember]
        public string ServerVersion { get; set; }

        [DataMember]
        public string CreationQueueAddress { get; set; }

        [DataMember]
        public string NotificationQueueAddress { get; set; }

        [DataMember]
        public string SubscriberTracingQueueAddress { get; set; }
    }
}
