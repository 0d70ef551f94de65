namespace Obnevio.Workflow.Designer.UI.Publishing
{
    /// <summary>
    /// Declared order gives the implicit values from 0, so reordering changes stored or compared
    /// numbers.
    /// </summary>
    internal enum PublishingWizardPageType
    {
        /// <summary>
        /// Workflow properties
        /// </summary>
        WorkflowProperties,

        /// <summary>
        /// Workflow publish result
        /// </summary>
        WorkflowPublish,

        /// <summary>
        /// Rule properties
        /// </summary>
        RuleProperties,

        /// <summary>
        /// Condition 
        /// </summary>
        ConditionProperties,

        /// <summary>
        /// Schedule properties
        /// </summary>
        ScheduleProperties,

        /// <summary>
        /// Rule publish result
        /// </summary>
        RulePublish,

        /// <summary>
        /// Unknown
        /// </summary>
        Unknown
    }
}
