namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>Texts of the task activities.</summary>
    public static class TaskActivityResources
    {
        /// <summary>{0}: the service's type name.</summary>
        public const string ReferencedServiceNotFound = "Referenced service {0} not found.";
    }
}
