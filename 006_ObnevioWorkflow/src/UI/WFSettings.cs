using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using Obnevio.Project;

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
            this.AutosaveFrequency = 10;
            this.MaximumUndoTransactions = 100;
            this.DefaultMaxDescriptionSummaryWidth = 200;
            this.ShowPropertiesInFullScreen = true;
            this.ScriptEditorConfirmClose = true;
            this.ShowNoRulesPromptForNewWorkflows = true;
            this.ShowNoRulesPromptForUpdatedWorkflows = true;
        }

        public static WFSettings Current { get; set; }

        /// <summary>The options the run command saved (the run dialog's choices as XML), by "server;workflow id" and "server;Canvas&lt;document key&gt;".</summary>
        public WFSettingsCollection DebugOptions { get; } = new WFSettingsCollection();

        /// <summary>Raised when the options were (re)loaded (Options.xml), and when the startup options were, for what follows them.</summary>
        public event EventHandler Loaded;

        public event EventHandler StartupOptionsLoaded;

        /// <summary>The options were (re)loaded: those the options file holds (its Designer section) are taken, then the dependents told.</summary>
        public void OnLoaded()
        {
            Settings section = BaseProject.Settings[SettingsSection];
            foreach (PropertyInfo property in PlainProperties())
            {
                object value = section.GetValue<object>(property.Name, null);
                if (property.PropertyType.IsInstanceOfType(value))
                    property.SetValue(this, value, null);
            }
            this.Loaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Puts the options (those of a plain type) into the application settings, which the options file is written from.</summary>
        public void WriteSettings()
        {
            Settings section = BaseProject.Settings[SettingsSection];
            foreach (PropertyInfo property in PlainProperties())
                section.SetValue(property.Name, property.GetValue(this, null));
        }

        private const string SettingsSection = "Designer";

        private static IEnumerable<PropertyInfo> PlainProperties()
        {
            foreach (PropertyInfo property in typeof(WFSettings).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (property.CanWrite && (property.PropertyType.IsPrimitive || property.PropertyType == typeof(string)))
                    yield return property;
        }

        public void OnStartupOptionsLoaded()
        {
            this.StartupOptionsLoaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reads the publishing options an old designer file kept (its PublishingWizard element, the
        /// reader on it): each child element sets the option of its name; others are passed over.
        /// </summary>
        public void ReadOldPublishingSettings(XmlReader reader)
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
                return;
            }
            reader.ReadStartElement();
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element)
            {
                PropertyInfo property = typeof(WFSettings).GetProperty(reader.Name);
                if (property != null && property.CanWrite && (property.PropertyType.IsPrimitive || property.PropertyType == typeof(string)))
                    property.SetValue(this, reader.ReadElementContentAs(property.PropertyType, null), null);
                else
                    reader.Skip();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>Whether the workflow's properties show the link that edits its parameters.</summary>
        public bool ShowEditParametersLink { get; set; }

        /// <summary>Whether the toolbox keeps its activities in alphabetical order.</summary>
        public bool EnforceToolboxAlphabeticalOrder { get; set; }

        public bool DisableToolTips { get; set; }

        /// <summary>Whether new canvases show the activities' descriptions and summaries.</summary>
        public bool ShowActivityDescriptionsByDefault { get; set; }

        public bool ShowActivitySummariesByDefault { get; set; }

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

        /// <summary>Whether the publishing wizard always goes on to make a starting rule (its choice is not offered).</summary>
        public bool AlwaysSetupStartingRuleInWizard { get; set; }

        /// <summary>The connection profile the publishing wizard chose last; empty for the default profile.</summary>
        public string PublishingWizardProfileName { get; set; }

        /// <summary>Whether publishing a new workflow offers to make a starting rule for it.</summary>
        public bool ShowNoRulesPromptForNewWorkflows { get; set; }

        /// <summary>Whether publishing over a workflow that has no starting rules offers to make one.</summary>
        public bool ShowNoRulesPromptForUpdatedWorkflows { get; set; }

        /// <summary>Whether publishing adds <see cref="EmailAddressForPublisher"/> to the workflow's termination e-mails.</summary>
        public bool AutoSubscribeToTerminationEmails { get; set; }

        /// <summary>The publisher's e-mail address that publishing subscribes to the workflow's termination e-mails.</summary>
        public string EmailAddressForPublisher { get; set; }

        /// <summary>The connection profile the designer's profile choices take first (ConnectionOptionsProvider.DefaultProfileName); empty for none.</summary>
        public string DefaultConnectionProfileName
        {
            get { return this.defaultConnectionProfileName; }
            set { Obnevio.Connection.ConnectionOptionsProvider.ApplicationDefaultProfile = this.defaultConnectionProfileName = value ?? string.Empty; }
        }

        private string defaultConnectionProfileName = string.Empty;

        /// <summary>Whether saving a workflow leaves its edit history (who saved it where) as it was.</summary>
        public bool DoNotTrackWorkflowFileVersions { get; set; }

        /// <summary>Whether closing the script editor with changes asks first.</summary>
        public bool ScriptEditorConfirmClose { get; set; }

        /// <summary>Whether closing the script editor registers the tokens its scripts set.</summary>
        public bool ScriptEditorDetectTokensOnClose { get; set; }

        /// <summary>Whether open workflows are saved on the side every AutosaveFrequency minutes.</summary>
        public bool Autosave { get; set; }

        public int AutosaveFrequency { get; set; }

        /// <summary>Whether a workflow is checked against the repository when it opens.</summary>
        public bool ValidateMetadataOnLoad { get; set; }

        /// <summary>Whether the designer opens the workflows that were open when it closed.</summary>
        public bool OpenRecentWfx { get; set; }

        /// <summary>Whether the designer draws in the system's colours instead of its own.</summary>
        public bool UseStandardColors { get; set; }

        /// <summary>Whether a workflow keeps at most MaximumUndoTransactions steps to undo.</summary>
        public bool LimitUndoTransactions { get; set; }

        public int MaximumUndoTransactions { get; set; }

        /// <summary>Whether the server and repository lists are filled by looking on the network.</summary>
        public bool ScanNetworkForRepositoriesAndServers { get; set; }

        /// <summary>Whether opening an instance also shows it in the web viewer.</summary>
        public bool AutoShowWebViewerWhenOpeningAnInstance { get; set; }

        /// <summary>The criteria of the last workflow statistics report, which the report dialog starts with.</summary>
        public Obnevio.Workflow.Objects.SearchFilterOptions LastUsedSearchFilterOptions { get; set; }

        /// <summary>The width the canvas wraps descriptions at when the workflow sets none (int.MaxValue: no wrapping); 200, the canvas' own default.</summary>
        public int DefaultMaxDescriptionSummaryWidth { get; set; }

        /// <summary>Whether the full screen view shows the properties pane.</summary>
        public bool ShowPropertiesInFullScreen { get; set; }

        /// <summary>Whether the properties pane shows the properties by category (else with bold labels).</summary>
        public bool CategorizePropertiesInPropertiesPane { get; set; }
    }
}
