using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.Web
{
    // Client side of the instance creation contract that WorkflowStarter posts to the server, in
    // the contract namespace of InstanceCreationFlags.

    /// <summary>
    /// A request to start a workflow: which workflow, for whom, on which entry, with which
    /// parameters.
    /// </summary>
    [DataContract(Name = "InstanceCreationData", Namespace = Contract.Namespace)]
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

    [DataContract(Name = "InstanceUserData", Namespace = Contract.Namespace)]
    internal class InstanceUserData
    {
        [DataMember]
        public string InitiatorName { get; set; }

        [DataMember]
        public string IntiatorSID { get; set; }
    }

    [DataContract(Name = "InstanceEntryData", Namespace = Contract.Namespace)]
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

    [CollectionDataContract(Name = "InstanceParameterCollection", Namespace = Contract.Namespace)]
    internal class InstanceParameterCollection : List<InstanceParameterData>
    {
    }

    [DataContract(Name = "InstanceParameterData", Namespace = Contract.Namespace)]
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
    [DataContract(Name = "InstanceCreationResultData", Namespace = Contract.Namespace)]
    internal class InstanceCreationResultData
    {
        [DataMember]
        public APIFault fault;

        [DataMember]
        public string instanceId;
    }

    [DataContract(Name = "APIFault", Namespace = Contract.Namespace)]
    internal class APIFault
    {
        [DataMember]
        public InstanceCreationReturnCodes Status { get; set; }

        [DataMember]
        public int DetailCode { get; set; }

        [DataMember]
        public string Detail { get; set; }
    }

    [DataContract(Name = "InstanceCreationReturnCodes", Namespace = Contract.Namespace)]
    internal enum InstanceCreationReturnCodes
    {
        [EnumMember]
        Success,
        [EnumMember]
        PreconditionFailed,
        [EnumMember]
        ObnevioError,
        [EnumMember]
        SPError
    }

    internal static class Contract
    {
        public const string Namespace = "http://schemas.datacontract.org/2004/07/Obnevio.Workflow.ComponentModel.DataContracts.Creation";
    }
}
