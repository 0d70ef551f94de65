using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.ComponentModel.DirectoryServices
{
    /// <summary>
    /// This container is used to store information associated with user and group resolution for
    /// a  <see cref="WorkflowUserProvider.CreateExecutionClone">CreateExecutionClone</see> instance method.
    /// The <see cref="ProxyCache"/> dictionary has WorkflowUserProxy values indexed by qualifiedName (<see cref="WorkflowUserProxy.QualifiedName"/>).
    /// The ResolveGroupMembers, ResolveGroups, and ResolveManagers Boolean values instruct the  <see cref="WorkflowUserProvider"/>
    /// implementation that created the cloned execution active provider how to resolve groups, managers, and group members
    /// when creating <see cref="WorkflowUser"/> instances.
    /// </summary>
    public class ResolutionContext
    {
        /// <summary>
        /// All three resolve flags start true, so a fresh context resolves group members, groups
        /// and managers unless a caller turns them off.
        /// </summary>
        public ResolutionContext()
        {
            // Keys are qualified names, compared with the default case-sensitive string comparer.
            ProxyCache = new Dictionary<string,WorkflowUserProxy>();
            // The failed sets are keyed by qualified name, so a user or group that failed once can
            // be skipped on later lookups within the same context.
            FailedUsers = new HashSet<string>();
            FailedGroups = new HashSet<string>();
                
            ResolveGroupMembers = true;
            ResolveGroups = true;
            ResolveManagers = true;
        }

        public Dictionary<string, WorkflowUserProxy> ProxyCache { get; set; }
        public HashSet<string> FailedGroups { get; set; }
        public HashSet<string> FailedUsers { get; set; }
        public bool ResolveGroupMembers { get; set; }
        public bool ResolveGroups { get; set; }
        public bool ResolveManagers { get; set; }
    }
}
