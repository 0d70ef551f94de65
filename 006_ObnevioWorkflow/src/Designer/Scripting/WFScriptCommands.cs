/*
 * Customizes the script studio's command set for the workflow designer. It adds watch, token
 * picker and token registration views, leaves out the run commands, checks project references
 * against server scripting settings before each build, and adds references through a server-side
 * file dialog. Most entry-point, parameter and run hooks ask the ScriptRunner property and fall
 * back to the base behaviour when it is null. A script run moves through OnBeforeScriptRuns, then
 * RunScript, which hands PreExecute to the base run. PreExecute records the execution AppDomain
 * and arms executionTimer, whose callback can unload that domain, and RunScript's finally disarms
 * the timer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using System.CodeDom.Compiler;
using Obnevio.Project.Script;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script.ComponentModel.Dom;
using Obnevio.UI;
using System.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow;
using Obnevio.Workflow.Objects.Options;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.BusinessProcess;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.Conditions;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;
using Obnevio.Project;
using Obnevio.Project.TabbedUI;

namespace Obnevio.Workflow.Designer.Scripting
{
    /// <summary>
    /// WFScriptCommands extends ScriptStudioCommands with the ability to replace any of the commands that deal with Compilation and Script Execution
    /// </summary>
    public class WFScriptCommands : ScriptStudioCommands
    {
        /// <summary>
        /// Shared by PreExecute (arms it), HandleExecutionTimerTicked (its callback, on a
        /// thread-pool thread) and RunScript (disarms it in its finally).
        /// </summary>
        System.Threading.Timer executionTimer;

        /// <summary>
        /// Set by PreExecute for the run in progress. The timer callback unloads it and sets it to
        /// null if the user stops the script, so a later tick with no domain shows no prompt.
        /// </summary>
        AppDomain currentDomain;

        /// <summary>
        /// Instantiate a new WFScriptCommands.
        /// </summary>
        /// <param name="rightToLeft">For Arabic and Hebrew</param>
        public WFScriptCommands(RightToLeft rightToLeft)
            : base(rightToLeft)
        {
            // A due time of -1 creates the timer disarmed, so it never ticks before PreExecute
            // calls Change, and that call replaces the 30-second period as well.
            executionTimer = new System.Threading.Timer(HandleExecutionTimerTicked, null, -1, (int)TimeSpan.FromSeconds(30).TotalMilliseconds);
        }
        public override void ShowAboutDialog()
        {
            // The dialog shows details of the process entry assembly with the script editor's
            // About text, and is disposed once it closes.
            using (Obnevio.UI.About aboutDialog = new Obnevio.UI.About(System.Reflection.Assembly.GetEntryAssembly(), global::Obnevio.Workflow.Designer.Resources.ScriptEditor_About))
            {
                aboutDialog.ShowDialogRtl(DUIManager.Instance.Form);
            }
        }

        /// <summary>
        /// Left empty so that no "run selected" command is created.
        /// </summary>
        protected override void CreateRunSelected()
        {
        }

        /// <summary>
        /// The filter passed in is dropped and EntryPointCallback is used instead, so the class
        /// prompt lists entry points through this class's EntryPointTypeFilter and the workflow
        /// script runner.
        /// </summary>
        protected override Type PromptForClass(Type[] possibleReturnTypes, ScriptParameter[] possibleParameters, EntryPointTypeFilterCallback filter, out ScriptParameter[] implementedParameterOrder)
        {
            return base.PromptForClass(possibleReturnTypes, possibleParameters, EntryPointCallback, out implementedParameterOrder);
        }

        /// <summary>
        /// Adapts the EntryPointTypeFilter override to the callback shape that PromptForClass
        /// expects.
        /// </summary>
        private ScriptEntryPoint[] EntryPointCallback(IScriptDocument document, IScriptType type)
        {
            return EntryPointTypeFilter(document, type);
        }

        protected override CompilerResults Build(IScriptProject project)
        {
            // ValidateReferences only adds warnings to the error list, so the base build still
            // runs after unauthorized references are found.
            ValidateReferences(project);
            return base.Build(project);
        }

        /// <summary>
        /// Reads the scripting settings through a default WorkflowConnection, which is disposed
        /// before any project reference is checked. It then adds one warning for each reference
        /// that AssemblyIsAuthorized rejects.
        /// </summary>
        private void ValidateReferences(IScriptProject project)
        {
            bool allowLfso;
            bool allowNetFw;
            bool allowGAC;
            List<string> allowedAssemblyNames = new List<string>();
            // Stays null unless framework assemblies are allowed, and in that case null is what
            // AssemblyIsAuthorized receives.
            string[] keyTokens = null;
            using (WorkflowConnection wc = WorkflowConnection.CreateDefaultConnection())
            {
                ScriptingSettings scriptingSettings = wc.Settings.Scripting;
                var scriptOptions = scriptingSettings.Options;
                allowLfso = scriptOptions.AllowLfsoToBeReferenced;
                allowNetFw = scriptOptions.AllowDotNetFrameworkAssembliesToBeReferenced;
                allowGAC = scriptOptions.AllowGACAssembliesToBeReferenced;
                if (allowNetFw)
                    keyTokens = scriptOptions.ScriptingFrameworkKeyToken.Split(new char[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (ScriptReference customScriptReference in scriptingSettings.YieldAllCustomItems())
                {
                    // A disabled custom reference does not add its assembly name to the allowed
                    // list.
                    if (!customScriptReference.Enabled)
                        continue;
                    allowedAssemblyNames.Add(customScriptReference.AssemblyName);
                }
            }

            foreach (IScriptReference unauthorizedAssembly in
                from IScriptReference r in project.ReferencesFolder.References
                where !CommonWorkflowSR.Applications.AssemblyIsAuthorized(r.FullName, allowGAC, allowLfso, keyTokens, allowedAssemblyNames, true)
                select r)
            {
                // The severity is Warning, not Error, so an unauthorized reference does not by
                // itself block the build.
                ScriptManager.Instance.ErrorList.ReportError(Resources.CompileError, ScriptErrorSeverity.Warning, WER.FormatErrorMessage(WFErr.AccessIsDenied_UnauthorizedScriptingReference, unauthorizedAssembly.FullName));
            }
        }

        /// <summary>
        /// Show my help
        /// </summary>
        public override void ShowHelp()
        {
            try
            {
                // Any exception from the help provider is reduced to its message and shown in a
                // message box, not rethrown.
                LfHelpProvider.ShowHelp(DUIManager.Instance.Form, HelpNavigator.TableOfContents, "Script Editor", true, HelpEventSource.LaunchFromInsideApp, null);
            }
            catch (Exception e)
            {
                BaseProject.ShowErrorMessage(e.Message);
            }
        }

        #region View Menu

        protected override void CreateViewCommands()
        {
            // The base view commands are created first, so the three workflow windows follow them
            // in the View menu.
            base.CreateViewCommands();

            //add the workflow watch window
            CreateViewWatchWindow();

            // Add Token Picker Window
            CreateViewTokenPicker();

            //add the workflow token registration window
            CreateViewTokenRegistrationWindow();
        }

        protected override void ViewItemClicked(object sender, CommandClickedArgs args)
        {
            // The base handles its own command IDs first. The switch below only acts on the three
            // workflow window IDs and ignores any other ID.
            base.ViewItemClicked(sender, args);

            switch (args.Command.ID)
            {
                case "View.WatchWindow":
                    var watchWindow = ScriptExtensions.FindToolWindow<IScriptWatchWindow>();
                    // The menu item works as a toggle: a window that is active is closed, and
                    // otherwise it is activated.
                    if (ScriptManager.Instance.Form.IsActive(watchWindow))
                    {
                        ScriptManager.Instance.Form.CloseWindow(watchWindow);
                    }
                    else
                    {
                        ScriptManager.Instance.Form.Activate(watchWindow);
                    }
                    break;
                case "View.TokenPicker":
                    var tokenPickerWindow = ScriptExtensions.FindToolWindow<IScriptTokenPickerWindow>();
                    if (ScriptManager.Instance.Form.IsActive(tokenPickerWindow))
                    {
                        ScriptManager.Instance.Form.CloseWindow(tokenPickerWindow);
                    }
                    else
                    {
                        ScriptManager.Instance.Form.Activate(tokenPickerWindow);
                    }
                    break;
                case "View.TokenRegistrationWindow":
                    var tokenWindow = ScriptExtensions.FindToolWindow<IScriptTokensWindow>();
                    if (ScriptManager.Instance.Form.IsActive(tokenWindow))
                    {
                        ScriptManager.Instance.Form.CloseWindow(tokenWindow);
                    }
                    else
                    {
                        ScriptManager.Instance.Form.Activate(tokenWindow);
                    }
                    break;
            }
        }

        protected override void ViewItemUpdated(object source, CommandUpdateArgs e)
        {
            // Each of the three workflow windows is always enabled, and its checkmark follows
            // whether the window is active. The base update runs after this switch.
            switch (e.ID)
            {
                case "View.WatchWindow":
                    var watchWindow = ScriptExtensions.FindToolWindow<IScriptWatchWindow>();
                    e.Enabled = true;
                    e.Checked = ScriptManager.Instance.Form.IsActive(watchWindow);
                    break;
                case "View.TokenPicker":
                    var tokenPickerWindow = ScriptExtensions.FindToolWindow<IScriptTokenPickerWindow>();
                    e.Enabled = true;
                    e.Checked = ScriptManager.Instance.Form.IsActive(tokenPickerWindow);
                    break;
                case "View.TokenRegistrationWindow":
                    var tokensWindow = ScriptExtensions.FindToolWindow<IScriptTokensWindow>();
                    e.Enabled = true;
                    e.Checked = ScriptManager.Instance.Form.IsActive(tokensWindow);
                    break;
            }
            base.ViewItemUpdated(source, e);
        }

        #endregion

        #region Script Menu

        /// <summary>
        /// Left empty so that the Script menu has no run-script command.
        /// </summary>
        protected override void CreateRunScript()
        {
            // No run script in Business Processes
        }

        #endregion

        #region Help Menu

        protected override bool OnBeforeAddCommand(Command command)
        {
            // Only the About command's display name and description are replaced, and this happens
            // before the base adds it. Every command is still passed to the base check.
            if (command.ID == "Scripting.Help.About")
            {
                command.DisplayName = Resources.Command_About;
                command.Description = Resources.Command_About;
            }
            return base.OnBeforeAddCommand(command);
        }
        #endregion

        protected override void ShowReferencesDialogHelp()
        {
            LfHelpProvider.ShowHelp(DUIManager.Instance.Form, HelpNavigator.Topic, "Add References", false, HelpEventSource.DesignerBusinessProcess, null);
        }

        /// <summary>
        /// Lets the user pick a class library on the server (GAC shown) and registers it in the
        /// server scripting settings. A new assembly name is created; an existing one is replaced
        /// only if the user answers Yes. Once a reference is built, a single AssemblyName whose
        /// CodeBase is the server path is returned, even when the user declines the replacement.
        /// Cancelling the dialog, getting no reference, or any exception gives an empty array. Each
        /// of the three nested catches shows its error in a ShortErrorDialog owned by the
        /// references dialog.
        /// </summary>
        protected override IEnumerable<AssemblyName> ShowReferencesBrowser(Form dialog)
        {
            try
            {
                using (WorkflowConnection wc = WorkflowConnection.CreateDefaultConnection())
                {
                    try
                    {
                        using (OpenServerFileDialog ofd = new OpenServerFileDialog(wc))
                        {
                            ofd.ShowGAC = true;
                            ofd.FileFilter = CommonWorkflowSR.Files.ClassLibraryFileFilter;
                            if (ofd.ShowDialog(Obnevio.Project.Script.UI.ScriptManager.Instance.Form) == DialogResult.OK)
                            {
                                // The wait cursor covers the server calls and is restored in the
                                // finally block, even if they throw.
                                Cursor.Current = Cursors.WaitCursor;
                                try
                                {
                                    // A null result skips registration and falls through to the
                                    // empty array at the end.
                                    ScriptReference addedScriptReference = wc.Settings.Scripting.ConstructNewItem(ofd.SelectedFileItem);
                                    if (addedScriptReference != null)
                                    {
                                        addedScriptReference.Enabled = true;
                                        AssemblyName assemblyName = new AssemblyName(addedScriptReference.AssemblyName);
                                        assemblyName.CodeBase = addedScriptReference.ServerPath;

                                        bool assemblyAlreadyExists = false;
                                        ScriptReference replaceMeScriptReference = null;
                                        // Assembly names are compared as exact strings, and only
                                        // the first match is kept for replacement.
                                        foreach (var scriptReference in wc.Settings.Scripting.GetAllItems())
                                        {
                                            if (scriptReference.AssemblyName == addedScriptReference.AssemblyName)
                                            {
                                                assemblyAlreadyExists = true;
                                                replaceMeScriptReference = scriptReference;
                                                break;
                                            }
                                        }

                                        // Both values are set together in the loop, so the else
                                        // branch just means no match was found.
                                        if (assemblyAlreadyExists && replaceMeScriptReference != null)
                                        {
                                            string message = string.Format(Resources.ReplaceScriptReference, addedScriptReference.Name);
                                            // The default button is the second one (No), so
                                            // pressing Enter does not replace the existing
                                            // reference.
                                            var result = RtlMessageBox.Show(Project.Script.UI.ScriptManager.Instance.Form, message, Resources.ReplaceReferenceCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, 0);
                                            if (result == System.Windows.Forms.DialogResult.Yes)
                                            {
                                                // The found reference takes on the new assembly and
                                                // is then saved with Update. The newly built
                                                // reference is not created.
                                                replaceMeScriptReference.UpdateAssembly(addedScriptReference);
                                                replaceMeScriptReference.Update();
                                            }
                                        }
                                        else if (!assemblyAlreadyExists)
                                        {
                                            addedScriptReference.Create();
                                        }
                                        return new AssemblyName[] { assemblyName };
                                    }
                                }
                                catch (Exception exception)
                                {
                                    ShortErrorDialog.ShowDialog(exception, dialog);
                                }
                                finally
                                {
                                    Cursor.Current = Cursors.Default;
                                }
                            }
                        }
                    }
                    catch (Exception dialogException)
                    {
                        ShortErrorDialog.ShowDialog(dialogException, dialog);
                    }
                }
            }
            catch (Exception exc)
            {
                ShortErrorDialog.ShowDialog(exc, dialog);
            }

            return new AssemblyName[0];
        }

        protected override void ShowOptionsDialog()
        {
            // The handler lets the dialog load only the text editor options page and the workflow
            // script options page, and cancels every other options type.
            OptionsDialog.LoadOptionsType += delegate(object sender, CancelEventArgs e)
            {
                Type t = sender as Type;
                if (t == typeof(Project.Script.UI.Options.TextEditorOptions) || t == typeof(WFScriptOptions))
                    e.Cancel = false;
                else
                    e.Cancel = true;
            };

            List<Type> types = new List<Type>();
            types.Add(typeof(WFScriptOptions));
            types.Add(typeof(Project.Script.UI.Options.TextEditorOptions));
            // The dialog offers the same two pages and opens on WFScriptOptions first.
            OptionsDialog.ShowOptionsDialogWithPages(Project.Script.UI.ScriptManager.Instance.Form, null, types.ToArray(), typeof(WFScriptOptions));
        }

        protected override bool OnBeforeScriptRuns(IScriptProject project, IScriptDocument document, ScriptEntryPoint selectedPoint, CompilerResults result)
        {
            var scriptRunner = ScriptRunner;
            // The run is blocked when no script runner exists, or when the runner's own
            // BeforeScriptRuns check returns false.
            return scriptRunner != null && scriptRunner.BeforeScriptRuns();
        }

        protected override void RunScript(IScriptDocument document, Type returnType, ScriptParameter[] parameters)
        {
            try
            {
                // PreExecute is passed as the base run's callback, which takes the execution
                // AppDomain and user data (null here). This is how the timeout watchdog gets
                // armed.
                base.RunScript(document, returnType, parameters, PreExecute, null);
            }
            finally
            {
                try
                {
                    // The timer is disarmed in the finally block even when the run throws, so no
                    // timeout prompt appears after the script ends. A failure here is only logged,
                    // so NotifyScriptRan below still runs.
                    executionTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.DiagnosticException(ex);
                }
                var scriptRunner = ScriptRunner;
                if (scriptRunner != null)
                {
                    scriptRunner.NotifyScriptRan();
                }
            }
        }

        /// <summary>
        /// A 0/1 flag that stops a second timeout prompt from opening while one is still showing.
        /// </summary>
        int inTimeoutPrompt;
        /// <summary>
        /// Copied from the runner in PreExecute, and shown in the prompt in whole seconds.
        /// </summary>
        TimeSpan timeout;
        /// <summary>
        /// Runs on a timer thread. The period equals the timeout, so while the script keeps running
        /// the user is asked again every period. Answering No closes the script form's owned forms
        /// and then unloads currentDomain. If closing them throws, the error is logged and the
        /// domain is not unloaded.
        /// </summary>
        private void HandleExecutionTimerTicked(object sender)
        {
            //Make sure we don't enter a multithreaded situation.
            if (System.Threading.Interlocked.Exchange(ref inTimeoutPrompt, 1) != 0)
                return;

            try
            {
                if (currentDomain != null)
                {
                    string message = WER.FormatErrorMessage(WFErr.DesignerScriptExecuteTimeout, (int)timeout.TotalSeconds);
                    // The owner is null because this runs on a timer thread, not the UI thread.
                    var result = RtlMessageBox.Show(null, message, Resources.ScriptTakingAWhile, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
                    if (result == System.Windows.Forms.DialogResult.No)
                    {
                        try
                        {
                            if (Project.Script.UI.ScriptManager.Instance.Form != null && Project.Script.UI.ScriptManager.Instance.Form.OwnedForms != null)
                            {
                                foreach (Form form in Project.Script.UI.ScriptManager.Instance.Form.OwnedForms)
                                {
                                    // Owned forms belong to the UI thread, so a close from this
                                    // timer thread is marshalled through Invoke.
                                    if (form.InvokeRequired)
                                        form.Invoke(new Action(form.Close));
                                    else
                                        form.Close();
                                }
                            }
                        }
                        catch (System.Exception exc)
                        {
                            ExceptionHandler.DiagnosticException(exc);
                            return;
                        }
                        // Ends the running script by unloading its domain. ShowExecutionResult
                        // drops a CannotUnloadAppDomainException result, so that exception does
                        // not show as an error.
                        AppDomain.Unload(currentDomain);
                        currentDomain = null;
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.DiagnosticException(exc);
            }
            finally
            {
                // Returns the flag from 1 to 0, which allows the next tick to prompt again.
                Interlocked.Decrement(ref inTimeoutPrompt);
            }
        }

        /// <summary>
        /// Does nothing without a runner, so the domain is not recorded and the timer stays
        /// disarmed. A zero timeout turns the watchdog off. For example, a 45-second timeout sets
        /// the due time and period to 45000 ms: the first prompt comes after 45 s, and if the user
        /// answers Yes, another comes 45 s later.
        /// </summary>
        private void PreExecute(AppDomain executionDomain, object userData)
        {
            var scriptRunner = ScriptRunner;
            if (scriptRunner == null)
                return;

            currentDomain = executionDomain;
            timeout = scriptRunner.Timeout;
            if (timeout != TimeSpan.Zero)
                executionTimer.Change((int)timeout.TotalMilliseconds, (int)timeout.TotalMilliseconds);
            else
                executionTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

            /// <summary>
            /// Both out values are null when there is no script runner. Otherwise the runner
            /// supplies the method signature that entry points must match.
            /// </summary>
            protected override void GetParametersForEntryPointFiltering(IScriptDocument document, out Type returnType, out ScriptParameter[] parameters)
            {
                returnType = null;
                parameters = null;
                var scriptRunner = ScriptRunner;
                if (scriptRunner != null)
                {
                    returnType = scriptRunner.ScriptMethodReturnType;
                    parameters = scriptRunner.ScriptMethodParameters;
                }
            }

            /// <summary>
            /// The runner supplies test argument values when it exists, and otherwise the base
            /// defaults are used.
            /// </summary>
            protected override object[] GetParameterTestValues(ScriptEntryPoint entryPoint)
            {
                var scriptRunner = ScriptRunner;
                if (scriptRunner != null)
                {
                    return scriptRunner.GetParameterTestValues(entryPoint);
                }
                return base.GetParameterTestValues(entryPoint);
            }

            /// <summary>
            /// The runner decides which entry points a script type exposes, and the base filter
            /// applies only when there is no runner.
            /// </summary>
            protected override ScriptEntryPoint[] EntryPointTypeFilter(IScriptDocument document, IScriptType scriptType)
            {
                var scriptRunner = ScriptRunner;
                if (scriptRunner != null)
                {
                    return scriptRunner.FilterType(document, scriptType);
                }
                return base.EntryPointTypeFilter(document, scriptType);
            }

            /// <summary>
            /// Left empty, so results from a run of several entry points are not displayed.
            /// </summary>
            protected override void ShowExecutionResults(IScriptProject[] projects, ScriptEntryPoint[] entryPoints, object[][] parameterValues, object[] executionResults, Exception[] exceptions)
            {
            }

            protected override void ShowExecutionResult(IScriptProject project, ScriptEntryPoint entryPoint, object[] parameterValues, object executionResult, Exception exception)
            {
                // A run may return an Exception as its value instead of throwing one, and that
                // case is treated as a failure. A CannotUnloadAppDomainException, which the
                // timeout unload can produce, is dropped and treated as no error.
                if (exception == null && executionResult is Exception)
                {
                    exception = (Exception)executionResult;
                    if (exception is CannotUnloadAppDomainException)
                        exception = null;
                }

                // Only failures are shown. A successful result value is never displayed.
                if (exception != null)
                {
                    using (ShortErrorDialog errorDialog = new ShortErrorDialog())
                    {
                        errorDialog.Error = exception;
                        errorDialog.ShowDialogRtl(Project.Script.UI.ScriptManager.Instance.Form);
                    }
                }
            }

            /// <summary>
            /// Gets the current Workflow Script Runner.
            /// </summary>
            /// <value>
            /// The current Workflow Script Runner.
            /// </value>
            public IWFScriptRunner ScriptRunner
            {
                get
                {
                    // Null whenever there is no current initializer, and every caller in this
                    // class checks for null before use.
                    return WFScriptInitializer.CurrentInitializer != null ? WFScriptInitializer.CurrentInitializer.ScriptRunner : null;
                }
            }
        } // class WFScriptCommands
    } // namespace
