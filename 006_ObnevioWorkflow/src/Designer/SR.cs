/*
 * Holds the designer's string constants (settings and XML keys, dock panel keys, file names,
 * relative folder paths and format strings) and a lazily created ResourceManager over the
 * assembly's embedded Resources table. The static GetString and GetObject look names up through
 * that one manager. The attribute classes below take resource ids and resolve them through SR. The
 * display name, description and option group attributes swap their stored id for the looked-up
 * text on first read and cache the result. The category attribute relies on the base class's
 * one-time localization hook, and the option group and bitmap attributes fetch a resource object
 * by id.
 */
namespace Obnevio.Workflow.Designer
{
    /// <summary>
    /// The constructor is private and only Instance calls it, so one SR serves every lookup.
    /// </summary>
    internal sealed class SR
    {
        public const string ApplicationName = "Workflow Designer";
        public const string FullApplicationName = "Obnevio Workflow Designer 10.4";

        // UI
        public const string SummaryIndentFormat = "        • {0}";

        // Common
        internal const string Activities = "Activities";
        /// <summary>
        /// These keys are literal text, not resource ids, and most values equal their field names.
        /// </summary>
        internal const string Activity = "Activity";
        internal const string AlwaysSetupRule = "AlwaysSetupRule";
        internal const string Key = "Key";
        internal const string Autosave = "Autosave";
        internal const string AutosaveFrequency = "AutosaveFrequency";
        internal const string Canvases = "Canvases";
        internal const string Canvas = "Canvas";
        internal const string ConfirmDelete = "ConfirmDelete";
        internal const string ConfirmUpdate = "ConfirmUpdate";
        internal const string Designer = "Designer";
        internal const string Enabled = "Enabled";
        internal const string Expanded = "Expanded";
        internal const string ExportedWorkflow = "ExportedWorkflow";
        internal const string ExportedWorkflows = "ExportedWorkflows";
        internal const string FastWizard = "FastWizard";
        internal const string GhostDrag = "GhostDrag";
        internal const string Horz = "Horz";
        internal const string LargeIcons = "LargeIcons";
        internal const string LastSearch = "LastSearch";
        internal const string LastSearchFilter = "LastSearchFilter";
        internal const string Metadata = "Metadata";
        internal const string KeywordsAdded = "KeywordsAdded";
        internal const string KeywordsRemoved = "KeywordsRemoved";
        internal const string Minimap = "Minimap";
        /// <summary>
        /// MinimapScaleX and MinimapScaleY drop the Minimap prefix, giving "ScaleX" and "ScaleY".
        /// </summary>
        internal const string MinimapScaleX = "ScaleX";
        internal const string MinimapScaleY = "ScaleY";
        internal const string Path = "Path";
        internal const string ProfileName = "ProfileName";
        internal const string PublishingWizard = "PublishingWizard";
        internal const string RecentFile = "RecentFile";
        internal const string RecentFiles = "RecentFiles";
        internal const string RecentFilesCount = "RecentFilesCount";
        internal const string SearchResults = "SearchResults";
        internal const string SearchView = "SearchView";
        internal const string ShowRecentFiles = "ShowRecentFiles";
        internal const string ShowText = "ShowText";
        internal const string ScrollPosition = "ScrollPosition";
        internal const string Selected = "Selected";
        internal const string SelectedCanvas = "SelectedCanvas";
        internal const string SelectedWindow = "SelectedWindow";
        internal const string SelectionFocus = "SelectionFocus";
        internal const string ShowWizardOnSave = "ShowWizardOnSave";
        internal const string ShowRuleManager = "ShowRuleManager";
        internal const string Type = "Type";
        internal const string Toolbar = "Toolbar";
        internal const string Value = "Value";
        internal const string Vert = "Vert";
        internal const string Visible = "Visible";
        internal const string ThemeSettings = "ThemeSettings";

        // Find/replace
        internal const string FindReplaceSettings = "FindReplaceSettings";

        /// <summary>
        /// FindReplaceSettings groups these find and replace keys.
        /// </summary>
        internal const string FindType = "FindType";
        internal const string Scope = "Scope";
        internal const string MatchCase = "MatchCase";
        internal const string UseRegex = "UseRegex";
        internal const string SearchUp = "SearchUp";
        internal const string FindByNameText = "FindByNameText";
        internal const string FindByDescText = "FindByDescText";

