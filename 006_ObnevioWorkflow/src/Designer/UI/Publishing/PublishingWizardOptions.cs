using System;

namespace Obnevio.Workflow.Designer.UI.Publishing
{
    /// <summary>
    /// Values are bit flags and combine; 8 is not used.
    /// </summary>
    [Flags]
    public enum PublishingWizardOptions
    {
        /// <summary>
        /// No options are set.
        /// </summary>
        None = 0,
        /// <summary>
        /// The publish wizard will ask the user to confirm before the referenced item (workflow or rule) will be updated.
        /// </summary>
        ConfirmUpdate = 1,
        /// <summary>
        ///  The fast wizard option only showes the first and last pages of the publishing wizard.  The theory being that those are the only pages that will be normally changed.
        /// </summary>
        FastWizard = 2,
        /// <summary>
        /// Always create a new starting rule after publishing the workflow.
        /// </summary>
        AlwaysCreateAStartingRule = 4,

        /// <summary>
        /// Allows the user to change the name of the workflow.
        /// </summary>
        CanChangeWorkflowName = 16,

        /// <summary>
        /// Allows the user to change the name of the rule.
        /// </summary>
        CanChangeRuleName = 32,

        /// <summary>
        /// Allows the user to change the type of rule or trigger to publish.
        /// </summary>
        CanChangeRuleType = 64,
    }
}
