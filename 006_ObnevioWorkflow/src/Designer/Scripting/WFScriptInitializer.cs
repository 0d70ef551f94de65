using System;
using System.Drawing;
using Obnevio.Project.Script;
using Obnevio.Project.Script.UI;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.UI.FindReplace;
using Obnevio.Project.Script.Runtime;
using Obnevio.Project;
using Obnevio.Workflow.UI;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>
    /// The Workflow Script Studio initializer.
    /// </summary>
    public class WFScriptInitializer : ScriptStudioInitializer
    {
        private IWFScriptRunner scriptRunner;
        private IScriptWatchWindow watchWindow;
        private IScriptTokenPickerWindow tokenPickerWindow;
        private IScriptTokensWindow tokensWindow;
        private static WFScriptInitializer currentInitializer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WFScriptInitializer"/> class.
        /// </summary>
        public WFScriptInitializer(IWFScriptRunner scriptRunner)
        {
            this.scriptRunner = scriptRunner;
            // The most recently constructed initializer becomes the static current one, replacing
            // any earlier one; Dispose clears it again.
            currentInitializer = this;
        }

        /// <summary>
        /// Gets the current initializer.
        /// </summary>
        internal static WFScriptInitializer CurrentInitializer
        {
            get
            {
                return currentInitializer;
            }
        }

        /// <summary>
        /// Gets the IWFScriptRunner for this initializer.
        /// </summary>
        internal IWFScriptRunner ScriptRunner
        {
            get { return scriptRunner; }
        }

        /// <summary>
        /// Gets custom type that's needed by script manager.
        /// </summary>
        protected override Type[] ProjectTypes
        {
            get
            {
                return new Type[] { typeof(WFCSharpScriptProject), typeof(WFVBScriptProject) };
            }
        }

        /// <summary>
        /// Occurs when an AbstractUIForm has been constructed.
        /// </summary>
        /// <param name="form">The AbstractUIForm that has been constructed.</param>
        /// <param name="manager">The manager that is managing the form.</param>
        public override void OnFormConstructed(AbstractUIForm form, IScriptProjectManager manager)
        {
            base.OnFormConstructed(form, manager);
            // Each constructed form gets fresh watch, token-picker and token-registration panes
            // registered with the shared script manager.
            if (form != null)
            {
                watchWindow = new ScriptWatchWindow();
                ScriptManager.Instance.Items.Add(watchWindow);

                tokenPickerWindow = new ScriptTokenPicker();
                ScriptManager.Instance.Items.Add(tokenPickerWindow);

                tokensWindow = new ScriptTokenRegistration();
                ScriptManager.Instance.Items.Add(tokensWindow);
            }
        }

        /// <summary>
        /// Sets right to left to all backend item controls that are in watch window and token picker.
        /// </summary>
        public override void OnFormRightToLeftChanged(AbstractUIForm form)
        {
            base.OnFormRightToLeftChanged(form);
            // The panes exist only after OnFormConstructed ran with a form, so each one is checked
            // before use.
            if (watchWindow != null)
                watchWindow.Control.RightToLeft = form.RightToLeft;
            if (tokenPickerWindow != null)
                tokenPickerWindow.Control.RightToLeft = form.RightToLeft;
            if (tokensWindow != null)
                tokensWindow.Control.RightToLeft = form.RightToLeft;
        }

        /// <summary>
        /// Disposes resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // The static reference is cleared even if another initializer has been constructed
            // since and replaced it.
            currentInitializer = null;
            // The runner is disposed here, so it must not be shared with anything that lives
            // longer than this initializer.
            if (scriptRunner != null)
            {
                scriptRunner.Dispose();
            }

            watchWindow = null;
            tokenPickerWindow = null;
            tokensWindow = null;
        }

        /// <summary>
        /// Arranges the default layout of the AbstractUIForm.
        /// </summary>
        /// <param name="form">The form to arrange.</param>
        public override void ArrangeDefaultLayout(AbstractUIForm form)
        {
            base.ArrangeDefaultLayout(form);

            IScriptErrorList errorList = ScriptManager.Instance.ErrorList;
            IScriptWatchWindow watch = ScriptExtensions.FindToolWindow<IScriptWatchWindow>();
            bool rtl = form.RightToLeft == RightToLeft.Yes;
            if (watch != null)
            {
                form.SetDockedSize(watch, new Size(200, 200));
                if (errorList != null)
                {
                    // With an error list present, the watch pane becomes a tab beside it;
                    // otherwise it fills the bottom dock on its own.
                    form.DockTo(watch, errorList, DockLocation.Fill_Tab);
                }
                else
                {
                    form.DockTo(watch, null, DockLocation.Fill_Bottom);
                }
            }

            IScriptTokensWindow tokensList = ScriptExtensions.FindToolWindow<IScriptTokensWindow>();
            if (tokensList != null)
            {
                form.SetDockedSize(tokensList, new Size(200, 200));
                // The test is on the error list, but the target is the watch pane; when the watch
                // pane is absent the target is null.
                if (errorList != null)
                {
                    form.DockTo(tokensList, watch, DockLocation.Fill_Tab);
                }
                else
                {
                    form.DockTo(tokensList, null, DockLocation.Fill_Bottom);
                }
            }

            ILFControlWindowBase findResults = ScriptManager.Instance.FindReplace.FindControl;
            IScriptTokenPickerWindow tokenPicker = ScriptExtensions.FindToolWindow<IScriptTokenPickerWindow>();
            if (tokenPicker != null)
            {
                form.SetDockedSize(tokenPicker, new Size(200, 200));
                // In right-to-left layouts the token picker docks on the left, mirroring its usual
                // right-hand place.
                DockLocation dockLoc = rtl ? DockLocation.Fill_Left : DockLocation.Fill_Right;
                form.DockTo(tokenPicker, null, dockLoc);
            }

        }

        /// <summary>
        /// Creates the default script keymap.
        /// </summary>
        protected override ScriptKeyMap CreateDefaultKeyMap(AbstractUIForm form)
        {
            // A form that is not a script editor gets a key map that allows testing.
            return new WFScriptKeyMap(form is IScriptEditor ? ((IScriptEditor)form).AllowTesting : true);
        }

        /// <summary>
        /// Removes "View Code" from the menu as we can never view code for workflow
        /// </summary>
        protected override LfMenu CreateMainEditMenu(AbstractUIForm form)
        {
            LfMenu fileMenu = base.CreateMainEditMenu(form);
            // The item with this ID is the anchor; the two entries just before it are removed.
            int i = -1;
            for (int j = 0; j < fileMenu.Items.Count; j++)
            {
                if (fileMenu.Items[j].ID == "Scripting.Edit.Enabled")
                {
                    i = j;
                    break;
                }
            }
            // After the first removal the second entry slides to the same index, so removing at i
            // - 1 twice takes both entries.
            fileMenu.Items.RemoveAt(i - 1);
            fileMenu.Items.RemoveAt(i - 1);
            return fileMenu;
        }

        protected override LfMenu CreateMainViewMenu(AbstractUIForm form)
        {
            LfMenu mainViewMenu = base.CreateMainViewMenu(form);
            int i = -1;
            for (int j = 0; j < mainViewMenu.Items.Count; j++)
            {
                if (mainViewMenu.Items[j].ID == "Scripting.View.FindResults")
                {
                    i = j;
                    break;
                }
            }
            // The three pane entries go right after the find-results entry, in this order; if that
            // entry is absent, i stays -1 and they go at the top.
            mainViewMenu.Items.Insert(++i, "View.WatchWindow");
            mainViewMenu.Items.Insert(++i, "View.TokenPicker");
            mainViewMenu.Items.Insert(++i, "View.TokenRegistrationWindow");
            return mainViewMenu;
        }

        protected override LfToolbar CreateStandardToolbar(AbstractUIForm form)
        {
            LfToolbar toolbar = base.CreateStandardToolbar(form);

            // The pane buttons follow the find-results button; the true argument is passed to each
            // insertion.
            int i = toolbar.Items.IndexOf("Scripting.View.FindResults");
            toolbar.Items.Insert(++i, "View.WatchWindow", true);
            toolbar.Items.Insert(++i, "View.TokenPicker", true);
            toolbar.Items.Insert(++i, "View.TokenRegistrationWindow", true);
            return toolbar;
        }

        /// <summary>
        /// Creates the workflow script commands.
        /// </summary>
        protected override IScriptCommands CreateCommandsInternal(AbstractUIForm form)
        {
            return new WFScriptCommands(form.RightToLeft);
        }

        /// <summary>
        /// Creates the workflow script document manager.
        /// </summary>
        protected override IScriptDocumentManager CreateDocumentManagerInternal()
        {
            return new WFScriptDocumentManager();
        }

        /// <summary>
        /// Creates the workflow script UI processor.
        /// </summary>
        protected override IScriptUIProcessor CreateUIProcessor(IScriptProcessor processor)
        {
            return new WFScriptUIProcessor(processor);
        }

        /// <summary>
        /// Creates a form-specific project explorer.
        /// </summary>
        protected override IScriptExplorer CreateProjectExplorerInternal()
        {
            return new WFScriptProjectExplorer();
        }

        /// <summary>
        /// Creates the find/replace manager and uses a workflow renderer without rounded edges.
        /// </summary>
        protected override IFindReplaceManager<Obnevio.Project.Script.UI.ScriptFindReplaceScope> CreateFindReplaceManager()
        {
            IFindReplaceManager<ScriptFindReplaceScope> findReplaceManager = base.CreateFindReplaceManager();
            findReplaceManager.ResultsControl.ToolStripRenderer = new WorkflowToolStripRenderer(Color.FromArgb(255, 0xf6, 0xf6, 0xf6)) { RoundedEdges = false };
            return findReplaceManager;
        }

        /// <summary>
        /// Creates the error list and uses the default workflow ToolStripRenderer.
        /// </summary>
        protected override IScriptErrorList CreateErrorList()
        {
            IScriptErrorList list = base.CreateErrorList();
            if (list is ScriptErrorList)
            {
                ((ScriptErrorList)list).ToolStripRenderer = WorkflowToolStripRenderer.Default;
            }
            return list;
        }

        /// <summary>
        /// Restores window layout information for ScriptStudio and its child windows.
        /// </summary>
        public override void OnFormLoaded(AbstractUIForm form)
        {
            ILfSerializable serializable = form as ILfSerializable;
            if (serializable != null)
            {
                // The layout is restored before the base load handler runs, so the base handler
                // sees the restored position.
                BaseProject.LayoutManager.LoadLayout(form.Name, serializable, LayoutCultureRequirement.Localized);
            }
            base.OnFormLoaded(form);
        }

        /// <summary>
        /// Saves window layout information for ScriptStudio and its child windows.
        /// </summary>
        public override void OnFormClosed(AbstractUIForm form)
        {
            ILfSerializable serializable = form as ILfSerializable;
            if (serializable != null)
            {
                // The layout is saved under the form's Name, the same key used when loading.
                BaseProject.LayoutManager.SaveLayout(form.Name, serializable);
            }
            base.OnFormClosed(form);
        }
    }
}
