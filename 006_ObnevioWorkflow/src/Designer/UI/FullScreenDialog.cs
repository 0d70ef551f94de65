/*
 * Shows one of the designer's workflow documents in a borderless, maximized form. The form edits
 * its own copy of that document's workflow UI, and a side pane shows the properties of the
 * selected activity. Setting OriginalWorkflowUI drives the whole form: it writes zoom, layout and
 * per-activity UI state from the outgoing copy back to its source, then builds or reuses the copy
 * for the new source and loads that source's state into it, then rewires subscriptions and hands
 * the copy to the workflow control and the pane. Keyboard shortcuts lead to that setter or to the
 * current copy. Pane state is moved in from the main properties viewer on construction and back
 * out on close, through the layout manager under one shared key.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Designer.Options;

namespace Obnevio.Workflow.Designer.UI
{
    /// <summary>
    /// Displays a workflow in a full screen dialog
    /// </summary>
    public class FullScreenDialog : Form
    {
        #region members

        /// <summary>
        /// The workflow UI of the document being shown. The dialog never displays it directly; it
        /// only reads state from it and writes state back to it. The same reference is the key into
        /// m_cachedWorkflowUIs.
        /// </summary>
        private IWorkflowUI m_originalWorkflowUI = null;
        private WorkflowUIControl m_WorkflowControl;
        private PropertiesViewerControl m_propertyPane;
        /// <summary>
        /// Maps each source workflow UI shown during this dialog's life to the copy made for it.
        /// Entries stay until Dispose, so returning to a document reuses its existing copy instead
        /// of building a new one. uxWorkflow_WorkflowUIChanged can replace a value, and Dispose
        /// disposes every value.
        /// </summary>
        private Dictionary<IWorkflowUI, IWorkflowUI> m_cachedWorkflowUIs = new Dictionary<IWorkflowUI, IWorkflowUI>();

        /// <summary>
        /// Designer container for components; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer uxContainer;
        private System.Windows.Forms.ToolStrip uxToolStrip;
        private System.Windows.Forms.ToolStripButton uxPreviousWorkflow;
        private System.Windows.Forms.ToolStripButton uxNextWorkflow;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton uxShowMinimap;
        private System.Windows.Forms.ToolStripButton uxShowProperties;
        private System.Windows.Forms.ToolStripButton uxClose;

        #endregion

        #region constructor

        /// <summary>
        /// Instantiate a new instance of the FullScreenDialog class
        /// </summary>
        public FullScreenDialog()
        {
            // Must run first, because every following line uses the controls it creates.
            InitializeComponent();

            // Set Splitter position of property pane
            this.uxContainer.SplitterDistance = this.uxContainer.Width - this.uxContainer.SplitterWidth - 250;
            // The distance set above leaves the right-hand pane 250 pixels wide. With the designed
            // width of 665 and the default 4-pixel splitter, it is 665 - 4 - 250 = 411. Panel2 is
            // the fixed panel, so it keeps that width when the form is maximized. The minimum
            // sizes stop the splitter from squeezing the canvas below 250 or the pane below 150
            // pixels.
            this.uxContainer.Panel1MinSize = 250;
            this.uxContainer.Panel2MinSize = 150;

            // Whether to show properties pane
            this.uxContainer.Panel2Collapsed = !WFSettings.Current.ShowPropertiesInFullScreen;

            //
            // initialize the workflow control
            //

            m_WorkflowControl = new WorkflowUIControl();
            m_WorkflowControl.Dock = DockStyle.Fill;
            // Lets the dialog follow the control when the control replaces its workflow UI itself,
            // so the cache entry and the event subscriptions stay in step.
            m_WorkflowControl.WorkflowUIChanged += new EventHandler<ChangedEventArgs<IWorkflowUI>>(uxWorkflow_WorkflowUIChanged);
            uxContainer.Panel1.Controls.Add(m_WorkflowControl);

            //
            // initialize the properties pane
            //

            m_propertyPane = new PropertiesViewerControl();
            m_propertyPane.Dock = DockStyle.Fill;
            uxContainer.Panel2.Controls.Add(m_propertyPane);

            // Whatever the main properties viewer writes through its Save method is stored under
            // the shared key and read straight into this pane, so the pane starts in the same
            // state. OnClosing runs the reverse. Any exception is swallowed, and the pane then
            // keeps its defaults.
            try
            {
                Obnevio.Project.LayoutManager lm = DUIManager.Instance.LayoutManager;
                lm.SaveLayout("PropertiesViewerCachedStatesKey", DUIManager.Instance.PropertiesViewer.Save);
                lm.LoadLayout("PropertiesViewerCachedStatesKey", m_propertyPane.Load, Project.LayoutCultureRequirement.InvariantCulture);
            }
            catch
            {
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the properties viewer
        /// </summary>
        public IPropertiesViewer PropertiesViewer
        {
            // Exposes the private pane through the interface, so callers can use the pane as a
            // properties viewer.
            get { return m_propertyPane; }
        }

        /// <summary>
        /// Gets a workflow UI
        /// </summary>
        public IWorkflowUI OriginalWorkflowUI
        {
            get { return this.m_originalWorkflowUI; }
            // Does nothing when the same reference is assigned again. Otherwise it runs in three
            // stages: write back to the outgoing source, make sure a copy exists for the new
            // source, and load the new source's state into that copy. After that, the control and
            // pane are pointed at the copy, or at null when the value is null.
            set
            {
                // update this.uxWorkflow
                if (m_originalWorkflowUI != value)
                {
                    // WorkflowUI still resolves to the outgoing source's copy here, because
                    // m_originalWorkflowUI has not been reassigned yet. Without this block,
                    // changes made in full screen would not reach the document.
                    if (WorkflowUI != null)
                    {
                        // The source's layout stays suspended while several settings are applied.
                        // ResumeLayout below then runs once after all of them.
                        m_originalWorkflowUI.SuspendLayout(true);
                        UnsubscribeWorkflowUI(WorkflowUI);
                        // Each setting is copied only when both objects implement the interface
                        // that carries it; otherwise that setting is left as it is.
                        if ((m_originalWorkflowUI as ISupportCompactLayout) != null
                            && WorkflowUI as ISupportCompactLayout != null)
                        {
                            ((ISupportCompactLayout)m_originalWorkflowUI).UseCompactLayout = ((ISupportCompactLayout)WorkflowUI).UseCompactLayout;
                        }
                        if ((m_originalWorkflowUI as ICanvasUI) != null
                            && WorkflowUI as ICanvasUI != null)
                        {
                            ((ICanvasUI)m_originalWorkflowUI).ZoomLevel = ((ICanvasUI)WorkflowUI).ZoomLevel;
                            ((ICanvasUI)m_originalWorkflowUI).ShowActivityDescriptionsByDefault = ((ICanvasUI)WorkflowUI).ShowActivityDescriptionsByDefault;
                            ((ICanvasUI)m_originalWorkflowUI).ShowActivitySummariesByDefault = ((ICanvasUI)WorkflowUI).ShowActivitySummariesByDefault;
                        }
                        // Per-activity UI state is read from the copy's root, keyed by activity
                        // proxy, and applied to the source's root under ActivitiesReplaced.
                        IDictionary<IActivityProxyEx, ActivityUIStateInfo> stateInfos = WorkflowUIUtil.GetStateInfo(WorkflowUI.RootActivityUI);
                        WorkflowUIUtil.SetStateInfo(m_originalWorkflowUI.RootActivityUI, stateInfos, SetStateInfoReason.ActivitiesReplaced);
                        m_originalWorkflowUI.ResumeLayout(true, true);
                    }

                    // From here on, WorkflowUI looks up the entry for the new value. When the
                    // value is null, WorkflowUI is null and both later blocks are skipped.
                    m_originalWorkflowUI = value;

                    // Create the editor's own copy of the original workflow UI
                    if (m_originalWorkflowUI != null
                        && WorkflowUI == null)
                    {
                        // Runs only on a source's first visit. The copy is built by the serializer
                        // from the source's Workflow and Style, so the editor and the document
                        // view are separate UI objects.
                        m_cachedWorkflowUIs[m_originalWorkflowUI] = WorkflowSerializer.Instance.CreateWorkflowUI(m_originalWorkflowUI.Workflow, m_originalWorkflowUI.Style);

                    }

                    // Apply changes to the editor
                    if (WorkflowUI != null)
                    {
                        // Mirrors the write-back above, but copies from the source to the copy.
                        // The copy is subscribed before its layout resumes.
                        WorkflowUI.SuspendLayout(true);

                        if ((m_originalWorkflowUI as ISupportCompactLayout) != null
                            && WorkflowUI as ISupportCompactLayout != null)
                        {
                            ((ISupportCompactLayout)WorkflowUI).UseCompactLayout = ((ISupportCompactLayout)m_originalWorkflowUI).UseCompactLayout;
                        }
                        if ((m_originalWorkflowUI as ICanvasUI) != null
                            && WorkflowUI as ICanvasUI != null)
                        {
                            ((ICanvasUI)WorkflowUI).ZoomLevel = ((ICanvasUI)m_originalWorkflowUI).ZoomLevel;
                            ((ICanvasUI)WorkflowUI).ShowActivityDescriptionsByDefault = ((ICanvasUI)m_originalWorkflowUI).ShowActivityDescriptionsByDefault;
                            ((ICanvasUI)WorkflowUI).ShowActivitySummariesByDefault = ((ICanvasUI)m_originalWorkflowUI).ShowActivitySummariesByDefault;
                        }
                        IDictionary<IActivityProxyEx, ActivityUIStateInfo> stateInfos = WorkflowUIUtil.GetStateInfo(m_originalWorkflowUI.RootActivityUI);
                        WorkflowUIUtil.SetStateInfo(WorkflowUI.RootActivityUI, stateInfos, SetStateInfoReason.ActivitiesReplaced);
                        SubscribeWorkflowUI(WorkflowUI);
                        WorkflowUI.ResumeLayout(true, true);
                    }

                    // The handler is detached around the assignment. If the control raised
                    // WorkflowUIChanged for this assignment, uxWorkflow_WorkflowUIChanged would
                    // dispose the cache entry that is being installed here.
                    this.m_WorkflowControl.WorkflowUIChanged -= new EventHandler<ChangedEventArgs<IWorkflowUI>>(uxWorkflow_WorkflowUIChanged);
                    this.m_WorkflowControl.WorkflowUI = WorkflowUI;
                    this.m_WorkflowControl.WorkflowUIChanged += new EventHandler<ChangedEventArgs<IWorkflowUI>>(uxWorkflow_WorkflowUIChanged);


                    this.m_WorkflowControl.DrawBorder = false;
                    // The pane gets the same copy, so its selection and edit-menu commands refer
                    // to the UI that is on screen.
                    m_propertyPane.WorkflowUI = WorkflowUI;
                    m_propertyPane.UpdateSelectedObject();
                }
            }
        }

        /// <summary>
        /// The copy made for the current source. It is null when there is no source or no cache
        /// entry exists for it yet.
        /// </summary>
        private IWorkflowUI WorkflowUI
        {
            get
            {
                if (m_originalWorkflowUI != null
                    && m_cachedWorkflowUIs.ContainsKey(m_originalWorkflowUI))
                {
                    return m_cachedWorkflowUIs[m_originalWorkflowUI];
                }
                return null;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Called when the form closes
        /// </summary>
        /// <param name="e">CancelEventArgs</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The base call runs first, and then the dialog's own close steps follow.
            base.OnClosing(e);

            // Activate where originalWorkflowUI was
            Obnevio.UI.IBackendItem owner = null;
            if (OriginalWorkflowUI != null)
            {
                // Walks up the parent chain from the source's container to the first control that
                // implements IBackendItem. That control is then activated in the main form, so
                // focus returns to the document that was shown.
                for (Control c = OriginalWorkflowUI.Container as Control; c != null; c = c.Parent)
                {
                    if (c is Obnevio.UI.IBackendItem)
                    {
                        owner = (Obnevio.UI.IBackendItem)c;
                        break;
                    }
                }
            }
            if (owner != null)
            {
                DUIManager.Instance.Form.Activate(owner);
            }

            // Assigning null runs the setter's write-back, so the source receives the copy's zoom,
            // layout and activity state. It also unsubscribes the copy and hands null to the
            // control and the pane. Cache entries are kept, which the style loop below relies on.
            this.OriginalWorkflowUI = null;

            // Save properties to layout
            try
            {
                // The reverse of the constructor step: the pane's state is saved and loaded into
                // the main properties viewer. Failures are ignored.
                Obnevio.Project.LayoutManager lm = DUIManager.Instance.LayoutManager;
                lm.SaveLayout("PropertiesViewerCachedStatesKey", m_propertyPane.Save);
                lm.LoadLayout("PropertiesViewerCachedStatesKey", DUIManager.Instance.PropertiesViewer.Load, Project.LayoutCultureRequirement.InvariantCulture);
            }
            catch
            {
            }
            m_propertyPane.SaveCurrentValue();

            // Stored so that the next full-screen session opens with the pane shown or hidden as
            // it is now.
            WFSettings.Current.ShowPropertiesInFullScreen = !this.uxContainer.Panel2Collapsed;

            // The setter never copies Style, so a style changed in any visited copy is pushed here
            // to its source's container. A source whose container is null is skipped.
            foreach (KeyValuePair<IWorkflowUI, IWorkflowUI> pair in m_cachedWorkflowUIs)
            {
                if (pair.Key.Style != pair.Value.Style)
                {
                    if (pair.Key.Container != null)
                    {
                        pair.Key.Container.Style = pair.Value.Style;
                    }
                }
            }

        }

        /// <summary>
        /// Processes a command key
        /// </summary>
        /// <param name="keyData">One of the Keys values that represents the key to process</param>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Escape: Close Full Screen Editor
            if (keyData == Keys.Escape
                || keyData == Keys.F11)
            {
                // Escape and F11 both close the dialog. Close raises OnClosing, which does the
                // write-back.
                this.Close();
                return true;
            }
            // F4: Toggle Properties panel - work in both zoom control or workflow
            else if (keyData == Keys.F4
                || keyData == (Keys.Control | Keys.D4))
            {
                // Each press flips the pane. The state reached here is what OnClosing saves to
                // settings.
                this.uxContainer.Panel2Collapsed = !this.uxContainer.Panel2Collapsed;
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Tab))
            {
                // Ctrl+Tab moves forward through the main form's documents, and Ctrl+Shift+Tab
                // moves backward. Each move changes OriginalWorkflowUI.
                this.SelectNextWorkflow(true);
                return true;
            }
            else if (keyData == (Keys.Control | Keys.Shift | Keys.Tab))
            {
                this.SelectNextWorkflow(false);
                return true;
            }
            // Ctrl + Shift + P: Toggle Pan mode
            else if (keyData == (Keys.Control | Keys.Shift | Keys.P)
                    || keyData == (Keys.Control | Keys.Shift | Keys.I))
            {
                if (this.WorkflowUI != null)
                {
                    this.WorkflowUI.Container.PanMode = !this.WorkflowUI.Container.PanMode;
                }
                return true;
            }
            // Ctrl + + (plus sign): Previous zoom level
            else if (keyData == (Keys.Control | Keys.Add)
                || keyData == (Keys.Control | Keys.Oemplus))
            {
                // Finds the current level in CanvasUIBase.ZoomLevels and steps to the entry one
                // index lower. With levels [a, b, c] and current level b, the zoom becomes a. A
                // level at index 0, or one missing from the table, is left unchanged.
                if (WorkflowUI is ICanvasUI)
                {
                    decimal oldLevel = ((ICanvasUI)WorkflowUI).ZoomLevel;
                    decimal[] levels = CanvasUIBase.ZoomLevels;
                    for (int z = 1; z < levels.Length; z++)
                    {
                        if (levels[z] == oldLevel)
                            ((ICanvasUI)WorkflowUI).ZoomLevel = levels[z - 1];
                    }
                }
                return true;
            }
            // Ctrl + " - " (minus sign): Next zoom level
            else if (keyData == (Keys.Control | Keys.Subtract)
                || keyData == (Keys.Control | Keys.OemMinus))
            {
                // Mirror of the branch above, stepping one index higher. With [a, b, c] and
                // current level b, the zoom becomes c. The last entry and unknown levels are left
                // unchanged.
                if (WorkflowUI is ICanvasUI)
                {
                    decimal oldLevel = ((ICanvasUI)WorkflowUI).ZoomLevel;
                    decimal[] levels = CanvasUIBase.ZoomLevels;
                    for (int z = 0; z < levels.Length - 1; z++)
                    {
                        if (levels[z] == oldLevel)
                            ((ICanvasUI)WorkflowUI).ZoomLevel = levels[z + 1];
                    }
                }
                return true;
            }
            // F10: Options
            else if (keyData == Keys.F10)
            {
                // Opens the main options dialog on the canvas options page.
                DUIManager.Instance.ShowOptionsDialog(typeof(Options.CanvasOptions));
                return true;
            }
            // Ctrl + N: New Workflow
            else if (keyData == (Keys.Control | Keys.N))
            {
                // The new sequential canvas is created through the main designer. When creation
                // succeeds, it becomes the shown document; a null result leaves the current one in
                // place.
                IWorkflowUIDocument doc = DUIManager.Instance.CreateNewCanvas(
                        typeof(SequentialWorkflowCanvas),
                        new LfSequentialWorkflowProxy(),
                        Resources.DefaultWorkflowName);

                if (doc != null)
                {
                    this.OriginalWorkflowUI = doc.WorkflowUI;
                }
                return true;
            }
            // Ctrl + ' (single-quote): Toggle property category
            else if (keyData == (Keys.Control | Keys.Oem7))
            {
                ((IPropertiesViewer)m_propertyPane).ToggleCategory();
            }
            // Ctrl + Shitf + N: New Flowchart
            //
            // Although we don't need to listen for this key combination since there
            // is no flowchart canvas in the full screen mode, we need to disable it
            // to prevent window opening when triggered when flowchart is enabled
            else if (WFSettings.Current.EnableFlowcharts
                && keyData == (Keys.Control | Keys.N | Keys.Shift))
            {
                // When flowcharts are disabled this condition fails, and the key continues through
                // the remaining branches to the base handler.
                return true;
            }
            // Ctrl + O: Open Workflow
            else if (keyData == (Keys.Control | Keys.O))
            {
                // The dialog owns the file dialog, so the file dialog opens above full screen.
                // FilterIndex is 1-based, so the first filter entry is preselected.
                using (OpenFileDialog ofd = new OpenFileDialog())
                {

                    ofd.Filter = CommonWorkflowSR.Files.WfxFileFilter;
                    ofd.FilterIndex = 1;
                    ofd.Multiselect = false;

                    if (ofd.ShowDialog(this) == DialogResult.OK)
                    {
                        // The file is opened as a document in the main designer. If a document
                        // comes back, it becomes the one shown here.
                        IWorkflowUIDocument doc = DUIManager.Instance.OpenCanvas(ofd.FileName, true);
                        if (doc != null)
                        {
                            OriginalWorkflowUI = doc.WorkflowUI;
                        }
                    }
                }
                return true;
            }
            // Ctrl + P: Print
            else if (keyData == (Keys.Control | Keys.P))
            {
                // Printing runs only when the copy supports it and reports that it can print now.
                // The key is consumed either way.
                if (WorkflowUI is ISupportPrinting && ((ISupportPrinting)WorkflowUI).CanPrint)
                {
                    ((ISupportPrinting)WorkflowUI).ShowPrintDialog();
                }
                return true;
            }
            // F2: For Rename Node Name
            else if (keyData == Keys.F2)
            {
                // Rename works only when the pane is visible and an activity has focus; it then
                // selects the DisplayName property in the pane.
                if (uxContainer.Panel2Collapsed == false && WorkflowUI != null && WorkflowUI.SelectionManager.SelectionFocus != null)
                {
                    ((IPropertySelector)this.PropertiesViewer).SelectProperty("DisplayName");
                }
                return true;
            }
            // Reached for keys that matched no branch, and also after the Ctrl+' branch, which has
            // no return of its own, so that key goes on to the base handler as well.
            return base.ProcessDialogKey(keyData);
        }

        /// <exclude />
        protected override void OnVisibleChanged(EventArgs e)
        {
            // OriginalWorkflowUI is null on first show and again after OnClosing clears it.
            // Showing the dialog then picks a document: with one document it takes that one, with
            // several it takes the first workflow document. With no documents, nothing is chosen.
            base.OnVisibleChanged(e);
            // If document has never been set yet, set it the first document
            if (this.Visible && OriginalWorkflowUI == null)
            {
                this.SelectNextWorkflow(true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The handler is detached before the control is disposed, so the disposal cannot call
            // back into this dialog. The cached copies belong to the dialog and are disposed;
            // sources are only dereferenced, never disposed.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                if (m_WorkflowControl != null)
                {
                    uxContainer.Panel1.Controls.Remove(m_WorkflowControl);
                    m_WorkflowControl.WorkflowUIChanged -= new EventHandler<ChangedEventArgs<IWorkflowUI>>(uxWorkflow_WorkflowUIChanged);
                    m_WorkflowControl.Dispose();
                    m_WorkflowControl = null;
                }
                if (m_propertyPane != null)
                {
                    uxContainer.Panel2.Controls.Remove(m_propertyPane);
                    m_propertyPane.Dispose();
                    m_propertyPane = null;
                }
                if (m_cachedWorkflowUIs != null)
                {
                    foreach (IWorkflowUI workflowUI in m_cachedWorkflowUIs.Values)
                    {
                        workflowUI.Dispose();
                    }
                    m_cachedWorkflowUIs.Clear();
                    m_cachedWorkflowUIs = null;
                }
                m_originalWorkflowUI = null;
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Gets the current source's position among the main form's documents, steps one place in
        /// the given direction, and assigns the workflow document found there to
        /// OriginalWorkflowUI. With no documents, nothing changes.
        /// </summary>
        private void SelectNextWorkflow(bool forward)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<Obnevio.UI.IBackendItem> docs = DUIManager.Instance.Form.Documents;
            if (docs.Count == 1)
            {
                // Most users don't have tabbed documents, so we process the most common case separately.
                OriginalWorkflowUI = ((IWorkflowUIDocument)docs[0]).WorkflowUI;
            }
            else if (docs.Count > 1)
            {
                // Stays -1 when the current source is not among the documents, for example on the
                // first call. Moving forward from -1 then lands on index 0.
                int currentIndex = -1;

                for (int i = 0; i < docs.Count; i++)
                {
                    // Matches by reference against the source UI, not against the copy shown on
                    // screen.
                    if (docs[i] is IWorkflowUIDocument && ((IWorkflowUIDocument)docs[i]).WorkflowUI == OriginalWorkflowUI)
                    {
                        currentIndex = i;
                        break;
                    }
                }

                int indexNext;
                // Skips entries that are not workflow documents. Stepping back from index 0 or -1
                // wraps to the last index: with 3 documents and index -1, the result is 2. The
                // loop only ends if at least one entry is a workflow document.
                do
                {
                    if (forward)
                    {
                        // currentIndex can grow past the end, and the modulo wraps it. With 3
                        // documents and index 2, stepping forward gives 3 % 3 = 0.
                        currentIndex++;
                        indexNext = currentIndex % docs.Count;
                    }
                    else
                    {
                        currentIndex = (currentIndex <= 0 ? docs.Count : currentIndex) - 1;
                        // currentIndex is already between 0 and Count - 1 here, so this expression
                        // returns it unchanged.
                        indexNext = (currentIndex + docs.Count) % docs.Count;
                    }
                } while (!(docs[indexNext] is IWorkflowUIDocument));

                OriginalWorkflowUI = ((IWorkflowUIDocument)docs[indexNext]).WorkflowUI;
            }
        }

        /// <summary>
        /// Registers the pane for the copy's workflow notifications and for its selection-focus
        /// changes. The copy also becomes the Parent of the pane's service container. That Parent
        /// is assigned even when the argument is null.
        /// </summary>
        private void SubscribeWorkflowUI(IWorkflowUI workflowUI)
        {
            if (workflowUI != null)
            {
                workflowUI.Workflow.SubscribeToNotifications(m_propertyPane);
                if (workflowUI.SelectionManager != null)
                {
                    workflowUI.SelectionManager.SelectionFocusChanged += new EventHandler(WorkflowUI_SelectionFocusChanged);
                }
            }
            ((Obnevio.ComponentModel.ServiceContainer)m_propertyPane.ServiceProvider).Parent = workflowUI;
        }

        /// <summary>
        /// Reverses SubscribeWorkflowUI. Removing handlers with new delegate instances works
        /// because delegates compare equal on target and method. The Parent is cleared whatever the
        /// argument is.
        /// </summary>
        private void UnsubscribeWorkflowUI(IWorkflowUI workflowUI)
        {
            if (workflowUI != null)
            {
                workflowUI.Workflow.UnsubscribeFromNotifications(m_propertyPane);
                if (workflowUI.SelectionManager != null)
                {
                    workflowUI.SelectionManager.SelectionFocusChanged -= new EventHandler(WorkflowUI_SelectionFocusChanged);
                }
            }
            ((Obnevio.ComponentModel.ServiceContainer)m_propertyPane.ServiceProvider).Parent = null;
        }

        /// <summary>
        /// Runs when the control replaces its workflow UI. Subscriptions move from the old UI to
        /// the new one. The cache entry for the current source is disposed and replaced by the new
        /// UI, so WorkflowUI and the close-time write-back both use the UI that is now on screen.
        /// </summary>
        private void uxWorkflow_WorkflowUIChanged(object sender, ChangedEventArgs<IWorkflowUI> e)
        {
            UnsubscribeWorkflowUI(e.OldValue);
            SubscribeWorkflowUI(e.NewValue);

            IWorkflowUI workflowUI = this.OriginalWorkflowUI;
            if (workflowUI != null)
            {
                // Dispose old workflowUI of Zoom
                m_cachedWorkflowUIs[workflowUI].Dispose();

                // Replace the old workflowUI with new WorkflowUI from changes to Zoom
                m_cachedWorkflowUIs[workflowUI] = e.NewValue;
            }
            m_propertyPane.UpdateSelectedObject();
        }

        /// <summary>
        /// Keeps the pane in step with the canvas selection.
        /// </summary>
        void WorkflowUI_SelectionFocusChanged(object sender, EventArgs e)
        {
            m_propertyPane.UpdateSelectedObject();
        }

        #endregion

        /// <summary>
        /// Designer-generated layout. A split container fills a borderless, maximized form that has
        /// no control box and no taskbar entry, and its right panel is the fixed one. The right
        /// panel also holds a toolstrip docked at the bottom, which starts hidden along with
        /// several of its items.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FullScreenDialog));
            this.uxContainer = new System.Windows.Forms.SplitContainer();
            this.uxToolStrip = new Obnevio.UI.ThemedToolStrip();
            this.uxPreviousWorkflow = new System.Windows.Forms.ToolStripButton();
            this.uxNextWorkflow = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.uxShowMinimap = new System.Windows.Forms.ToolStripButton();
            this.uxShowProperties = new System.Windows.Forms.ToolStripButton();
            this.uxClose = new System.Windows.Forms.ToolStripButton();
            this.uxContainer.Panel2.SuspendLayout();
            this.uxContainer.SuspendLayout();
            this.uxToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxContainer
            // 
            this.uxContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uxContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.uxContainer.Location = new System.Drawing.Point(0, 0);
            this.uxContainer.Name = "uxContainer";
            // 
            // uxContainer.Panel2
            // 
            this.uxContainer.Panel2.Controls.Add(this.uxToolStrip);
            this.uxContainer.Size = new System.Drawing.Size(665, 439);
            this.uxContainer.SplitterDistance = 464;
            this.uxContainer.TabIndex = 0;
            // 
            // uxToolStrip
            // 
            this.uxToolStrip.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uxToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.uxToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uxPreviousWorkflow,
            this.uxNextWorkflow,
            this.toolStripSeparator1,
            this.uxShowMinimap,
            this.uxShowProperties,
            this.uxClose});
            this.uxToolStrip.Location = new System.Drawing.Point(0, 414);
            this.uxToolStrip.Name = "uxToolStrip";
            this.uxToolStrip.Size = new System.Drawing.Size(197, 25);
            this.uxToolStrip.TabIndex = 0;
            this.uxToolStrip.Visible = false;
            // 
            // uxPreviousWorkflow
            // 
            this.uxPreviousWorkflow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.uxPreviousWorkflow.Image = ((System.Drawing.Image)(resources.GetObject("uxPreviousWorkflow.Image")));
            this.uxPreviousWorkflow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uxPreviousWorkflow.Name = "uxPreviousWorkflow";
            this.uxPreviousWorkflow.Size = new System.Drawing.Size(23, 22);
            this.uxPreviousWorkflow.Text = "Previous";
            this.uxPreviousWorkflow.ToolTipText = "Previous Workflow";
            // 
            // uxNextWorkflow
            // 
            this.uxNextWorkflow.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.uxNextWorkflow.Image = ((System.Drawing.Image)(resources.GetObject("uxNextWorkflow.Image")));
            this.uxNextWorkflow.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uxNextWorkflow.Name = "uxNextWorkflow";
            this.uxNextWorkflow.Size = new System.Drawing.Size(23, 22);
            this.uxNextWorkflow.Text = "Next";
            this.uxNextWorkflow.ToolTipText = "Next Workflow";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            this.toolStripSeparator1.Visible = false;
            // 
            // uxShowMinimap
            // 
            this.uxShowMinimap.Checked = true;
            this.uxShowMinimap.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxShowMinimap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uxShowMinimap.Image = ((System.Drawing.Image)(resources.GetObject("uxShowMinimap.Image")));
            this.uxShowMinimap.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uxShowMinimap.Name = "uxShowMinimap";
            this.uxShowMinimap.Size = new System.Drawing.Size(49, 22);
            this.uxShowMinimap.Text = "Minimap";
            this.uxShowMinimap.ToolTipText = "Show/Hide Minimap";
            this.uxShowMinimap.Visible = false;
            // 
            // uxShowProperties
            // 
            this.uxShowProperties.Checked = true;
            this.uxShowProperties.CheckState = System.Windows.Forms.CheckState.Checked;
            this.uxShowProperties.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uxShowProperties.Image = ((System.Drawing.Image)(resources.GetObject("uxShowProperties.Image")));
            this.uxShowProperties.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uxShowProperties.Name = "uxShowProperties";
            this.uxShowProperties.Size = new System.Drawing.Size(60, 22);
            this.uxShowProperties.Text = "Properties";
            this.uxShowProperties.ToolTipText = "Show/Hide Properties";
            this.uxShowProperties.Visible = false;
            // 
            // uxClose
            // 
            this.uxClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.uxClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.uxClose.Image = ((System.Drawing.Image)(resources.GetObject("uxClose.Image")));
            this.uxClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.uxClose.Name = "uxClose";
            this.uxClose.Size = new System.Drawing.Size(37, 17);
            this.uxClose.Text = "Close";
            // 
            // FullScreenDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(665, 439);
            this.ControlBox = false;
            this.Controls.Add(this.uxContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FullScreenDialog";
            this.RightToLeftLayout = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FullScreenDialog";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.uxContainer.Panel2.ResumeLayout(false);
            this.uxContainer.Panel2.PerformLayout();
            this.uxContainer.ResumeLayout(false);
            this.uxToolStrip.ResumeLayout(false);
            this.uxToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The side pane. It is a property edit panel that also implements the viewer, backend
        /// item, edit-menu, property selector and workflow notification interfaces, so it can be
        /// handed to code that expects the main properties viewer.
        /// </summary>
        private class PropertiesViewerControl : Obnevio.UI.Properties.PropertyEditPanelContainer, IPropertiesViewer, Obnevio.UI.IBackendItem, ISupportEditMenu, IPropertySelector, IWorkflowNotifyTarget
        {
            /// <summary>
            /// The workflow UI whose selection the pane shows. The dialog sets it to the current
            /// copy.
            /// </summary>
            private IWorkflowUI workflowUI;

            public PropertiesViewerControl()
                : base((Obnevio.UI.Properties.IPropertyEditPanelTheme)Obnevio.UI.Theme.GetTheme("Properties"))
            {
                // Each pane gets its own service container. SubscribeWorkflowUI later links it to
                // the current copy through Parent, and Dispose clears it.
                Obnevio.ComponentModel.ServiceContainer serviceProvider = new Obnevio.ComponentModel.ServiceContainer();
                this.BackColor = PropertiesTheme.PanelBackground;
                base.ServiceProvider = serviceProvider;
                // The starting header style follows the categorize setting: category headers when
                // it is on, bold labels when it is off.
                base.DefaultHeaderOptions = new EditPanelHeaderAttribute(WFSettings.Current.CategorizePropertiesInPropertiesPane ? EditPanelHeaderStyle.Category : EditPanelHeaderStyle.BoldLabel);
            }

            public IWorkflowUI WorkflowUI
            {
                get { return this.workflowUI; }
                set
                {
                    workflowUI = value;
                }
            }

            public bool ShowConnectionProfileProperties { get; set; }

            public Obnevio.ComponentModel.IPropertySelector PropertySelector
            {
                get { return this; }
            }

            /// <summary>
            /// Derived from the header style rather than stored separately. The setter rebuilds the
            /// headers and refreshes values only when the value actually changes.
            /// </summary>
            public bool CategorizeProperties
            {
                get { return this.DefaultHeaderOptions.Style == EditPanelHeaderStyle.Category; }
                set
                {
                    if (this.CategorizeProperties != value)
                    {
                        this.DefaultHeaderOptions = new EditPanelHeaderAttribute(value ? EditPanelHeaderStyle.Category : EditPanelHeaderStyle.BoldLabel);
                        this.UpdatePropertyValues(true);
                    }
                }
            }

            /// <summary>
            /// Does nothing when there is no workflow UI or no selection manager, so the previous
            /// display stays. With no focused activity it shows the "no activity selected" message.
            /// Otherwise it shows the focused activity's proxy and refreshes its validation
            /// markers.
            /// </summary>
            public void UpdateSelectedObject()
            {
                if (this.WorkflowUI != null && this.WorkflowUI.SelectionManager != null)
                {
                    if (this.WorkflowUI.SelectionManager.SelectionFocus == null)
                    {
                        this.DefaultMessage = Resources.Properties_NoActivitySelected;
                        this.SelectedObjectName = string.Empty;
                        this.SelectedObject = null;
                    }
                    else
                    {
                        IActivityUI selection = this.WorkflowUI.SelectionManager.SelectionFocus;
                        this.SelectedObjectName = selection.Activity.DisplayName;
                        this.SelectedObject = selection.Activity;
                        UpdatePropertyValidationIndicators();
                    }
                }
            }



            /// <summary>
            /// Open the editing user interface for the first property
            /// </summary>
            public void EditDefaultProperty()
            {
                // Acts only when an object is selected and its default property has an enabled
                // editor. The main form's properties viewer is activated if it is not active. Then
                // the panel is revealed, selected, focused, and its editor opened.
                if (this.SelectedObject != null)
                {
                    Obnevio.UI.Properties.PropertyEditPanel ep = this.GetDefaultProperty();
                    if (ep != null && ep.EditControl != null && ep.EditControl.Control.Enabled)
                    {
                        if (!DUIManager.Instance.Form.IsActive(DUIManager.Instance.PropertiesViewer))
                            DUIManager.Instance.Form.Activate(DUIManager.Instance.PropertiesViewer);
                        this.ShowPanel(ep);
                        this.SelectedProperty = ep;
                        this.SelectedProperty.Focus();
                        ep.EditControl.EditProperty();
                    }
                }
            }

            /// <summary>
            /// Like EditDefaultProperty, but it uses the panel that is already selected and does
            /// not call ShowPanel.
            /// </summary>
            public void EditSelectedProperty()
            {
                if (this.SelectedObject != null)
                {
                    Obnevio.UI.Properties.PropertyEditPanel ep = this.SelectedProperty;
                    if (ep != null && ep.EditControl != null && ep.EditControl.Control.Enabled)
                    {
                        if (!DUIManager.Instance.Form.IsActive(DUIManager.Instance.PropertiesViewer))
                            DUIManager.Instance.Form.Activate(DUIManager.Instance.PropertiesViewer);
                        this.SelectedProperty.Focus();
                        ep.EditControl.EditProperty();
                    }
                }
            }

            public void SaveProperty(string propertyName)
            {
                this.Save(propertyName);
            }

            /// <summary>
            /// Changes visibility only when the requested state differs from the current one. A
            /// name with no panel is ignored.
            /// </summary>
            public void ShowProperty(string propertyName, bool show)
            {
                Obnevio.UI.Properties.PropertyEditPanel panel = this.GetProperty(propertyName);
                if (panel != null)
                {
                    bool visible = this.IsPanelVisible(panel);
                    if (show && !visible)
                    {
                        this.ShowPanel(panel);
                    }
                    else if (!show && visible)
                    {
                        this.HidePanel(panel);
                    }
                }
            }

            #region IWorkflowNotifyTarget Members

            /// <summary>
            /// Adds, moves, removes and copies are ignored; the pane reacts only to updates of the
            /// selected activity.
            /// </summary>
            void IWorkflowNotifyTarget.OnActivityAdded(IWorkflow workflow, IActivityProxyEx activity) { }

            void IWorkflowNotifyTarget.OnActivityMoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex) { }

            void IWorkflowNotifyTarget.OnActivityRemoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex) { }

            void IWorkflowNotifyTarget.OnActivityCopied(IWorkflow workflow, IActivityProxyEx source, IActivityProxyEx copy) { }

            /// <summary>
            /// The reason string picks the refresh. "BindingChanged:X" re-reads property X, passing
            /// a null value. Validation reasons refresh the error markers. A reason that names a
            /// property of the activity re-reads that property's value. Name and DisplayName
            /// changes also update the header, separately from the earlier branches.
            /// </summary>
            void IWorkflowNotifyTarget.OnActivityUpdated(IWorkflow workflow, IActivityProxyEx activity, string reason)
            {
                if (activity == this.SelectedObject)
                {
                    if (reason.StartsWith("BindingChanged:"))
                    {
                        // The prefix is cut off and the rest trimmed, so "BindingChanged: X"
                        // yields "X".
                        string propertyName = reason.Substring("BindingChanged:".Length).Trim();
                        base.UpdatePropertyValue(propertyName, null);
                    }
                    else if (reason == "ValidationErrorAdded" || reason == "ValidationErrorsAdded" || reason == "ValidationErrorRemoved")
                    {
                        UpdatePropertyValidationIndicators();
                    }
                    else if (ContainsProperty(activity, reason))
                    {
                        object value = activity.GetProperty(reason);
                        this.UpdatePropertyValue(reason, value);
                    }
                    if (reason == "Name" || reason == "DisplayName")
                    {
                        this.SelectedObjectName = activity.DisplayName;
                    }
                }
            }
            #endregion

            /// <summary>
            /// Proxies derived from ActivityProxyBase answer directly. Any other proxy has its
            /// property names copied into a list and searched one by one.
            /// </summary>
            protected virtual bool ContainsProperty(IActivityProxyEx proxy, string property)
            {
                ActivityProxyBase abs = proxy as ActivityProxyBase;
                if (abs != null)
                {
                    return abs.ContainsProperty(property);
                }
                else
                {
                    return (new List<string>(proxy.GetPropertyNames())).Contains(property);
                }
            }

            #region ISupportsEditMenu Members

            /// <summary>
            /// Chooses the target for edit commands in this order: the selected property's edit
            /// control, then the focused control inside the pane, then the workflow UI. With no
            /// selected property, it goes straight to the workflow UI. The result is null when none
            /// of them supports edit commands.
            /// </summary>
            private ISupportEditMenu GetEditMenuSupporter()
            {
                if (this.SelectedProperty != null)
                {
                    if (this.SelectedProperty.EditControl is ISupportEditMenu)
                        return (ISupportEditMenu)this.SelectedProperty.EditControl;
                    else
                    {
                        Control control = Obnevio.UI.ControlExtensions.FindFocus(this);
                        if (control is ISupportEditMenu)
                            return (ISupportEditMenu)control;
                    }
                }
                return WorkflowUI as ISupportEditMenu;
            }

            /// <summary>
            /// Each Can* method returns false when GetEditMenuSupporter finds no target; otherwise
            /// it asks that target.
            /// </summary>
            public bool CanUndo()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanUndo();
            }

            public bool CanRedo()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanRedo();
            }

            public bool CanCut()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanCut();
            }

            public bool CanCopy()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanCopy();
            }

            public bool CanPaste()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanPaste();
            }

            public bool CanDelete()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanDelete();
            }

            public bool CanSelectAll()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu == null)
                    return false;
                return supportEditMenu.CanSelectAll();
            }

            /// <summary>
            /// Each command does nothing when GetEditMenuSupporter finds no target; otherwise it
            /// forwards to that target.
            /// </summary>
            public void Undo()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.Undo();
            }

            public void Redo()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.Redo();
            }

            public void Cut()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.Cut();
            }

            public void Copy()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.Copy();
            }

            public void Paste()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.Paste();
            }

            public void Delete()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.Delete();
            }

            public void SelectAll()
            {
                ISupportEditMenu supportEditMenu = this.GetEditMenuSupporter();
                if (supportEditMenu != null)
                    supportEditMenu.SelectAll();
            }

            #endregion

            #region IBackendItem Members

            /// <summary>
            /// Title and Description always read as empty, and assignments to them are discarded.
            /// </summary>
            string Obnevio.UI.IBackendItem.Title
            {
                get { return string.Empty; }
                set { }
            }

            string Obnevio.UI.IBackendItem.Description
            {
                get { return string.Empty; }
                set { }
            }

            System.Drawing.Image Obnevio.UI.IBackendItem.Image
            {
                get { return null; }
            }

            bool Obnevio.UI.IBackendItem.IsTabbedDocument
            {
                get { return false; }
            }

            /// <summary>
            /// Forwards to the control's own Visible property.
            /// </summary>
            bool Obnevio.UI.IBackendItem.Visible
            {
                get
                {
                    return this.Visible;
                }
                set
                {
                    this.Visible = value;
                }
            }

            System.Windows.Forms.Control Obnevio.UI.IBackendItem.Control
            {
                get { return this; }
            }

            /// <summary>
            /// The add and remove accessors of the three events discard their handlers, so none of
            /// these events ever calls a subscriber.
            /// </summary>
            event Obnevio.UI.TitleChangedEventHandler Obnevio.UI.IBackendItem.TitleChanged
            {
                add { }
                remove { }
            }

            event Obnevio.UI.DescriptionChangedEventHandler Obnevio.UI.IBackendItem.DescriptionChanged
            {
                add { }
                remove { }
            }

            string Obnevio.UI.IBackendItem.Key
            {
                get { return string.Empty; }
            }

            event EventHandler Obnevio.UI.IBackendItem.VisibleChanged
            {
                add { }
                remove { }
            }

            #endregion

            /// <exclude />
            protected override void Dispose(bool disposing)
            {
                // The base disposal runs first. Then the services of the pane's own container are
                // cleared and the references held by the pane are dropped.
                base.Dispose(disposing);

                ((Obnevio.ComponentModel.ServiceContainer)this.ServiceProvider).Services.Clear();
                base.ServiceProvider = null;
                this.SelectedObjectName = string.Empty;
                this.SelectedObject = null;
                this.workflowUI = null;
            }

            /// <summary>
            /// For each property panel, the text of every validation error whose PropertyName
            /// matches the panel's property is joined with newlines. Two errors with texts A and B
            /// give "A", a newline, "B". A panel with no matching errors gets an empty string,
            /// which clears earlier markers. If the selection is not an activity proxy, the panels
            /// are left unchanged.
            /// </summary>
            private void UpdatePropertyValidationIndicators()
            {
                if (this.SelectedObject is IActivityProxyEx)
                {
                    IActivityProxyEx selectedProxy = (IActivityProxyEx)this.SelectedObject;
                    foreach (Obnevio.UI.Properties.PropertyEditPanel editPanel in this.GetProperties())
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (System.Workflow.ComponentModel.Compiler.ValidationError err in selectedProxy.ValidationErrors)
                        {
                            if (err.PropertyName == editPanel.PropertyInfo.Name)
                            {
                                if (!string.IsNullOrEmpty(sb.ToString())) sb.Append(Environment.NewLine);
                                sb.Append(err.ErrorText);
                            }
                        }
                        editPanel.ExternalErrors = sb.ToString();
                    }
                }
            }

            #region IPropertiesViewer Members

            /// <summary>
            /// These explicit implementations forward to the base panel's members of the same
            /// names, so the pane can stand in as an IPropertiesViewer.
            /// </summary>
            Dictionary<string, bool> IPropertiesViewer.PropertyVisibleOverrides
            {
                get { return base.PropertyVisibleOverrides; }
            }

            int IPropertiesViewer.MaxLineLengthForValidationMessages
            {
                get { return base.MaxLineLengthForValidationMessages; }
            }

            System.Collections.ObjectModel.ReadOnlyCollection<string> IPropertiesViewer.Categories
            {
                get { return base.Categories; }
            }

            string IPropertiesViewer.ActiveCategory
            {
                get
                {
                    return base.ActiveCategory;
                }
                set
                {
                    base.ActiveCategory = value;
                }
            }

            bool IPropertiesViewer.ContainsFocus
            {
                get
                {
                    return base.ContainsFocus;
                }
            }

            /// <summary>
            /// The dialog's constructor and OnClosing pass Save and Load to the layout manager to
            /// move the pane's state in and out.
            /// </summary>
            void IPropertiesViewer.Save(System.Xml.XmlWriter writer)
            {
                base.Save(writer);
            }

            void IPropertiesViewer.Load(System.Xml.XmlReader reader)
            {
                base.Load(reader);
            }

            void IPropertiesViewer.SuspendPropertyValueUpdates()
            {
                base.SuspendPropertyValueUpdates();
            }

            void IPropertiesViewer.ResumePropertyValueUpdates()
            {
                base.ResumePropertyValueUpdates();
            }

            void IPropertiesViewer.ToggleCategory()
            {
                base.ToggleCategory();
            }

            #endregion
        }

    }
}
