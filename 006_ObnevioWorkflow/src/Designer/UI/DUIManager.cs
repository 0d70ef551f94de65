using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Workflow.ComponentModel.Compiler;
using System.Xml;
using Obnevio.Serialization;
using Obnevio.Project;
using Obnevio.UI;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Search;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// The running designer's user interface: its main window with the menus, toolbar, status bar
    /// and tool windows, the commands, the jobs' status and the messages shown to the user.
    /// </summary>
    public sealed class DUIManager : DUIManagerBase
    {
        private static DUIManager instance;
        private readonly DUIStatusManager statusManager = new DUIStatusManager();
        private readonly List<string> recentFiles = new List<string>();
        private ErrorPopupForm errorPopup;
        private Commands commands;
        private IWorkflowUIControl lastWorkflowUIControl;
        // The views of an instance window's workflow (shown, or loaded but not shown): that window sets them.
        private IWorkflowUIControl instanceWorkflowUIControl, instanceHiddenWorkflowUIControl;

        private DUIManager()
        {
            this.DesignMode = true;
        }

        public static new DUIManager Instance
        {
            get { return instance ?? (instance = new DUIManager()); }
        }

        /// <summary>The document and the tool window that were in front when the designer closed (its layout says), to be brought to the front again.</summary>
        public string DocumentPathToLoadAsSelected { get; set; }

        public string NameOfToolWindowToLoadAsSelected { get; set; }

        public bool IsToolWindowToLoadAsSelectedATabbedDoc { get; set; }

        /// <summary>Whether the designer opened to design workflows (else to search instances).</summary>
        public bool DesignMode { get; set; }

        public DUIStatusManager StatusManager
        {
            get { return this.statusManager; }
        }

        /// <summary>The queue that runs the designer's jobs on the window's thread.</summary>
        public DUIManagerBase Processor
        {
            get { return this; }
        }

        /// <summary>The files opened last, the newest first.</summary>
        public List<string> RecentFiles
        {
            get { return this.recentFiles; }
        }

        /// <summary>The culture the designer shows.</summary>
        public CultureInfo CultureInfo
        {
            get { return CultureInfo.GetCultureInfo(BaseProject.ActiveCultureName); }
        }

        /// <summary>The designer's version, written into the files it exports.</summary>
        public Version Version
        {
            get { return typeof(DUIManager).Assembly.GetName().Version; }
        }

        /// <summary>The toolbox of the activities a workflow is made of.</summary>
        public ActivityToolbox Toolbox { get; private set; }

        /// <summary>The error log window: every error reported while the designer runs.</summary>
        public ErrorLogView ErrorLog { get; private set; }

        /// <summary>The window that finds activities in the open workflows.</summary>
        public DUIFindReplace FindReplace { get; private set; }

        /// <summary>The toolbox window with its filter.</summary>
        public ActivityToolbox ToolboxContainer
        {
            get { return this.Toolbox; }
        }

        /// <summary>The windows of the main window (documents and tool windows).</summary>
        public BackendItemCollection Items
        {
            get { return this.Form.Items; }
        }

        /// <summary>The workflow document shown in front, or null.</summary>
        public IWorkflowUIDocument CurrentDocument
        {
            get { return this.Form.SelectedDocument as IWorkflowUIDocument; }
        }

        /// <summary>
        /// The view control of the workflow document shown in front, or null. With an instance in
        /// front (ISearchDetails) it is the one the instance's window sets while its workflow shows.
        /// </summary>
        public IWorkflowUIControl SelectedWorkflowUIControl
        {
            get { return this.Form.SelectedDocument is ISearchDetails ? this.instanceWorkflowUIControl : this.CurrentDocument?.WorkflowUIControl; }
            set { this.instanceWorkflowUIControl = value; }
        }

        /// <summary>
        /// The view control of the workflow document that was in front before another kind of
        /// window (a search or an instance) came to the front, while that document stays open; else null.
        /// With an instance in front, the view of its workflow that its window sets while the workflow is loaded but not shown.
        /// </summary>
        public IWorkflowUIControl SelectedButNotVisibleWorkflowUIControl
        {
            get
            {
                if (this.Form.SelectedDocument is ISearchDetails)
                    return this.instanceHiddenWorkflowUIControl;
                IWorkflowUIControl last = this.lastWorkflowUIControl;
                return this.SelectedWorkflowUIControl == null && this.WorkflowDocuments.Any(d => d.WorkflowUIControl == last) ? last : null;
            }
            set { this.instanceHiddenWorkflowUIControl = value; }
        }

        /// <summary>Raised when another view control comes to the front (the old and the new one).</summary>
        public event EventHandler<ChangedEventArgs<IWorkflowUIControl>> SelectedWorkflowUIControlChanged;

        /// <summary>The overview of the workflow shown in front, under the toolbox.</summary>
        public MinimapControl MinimapContainer { get; private set; }

        /// <summary>The properties of the activities selected in the workflow shown in front.</summary>
        public DUIPropertiesViewer PropertiesViewer { get; private set; }

        /// <summary>The designer's toolbar (DUIManagerInitializer.ConstructToolbar).</summary>
        public ToolStrip ToolStrip { get; set; }

        /// <summary>The tool window that takes the focus first (the toolbox in design mode, else the search toolbox).</summary>
        public IBackendItem InitiallySelectedWindow { get; set; }

        /// <summary>The instance search criteria pane, a tab of the toolbox group (closed until a search is wanted).</summary>
        public SearchContainer SearchControl { get; private set; }

        /// <summary>The quick searches, saved searches and published workflows, a tab of the toolbox group (closed while designing).</summary>
        public SearchToolbox SearchToolbox { get; private set; }

        public SearchResultsView SearchResults { get; private set; }

        public IBackendItem RuleManager { get; private set; }

        /// <summary>The open workflow documents.</summary>
        public List<IWorkflowUIDocument> WorkflowDocuments
        {
            get { return this.Form.Items.OfType<IWorkflowUIDocument>().ToList(); }
        }

        public LayoutManager LayoutManager
        {
            get { return BaseProject.LayoutManager; }
        }

        /// <summary>Sets the main window up: the window the designer's parts go into.</summary>
        public void Initialize(MainForm form)
        {
            this.Form = form;
            form.Text = BaseProject.Name;
            // The commands first: the menus, the toolbar and the window's keys are made of them.
            // A window set up again takes the commands afresh (each command ID is registered once).
            this.commands?.Dispose();
            this.commands = new Commands(form.RightToLeft);
            this.ToolStrip = DUIManagerInitializer.ConstructToolbar();
            this.ToolStrip.Dock = DockStyle.Top;
            form.Controls.Add(this.ToolStrip);
            form.MainMenuStrip = LfMainMenu.GenerateMenuStrip(DUIManagerInitializer.ConstructMainMenu());
            form.Controls.Add(form.MainMenuStrip);

            this.Toolbox = new ActivityToolbox { Name = "ActivityToolbox", Title = Resources.Command_Toolbox };
            foreach (ActivityTypeInfo info in ActivityTypeInfo.GetActivityTypes(typeof(IActivityProxyEx).Assembly))
                this.Toolbox.RegisterActivityTypeInfo(info);
            this.Toolbox.RestoreDefault(false);
            form.DockTo(this.Toolbox, null, form.RightToLeft == RightToLeft.Yes ? DockLocation.Right : DockLocation.Left);
            form.Activate(this.Toolbox);
            this.MinimapContainer = new MinimapControl { Key = "Minimap", Title = Resources.Command_Minimap };
            form.DockTo(this.MinimapContainer, this.Toolbox, DockLocation.Bottom);
            form.Activate(this.MinimapContainer);
            IWorkflowUIControl selected = null;
            form.SelectedDocumentChanged += (sender, e) =>
            {
                this.MinimapContainer.Target = this.SelectedWorkflowUIControl as WorkflowUIControl;
                IWorkflowUIControl old = selected;
                selected = this.SelectedWorkflowUIControl;
                if (selected != null)
                    this.lastWorkflowUIControl = selected;
                if (old != selected)
                    this.SelectedWorkflowUIControlChanged?.Invoke(this, new ChangedEventArgs<IWorkflowUIControl>(old, selected));
            };
            this.PropertiesViewer = new DUIPropertiesViewer { Title = Resources.Command_Properties };
            form.DockTo(this.PropertiesViewer, null, form.RightToLeft == RightToLeft.Yes ? DockLocation.Left : DockLocation.Right);
            form.Activate(this.PropertiesViewer);
            this.SearchToolbox = new SearchToolbox { Title = Resources.Command_ViewCommonSearches };
            // The searches end on their own thread: the toolbox (its handle made here) shows their errors on the window's thread.
            this.SearchToolbox.CreateControl();
            form.DockTo(this.SearchToolbox, this.Toolbox, DockLocation.Center);
            this.SearchControl = new SearchContainer { Key = SR.TrackingSearchKey, Title = Resources.Command_TrackingSearchPane };
            form.DockTo(this.SearchControl, this.SearchToolbox, DockLocation.Center);
            form.CloseWindow(this.SearchControl);
            if (this.DesignMode)
                form.CloseWindow(this.SearchToolbox);
            else
                form.Activate(this.SearchToolbox);

            // The error log docks at the bottom, closed until an error is looked up; the popup
            // tells of each error as it is reported.
            this.ErrorLog = new ErrorLogView();
            form.DockTo(this.ErrorLog, null, DockLocation.Bottom);
            form.CloseWindow(this.ErrorLog);
            // The instances the searches find dock at the bottom, closed until a search ends.
            this.SearchResults = new SearchResultsView();
            form.DockTo(this.SearchResults, null, DockLocation.Bottom);
            form.CloseWindow(this.SearchResults);
            // The starting rules by workflow dock at the bottom, closed until View > Rule manager.
            RuleManagerView ruleManager = new RuleManagerView();
            this.RuleManager = ruleManager;
            base.RuleManager = ruleManager;
            form.DockTo(ruleManager, null, DockLocation.Bottom);
            form.CloseWindow(ruleManager);
            // The popup tells of each error at the window's corner: made once the window has its bounds, its handle made on
            // the window's thread (where it shows the errors reported on other threads too).
            form.Load += (sender, e) =>
            {
                this.errorPopup = new ErrorPopupForm();
                IntPtr handle = this.errorPopup.Handle;
            };
            this.FindReplace = new DUIFindReplace { Title = Resources.Find_WindowName };
            form.DockTo(this.FindReplace, null, DockLocation.Bottom);
            form.CloseWindow(this.FindReplace);
            DUIManagerInitializer.ConstructStatusBar();
            // A changed workflow's document asks before it closes, and before the window closes (ClosingPrompt: save, publish, discard or cancel).
            form.WindowClosing += (sender, e) => e.Cancel = !this.ConfirmClose(e.Item as IWorkflowUIDocument);
            form.FormClosing += (sender, e) => e.Cancel = !this.WorkflowDocuments.All(this.ConfirmClose);

            // Once the window shows, the designer connects to the workflow server it used last (asking for one the first time).
            form.Shown += (sender, e) => new SelectWorkflowServerAction(true).BeginInvoke();
        }

        /// <summary>Opens a new workflow (of the IWorkflow type given, made on the root activity, which takes the name) in a document of its own.</summary>
        public IWorkflowUIDocument CreateNewCanvas(Type canvasType, ICompositeActivityProxyEx root, string name)
        {
            root.DisplayName = name;
            return this.OpenCanvas(canvasType, root);
        }

        /// <summary>Whether the document may close: unchanged, or the user saved (or published) or discarded its changes.</summary>
        private bool ConfirmClose(IWorkflowUIDocument document)
        {
            if (document == null || !document.Modified || document.WorkflowUI.ReadOnly)
                return true;
            using (ClosingPrompt prompt = new ClosingPrompt(document))
            {
                switch (this.ShowDialog(prompt))
                {
                    case DialogResult.Yes:
                        if (prompt.ShouldPublish)
                            return new PublishWorkflowAction(document, PublishWorkflowActionFlags.ShowProgress).Invoke().Error == null;
                        return this.SaveWorkflow(document, SaveType.Save);
                    case DialogResult.No:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>Asks for workflow files and opens each.</summary>
        public void OpenWorkflow()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = CommonWorkflowSR.Files.WfxFileFilter, Multiselect = true })
            {
                if (this.ShowDialog(dialog) == DialogResult.OK)
                    foreach (string file in dialog.FileNames)
                        new OpenWorkflowFileAction(file, true).BeginInvoke();
            }
        }

        /// <summary>
        /// Saves the workflow of the document to its file (asking for one with SaveAs or when it has
        /// none yet, then adding it to the recent files); false when the user cancels.
        /// </summary>
        public bool SaveWorkflow(IWorkflowUIDocument document, SaveType saveType)
        {
            string file = document.FilePath;
            if (saveType == SaveType.SaveAutosaveFile)
            {
                // "~$" and the name of the document's file (or of the workflow): the name the
                // designer matches an autosave file to its open file by when it starts again.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Obnevio\WF\Autosave\");
                Directory.CreateDirectory(folder);
                string autosave = Path.Combine(folder, "~$" + (file == null ? CommonWorkflowSR.Files.CleanFileName(document.Name) : Path.GetFileNameWithoutExtension(file)) + CommonWorkflowSR.Files.WfxFileExtension);
                using (XmlWriter writer = XmlWriter.Create(autosave, new XmlWriterSettings { Indent = true }))
                    WorkflowSerializer.Instance.SaveWorkflow(document.Workflow, writer, false);
                document.AutoSaveFilePath = autosave;
                return true;
            }
            if (saveType == SaveType.SaveAs || file == null)
            {
                using (SaveFileDialog dialog = new SaveFileDialog { Filter = CommonWorkflowSR.Files.WfxFileFilter, DefaultExt = CommonWorkflowSR.Files.WfxFileExtension })
                {
                    dialog.FileName = CommonWorkflowSR.Files.CleanFileName(document.Name) + CommonWorkflowSR.Files.WfxFileExtension;
                    if (this.ShowDialog(dialog) != DialogResult.OK)
                        return false;
                    file = dialog.FileName;
                }
                this.AddFileToRecentFilesList(file);
            }
            WorkflowSerializer.Instance.SaveWorkflow(document.Workflow, file, true);
            document.FilePath = file;
            document.Modified = false;
            return true;
        }

        /// <summary>Opens a workflow file in a document of its own.</summary>
        public IWorkflowUIDocument OpenCanvas(string file, bool addToRecentFiles)
        {
            IWorkflowUIDocument document = this.OpenCanvas(WorkflowSerializer.Instance.LoadWorkflow(file));
            document.FilePath = file;
            if (addToRecentFiles)
                this.AddFileToRecentFilesList(file);
            return document;
        }

        /// <summary>Puts the file first in the recent files list.</summary>
        public void AddFileToRecentFilesList(string file)
        {
            this.recentFiles.Remove(file);
            this.recentFiles.Insert(0, file);
            if (this.recentFiles.Count > this.RecentFilesMax)
                this.recentFiles.RemoveAt(this.RecentFilesMax);
            this.UpdateRecentFilesList();
        }

        /// <summary>Shows the recent files (as many as the options say) on the File.RecentFile commands, numbered from 1.</summary>
        public void UpdateRecentFilesList()
        {
            for (int i = 0; i < this.RecentFilesMax; i++)
            {
                Command command = BaseProject.CommandManager["File.RecentFile" + i];
                if (command != null)
                    command.DisplayName = i < this.recentFiles.Count && i < WFSettings.Current.RecentFilesToShow ? string.Format(CultureInfo.CurrentCulture, "{0} {1}", i + 1, this.recentFiles[i]) : string.Empty;
            }
        }

        /// <summary>Opens a workflow (of the IWorkflow type given, made on the root activity) in a document of its own.</summary>
        public IWorkflowUIDocument OpenCanvas(Type canvasType, ICompositeActivityProxyEx root)
        {
            return this.OpenCanvas((IWorkflow)Activator.CreateInstance(canvasType, root));
        }

        /// <summary>
        /// Opens a workflow downloaded from the server (its workflow file read from the reader) in a
        /// document of its own; with ChangeTitle it stands as a new workflow, not yet saved.
        /// </summary>
        public IWorkflowUIDocument OpenDownloadedWorkflow(TextReader reader, OpenDownloadedWorkflowFlags flags)
        {
            IWorkflow workflow;
            using (LfXmlTextReader xml = new LfXmlTextReader(reader) { WhitespaceHandling = WhitespaceHandling.None })
                workflow = WorkflowSerializer.Instance.ReadWorkflowFromXml(xml);
            if (workflow == null)
                throw WER.NewInvalidOperationException(WFErr.FailedToOpenDownloadedWorkflow_NoName);
            IWorkflowUIDocument document = this.OpenCanvas(workflow);
            if ((flags & OpenDownloadedWorkflowFlags.ChangeTitle) != 0)
                document.Modified = true;
            return document;
        }

        private IWorkflowUIDocument OpenCanvas(IWorkflow workflow)
        {
            var document = new WorkflowUIDocument((CanvasUIBase)WorkflowSerializer.Instance.CreateWorkflowUI(workflow, WorkflowUIDisplayStyle.DesignTimeView));
            this.Form.Items.Add(document);
            return document;
        }

        /// <summary>Shows the designer's options (its pages in Obnevio.Workflow.Designer.Options), the page of the type first.</summary>
        public DialogResult ShowOptionsDialog(Type selectedPage)
        {
            Type[] types;
            // The types that load: under Mono some of the library's types (those over members Mono's
            // System.ServiceModel lacks) don't, and GetTypes then throws with the others in the exception.
            try { types = typeof(DUIManager).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            Type[] pages = types.Where(t => t.Namespace == typeof(Options.DUIOptions).Namespace && t.IsSubclassOf(typeof(OptionsPageBase)) && !t.IsAbstract).ToArray();
            return OptionsDialog.ShowOptionsDialogWithPages(this.Form, null, pages, selectedPage);
        }

        /// <summary>Puts the windows back where they stand at first.</summary>
        public void ResetWindowLayout()
        {
            DUIManagerInitializer.SetDefaultWindowLayout();
        }

        /// <summary>Shows the validation messages of the document's enabled activities; its answer (OK: go on).</summary>
        public DialogResult ShowValidationForm(IWorkflowUIDocument document, ValidationFormOptions options)
        {
            using (ValidationForm form = CreateValidationForm(document, options))
                return this.ShowDialog(form);
        }

        /// <summary>As <see cref="ShowValidationForm(IWorkflowUIDocument, ValidationFormOptions)"/>, over the given window (a wizard's).</summary>
        public DialogResult ShowValidationForm(IWin32Window owner, IWorkflowUIDocument document, ValidationFormOptions options)
        {
            using (ValidationForm form = CreateValidationForm(document, options))
                return form.ShowDialog(owner);
        }

        private static ValidationForm CreateValidationForm(IWorkflowUIDocument document, ValidationFormOptions options)
        {
            ValidationForm form = new ValidationForm(options);
            foreach (IActivityProxyEx activity in document.Workflow.GetAllActivities())
                if (activity.Enabled)
                    foreach (ValidationError error in activity.ValidationErrors)
                        form.AddError(new MetadataValidationError(error.ErrorText, activity, error.IsWarning ? ErrorLevel.Warning : ErrorLevel.Error));
            return form;
        }

        /// <summary>The full screen view while it is shown, else null.</summary>
        public FullScreenDialog FullScreenDialog { get; private set; }

        public bool IsInFullScreenMode
        {
            get { return this.FullScreenDialog != null; }
        }

        /// <summary>Shows the workflow in front in the full screen view until it is closed.</summary>
        public void ShowFullScreen()
        {
            using (FullScreenDialog dialog = new FullScreenDialog())
            {
                this.FullScreenDialog = dialog;
                try
                {
                    dialog.OriginalWorkflowUI = this.CurrentDocument?.WorkflowUI;
                    dialog.ShowDialog(this.Form);
                }
                finally
                {
                    this.FullScreenDialog = null;
                }
            }
        }

        /// <summary>Brings up the editor of the selected activity's default property, in the properties pane shown.</summary>
        public void EditDefaultProperty()
        {
            (this.IsInFullScreenMode ? this.FullScreenDialog.PropertiesViewer : this.PropertiesViewer).EditDefaultProperty();
        }

        public DialogResult ShowMessageBox(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return RtlMessageBox.Show(this.Form, text, this.Form.Text, buttons, icon);
        }

        /// <summary>Shows a window (not modal) over the main window, in its reading direction; it stays until it is closed or disposed.</summary>
        public void ShowForm(Form form)
        {
            form.RightToLeft = this.Form.RightToLeft;
            form.Show(this.Form);
            form.Update();
        }

        public void ShowErrorBox(string text)
        {
            this.ShowMessageBox(text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    /// <summary>How DUIManager.SaveWorkflow saves: to the document's file, or to one the user chooses.</summary>
    public enum SaveType
    {
        Save,
        SaveAs,
        /// <summary>The workflow written for the workflow server (publishing), not to a file of the user's.</summary>
        WorkflowDesigner,
        /// <summary>A copy of the workflow in the autosave folder (the document keeps its file and stays modified).</summary>
        SaveAutosaveFile,
    }

    /// <summary>How DUIManager.OpenDownloadedWorkflow opens a downloaded workflow.</summary>
    [Flags]
    public enum OpenDownloadedWorkflowFlags
    {
        /// <summary>The workflow stands as a new one, not yet saved (a workflow made from a template).</summary>
        ChangeTitle = 1,
    }
}
