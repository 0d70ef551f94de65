namespace Obnevio.Workflow.Activities.Condition
{
    using Obnevio.ComponentModel;
    using Obnevio.Workflow;

    /// <summary>
    /// A named variant of the routing decision that uses the base defaults: two starting branches
    /// and a minimum of one.
    /// </summary>
    [HelpTopic("Routing Decision"), SRDisplayName("RoutingDecisionActivity_Name_IfElse"), CommonWorkflowCategory("CategoryFlowControl")]
    public class IfElseConditionProxy : RoutingDecisionActivityProxy
    {
        public IfElseConditionProxy()
        {
        }
    }
}
