/*
 * Carries business-process tracking records between services as data contracts: instances, steps,
 * step participants with embedded trustee and role rows, events, object links, and a tree of open
 * steps. The types hold no logic and refer to each other only through id properties such as
 * InstanceId, StepId and ParentId. Both [DataContract] and [Serializable] are applied, so the
 * types work with the data-contract serializer and with runtime serialization alike.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Obnevio.Workflow.ComponentModel.DataContracts.BusinessProcesses
{
    /// <summary>A business process instance, one row of the instance table.</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessInstanceData
    {
        /// <summary>
        /// Only members marked DataMember travel over data-contract serialization. With no explicit
        /// Name, each travels under its property name, so renaming a property changes the wire
        /// contract.
        /// </summary>
        [DataMember] public long Id { get; set; }
        [DataMember] public string InstanceName { get; set; }
        [DataMember] public string Status { get; set; }
        [DataMember] public DateTime StartDate { get; set; }
        /// <summary>
        /// Nullable, so an unset end date travels as null instead of DateTime.MinValue.
        /// </summary>
        [DataMember] public DateTime? EndDate { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        /// <summary>
        /// Flags travel as a plain int rather than an enum, so any bit pattern survives
        /// serialization.
        /// </summary>
        [DataMember] public int Flags { get; set; }
        [DataMember] public DateTime? DueDate { get; set; }
        [DataMember] public long AverageDurationInMilliseconds { get; set; }
    }

    /// <summary>A step of a business process instance.</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessStepData
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public long InstanceId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public DateTime StartDate { get; set; }
        [DataMember] public DateTime? EndDate { get; set; }
        [DataMember] public long? Duration { get; set; }
        [DataMember] public DateTime? DueDate { get; set; }
        [DataMember] public string ReportId { get; set; }
        /// <summary>
        /// Nullable: a null value marks a step recorded without a parent step.
        /// </summary>
        [DataMember] public long? ParentId { get; set; }
        [DataMember] public string Instructions { get; set; }
        [DataMember] public int Flags { get; set; }
        [DataMember] public long? AverageDurationInMilliseconds { get; set; }
        [DataMember] public string Resolution { get; set; }
    }

    /// <summary>A trustee assigned to a step, with the role it was assigned through.</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessParticipantData
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public long StepId { get; set; }
        [DataMember] public int? RoleId { get; set; }
        [DataMember] public int TrusteeId { get; set; }
        [DataMember] public long? DelegateToId { get; set; }
        [DataMember] public long? DelegatedFromId { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public DateTime? EndTime { get; set; }
        [DataMember] public int Flags { get; set; }
        /// <summary>
        /// The trustee and role rows travel embedded in the participant, alongside the bare
        /// TrusteeId and RoleId. Nothing here keeps each pair in agreement.
        /// </summary>
        [DataMember] public BusinessProcessTrusteeData TrusteeData { get; set; }
        [DataMember] public BusinessProcessRoleData RoleData { get; set; }
    }

    /// <summary>Flags of a step participant.</summary>
    [Flags]
    [DataContract]
    public enum BusinessProcessParticipantDataFlags
    {
        /// <summary>
        /// A data-contract enum sends only members marked EnumMember, so serializing any value
        /// other than 0 throws SerializationException.
        /// </summary>
        [EnumMember] None = 0,
    }

    /// <summary>The trustee row of a participant.</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessTrusteeData
    {
        [DataMember] public int TrusteeId { get; set; }
        [DataMember] public string SID { get; set; }
        [DataMember] public string AccountName { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Email { get; set; }
        /// <summary>
        /// This Flags is a long, unlike the int Flags of the other records.
        /// </summary>
        [DataMember] public long Flags { get; set; }
    }

    /// <summary>A participant role of a workflow's business process.</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessRoleData
    {
        [DataMember] public int RoleId { get; set; }
        [DataMember] public int WorkflowId { get; set; }
        [DataMember] public string RoleName { get; set; }
        [DataMember] public int RoleFlags { get; set; }
        [DataMember] public bool IsActive { get; set; }
    }

    /// <summary>An event recorded on a business process instance.</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessEventData
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public long InstanceId { get; set; }
        [DataMember] public string EventType { get; set; }
        [DataMember] public string Data1 { get; set; }
        [DataMember] public string Data2 { get; set; }
        [DataMember] public string Data3 { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
    }

    /// <summary>A link from a business process instance to an object (an activity's entry, ...).</summary>
    [DataContract]
    [Serializable]
    public class BusinessProcessLinkData
    {
        [DataMember] public long Id { get; set; }
        [DataMember] public long InstanceId { get; set; }
        [DataMember] public string ActivityName { get; set; }
        [DataMember] public int LinkType { get; set; }
        [DataMember] public long LinkObjectID { get; set; }
    }

    /// <summary>A step still open in a running workflow, with the substeps opened inside it.</summary>
    [DataContract]
    [Serializable]
    public class ActiveStepInformation
    {
        /// <summary>
        /// The data-contract serializer builds instances without running constructors. A
        /// deserialized object therefore has Children only as sent, and data without it leaves the
        /// list null.
        /// </summary>
        public ActiveStepInformation()
        {
            Children = new List<ActiveStepInformation>();
        }

        [DataMember] public long StepId { get; set; }
        [DataMember] public DateTime StartTime { get; set; }
        [DataMember] public string ReportingId { get; set; }
        /// <summary>
        /// Each child is a full ActiveStepInformation, so the open steps form a tree of any depth.
        /// </summary>
        [DataMember] public List<ActiveStepInformation> Children { get; set; }
    }
}
