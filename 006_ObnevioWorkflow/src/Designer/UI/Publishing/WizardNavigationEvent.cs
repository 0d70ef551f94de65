namespace Obnevio.Workflow.Designer.UI.Publishing
{
    /// <summary>
    /// Defines the events that can trigger navigation to another page of the wizard.
    /// </summary>
    public enum WizardNavigationEvent
    {
        /// <summary>
        /// The previous page of the wizard is closing.
        /// </summary>
        CloseFromBack = 0,

        /// <summary>
        /// The previous page of the wizard is showing.
        /// </summary>
        ShowFromBack = 1,

        /// <summary>
        /// The next page of the wizard is closing.
        /// </summary>
        CloseFromNext = 2,

        /// <summary>
        /// The next page of the wizard is showing.
        /// </summary>
        ShowFromNext = 3,
    }
}
