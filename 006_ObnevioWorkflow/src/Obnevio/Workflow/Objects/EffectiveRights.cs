using Obnevio.Workflow.Runtime.Configuration.ObjectAccess;

namespace Obnevio.Workflow.Objects
{
    /// <summary>What the connected user may do with a workflow on the server (<see cref="PublishedWorkflow.GetEffectiveRights"/>).</summary>
    public class EffectiveRights
    {
        private readonly WorkflowServerAccessRightTypes rights;

        internal EffectiveRights(WorkflowServerAccessRightTypes rights)
        {
            this.rights = rights;
        }

        public bool CanEdit
        {
            get { return (this.rights & WorkflowServerAccessRightTypes.Edit) != 0; }
        }
    }
}
