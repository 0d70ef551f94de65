namespace Obnevio.Workflow.Designer.UI.Publishing
{
    /// <summary>
    /// Explicit values keep each type stable if the list is reordered.
    /// </summary>
    public enum PublishingWizardType
    {
        /// <summary>
        /// Creating new workflow and rule
        /// </summary>
        CreatingNew = 0,

        /// <summary>
        /// Edit existing rule
        /// </summary>
        EditCondition = 1,

        /// <summary>
        /// New rule
        /// </summary>
        NewCondition = 2,

        /// <summary>
        /// Paste rule
        /// </summary>
        PasteCondition = 3,

        /// <summary>
        /// Edit a trigger
        /// </summary>
        EditSchedule = 4,

        /// <summary>
        /// Create a new trigger
        /// </summary>
        NewSchedule = 5,

        /// <summary>
        /// Paste a trigger
        /// </summary>
        PasteSchedule = 6,
    }
}
