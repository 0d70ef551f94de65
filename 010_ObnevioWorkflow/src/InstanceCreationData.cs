using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow
{
    /// <summary>
    /// What a client sends to start a workflow instance through the creation queue or the web
    /// management service: the workflow, the starting entry, the initiator and the parameters.
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class InstanceCreationData
    {
        [DataMember]
        public string WorkflowName { get; set; }

        [DataMember]
        public string RuleName { get; set; }

        [DataMember]
        public InstanceEntryData StartingEntry { get; set; }

        [DataMember]
        public InstanceUserData Initiator { get; set; }

        [DataMember]
        public InstanceFormSubmissionData FormSubmission { get; set; }

        [DataMember]
        public InstanceParameterCollection ParameterCollection { get; set; }

        /// <summary>The machine the request came from.</summary>
        [DataMember]
        public string Origin { get; set; }

        /// <summary>The program or user that sent the request.</summary>
        [DataMember]
        public string Originator { get; set; }
    }

    /// <summary>
    /// What the server needs to start one workflow instance: the workflow (by id or name), the
    /// starting rule and the instance's parameters.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowCreationDetails
    {
        public WorkflowCreationDetails()
        {
            Parameters = new Dictionary<string, object>();
        }

        public WorkflowCreationDetails(string workflowName, string ruleName, Dictionary<string, object> parameters)
        {
            WorkflowName = workflowName;
            Parameters = parameters ?? new Dictionary<string, object>();
            RuleName = ruleName;
        }

        public WorkflowCreationDetails(int workflowId, string ruleName, Dictionary<string, object> parameters)
            : this(null, ruleName, parameters)
        {
            WorkflowId = workflowId;
        }

        [DataMember]
        public int WorkflowId { get; set; }

        [DataMember]
        public string WorkflowName { get; set; }

        /// <summary>The starting rule, kept in the parameters, where the runtime and tracking read it.</summary>
        [DataMember]
        public string RuleName
        {
            get { return Parameters != null && Parameters.TryGetValue("RuleName", out object name) ? name as string : null; }
            set { Parameters["RuleName"] = value; }
        }

        [DataMember]
        public Dictionary<string, object> Parameters { get; set; }

        [DataMember]
        public string OriginMachineName { get; set; }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class InstanceEntryData
    {
        [DataMember]
        public string Server { get; set; }

        [DataMember]
        public string Repository { get; set; }

        [DataMember]
        public int EntryId { get; set; }

        [DataMember]
        public Guid EntryGUID { get; set; }

        [DataMember]
        public string FullPath { get; set; }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class InstanceUserData
    {
        [DataMember]
        public string InitiatorName { get; set; }

        [DataMember]
        public string IntiatorSID { get; set; }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class InstanceFormSubmissionData
    {
        [DataMember]
        public string SubmissionId { get; set; }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class InstanceParameterData
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public object Value { get; set; }
    }

    [CollectionDataContract(Namespace = "", ItemName = "Parameter")]
    [Serializable]
    public class InstanceParameterCollection : List<InstanceParameterData>
    {
    }

    /// <summary>
    /// The answer to an instance creation request: the new instance's id, and a fault whose
    /// status is the HTTP status of the answer.
    /// </summary>
    [DataContract(Namespace = "")]
    [Serializable]
    public class InstanceCreationResultData
    {
        [DataMember]
        public string InstanceId { get; set; }

        [DataMember]
        public APIFault Fault { get; set; }
    }

    [DataContract(Namespace = "")]
    [Serializable]
    public class APIFault
    {
        [DataMember]
        public int Status { get; set; }

        [DataMember]
        public int DetailCode { get; set; }

        [DataMember]
        public string Detail { get; set; }
    }
}
