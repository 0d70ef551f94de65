namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// The texts of the search toolbox (its categories and quick searches), read from
    /// TrackingResources.resx beside this file.
    /// </summary>
    internal class TrackingResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("Obnevio.Workflow.Designer.TrackingResources", typeof(TrackingResources).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ActiveWorkflows
        {
            get { return ResourceManager.GetString("ActiveWorkflows", Culture); }
        }

        internal static string QuickLinks
        {
            get { return ResourceManager.GetString("QuickLinks", Culture); }
        }

        internal static string RecentActivitySearch
        {
            get { return ResourceManager.GetString("RecentActivitySearch", Culture); }
        }

        internal static string RecentActivitySearch_Desc
        {
            get { return ResourceManager.GetString("RecentActivitySearch_Desc", Culture); }
        }

        internal static string SearchToolbox_Empty
        {
            get { return ResourceManager.GetString("SearchToolbox_Empty", Culture); }
        }

        internal static string TodaysActivity
        {
            get { return ResourceManager.GetString("TodaysActivity", Culture); }
        }

        internal static string TodaysActivity_Desc
        {
            get { return ResourceManager.GetString("TodaysActivity_Desc", Culture); }
        }

        internal static string TodaysCompleted
        {
            get { return ResourceManager.GetString("TodaysCompleted", Culture); }
        }

        internal static string TodaysCompleted_Desc
        {
            get { return ResourceManager.GetString("TodaysCompleted_Desc", Culture); }
        }

        internal static string TodaysTerminatedWorkflows
        {
            get { return ResourceManager.GetString("TodaysTerminatedWorkflows", Culture); }
        }

        internal static string TodaysTerminatedWorkflow_Desc
        {
            get { return ResourceManager.GetString("TodaysTerminatedWorkflow_Desc", Culture); }
        }

        internal static string UserSearches
        {
            get { return ResourceManager.GetString("UserSearches", Culture); }
        }

        internal static string ViewErrorMessage
        {
            get { return ResourceManager.GetString("ViewErrorMessage", Culture); }
        }

        internal static string ViewErrorMessage_Desc
        {
            get { return ResourceManager.GetString("ViewErrorMessage_Desc", Culture); }
        }
    }
}
