/*
 * Opens a modal script editor for one workflow activity's script folder and, once it closes,
 * returns the compiler messages. It first finds the open workflow whose root key matches the
 * stored root. It then registers the activity's project and folder for its language with a
 * temporary ScriptStudioProjectManager, restores the stored tree and document state for that
 * language, and loads the token windows. It compiles before and after the dialog and marks the
 * workflow modified if the editor was changed. A per-instance flag stops a second editor from
 * opening while one is shown, and autosave is switched off for the session and restored
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.CodeDom.Compiler;
using Obnevio.Project.Script;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script.Runtime;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.UI;
using Obnevio.UI;
using System.Drawing;
using System.IO;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Project;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>
    /// Serves one root workflow proxy, so the open-editor guard and the script projects walked for
    /// UI state both belong to that root.
    /// </summary>
    public class WFScriptManager : IWFScriptingService
    {
        #region Constructors

        /// <summary>
        /// BaseDirectory is set through the ScriptCompiler type, so it is a shared setting; every
        /// instance writes the same value before storing its root.
        /// </summary>
        public WFScriptManager(LfSequentialWorkflowProxy root)
        {
            ScriptCompiler.BaseDirectory = "Obnevio\\WF";
            this.root = root;
        }
        #endregion

        #region IWFScriptingService Members

        /// <summary>
        /// compilerMessages stays null on the early returns: an editor is already open, activity is
        /// null, or no open workflow's root key matches. documentToOpenKey is looked up only inside
        /// configProject when the editor is shown, and nothing is opened if it is missing or is not
        /// a document.
        /// </summary>
        public void ShowEditor(IWFScriptActivity activity, string documentToOpenKey, out ScriptCompilerMessage[] compilerMessages)
        {
            compilerMessages = null;

            if (scriptEditorIsOpen)
            {
                return;
            }

            if (activity == null)
            {
                return;
            }

            IWorkflow correspondingWorkflow = null;
            // The loop does not break, so if several documents share the root key, the last match
            // is used.
            foreach (IWorkflowUIDocument document in DUIManager.Instance.WorkflowDocuments)
            {
                if ((document.Workflow.RootActivity).Key == this.root.Key)
                {
                    correspondingWorkflow = document.Workflow;
                }
            }

            if (correspondingWorkflow == null)
            {
                return;
            }

            // Set before the try block and cleared at the end of the method. Both catch blocks
            // swallow their exceptions, so a failure inside the try still reaches the reset.
            scriptEditorIsOpen = true;

            // Saved here so the finally block can restore it even when the editor throws.
            bool originalAutosaveSetting = WFSettings.Current.Autosave;
            WFSettings.Current.Autosave = false;

            Cursor.Current = Cursors.WaitCursor;
            try
            {
                using (ScriptStudioProjectManager projectManager = new ScriptStudioProjectManager())
                {
                    // The cache sits under the user's application data folder, for example
                    // ...\AppData\Roaming\Obnevio\WF\Scripting Cache.
                    projectManager.CachePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Obnevio\\WF", "Scripting Cache");

                    #region Configure Script Projects Structure

                    //We need to configure the scripts into their respective folders to give them context during the
                    //editing session

                    //Get the composites
                    IScriptProject configProject = root.ScriptProjects[activity.Language];    //We will need to pass this to the compilation steps
                    // The project is added at the top level with a null parent, and the activity's
                    // folder for the same language is nested under it. The folder is removed again
                    // after the editor is disposed.
                    projectManager.AddItem(null, configProject, -1);
                    IScriptFolder configFolder = activity.ScriptFolders[activity.Language];
                    projectManager.AddItem(configProject, configFolder, -1);
                    #endregion

                    using (WFScriptEditor editor = new WFScriptEditor(activity))
                    {
                        // The order here is to initialize the editor, then restore the stored
                        // expansion and open documents through ScriptManager.Instance, then select
                        // configFolder.
                        editor.Initialize(projectManager);

                        ApplyStoredUIStates(activity);
                        ScriptManager.Instance.SelectedItem = configFolder;
                        editor.RightToLeftLayout = true;
                        editor.RightToLeft = DUIManager.Instance.Form.RightToLeft;

                        #region  Initialize Token Windows

                        //Initialize the Pick Tokens Window
                        IScriptTokenPickerWindow tokenPicker = ScriptExtensions.FindToolWindow<IScriptTokenPickerWindow>();

                        //Initialize the Scripting Token UI
                        IScriptTokensWindow tokensWindow = ScriptExtensions.FindToolWindow<IScriptTokensWindow>();

                        //We are calling the ContextActivity of the configured activity because the 
                        //selected activity might be a contained activity that does not have an exposed token service
                        //Tokens at this level can be re-configured by the configured activity, so we want the most possible tokens
                        IActivityProxyEx context = activity.RootActivity;
                        // Tokens come from the context activity through the activity's own token
                        // service. The same list goes to both windows, but the picker gets the
                        // root activity as its context and the tokens window gets the activity
                        // itself.
                        IList<Token> contextTokens = activity.GetTokenService().RetrieveTokenDataFromContextActivity(activity).GetAllTokens();
                        if (tokenPicker != null)
                        {
                            tokenPicker.SetContext(context, contextTokens);
                        }

                        if (tokensWindow != null)
                        {
                            tokensWindow.SetContext(activity, contextTokens);
                            // The window works on clones. The activity's ScriptTokens change only
                            // when the closing handler assigns the window's tokens back.
                            var tokensClone = new List<ScriptToken>();
                            foreach (var item in activity.ScriptTokens)
                            {
                                tokensClone.Add(item.Clone());
                            }
                            tokensWindow.Tokens = tokensClone;
                        }

                        #endregion

                        //set the position of the editor
                        var formSize = DUIManager.Instance.Form.Size;
                        // The editor is 100 pixels smaller than the main form in each direction;
                        // for example, a 1280×800 form gives a 1180×700 editor.
                        editor.Size = new Size(formSize.Width - 100, formSize.Height - 100);

                        // Register events (UI specific tasks related to editor actions)
                        editor.Shown += (object e, EventArgs g) =>
                        {
                            // Clears the wait cursor set before the try block, opens the requested
                            // document if found, then selects the activity's folder in the tree.
                            Cursor.Current = Cursors.Default;

                            IScriptDocument documentToOpen = configProject.FindItem(documentToOpenKey) as IScriptDocument;
                            if (documentToOpen != null)
                            {
                                ScriptManager.Instance.DocumentManager.Open(documentToOpen);
                            }

                            ScriptManager.Instance.UIProcessor.SelectItem(configFolder);
                        };

                        editor.FormClosing += (object sender, FormClosingEventArgs e) =>
                        {
                            // The prompt appears only when the confirm setting is on, the editor
                            // has changes, and no earlier handler has already cancelled the close.
                            if (WFSettings.Current.ScriptEditorConfirmClose && editor.IsModified && !e.Cancel)
                            {
                                using (var diag = new MessagePromptDialog(Resources.ScriptEditor_ChangesNotUndoablePrompt,
                                    MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2))
                                {
                                    diag.Text = editor.Text;
                                    diag.AllowKeyboardCancel = true;
                                    var result = diag.ShowDialogRtl(editor);

                                    // No, or a keyboard cancel, keeps the editor open. Yes stores
                                    // the dialog's ShowAgain choice into the confirm-close
                                    // setting.
                                    if (result == DialogResult.No || result == DialogResult.Cancel)
                                    {
                                        e.Cancel = true;
                                    }
                                    else
                                    {
                                        WFSettings.Current.ScriptEditorConfirmClose = diag.ShowAgain;
                                    }
                                }
                            }

                            if (!e.Cancel)
                            {
                                // Runs only when the close goes ahead. The UI state is captured
                                // first, while documents are still open, and only then are the
                                // tabbed items removed from the backend.
                                UpdateStoredUIStates(activity);

                                // The loop iterates over a ToArray snapshot, so removing items
                                // does not change the list being enumerated. The cast requires
                                // Items to be a List<IBackendItem>.
                                foreach (var item in ((List<IBackendItem>)editor.Backend.Items).ToArray())
                                {
                                    if (item.IsTabbedDocument)
                                    {
                                        editor.Backend.Items.Remove(item);
                                    }
                                }

                                if(tokensWindow != null)
                                {
                                    if (WFSettings.Current.ScriptEditorDetectTokensOnClose)
                                    {
                                        tokensWindow.AutoDetectTokens();
                                    }
                                    // Tokens are written back only if the tokens window was found,
                                    // with optional auto-detection first.
                                    activity.ScriptTokens = tokensWindow.Tokens;
                                }
                            }

                        };

                        //initial compile - we need this in case there were errors during initial project creation (they can be fixed in the editor with the error list)
                        CompileAndReportErrors(configProject);

                        //Show Editor
                        editor.ShowDialogRtl(DUIManager.Instance.Form);

                        //Compile for errors
                        CompileAndReportErrors(configProject);

                        //generate errors
                        compilerMessages = ScriptManager.Instance.ErrorList.GetAllMessages();

                        // IsModified is set by WFScriptUIProcessor through MarkModified when items
                        // change, so structural edits as well as code edits mark the workflow.
                        if (editor.IsModified)
                        {
                            correspondingWorkflow.Modified = true;
                        }

                    } //end using editor


                    //unconfigure the items from the project
                    projectManager.RemoveItem(configFolder);

                } //end using ScriptStudioProjectManager


            }
            catch (System.IO.IOException)
            {
                //ignored
            }
            catch (Exception ex)
            {
                // IOException is ignored silently, while any other exception is shown. In both
                // cases the finally block still resets the cursor and autosave.
                BaseProject.ShowErrorMessage(Resources.Scripting_EditorWentBoom, ex, false);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                WFSettings.Current.Autosave = originalAutosaveSetting;
            }

            scriptEditorIsOpen = false;

        }

        #endregion

        #region Private Tasks
        /// <summary>
        /// Clears both the compile and the execution error categories before compiling. A null
        /// result is reported as a single no-scripts error. Otherwise any entries in
        /// results.Errors, warnings included, are reported. A clean compile leaves the list empty.
        /// </summary>
        private void CompileAndReportErrors(IScriptProject project)
        {
            ScriptManager.Instance.ErrorList.Clear(Resources.CompileError);
            ScriptManager.Instance.ErrorList.Clear(Resources.ExecutionError);

            CompilerResults results = ScriptCompiler.Compile(project);
            if (results == null)
            {
                ScriptManager.Instance.ErrorList.ReportError(Resources.CompileError, ScriptErrorSeverity.Error, Resources.Warning_NoScripts);
                return;

            }
            if (results.Errors.Count > 0)
            {
                ScriptManager.Instance.ErrorList.ReportErrors(project, results);
            }
        }

        #endregion

        #region Scripting UI Settings
        /// <summary>
        /// Does nothing when no state is stored for the activity's language. It walks every item of
        /// both language projects and applies the stored expansion by key. It then reopens the
        /// listed documents in their stored order and sets the current document. Any exception is
        /// shown and ends the restore, but ShowEditor carries on.
        /// </summary>
        private void ApplyStoredUIStates(IWFScriptActivity activity)
        {
            WFScriptEditorUIState state = activity.ScriptFoldersUIStates[activity.Language];
            try
            {
                if (state != null)
                {
                    foreach (IScriptItem item in GetScriptItems())
                    {
                        if (state.ExpandedStates.ContainsKey(item.Key))
                        {
                            SetExpandedState((ICompositeScriptItem)item, state.ExpandedStates[item.Key]);
                        }

                        if (item.ItemType == ScriptItemType.Document)
                        {
                            SetExpandedState(item as ICompositeScriptItem, true);
                        }
                    }

                    foreach (string item in state.OpenedDocuments)
                    {
                        // Documents whose keys no longer resolve to an item are skipped.
                        IScriptDocument document = (IScriptDocument)ScriptManager.Instance.FindItem(item);
                        if (document != null)
                            ScriptManager.Instance.DocumentManager.Open(document);
                    }


                    if (!string.IsNullOrEmpty(state.CurrentDocumentKey))
                    {
                        IScriptDocument document = (IScriptDocument)ScriptManager.Instance.FindItem(state.CurrentDocumentKey);
                        ScriptManager.Instance.DocumentManager.CurrentDocument = document;
                    }
                }
            }
            catch (Exception ex)
            {
                BaseProject.ShowErrorMessage(ex);
            }
        }

        /// <summary>
        /// Reuses the stored state for the activity's language or creates one, and clears it with
        /// Reset. It then records each composite's expansion and each open document, plus the
        /// current document's key. Each item has its own try block, so one failing item does not
        /// stop the others.
        /// </summary>
        private void UpdateStoredUIStates(IWFScriptActivity activity)
        {
            WFScriptEditorUIState state = activity.ScriptFoldersUIStates[activity.Language];
            if (state == null)
            {
                state = new WFScriptEditorUIState();
            }
            state.Reset();

            foreach (IScriptItem item in GetScriptItems())
            {
                try
                {
                    if (item is ICompositeScriptItem)
                    {
                        state.ExpandedStates[item.Key] = ScriptManager.Instance.ProjectExplorer.IsExpanded(item as ICompositeScriptItem);
                    }

                    if (item is IScriptDocument && ScriptManager.Instance.DocumentManager.OpenDocuments.Contains(item as IScriptDocument))
                    {
                        state.OpenedDocuments.Add(item.Key);
                    }
                }
                catch (Exception ex)
                {
                    BaseProject.ShowErrorMessage(ex);
                }
            }

            if (ScriptManager.Instance.DocumentManager.CurrentDocument != null)
            {
                state.CurrentDocumentKey = ScriptManager.Instance.DocumentManager.CurrentDocument.Key;
            }

            // A new LanguageSet replaces only the activity's language slot and keeps the other
            // slot as it was; any language other than CSharp is stored in the VB slot.
            if (activity.Language == Obnevio.ComponentModel.ScriptLanguage.CSharp)
            {
                activity.ScriptFoldersUIStates = new LanguageSet<WFScriptEditorUIState>(state, activity.ScriptFoldersUIStates.VB);
            }
            else
            {
                activity.ScriptFoldersUIStates = new LanguageSet<WFScriptEditorUIState>(activity.ScriptFoldersUIStates.CSharp, state);
            }
        }

        /// <summary>
        /// Does nothing when no ScriptManager exists or it has no project explorer.
        /// </summary>
        private void SetExpandedState(ICompositeScriptItem item, bool expanded)
        {
            if (ScriptManager.Exists && ScriptManager.Instance.ProjectExplorer != null)
            {
                if (expanded)
                {
                    ScriptManager.Instance.ProjectExplorer.Expand(item);
                }
                else
                {
                    ScriptManager.Instance.ProjectExplorer.Collapse(item);
                }
            }
        }

        /// <summary>
        /// Does nothing when no ScriptManager exists or it has no UI processor.
        /// </summary>
        private void SetEnabledState(IScriptItem item, bool enabled)
        {
            if (ScriptManager.Exists && ScriptManager.Instance.UIProcessor != null)
            {
                if (enabled)
                {
                    ScriptManager.Instance.UIProcessor.EnableItem(item);
                }
                else
                {
                    ScriptManager.Instance.UIProcessor.DisableItem(item);
                }
            }
        }

        /// <summary>
        /// Flattens both language projects of the root, C# first, whatever language the activity
        /// uses.
        /// </summary>
        private IScriptItem[] GetScriptItems()
        {
            List<IScriptItem> items = new List<IScriptItem>();
            GetScriptItems(items, root.ScriptProjects.CSharp);
            GetScriptItems(items, root.ScriptProjects.VB);
            return items.ToArray();
        }

        /// <summary>
        /// Collects items depth-first with each parent before its children; for example, a project
        /// holding a folder with one document yields project, folder, document. Composites are
        /// added by the recursive call and leaves are added directly.
        /// </summary>
        private void GetScriptItems(List<IScriptItem> items, ICompositeScriptItem parent)
        {
            items.Add(parent);

            foreach (IScriptItem item in parent.Children)
            {
                if (item is ICompositeScriptItem)
                {
                    GetScriptItems(items, item as ICompositeScriptItem);
                }
                else
                {
                    items.Add(item);
                }
            }
        }

        #endregion

        /// <summary>
        /// Matched against open workflow documents by key, and the source of the script projects
        /// walked for UI state.
        /// </summary>
        private LfSequentialWorkflowProxy root;
        /// <summary>
        /// Guards ShowEditor against re-entry while its modal editor is open.
        /// </summary>
        private bool scriptEditorIsOpen = false;
    }
}
