using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel.Conditions;

namespace Obnevio.Workflow.Activities.Persist
{
    /// <summary>
    /// This is the Proxy for the activity.
    /// </summary>
    [ProxyFor(typeof(CreateCheckpointActivity))]
	[SRDisplayName("CreateCheckpointActivity_DisplayName")]
	[SRDescription("CreateCheckpointActivity_Description")]
	[SRBitmap("CreateCheckpointActivityIcon")]
    [HelpTopic("Create Checkpoint")]
    [Obnevio.Workflow.CommonWorkflowCategory("CategoryWorkflow")]
    [DesignerVisible(true)]
	public class CreateCheckpointActivityProxy : ActivityProxyEx
	{

    }
}
