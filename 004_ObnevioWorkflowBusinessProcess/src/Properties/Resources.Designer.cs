namespace Obnevio.Workflow.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strings of the business-process part, from the embedded
    /// "Obnevio.Workflow.Properties.Resources" resources.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Obnevio.Workflow.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to Check boxes.
        /// </summary>
        internal static string Choice_CheckBoxes
        {
            get { return ResourceManager.GetString("Choice_CheckBoxes", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Radio buttons.
        /// </summary>
        internal static string Choice_RadioButtons
        {
            get { return ResourceManager.GetString("Choice_RadioButtons", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Drop-down list.
        /// </summary>
        internal static string Choice_DropDown
        {
            get { return ResourceManager.GetString("Choice_DropDown", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {11}.
        /// </summary>
        internal static string HistoryEntry
        {
            get { return ResourceManager.GetString("HistoryEntry", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {12}.
        /// </summary>
        internal static string StartingHistoryEntry
        {
            get { return ResourceManager.GetString("StartingHistoryEntry", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {20}.
        /// </summary>
        internal static string ActivityError
        {
            get { return ResourceManager.GetString("ActivityError", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {21}.
        /// </summary>
        internal static string ActivityWarning
        {
            get { return ResourceManager.GetString("ActivityWarning", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to {22}.
        /// </summary>
        internal static string ActivityInformation
        {
            get { return ResourceManager.GetString("ActivityInformation", Culture); }
        }
    }
}
