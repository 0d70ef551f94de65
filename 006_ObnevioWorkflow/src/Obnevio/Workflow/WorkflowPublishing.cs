using System.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow
{
    /// <summary>Whether a workflow being designed may go to the workflow server.</summary>
    public static class WorkflowPublishing
    {
        /// <summary>True when no enabled activity of the workflow has a validation error (warnings allowed).</summary>
        public static bool CanPublish(this IWorkflow workflow)
        {
            foreach (IActivityProxyEx activity in workflow.GetAllActivities())
            {
                if (!activity.Enabled)
                    continue;
                foreach (ValidationError error in activity.ValidationErrors)
                {
                    if (!error.IsWarning)
                        return false;
                }
            }
            return true;
        }

        /// <summary>True when an enabled activity of the workflow has a validation warning.</summary>
        public static bool HasWarnings(this IWorkflow workflow)
        {
            foreach (IActivityProxyEx activity in workflow.GetAllActivities())
            {
                if (!activity.Enabled)
                    continue;
                foreach (ValidationError error in activity.ValidationErrors)
                {
                    if (error.IsWarning)
                        return true;
                }
            }
            return false;
        }
    }
}
