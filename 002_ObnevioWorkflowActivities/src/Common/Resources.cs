namespace Obnevio.Workflow.Activities.Common
{
    /// <summary>
    /// Texts of the part's activities: the workflow's texts (files importing this namespace read them
    /// through this class) and the part's own.
    /// </summary>
    internal class Resources : Obnevio.Workflow.Resources
    {
        /// <summary>{0}: the web service's name.</summary>
        public const string CannotFindWebService = "Cannot find web service {0}.";
    }
}
