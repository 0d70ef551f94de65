using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>Which audit events a client asks for: those on the listed kinds of object.</summary>
    [DataContract]
    public class AuditSearchFilter
    {
        [DataMember]
        public List<AuditObjectType> AuditedObjects { get; set; }
    }

    /// <summary>One audit event: who did what to which object, and when (UTC).</summary>
    [DataContract]
    [Serializable]
    public class AuditEventData
    {
        [DataMember] public DateTime Time { get; set; }
        [DataMember] public string UserName { get; set; }
        [DataMember] public AuditEventType EventType { get; set; }
        [DataMember] public int ObjectId { get; set; }
        [DataMember] public string ObjectName { get; set; }
        [DataMember] public AuditObjectType ObjectType { get; set; }
        [DataMember] public int Version { get; set; }
    }
}