        // Dock keys
        internal const string FindReplaceKey = "Find Activity";
        internal const string PropertiesKey = "Properties";
        /// <summary>
        /// PropertiesKey and PropertiesViewerKey hold the same text, so they compare equal as dock
        /// keys.
        /// </summary>
        internal const string PropertiesViewerKey = "Properties";
        /// <summary>
        /// TrackingResultsKey is "Search Results" with a space, a different string from the
        /// SearchResults key "SearchResults".
        /// </summary>
        internal const string TrackingResultsKey = "Search Results";
        internal const string RunningResultsKey = "Running Activity Results";
        internal const string RunningResultsChartKey = "Running Activity Results Chart";
        internal const string TrackingSearchKey = "Search";
        internal const string SearchToolbox = "SearchToolbox";
        internal const string RuleManagerKey = "Rule Manager";

        // ParameterSubtypes
        internal const string ActivitiesFolder = @"Obnevio\WF\Activities";
        internal const string ParameterSubtypes = "ParameterSubtypes";
        internal const string ParameterTypeDisplay = "Display";
        /// <summary>
        /// ParameterTypeType has the same value as Type, "Type".
        /// </summary>
        internal const string ParameterTypeType = "Type";
        internal const string ParameterType = "ParameterType";
        internal const string ParameterTypes = "ParameterTypes";

        // Saving
        internal const string TempFileIdentifier = "~$";

        // Monitoring
        internal const string PublisherEndPointName = "DesignerPublisher";
        internal const string SubscriberEndPointName = "RulesServiceClient";

        // Settings
        internal const string PropertiesViewer = "PropertiesViewer";
        internal const string DesignMode = "DesignMode";
        internal const string ShowEditParametersLink = "ShowEditParametersLink";
        internal const string EnforceToolboxAlphabeticalOrder = "EnforceToolboxAlphabeticalOrder";
        internal const string DisableToolTips = "DisableToolTips";
        internal const string ShowActivityDescriptions = "ShowActivityDescriptions";
        internal const string UseOnlineHelp = "UseOnlineHelp";
        internal const string CheckHelpConnection = "CheckHelpConnection";
        internal const string Name = "Name";
        internal const string TabbedDocument = "TabbedDocument";
        internal const string ConditionEditorSize = "ConditionEditorSize";
        internal const string X = "X";
        internal const string Y = "Y";
        internal const string Width = "Width";
        internal const string Height = "Height";
        internal const string State = "State";
        internal const string ActivityToolbox = "ActivityToolbox";
        internal const string Toolbox = "Toolbox";
        internal const string Toolboxes = "Toolboxes";
        internal const string Assemblies = "Assemblies";
        internal const string Assembly = "Assembly";
        internal const string FullName = "FullName";
        internal const string Location = "Location";
        internal const string ToolboxCategory = "ToolboxCategory";
        internal const string ToolboxItem = "ToolboxItem";
        internal const string DefaultToolbox = "DefaultToolbox";
        internal const string KeysRemovedByUser = "KeysRemovedByUser";
        internal const string AdditionalLayoutInfo = "AdditionalLayoutInfo";
        internal const string RuleManager = "RuleManager";
        internal const string ValidationErrorAdded = "ValidationErrorAdded";
        internal const string ValidationErrorsAdded = "ValidationErrorsAdded";
        internal const string ValidationErrorRemoved = "ValidationErrorRemoved";

        // Script
        internal const string ScriptNamespaceFormat_CSharp = "namespace WorkflowActivity.Scripting.{0}";
        /// <summary>
        /// The VB form differs from the C# form only in the keyword's casing. With {0} = "Main",
        /// the C# form gives "namespace WorkflowActivity.Scripting.Main".
        /// </summary>
        internal const string ScriptNamespaceFormat_VB = "Namespace WorkflowActivity.Scripting.{0}";
        internal const string ScriptCommonNamespace_CSharp = "namespace WorkflowActivity.Scripting";
        internal const string ScriptCommonNamespace_VB = "Namespace WorkflowActivity.Scripting";
        internal const string Scripting = "Scripting";
        internal const string EnabledChanged = "EnabledChanged";
        internal const string CodeChanged = "CodeChanged";
        /// <summary>
        /// {0} is the filter label: "Assemblies" gives "Assemblies (*.dll)|*.dll", which is the
        /// display text and pattern pair that file dialogs expect.
        /// </summary>
        internal const string AssemblyFilterFormat = "{0} (*.dll)|*.dll";

