namespace Obnevio.Workflow.UI
{
    /// <summary>
    /// The options of the designer that its windows and the activities' editors read. Current is
    /// set by the designer when it starts; outside the designer it stays null.
    /// </summary>
    public class WFSettings
    {
        public WFSettings()
        {
            this.ConfirmDialogCancel = true;
            this.AutomaticallyResolveEmails = true;
            this.ShowCreateListItemDialogWarningAgain = true;
            this.ShowInfoTipsOnStartup = true;
            this.CurrentInfoTipNumber = -1;
            this.ShowRecentFilesList = true;
            this.RecentFilesToShow = 10;
            this.ConfirmUpdateWorkflow = true;
        }

        public static WFSettings Current { get; set; }

        /// <summary>Whether flowchart workflows can be made and their commands have keys.</summary>
        public bool EnableFlowcharts { get; set; }

        /// <summary>Whether cancelling a dialog with changes asks first.</summary>
        public bool ConfirmDialogCancel { get; set; }

        /// <summary>Whether the toolbox sorts the activities into their categories (else one category holds them all).</summary>
        public bool AllowMultipleToolboxCategories { get; set; }

        public bool AutomaticallyResolveEmails { get; set; }

        public bool ShowCreateListItemDialogWarningAgain { get; set; }

        /// <summary>Whether exporting several workflows writes one .wfi file each (else one file holds them all).</summary>
        public bool ExportIndividualWorkflows { get; set; }

        public bool ShowInfoTipsOnStartup { get; set; }

        /// <summary>The info tip last shown; -1 before the first.</summary>
        public int CurrentInfoTipNumber { get; set; }

        /// <summary>Whether the File menu lists the recent files, and how many.</summary>
        public bool ShowRecentFilesList { get; set; }

        public int RecentFilesToShow { get; set; }

        /// <summary>Whether publishing first checks the names the workflow uses against the repository.</summary>
        public bool ValidateMetadataOnPublish { get; set; }

        /// <summary>Whether publishing over a workflow already on the server asks first.</summary>
        public bool ConfirmUpdateWorkflow { get; set; }

        /// <summary>Whether opening an instance also shows it in the web viewer.</summary>
        public bool AutoShowWebViewerWhenOpeningAnInstance { get; set; }

        /// <summary>The criteria of the last workflow statistics report, which the report dialog starts with.</summary>
        public Obnevio.Workflow.Objects.SearchFilterOptions LastUsedSearchFilterOptions { get; set; }
    }
}
