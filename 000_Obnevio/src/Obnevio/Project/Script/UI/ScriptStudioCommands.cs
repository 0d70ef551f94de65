/*
 * Registers the script studio's commands with BaseProject.CommandManager, each with a click
 * handler and an optional update handler that enables or checks it from the current selection, and
 * removes them again on Dispose. The handlers read what they act on from ScriptManager.Instance:
 * the form, document manager, explorer, error list, find window and project manager. A test run
 * saves and builds the project and loads the built assembly here only to list its public classes.
 * It then lets the user pick an entry point and calls it through a ScriptInvoker created in a new
 * AppDomain, which is unloaded afterwards. ReflectedScriptType and ReflectedScriptMember present
 * compiled types to the entry-point filter.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obnevio.ComponentModel;
using Obnevio.Project.Script.ComponentModel.Dom;
using Obnevio.Project.Script.Runtime;
using Obnevio.UI;

namespace Obnevio.Project.Script.UI
{
    /// <summary>The entry points a type of a document offers.</summary>
    public delegate ScriptEntryPoint[] EntryPointTypeFilterCallback(IScriptDocument document, IScriptType type);

    /// <summary>Called with the domain a test run's script runs in, before it runs.</summary>
    public delegate void PreExecuteCallback(AppDomain executionDomain, object userData);

    /// <summary>The commands of a script studio; disposing takes them out of the application's commands.</summary>
    public interface IScriptCommands : IDisposable
    {
    }

    /// <summary>
    /// The script studio's commands (file, edit, view, script, help): saving and making documents, references, building a
    /// project, test runs of a document's entry point in a domain of their own, the options, help and about.
    /// </summary>
    public class ScriptStudioCommands : IScriptCommands
    {
        /// <summary>
        /// Only the commands this instance registered; Dispose removes exactly these and leaves
        /// alone any command of the same ID registered elsewhere.
        /// </summary>
        private readonly List<Command> commands = new List<Command>();
        /// <summary>
        /// The assembly of the latest run's build, which PromptForClass reflects over; the call
        /// itself runs in another domain.
        /// </summary>
        private Assembly lastBuild;
        /// <summary>
        /// Set by PromptForClass and read by RunScript right after it returns.
        /// </summary>
        private ScriptEntryPoint chosenEntryPoint;

        public ScriptStudioCommands(RightToLeft rightToLeft)
        {
            this.RightToLeft = rightToLeft;
            // New and Import are enabled only while a folder, or a document inside one, is
            // selected.
            this.Add("Scripting.File.NewDocument", "&New Script", (s, e) => this.NewDocument(null), this.UpdateHasFolder);
            this.Add("Scripting.File.Import", "&Import Script...", (s, e) => this.ImportDocument(), this.UpdateHasFolder);
            // Save needs a document open in an editor; unlike CurrentDocument, an explorer
            // selection doesn't count here.
            this.Add("Scripting.File.Save", "&Save", (s, e) => Documents.Save(Documents.CurrentDocument), (s, e) => e.Enabled = Documents.CurrentDocument != null);
            this.Add("Scripting.File.SaveAll", "Save A&ll", (s, e) => this.SaveAll(), null);
            this.Add("Scripting.File.Close", "&Close", (s, e) => ScriptManager.Instance.Form.Close(), null);
            this.Add("Scripting.Project.References", "&References...", (s, e) => this.ShowReferencesDialog(), (s, e) => e.Enabled = this.CurrentProject != null);
            this.Add("Scripting.Edit.Find", "&Find...", (s, e) => ScriptManager.Instance.FindReplace.ShowFind(), null);
            // The update handler keeps this disabled unless a document is selected, so the cast
            // holds when the command is clicked.
            this.Add("Scripting.Edit.ViewCode", "View &Code", (s, e) => Documents.Open((IScriptDocument)ScriptManager.Instance.SelectedItem), (s, e) => e.Enabled = ScriptManager.Instance.SelectedItem is IScriptDocument);
            this.Add("Scripting.Edit.Enabled", "E&nabled", this.ToggleEnabled, this.UpdateEnabled);
            this.Add("Scripting.Edit.Rename", "Rena&me", (s, e) => ScriptManager.Instance.ProjectExplorer.BeginRename(), this.UpdateCanChange);
            this.Add("Scripting.Edit.Delete", "&Delete", (s, e) => this.DeleteSelected(), this.UpdateCanChange);
            this.CreateViewCommands();
            this.Add("Scripting.Script.Build", "&Build", (s, e) => this.BuildCurrent(), (s, e) => e.Enabled = this.CurrentProject != null);
            this.Add("Scripting.Script.Test", "&Test", (s, e) => this.Test(), (s, e) => e.Enabled = this.CurrentDocument != null);
            this.CreateRunScript();
            this.CreateRunSelected();
            this.Add("Scripting.Tools.Options", "&Options...", (s, e) => this.ShowOptionsDialog(), null);
            this.Add("Scripting.Help.Help", "&Help", (s, e) => this.ShowHelp(), null);
            this.Add("Scripting.Help.About", "&About", (s, e) => this.ShowAboutDialog(), null);
        }

        protected RightToLeft RightToLeft { get; private set; }

        private static IScriptDocumentManager Documents
        {
            get { return ScriptManager.Instance.DocumentManager; }
        }

        /// <summary>The document being edited, else the one selected in the explorer.</summary>
        protected IScriptDocument CurrentDocument
        {
            // Example: with no editor open and a document selected in the explorer, that document
            // is current; with a folder selected there is none.
            get { return Documents.CurrentDocument ?? ScriptManager.Instance.SelectedItem as IScriptDocument; }
        }

        /// <summary>The project of the current document or of the selected item.</summary>
        protected IScriptProject CurrentProject
        {
            // The current document wins over the selection, so with an editor open its project is
            // used even while the explorer shows an item of another project.
            get { return GetProject((IScriptItem)this.CurrentDocument ?? ScriptManager.Instance.SelectedItem); }
        }

        public void Dispose()
        {
            // Removing only the tracked commands leaves other studios' commands registered.
            foreach (Command command in this.commands)
                BaseProject.CommandManager.Remove(command);
            this.commands.Clear();
        }

        public virtual void ShowAboutDialog()
        {
            using (About about = new About(Assembly.GetEntryAssembly(), null))
                about.ShowDialogRtl(ScriptManager.Instance.Form);
        }

        public virtual void ShowHelp()
        {
            LfHelpProvider.ShowHelp(ScriptManager.Instance.Form, HelpNavigator.TableOfContents, "Script Editor", true, HelpEventSource.LaunchFromInsideApp);
        }

        /// <summary>Adds the command unless OnBeforeAddCommand refuses it.</summary>
        protected Command Add(string id, string text, CommandClickHandler clicked, CommandUpdateHandler update)
        {
            // The description drops the access-key marks: "Save A&ll" becomes "Save All".
            Command command = new Command { ID = id, DisplayName = text, Description = text.Replace("&", string.Empty) };
            command.Clicked += clicked;
            if (update != null)
                command.Update += update;
            // When OnBeforeAddCommand refuses, the command is still returned but is neither
            // registered nor tracked, so Dispose doesn't remove the command already registered
            // under that ID.
            if (this.OnBeforeAddCommand(command))
            {
                BaseProject.CommandManager.Add(command);
                this.commands.Add(command);
            }
            return command;
        }

        protected virtual bool OnBeforeAddCommand(Command command)
        {
            // By default an ID that is already registered is refused, so the first registration of
            // an ID wins.
            return BaseProject.CommandManager[command.ID] == null;
        }

        protected virtual void CreateViewCommands()
        {
            this.AddView("Scripting.View.ProjectExplorer", "Project &Explorer");
            this.AddView("Scripting.View.ErrorList", "Error &List");
            this.AddView("Scripting.View.FindResults", "Find &Results");
        }

        /// <summary>
        /// GetViewWindow doesn't know this ID or the two below, so the default click and update
        /// handlers do nothing for them unless a derived class overrides those handlers.
        /// </summary>
        protected void CreateViewWatchWindow()
        {
            this.AddView("View.WatchWindow", "&Watch");
        }

        protected void CreateViewTokenPicker()
        {
            this.AddView("View.TokenPicker", "Token &Picker");
        }

        protected void CreateViewTokenRegistrationWindow()
        {
            this.AddView("View.TokenRegistrationWindow", "T&okens");
        }

        private void AddView(string id, string text)
        {
            this.Add(id, text, this.ViewItemClicked, this.ViewItemUpdated);
        }

        /// <summary>Shows the window of a view command, or closes it when it is the active one.</summary>
        protected virtual void ViewItemClicked(object sender, CommandClickedArgs args)
        {
            // An ID without a window leaves the click with no effect.
            IBackendItem window = this.GetViewWindow(args.ID);
            if (window == null)
                return;
            // The command toggles: for the active window it closes it, for any other it activates
            // it.
            if (ScriptManager.Instance.Form.IsActive(window))
                ScriptManager.Instance.Form.CloseWindow(window);
            else
                ScriptManager.Instance.Form.Activate(window);
        }

        protected virtual void ViewItemUpdated(object source, CommandUpdateArgs e)
        {
            IBackendItem window = this.GetViewWindow(e.ID);
            if (window != null)
            {
                // Known windows are enabled and checked while active; other IDs keep the state the
                // update args arrived with.
                e.Enabled = true;
                e.Checked = ScriptManager.Instance.Form.IsActive(window);
            }
        }

        private IBackendItem GetViewWindow(string id)
        {
            ScriptManager scripts = ScriptManager.Instance;
            switch (id)
            {
                case "Scripting.View.ProjectExplorer": return (IBackendItem)scripts.ProjectExplorer;
                case "Scripting.View.ErrorList": return scripts.ErrorList;
                case "Scripting.View.FindResults": return scripts.FindReplace.ResultsControl;
                default: return null;
            }
        }

        /// <summary>Runs the current document's entry point without a test runner's values.</summary>
        protected virtual void CreateRunScript()
        {
            // No return type and no parameters, so PromptForClass offers every entry point
            // EntryPointTypeFilter returns.
            this.Add("Scripting.Script.Run", "&Run", (s, e) => this.RunScript(this.CurrentDocument, null, new ScriptParameter[0]), (s, e) => e.Enabled = this.CurrentDocument != null);
        }

        /// <summary>Runs the entry point chosen among those of all the project's documents.</summary>
        protected virtual void CreateRunSelected()
        {
            // Makes the same call as the Run command, so both offer the same entry points.
            this.Add("Scripting.Script.RunSelected", "Run &Selected...", (s, e) => this.RunScript(this.CurrentDocument, null, new ScriptParameter[0]), (s, e) => e.Enabled = this.CurrentDocument != null);
        }

        private void Test()
        {
            IScriptDocument document = this.CurrentDocument;
            Type returnType;
            ScriptParameter[] parameters;
            // The out values describe the entry points that fit; a derived class that sets
            // parameters to null gets an empty array below.
            this.GetParametersForEntryPointFiltering(document, out returnType, out parameters);
            this.RunScript(document, returnType, parameters ?? new ScriptParameter[0]);
        }

        protected virtual void GetParametersForEntryPointFiltering(IScriptDocument document, out Type returnType, out ScriptParameter[] parameters)
        {
            returnType = null;
            parameters = new ScriptParameter[0];
        }

        /// <summary>Saves the open documents, builds the project and reports its messages in the error list.</summary>
        protected virtual CompilerResults Build(IScriptProject project)
        {
            // Saving first writes the open editors' text, so the build uses it.
            this.SaveAll();
            IScriptErrorList errors = ScriptManager.Instance.ErrorList;
            // Only messages under the build source are cleared; others stay in the list.
            errors.Clear(Obnevio.Workflow.Resources.ScriptEditor_ErrorSource_Build);
            CompilerResults results = ScriptCompiler.Compile(project);
            // A null result reports nothing.
            if (results != null)
                errors.ReportErrors(project, results);
            return results;
        }

        private void BuildCurrent()
        {
            CompilerResults results = this.Build(this.CurrentProject);
            // The error list comes forward only when the build has errors.
            if (results != null && results.Errors.HasErrors)
                ScriptManager.Instance.Form.Activate(ScriptManager.Instance.ErrorList);
        }

        protected virtual void RunScript(IScriptDocument document, Type returnType, ScriptParameter[] parameters)
        {
            this.RunScript(document, returnType, parameters, null, null);
        }

        /// <summary>
        /// Builds the document's project, has the user choose the entry point (PromptForClass), asks OnBeforeScriptRuns, and
        /// calls the entry point in a domain of its own with GetParameterTestValues; the result goes to ShowExecutionResult.
        /// </summary>
        protected void RunScript(IScriptDocument document, Type returnType, ScriptParameter[] parameters, PreExecuteCallback preExecute, object userData)
        {
            IScriptProject project = GetProject(document);
            CompilerResults result = this.Build(project);
            // A failed build stops the run before anything is loaded; its messages are already in
            // the error list.
            if (result == null || result.Errors.HasErrors)
                return;
            // Loading from bytes leaves the file at PathToAssembly unlocked, so the next build can
            // overwrite it; this copy is used only to list types.
            this.lastBuild = Assembly.Load(File.ReadAllBytes(result.PathToAssembly));
            // Cleared so that a cancelled or empty prompt can't reuse the entry point of an
            // earlier run.
            this.chosenEntryPoint = null;
            ScriptParameter[] order;
            // A null returnType is passed as an empty array of possible return types.
            Type type = this.PromptForClass(returnType == null ? new Type[0] : new[] { returnType }, parameters, this.EntryPointTypeFilter, out order);
            ScriptEntryPoint entryPoint = this.chosenEntryPoint;
            // The run stops when no entry point was chosen or when a derived OnBeforeScriptRuns
            // refuses.
            if (type == null || entryPoint == null || !this.OnBeforeScriptRuns(project, document, entryPoint, result))
                return;
            object[] values = this.GetParameterTestValues(entryPoint);
            object value = null;
            Exception exception = null;
            // The new domain takes this domain's setup, so it probes the same base directory and
            // configuration.
            AppDomain domain = AppDomain.CreateDomain("Script test", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                if (preExecute != null)
                    preExecute(domain, userData);
                // ScriptInvoker is a MarshalByRefObject, so this returns a proxy and Invoke runs
                // inside the new domain, where the script's assembly is loaded; the arguments and
                // the return value cross the boundary, so they must be serializable or
                // MarshalByRefObject, and any failure to marshal them ends up in exception.
                ScriptInvoker invoker = (ScriptInvoker)domain.CreateInstanceAndUnwrap(typeof(ScriptInvoker).Assembly.FullName, typeof(ScriptInvoker).FullName);
                value = invoker.Invoke(result.PathToAssembly, entryPoint.TypeName, entryPoint.MethodName, entryPoint.IsStatic, values);
            }
            catch (Exception error)
            {
                exception = error;
            }
            finally
            {
                try
                {
                    // Unloading frees the domain together with the script's assembly; a domain
                    // that can't be unloaded stays, and the result is still shown.
                    AppDomain.Unload(domain);
                }
                catch (CannotUnloadAppDomainException)
                {
                }
            }
            this.ShowExecutionResult(project, entryPoint, values, value, exception);
        }

        /// <summary>
        /// The class whose entry point runs: the entry points the filter finds in the public classes of the last build; one is
        /// taken as it is, among several the user chooses. Null (after a message) when there is none.
        /// </summary>
        protected virtual Type PromptForClass(Type[] possibleReturnTypes, ScriptParameter[] possibleParameters, EntryPointTypeFilterCallback filter, out ScriptParameter[] implementedParameterOrder)
        {
            // Set first because an out parameter must be assigned on every return, including the
            // null ones.
            implementedParameterOrder = possibleParameters;
            IScriptDocument document = this.CurrentDocument;
            List<KeyValuePair<Type, ScriptEntryPoint>> found = new List<KeyValuePair<Type, ScriptEntryPoint>>();
            // Only the public classes of the last build are searched, each wrapped so the filter
            // sees the studio's code model; a null from the filter counts as no entry points.
            foreach (Type type in this.lastBuild.GetExportedTypes().Where(t => t.IsClass))
                foreach (ScriptEntryPoint entryPoint in filter(document, new ReflectedScriptType(type)) ?? new ScriptEntryPoint[0])
                    found.Add(new KeyValuePair<Type, ScriptEntryPoint>(type, entryPoint));
            if (found.Count == 0)
            {
                RtlMessageBox.Show(ScriptManager.Instance.Form, "The scripts have no entry point to run.", ScriptManager.Instance.Form.Text, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, 0);
                return null;
            }
            // A single entry point is taken without asking.
            int chosen = 0;
            if (found.Count > 1)
            {
                using (Obnevio.Workflow.ComponentModel.AttachedProperties.PropertyManagerDialog dialog = new Obnevio.Workflow.ComponentModel.AttachedProperties.PropertyManagerDialog(found.Select(pair => pair.Value.TypeName + "." + pair.Value.MethodName).ToList()))
                {
                    dialog.Text = "Run";
                    if (dialog.ShowDialogRtl(ScriptManager.Instance.Form) != DialogResult.OK || dialog.SelectedItem == null)
                        return null;
                    // The dialog returns the "Type.Method" text, so the choice is found by
                    // rebuilding that text for each entry; for example, with A.Run and B.Main
                    // listed, picking "B.Main" gives index 1.
                    chosen = found.FindIndex(pair => pair.Value.TypeName + "." + pair.Value.MethodName == (string)dialog.SelectedItem);
                }
            }
            this.chosenEntryPoint = found[chosen].Value;
            // The out order becomes the chosen entry point's parameters, replacing the requested
            // ones.
            implementedParameterOrder = this.chosenEntryPoint.Parameters;
            return found[chosen].Key;
        }

        /// <summary>The public methods of the type that take no parameters.</summary>
        protected virtual ScriptEntryPoint[] EntryPointTypeFilter(IScriptDocument document, IScriptType scriptType)
        {
            // The cast holds for ReflectedScriptType, which implements both interfaces, just as
            // the member cast holds for ReflectedScriptMember.
            IScriptTypeReference type = (IScriptTypeReference)scriptType;
            // Example: a class with public static void Main(), public int Add(int a) and private
            // void Setup() yields only Main; instance methods pass as well, and ScriptInvoker then
            // creates the class with Activator.CreateInstance.
            return scriptType.GetMembers().Where(member => member.IsMethod && member.AccessAttributes == AccessAttributes.Public && ((ReflectedScriptMember)member).ParameterCount == 0)
                .Select(member => new ScriptEntryPoint(type.FullName, member.Name, member.IsStatic, document.Path, GetProject(document).Name, null, new ScriptParameter[0])).ToArray();
        }

        protected virtual bool OnBeforeScriptRuns(IScriptProject project, IScriptDocument document, ScriptEntryPoint selectedPoint, CompilerResults result)
        {
            return true;
        }

        protected virtual object[] GetParameterTestValues(ScriptEntryPoint entryPoint)
        {
            // An empty array suits the parameterless methods the default filter returns.
            return new object[0];
        }

        protected virtual void ShowExecutionResults(IScriptProject[] projects, ScriptEntryPoint[] entryPoints, object[][] parameterValues, object[] executionResults, Exception[] exceptions)
        {
            // The arrays run in parallel by index, and projects.Length sets the count, so each
            // other array needs at least as many entries.
            for (int i = 0; i < projects.Length; i++)
                this.ShowExecutionResult(projects[i], entryPoints[i], parameterValues[i], executionResults[i], exceptions[i]);
        }

        /// <summary>An exception goes to the error list; a value is shown.</summary>
        protected virtual void ShowExecutionResult(IScriptProject project, ScriptEntryPoint entryPoint, object[] parameterValues, object executionResult, Exception exception)
        {
            // An exception is reported with the entry point's type name; a null result, including
            // that of a void method, shows nothing; any other value is shown with Convert.ToString
            // under the method name.
            if (exception != null)
                ScriptManager.Instance.ErrorList.ReportError(entryPoint.TypeName, ScriptErrorSeverity.Error, exception.Message);
            else if (executionResult != null)
                RtlMessageBox.Show(ScriptManager.Instance.Form, Convert.ToString(executionResult), entryPoint.MethodName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, 0);
        }

        protected virtual void ShowOptionsDialog()
        {
            OptionsDialog.ShowOptionsDialogWithPages(ScriptManager.Instance.Form, null, new[] { typeof(Options.ScriptOptions), typeof(Options.TextEditorOptions) }, typeof(Options.ScriptOptions));
        }

        protected virtual void ShowReferencesDialogHelp()
        {
            LfHelpProvider.ShowHelp(ScriptManager.Instance.Form, HelpNavigator.Topic, "Add References", false, HelpEventSource.HelpButton, null);
        }

        /// <summary>Assemblies the user picks from files.</summary>
        protected virtual IEnumerable<AssemblyName> ShowReferencesBrowser(Form dialog)
        {
            // Cancelling returns no names; AssemblyName.GetAssemblyName reads each file's identity
            // without loading it and throws for a file that isn't an assembly.
            using (OpenFileDialog files = new OpenFileDialog { Multiselect = true, Filter = "Class libraries (*.dll)|*.dll" })
            {
                if (files.ShowDialog(dialog) != DialogResult.OK)
                    return new AssemblyName[0];
                return files.FileNames.Select(AssemblyName.GetAssemblyName).ToArray();
            }
        }

        private void ShowReferencesDialog()
        {
            IScriptProject project = this.CurrentProject;
            // The update handler disables this command without a current project, so project is
            // set when it is reached from the menu.
            using (ScriptReferencesDialog dialog = new ScriptReferencesDialog(project, ScriptManager.Instance.ScriptEditor.ResolveAvailableReferences(), this.ShowReferencesBrowser, this.ShowReferencesDialogHelp))
                dialog.ShowDialogRtl(ScriptManager.Instance.Form);
        }

        private void SaveAll()
        {
            // Only documents open in editors are saved.
            foreach (IScriptDocument document in Documents.OpenDocuments)
                Documents.Save(document);
        }

        private void UpdateHasFolder(object source, CommandUpdateArgs e)
        {
            e.Enabled = this.SelectedFolder != null;
        }

        private ICompositeScriptItem SelectedFolder
        {
            get
            {
                IScriptItem item = ScriptManager.Instance.SelectedItem;
                // A selected folder is used as it is and a selected document gives its parent; a
                // project or any other item gives null, which disables New and Import.
                return item is IScriptFolder ? (ICompositeScriptItem)item : item is IScriptDocument ? item.Parent : null;
            }
        }

        /// <summary>A new script in the selected folder, of the kind of the project's scripts.</summary>
        private IScriptDocument NewDocument(string sourceFile)
        {
            ICompositeScriptItem folder = this.SelectedFolder;
            // The project's first document serves as the model: its type makes the template and
            // its name the default name.
            IScriptDocument model = ScriptCompiler.GetDocuments(GetProject(folder)).FirstOrDefault();
            // Nothing is made without a folder, or when the project has no document to take the
            // kind from.
            if (folder == null || model == null)
                return null;
            ScriptTemplate template = new ScriptTemplate(model.GetType());
            ScriptStudioDocumentManager documents = (ScriptStudioDocumentManager)Documents;
            // An imported file goes to Import; only new scripts get a generated name.
            if (sourceFile != null)
                return documents.Import(folder, template, sourceFile);
            // The model's base name is made unique against the siblings' base names, ignoring
            // case, and the model's extension is put back; so with model "Script.cs", a sibling
            // named "script.vb" already counts as taking "Script".
            string name = Path.GetFileNameWithoutExtension(model.Name).Uniquify(folder.Children.Select(item => Path.GetFileNameWithoutExtension(item.Name)), false, false, true, StringComparison.OrdinalIgnoreCase) + Path.GetExtension(model.Name);
            return documents.CreateDocument(folder, template, name, null);
        }

        private void ImportDocument()
        {
            using (OpenFileDialog file = new OpenFileDialog())
            {
                // Only a file the user confirms is imported.
                if (file.ShowDialog(ScriptManager.Instance.Form) == DialogResult.OK)
                    this.NewDocument(file.FileName);
            }
        }

        private void UpdateCanChange(object source, CommandUpdateArgs e)
        {
            IScriptItem item = ScriptManager.Instance.SelectedItem;
            // Documents can always be renamed or deleted, but folders only when their parent is a
            // folder, so a folder directly under a project can't.
            e.Enabled = item is IScriptDocument || (item is IScriptFolder && item.Parent is IScriptFolder);
        }

        private void DeleteSelected()
        {
            IScriptItem item = ScriptManager.Instance.SelectedItem;
            // Open documents of the item, or of anything under it, are closed before it is
            // removed; ToList takes a snapshot so that closing doesn't change the collection being
            // walked.
            foreach (IScriptDocument document in Documents.OpenDocuments.Where(document => document == item || IsUnder(document, item)).ToList())
                Documents.Close(document);
            ((IScriptProcessor)ScriptManager.Instance.ProjectManager).RemoveItem(item);
        }

        private void ToggleEnabled(object sender, CommandClickedArgs args)
        {
            IScriptItem item = ScriptManager.Instance.SelectedItem;
            if (ScriptManager.Instance.UIProcessor.IsEnabled(item))
                ScriptManager.Instance.UIProcessor.DisableItem(item);
            else
                ScriptManager.Instance.UIProcessor.EnableItem(item);
        }

        private void UpdateEnabled(object source, CommandUpdateArgs e)
        {
            IScriptItem item = ScriptManager.Instance.SelectedItem;
            e.Enabled = item != null;
            // The check mark shows whether the selected item is enabled.
            e.Checked = item != null && ScriptManager.Instance.UIProcessor.IsEnabled(item);
        }

        private static bool IsUnder(IScriptItem item, IScriptItem ancestor)
        {
            // Only the item's ancestors are compared, so an item is never under itself.
            for (ICompositeScriptItem parent = item.Parent; parent != null; parent = parent.Parent)
                if (parent == ancestor)
                    return true;
            return false;
        }

        /// <summary>The project above the item (the item itself if it is one).</summary>
        protected static IScriptProject GetProject(IScriptItem item)
        {
            // Walks up Parent to the first project; the result is null when the item is null or no
            // project is above it.
            while (item != null && !(item is IScriptProject))
                item = item.Parent;
            return (IScriptProject)item;
        }
    }

    /// <summary>Calls a test run's entry point in the run's own domain.</summary>
    public class ScriptInvoker : MarshalByRefObject
    {
        public object Invoke(string assemblyFile, string typeName, string methodName, bool isStatic, object[] values)
        {
            // Loaded from bytes inside the run's domain, so the file stays unlocked; GetType with
            // throwOnError true throws when the type is missing.
            Type type = Assembly.Load(File.ReadAllBytes(assemblyFile)).GetType(typeName, true);
            // Non-public methods are found too; isStatic chooses between static and instance
            // lookup.
            MethodInfo method = type.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static : BindingFlags.Instance));
            try
            {
                // An instance entry point needs a public parameterless constructor for
                // Activator.CreateInstance.
                return method.Invoke(isStatic ? null : Activator.CreateInstance(type), values);
            }
            catch (TargetInvocationException error)
            {
                // The reflection wrapper is removed, so the script's own exception reaches
                // RunScript and its message goes to the error list.
                throw error.InnerException;
            }
        }
    }

    /// <summary>A compiled script type as the studio's code model shows it.</summary>
    public class ReflectedScriptType : IScriptType, IScriptTypeReference
    {
        private readonly Type type;

        public ReflectedScriptType(Type type)
        {
            this.type = type;
        }

        public string FullName
        {
            get { return this.type.FullName; }
        }

        public bool IsClass
        {
            get { return this.type.IsClass; }
        }

        /// <summary>The methods the type declares.</summary>
        public IScriptMember[] GetMembers()
        {
            // DeclaredOnly leaves out inherited methods such as ToString, and IsSpecialName drops
            // property and event accessors and operators, so only plain methods reach the filter.
            return this.type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                .Where(method => !method.IsSpecialName).Select(method => (IScriptMember)new ReflectedScriptMember(method)).ToArray();
        }
    }

    /// <summary>
    /// A compiled method as the entry-point filter sees it; every one it wraps is a method, so
    /// IsMethod is always true.
    /// </summary>
    public class ReflectedScriptMember : IScriptMember
    {
        private readonly MethodInfo method;

        public ReflectedScriptMember(MethodInfo method)
        {
            this.method = method;
        }

        public string Name
        {
            get { return this.method.Name; }
        }

        public bool IsMethod
        {
            get { return true; }
        }

        public bool IsStatic
        {
            get { return this.method.IsStatic; }
        }

        public IScriptTypeReference ReturnType
        {
            // A void method has no return type here, so the result is null.
            get { return this.method.ReturnType == typeof(void) ? null : new ReflectedScriptType(this.method.ReturnType); }
        }

        public AccessAttributes AccessAttributes
        {
            get
            {
                // Checked in order public, protected internal, protected, internal; anything else,
                // including private protected, counts as Private.
                return this.method.IsPublic ? AccessAttributes.Public : this.method.IsFamilyOrAssembly ? AccessAttributes.ProtectedInternal
                    : this.method.IsFamily ? AccessAttributes.Protected : this.method.IsAssembly ? AccessAttributes.Internal : AccessAttributes.Private;
            }
        }

        public int ParameterCount
        {
            // Counted from GetParameters on each read.
            get { return this.method.GetParameters().Length; }
        }
    }
}
