namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The texts that name the entry a condition starting rule starts its workflow on, as the publishing wizard offers them
    /// ("Start the workflow on the" followed by one of the others).
    /// </summary>
    public static class StartingRuleUtil
    {
        public static string UseOtherEntry
        {
            get { return "Start the workflow on the"; }
        }

        public static string EntryFolder
        {
            get { return "entry's folder"; }
        }

        public static string EntryDestinationFolder
        {
            get { return "entry's destination folder"; }
        }

        public static string EntrySourceFolder
        {
            get { return "entry's source folder"; }
        }

        public static string CopiedEntryFolder
        {
            get { return "copied entry's folder"; }
        }

        public static string SourceEntry
        {
            get { return "source entry"; }
        }

        public static string SourceEntryFolder
        {
            get { return "source entry's folder"; }
        }
    }
}
