using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Obnevio.Workflow.ComponentModel.DirectoryServices;

namespace Obnevio.Workflow.ComponentModel.DataContracts
{
    /// <summary>
    /// Property values to apply to one user of a workflow user directory.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowUserChanges
    {
        /// <summary>The name of the directory (user provider) holding the user.</summary>
        [DataMember] public string Provider { get; set; }

        /// <summary>The qualified name of the user.</summary>
        [DataMember] public string User { get; set; }

        /// <summary>The new values, by property name.</summary>
        [DataMember] public Dictionary<string, string> Changes { get; set; }
    }

    /// <summary>
    /// A search of a workflow user directory: one user by id or by qualified name, else the users
    /// whose property matches the value.
    /// </summary>
    [DataContract]
    [Serializable]
    public class WorkflowUserDomainQuery
    {
        [DataMember] public string ProviderName { get; set; }

        /// <summary>Whether only names and display names are sent back rather than whole users.</summary>
        [DataMember] public bool ReturnProxiesOnly { get; set; }

        [DataMember] public string UserId { get; set; }

        [DataMember] public string QualifiedName { get; set; }

        [DataMember] public WorkflowUserPropertyProxy Property { get; set; }

        [DataMember] public string QueryValue { get; set; }

        [DataMember] public WorkflowUserPropertyProxy[] AdditionalProxyProperties { get; set; }
    }

    /// <summary>
    /// A user or group of a workflow user directory, with its managers, groups, members and
    /// properties, as the server sends it.
    /// </summary>
    [DataContract]
    [Serializable]
    public class TrusteeData
    {
        public TrusteeData()
        {
            this.Managers = new List<TrusteeSearchResultData>();
            this.Groups = new List<TrusteeSearchResultData>();
            this.GroupMembers = new List<TrusteeSearchResultData>();
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public string QualifiedName { get; set; }
        [DataMember] public string AccountName { get; set; }
        [DataMember] public string DisplayName { get; set; }
        [DataMember] public string Email { get; set; }
        [DataMember] public bool IsGroup { get; set; }
        [DataMember] public string UserFolder { get; set; }
        [DataMember] public List<TrusteeSearchResultData> Managers { get; set; }
        [DataMember] public List<TrusteeSearchResultData> Groups { get; set; }
        [DataMember] public List<TrusteeSearchResultData> GroupMembers { get; set; }
        [DataMember] public Dictionary<string, string> Properties { get; set; }
    }
}
