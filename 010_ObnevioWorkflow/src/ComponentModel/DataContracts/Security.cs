using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Principal;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// What a caller asks the workflow server to do; each action needs one of the
    /// <see cref="WorkflowServerPermissionTypes"/> (see the permission checker).
    /// </summary>
    [Flags]
    public enum WorkflowServerActionTypes : long
    {
        None = 0,
        UseClient = 0x1,
        ViewHistory = 0x2,
        SearchInstances = 0x4,
        AccessServerData = 0x8,
        GetPropertiesOperations = 0x10,
        ManageItems = 0x20,
        PublishAttachment = 0x40,
        ModifyingOperations = 0x80,
        ManageUser = 0x100,
        ModifyWorkflowUser = 0x200,
        SecurityView = 0x400,
        ManageSystemActions = 0x800,
        ManageSubscribers = 0x1000,
        ManageServerTimers = 0x2000,
        EditWorkflowServerSettings = 0x4000,
        OtherServerFunctionsFlag = 0x8000,
        Server = ManageSystemActions | ManageSubscribers | ManageServerTimers | EditWorkflowServerSettings | OtherServerFunctionsFlag,
        TotalControl = 0xFFFF,
    }

    /// <summary>
    /// The rights a trustee holds on the workflow server. Administrator holds them all.
    /// </summary>
    [Flags]
    [DataContract]
    public enum WorkflowServerPermissionTypes
    {
        [EnumMember] None = 0,
        [EnumMember] UseClient = 0x1,
        [EnumMember] ViewHistory = 0x2,
        [EnumMember] ManageItems = 0x4,
        [EnumMember] ManageUsers = 0x8,
        [EnumMember] ManageServer = 0x10,
        [EnumMember] Administrator = UseClient | ViewHistory | ManageItems | ManageUsers | ManageServer,
    }
}

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// The rights of a trustee, and whether the trustee is a group.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowPermission
    {
        [DataMember] public WorkflowServerPermissionTypes Permissions { get; set; }
        [DataMember] public bool IsGroup { get; set; }
        /// <summary>The external objects (their ids) whose access list holds the trustee.</summary>
        [DataMember] public List<int> ACLObjects { get; set; }
    }

    /// <summary>
    /// A trustee of the workflow server's security: a user or group, by SID and name, with its
    /// rights.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowUserInformation
    {
        public WorkflowUserInformation()
        {
            Permission = new WorkflowPermission();
        }

        public WorkflowUserInformation(SecurityIdentifier sid, WorkflowPermission permission)
        {
            if (sid != null)
            {
                Sid = new byte[sid.BinaryLength];
                sid.GetBinaryForm(Sid, 0);
            }
            Permission = permission ?? new WorkflowPermission();
        }

        /// <summary>The trustee's SID in binary form.</summary>
        [DataMember] public byte[] Sid { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public WorkflowPermission Permission { get; set; }

        public bool IsAdmin()
        {
            return HasPermission(WorkflowServerPermissionTypes.Administrator);
        }

        public bool IsGroup()
        {
            return Permission.IsGroup;
        }

        public bool HasPermission(WorkflowServerPermissionTypes permission)
        {
            return (Permission.Permissions & permission) == permission;
        }
    }
}
