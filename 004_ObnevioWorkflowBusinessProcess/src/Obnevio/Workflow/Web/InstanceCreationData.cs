using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Web
{
    // Client side of the instance creation contract that WorkflowStarter posts to the server's
    // web management service; names and order on the wire are those of the server's
    // Obnevio.Workflow.InstanceCreationData.

    /// <summary>
    /// A request to start a workflow: which workflow, for whom, on which entry, with which
    /// parameters.
    /// </summary>
    [DataContract(Name = "InstanceCreationData", Namespace = "")]
    internal class InstanceCreationData
    {
        [DataMember]
        public string WorkflowName { get; set; }

        [DataMember]
        public string RuleName { get; set; }

        [DataMember]
        public InstanceUserData Initiator { get; set; }

        [DataMember]
        public InstanceEntryData StartingEntry { get; set; }

        [DataMember]
        public InstanceParameterCollection ParameterCollection { get; set; }
    }

    [DataContract(Name = "InstanceUserData", Namespace = "")]
    internal class InstanceUserData
    {
        [DataMember]
        public string InitiatorName { get; set; }

        [DataMember]
        public string IntiatorSID { get; set; }
    }

    [DataContract(Name = "InstanceEntryData", Namespace = "")]
    internal class InstanceEntryData
    {
        [DataMember]
        public string Server { get; set; }

        [DataMember]
        public string Repository { get; set; }

        [DataMember]
        public int EntryId { get; set; }

        [DataMember]
        public string EntryGUID { get; set; }

        [DataMember]
        public string FullPath { get; set; }
    }

    [CollectionDataContract(Name = "InstanceParameterCollection", Namespace = "", ItemName = "Parameter")]
    internal class InstanceParameterCollection : List<InstanceParameterData>
    {
    }

    [DataContract(Name = "InstanceParameterData", Namespace = "")]
    internal class InstanceParameterData
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }
    }

    /// <summary>
    /// The server's answer: the outcome and, on success, the id of the new instance.
    /// </summary>
    [DataContract(Name = "InstanceCreationResultData", Namespace = "")]
    internal class InstanceCreationResultData
    {
        [DataMember(Name = "Fault")]
        public APIFault fault;

        [DataMember(Name = "InstanceId")]
        public string instanceId;
    }

    [DataContract(Name = "APIFault", Namespace = "")]
    internal class APIFault
    {
        [DataMember(Name = "Status")]
        private int status;

        public InstanceCreationReturnCodes Status
        {
            get { return (InstanceCreationReturnCodes)this.status; }
        }

        [DataMember]
        public int DetailCode { get; set; }

        [DataMember]
        public string Detail { get; set; }
    }

    /// <summary>
    /// The outcome as the server reports it, an HTTP status code: 202 when the instance was
    /// created; a code not listed here (401 when the caller may not start workflows) is unknown.
    /// </summary>
    internal enum InstanceCreationReturnCodes
    {
        Success = 202,
        PreconditionFailed = 412,
        ObnevioError = 500,
        SPError = 502
    }
}