        // Folders
        internal const string SettingsPathOld = @"Obnevio\Workflow";
        internal const string SettingsPath = @"Obnevio\WF";
        /// <summary>
        /// These folder paths are relative, with no drive or root. ActivitiesFolder and
        /// AutosavePath sit under SettingsPath, and AutosavePath alone ends with a backslash, so a
        /// file name can be appended by plain concatenation.
        /// </summary>
        internal const string AutosavePath = @"Obnevio\WF\Autosave\";

        // Xml Files
        internal const string DesignerFile = "Designer.xml";

        internal const string DesignerSettingsFile = "DesignerSettings.xml";
        internal const string DesignerLayoutFile_Designer = "DesignerDesignLayout.xml";
        internal const string DesignerLayoutFile_Search = "DesignerSearchLayout.xml";
        internal const string DesignerToolboxFile = "DesignerToolbox.xml";

        internal const string SettingsFile = "Settings.xml";
        internal const string OptionsFile = "Options.xml";
        internal const string StartupOptionsFile = "Startup.xml";
        internal const string ThemesFile = "Themes.xml";
        /// <summary>
        /// With {0} = "Search", this gives "Layout.Search.xml".
        /// </summary>
        internal const string LayoutFileFormat = "Layout.{0}.xml";

        internal const string DesignModeLayoutKey = "DesignModeLayout";
        internal const string SearchModeLayoutKey = "SearchModeLayoutKey";
        internal const string FormPositionKey = "FormPositionKey";
        internal const string PropertiesViewerCachedStatesKey = "PropertiesViewerCachedStatesKey";
        internal const string SearchResultsLayoutKey = "SearchResultsLayoutKey";
        internal const string AdditionalLayoutInfoKey = "AdditionalLayoutInfoKey";

        internal const string BindingChanged = "BindingChanged:";

        /// <summary>
        /// {1} appears twice: ("Workflow", ".xml") gives "Workflow (*.xml)|*.xml", so the extension
        /// argument must include its leading dot.
        /// </summary>
        internal const string SaveFileDialogFilterFormat = "{0} (*{1})|*{1}";

        internal const string StartImage = "StartImage";
        internal const string FinishImage = "FinishImage";
        /// <summary>
        /// The value drops the StartImageTo prefix of the field name.
        /// </summary>
        internal const string StartImageToValidationAdornmentGap = "ValidationAdornmentGap";
        internal const string Contents = "Contents";
        internal const string Description = "Description";
        internal const string HeaderToLinesGap = "HeaderToLinesGap";
        internal const string StartImageToSummaryGap = "StartImageToSummaryGap";
        internal const string SpaceAboveChildren = "SpaceAboveChildren";
        internal const string SpaceBelowChildren = "SpaceBelowChildren";
        internal const string MinDropZoneHeight = "MinDropZoneHeight";
        internal const string MaxDropZoneWidth = "MaxDropZoneWidth";

        // Toolbox
        internal const string ItemDataFormat = "IToolboxItem.ID";

        internal const string CategoryDataFormat = "IToolboxCategory.Name";
        internal const string FrequentlyUsedCategory = "FrequentlyUsedCategory";
        internal const string FrequentlyUsedItem = "FrequentlyUsedItem";
        internal const string Frequency = "Frequency";

        //Dock content menu commands
        internal const string ViewWatchWindow = "View.WatchWindow";
        internal const string ViewTokenRegistration = "View.TokenRegistrationWindow";
        internal const string ViewTokenPicker = "View.TokenPicker";

        /// <summary>
        /// Base name of the embedded table: the namespace plus ".Resources" gives
        /// "Obnevio.Workflow.Designer.Resources". Field initializers run before the constructor
        /// body, so this is set when the manager is built.
        /// </summary>
        private string resourceClass = typeof(SR).Namespace + ".Resources";

