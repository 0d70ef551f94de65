using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Scripting.UI;
using Obnevio.Project;
using Obnevio.Project.Script;
using Obnevio.Project.Script.UI;
using Obnevio.Project.Script.ComponentModel.Dom;
using Obnevio.Workflow.Activities.Scripting.Design;
using Obnevio.Workflow.Activities.Scripting.Runtime;
using Obnevio.Workflow.BusinessProcess;

namespace Obnevio.Workflow.Activities.Scripting
{
    /// <summary>
    /// Implements IWFScriptRunner for the ScriptingActivity.
    /// </summary>
    public class ScriptRunner : IWFScriptRunner, IDisposable
    {
        /// <summary>
        /// The proxy holds the test parameters; the dialog edits them and GetParameterTestValues
        /// reads them to build the script context.
        /// </summary>
        private ScriptingActivityProxy proxy;
        /// <summary>
        /// Built by GetParameterTestValues and read back by NotifyScriptRan to collect token
        /// values; released in Dispose.
        /// </summary>
        private WorkflowActivity.Scripting.ScriptExecutionContext currentContext;
        /// <summary>
        /// Replaced on every GetParameterTestValues call, so each test run starts with an empty
        /// watch list.
        /// </summary>
        private WatchItemRun currentWatch;

        /// <summary>
        /// Internal constructor of the ScriptRunner class
        /// </summary>
        /// <param name="proxy">The ScriptingActivityProxy</param>
        internal ScriptRunner(ScriptingActivityProxy proxy)
        {
            this.proxy = proxy;
        }

        /// <summary>
        /// Specify what return type of script method the tester accepts. void or null indicates that there is no return type required.
        /// </summary>
        public System.Type ScriptMethodReturnType
        {
            // Null means the entry point returns nothing, which matches the void Execute methods
            // FilterType accepts.
            get { return null; }
        }

        /// <summary>
        /// Specify the script method parameters that the tester met. Return an empty array if the tester does not accept any parameters.
        /// </summary>
        public ScriptParameter[] ScriptMethodParameters
        {
            // The script receives its context only through the object array from
            // GetParameterTestValues, so no parameters are declared.
            get { return new ScriptParameter[] { }; }
        }

        /// <summary>
        /// Returns the script execution timeout of the test parameters.
        /// </summary>
        public TimeSpan Timeout
        {
            get { return proxy.Parameters.ScriptExecutionTimeout; }
        }

        /// <summary>
        /// Filter entry point based on document and script type context passed by the Script Platform designer.
        /// </summary>
        /// <param name="document">The Script Platform document where the method is defined.</param>
        /// <param name="scriptType">The script type of the document.</param>
        /// <returns>The ScriptEntryPoints that matches the filter.</returns>
        public ScriptEntryPoint[] FilterType(IScriptDocument document, IScriptType scriptType)
        {
            // A null proxy yields null rather than an empty array, so callers must handle both
            // results.
            List<ScriptEntryPoint> lret = new List<ScriptEntryPoint>();
            if (proxy == null)
                return null;

            // The cast assumes every script type also implements IScriptTypeReference; any other
            // type throws here.
            if (!((IScriptTypeReference)scriptType).IsClass)
                return null;

            IScriptMember[] members = scriptType.GetMembers();
            foreach (IScriptMember m in members)
            {
                // Only public, non-static, void methods named exactly "Execute" qualify. Overloads
                // each add their own entry point, so one class may appear more than once.
                if (m.IsMethod && !m.IsStatic && m.Name == "Execute")
                {
                    if (m.ReturnType == null || m.ReturnType.FullName == typeof(void).FullName)
                    {
                        if (m.AccessAttributes == AccessAttributes.Public)
                        {
                            // GetProject returns null when no enclosing project exists, and the
                            // Name access on the next line then throws.
                            IScriptProject project = GetProject(document);
                            // The entry point names "ExecuteScript" rather than the matched
                            // "Execute" member.
                            ScriptEntryPoint entry = new ScriptEntryPoint(((IScriptTypeReference)scriptType).FullName, "ExecuteScript", false, document.Path, ((IScriptItem)project).Name, ScriptMethodReturnType, ScriptMethodParameters);
                            lret.Add(entry);
                        }
                    }
                }
            }
            return lret.ToArray();
        }

