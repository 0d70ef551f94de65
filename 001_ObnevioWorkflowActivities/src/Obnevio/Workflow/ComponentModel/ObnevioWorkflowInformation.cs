using System;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// What the server knows of a running workflow: its published name, id and version, the
    /// starting rule and user, and the invoking workflow's instance. Kept on the root activity
    /// (WorkflowInformationProperty) and tracked as user data "{10}" for the tracking database.
    /// </summary>
    [Serializable]
    public class ObnevioWorkflowInformation
    {
        public static readonly DependencyProperty WorkflowInformationProperty = DependencyProperty.RegisterAttached("WorkflowInformation", typeof(ObnevioWorkflowInformation), typeof(ObnevioWorkflowInformation));

        public string DisplayName { get; set; }

        public int WorkflowId { get; set; }

        public int Version { get; set; }

        public string RuleName { get; set; }

        public string User { get; set; }

        public Guid? ParentWorkflowId { get; set; }
    }
}