        private System.Resources.ResourceManager resources;

        private SR()
        {
            // GetType().Assembly is the assembly that defines SR, so the table is searched there
            // along with its satellite assemblies.
            resources = new System.Resources.ResourceManager(resourceClass, GetType().Assembly);
        }

        private static SR instance;

        /// <summary>
        /// Creates the SR on first access and returns the same object afterwards, so the
        /// ResourceManager is built once and shared by all lookups.
        /// </summary>
        private static SR Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SR();
                }

                return instance;
            }
        }

        /// <summary>
        /// Exposes the shared manager for lookups the two helpers don't cover, such as an explicit
        /// culture.
        /// </summary>
        public static System.Resources.ResourceManager Resources
        {
            get
            {
                return Instance.resources;
            }
        }

        /// <summary>
        /// Returns the resource stored under name for the current UI culture. ResourceManager falls
        /// back through parent cultures, and an unknown name yields null.
        /// </summary>
        public static object GetObject(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            else
            {
                return Instance.resources.GetObject(name);
            }
        }

        /// <summary>
        /// An unknown name yields null, and a resource under that name that isn't a string makes
        /// ResourceManager throw InvalidOperationException.
        /// </summary>
        public static string GetString(string name)
        {
            if (Instance == null)
            {
                return null;
            }
            else
            {
                return Instance.resources.GetString(name);
            }
        }
    }

    /// <summary>
    /// The constructor argument is a resource id, not display text, and the id is resolved lazily
    /// when DisplayName is read.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        /// <summary>
        /// Set after the first lookup so the resource is fetched once per attribute instance.
        /// </summary>
        private bool replaced;

        public SRDisplayNameAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// On first read, base.DisplayName still returns the constructor's id. That id is replaced
        /// by its resource text, and later reads return that text. An id with no matching resource
        /// leaves the name null.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (!replaced)
                {
                    DisplayNameValue = SR.GetString(base.DisplayName);
                    replaced = true;
                }

                return base.DisplayName;
            }
        }
    }

    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        private bool replaced;

        public SRDescriptionAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// This is the same one-time swap as DisplayName: the id becomes its resource text on first
        /// read. A missing resource leaves the description null.
        /// </summary>
        public override string Description
        {
            get
            {
                if (!replaced)
                {
                    DescriptionValue = SR.GetString(base.Description);
                    replaced = true;
                }

                return base.Description;
            }
        }
    }

    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRCategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        public SRCategoryAttribute(string stringId)
            : base(stringId)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this once, on first read of Category, and keeps the original
        /// text when it returns null. So an id with no resource shows as the id itself.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return SR.GetString(value);
        }
    }

    internal sealed class SROptionGroup : Obnevio.UI.OptionGroupAttribute
    {
        private bool replaced;

        public SROptionGroup(string group)
            : base(group)
        {
        }

        /// <summary>
        /// bitmapid goes to the base constructor, and GetObject below resolves the base ResourceId
        /// through SR.
        /// </summary>
        public SROptionGroup(string group, string bitmapid)
            : base(group, bitmapid)
        {
        }

        /// <summary>
        /// On first read, the id held in the base Group is swapped for its resource text through
        /// the base setter, and replaced stops further lookups.
        /// </summary>
        public override string Group
        {
            get
            {
                if (!replaced)
                {
                    base.Group = SR.GetString(base.Group);
                    replaced = true;
                }

                return base.Group;
            }
        }

        /// <summary>
        /// Looks up the object stored under the base class's ResourceId; the result is null when no
        /// such resource exists.
        /// </summary>
        protected override object GetObject()
        {
            return SR.GetObject(base.ResourceId);
        }
    }

    [System.AttributeUsage(System.AttributeTargets.All)]
    internal sealed class SRBitmapAttribute : Obnevio.ComponentModel.BitmapAttribute
    {
        public SRBitmapAttribute(string id)
            : base(id)
        {
        }

        /// <summary>
        /// The image object is looked up in SR's table under the id given to the constructor; the
        /// result is null when the table has no entry by that name.
        /// </summary>
        protected override object GetObject()
        {
            return SR.GetObject(base.ResourceId);
        }
    }
}
