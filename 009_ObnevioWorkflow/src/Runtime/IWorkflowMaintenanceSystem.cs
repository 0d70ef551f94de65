namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly.
    /// </summary>
    interface IWorkflowMaintenanceSystem
    {
        /// <summary>
        /// Using the SystemLoggingContext provided for logging, invokes the primary implementation of the maintenance system
        /// that will prune data from the primary database.
        /// </summary>
        void PerformPrimaryDatabaseCleanup(SystemLoggingContext loggingContext);
    }
}