        /// <summary>
        /// This method is called when script ran and user ended the script session.
        /// </summary>
        public void NotifyScriptRan()
        {
            // Without a prior GetParameterTestValues call there is no watch to reuse, so an empty
            // one is still sent to the tool window.
            var watch = currentWatch ?? new WatchItemRun();

            if(currentContext != null)
            {
                // The cast assumes the context was built with a DesignWorkflowApi, which
                // GetParameterTestValues guarantees.
                WorkflowTokenManager tokens = ((Design.DesignWorkflowApi)(object)currentContext.WorkflowApi).Tokens;
                if(tokens != null && tokens.TokenMap != null)
                {
                    // Every token value is added after the run, so the tool window also shows
                    // values the script did not change.
                    foreach(KeyValuePair<string, object> token in tokens.TokenMap.TokenValues)
                    {
                        watch.AddWatchItem(WatchItem.Create(token.Key, token.Value));
                    }
                }
            }

            // This runs even with no context, so the tool window is always refreshed after a
            // session.
            ScriptExtensions.AddToToolWindow(watch);
        }

        /// <summary>
        /// This method is called before script session created. 
        /// Use this method to prepare anything that the session requires.
        /// </summary>
        /// <returns>True if the testers want to proceed to create script session, false if the script session should not run.</returns>
        public bool BeforeScriptRuns()
        {
            try
            {
                using (ScriptParameterDialog dlg = new ScriptParameterDialog())
                {
                    Form mainWindow = ScriptManager.Instance.Form;
                    // Falls back to the active project form when the script manager has no window,
                    // so the dialog still gets an owner.
                    if (mainWindow == null) mainWindow = BaseProject.ActiveForm;

                    // The dialog edits a clone, so cancelling leaves the proxy's parameters
                    // untouched; only OK copies the edits back.
                    dlg.SetTestParametersToUI(proxy.Parameters.Clone());
                    dlg.SetProxy(proxy);
                    if (dlg.ShowDialogRtl(mainWindow) == DialogResult.OK)
                    {
                        dlg.UpdateTestParametersFromUI(proxy.Parameters);
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure, including while showing the dialog, is reported and then stops the
                // session by returning false.
                BaseProject.ShowErrorMessage(err);
            }
            return false;
        }

        /// <summary>
        /// This method is called when script needs to run and before the user is presented script UI.
        /// Use this function to pass proper parameters into signed script.
        /// </summary>
        /// <param name="entryPoint">The entry point that is about to be called.</param>
        /// <returns>The array of objects that will be passed into signed script.</returns>
        public object[] GetParameterTestValues(ScriptEntryPoint entryPoint)
        {
            currentWatch = new WatchItemRun();

            // This reads proxy before the null check below, so a null proxy throws here first.
            var parameters = proxy.Parameters;
            // The default version 1 is used when the root activity keeps no canvas metadata.
            var version = 1;

            if(proxy != null && proxy.RootActivity != null)
            {
                var root = proxy.RootActivity as ISupportCanvasMetadata;
                if(root != null)
                {
                    // A missing working document id gives -1.
                    parameters.WorkflowId = root.MetadataStore.GetMetadataItem<int>(CanvasMetadataItem.WorkingDocId, -1);
                    version = root.MetadataStore.GetMetadataItem<int>(CanvasMetadataItem.DocumentVersion, 1);
                }

                parameters.WorkflowName = ((IActivityProxyEx)proxy.RootActivity).DisplayName;
            }

            var assemblyName = string.Format("{0}, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null", proxy.RootActivity != null ? ((IActivityProxyEx)proxy.RootActivity).DisplayName : string.Empty);

            var obnevioApiService = new ObnevioApi(parameters.StartingEntry, parameters.BoundEntry, parameters.Profile);
            var designTimeTools = new DesignTimeTools(parameters, currentWatch);
            var designWorkflowApi = new DesignWorkflowApi(parameters, version, assemblyName);

            // The context is kept so NotifyScriptRan can read its tokens and Dispose can release
            // it. It is also passed to the script as its only argument.
            currentContext = new WorkflowActivity.Scripting.ScriptExecutionContext(obnevioApiService, designWorkflowApi, designTimeTools, proxy.SafeName);
            return new object[] { currentContext };
        }

        /// <summary>
        /// Gets the project of the given item.
        /// </summary>
        /// <param name="item">The Script Platform item.</param>
        static private IScriptProject GetProject(IScriptItem item)
        {
            // Climbs the parent chain until it reaches a project. The item itself is never tested,
            // so a project passed in directly is not returned.
            ICompositeScriptItem parent = item.Parent;
            while (parent != null)
            {
                if (parent is IScriptProject)
                {
                    return (IScriptProject)parent;
                }
                parent = ((IScriptItem)parent).Parent;
            }
            return null;
        }

        /// <summary>
        /// Frees all managed resources associated with this object.
        /// </summary>
        public void Dispose()
        {
            // Clearing the field makes a second Dispose call do nothing.
            if (currentContext != null) ((IDisposable)currentContext).Dispose();
            currentContext = null;
            GC.SuppressFinalize(this);
        }
    }
}
