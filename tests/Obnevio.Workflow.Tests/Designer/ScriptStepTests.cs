/*
 * Tests the designer's script step (ScriptingActivityProxy) through its properties pane, workflow
 * file, compilers, script editor, watch window and token detection. Most tests build the same
 * workflow: an "Orders" sequential workflow proxy under a SequentialWorkflowCanvas, with one step
 * added as its child. The step's CurrentScriptFolder then holds one generated script document.
 * Tests that compile or edit first register the step's language project and then the step's folder
 * with a ScriptStudioProjectManager, and remove the folder before it is disposed. Several tests
 * inject code just after the opening brace of the script's Execute method. ScriptManager.Instance,
 * WFSettings.Current and Application.OpenForms are process-wide state that the editor tests use.
 */
using System.IO;
using System.Reflection;
using System.Xml;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Project.Script;
using Obnevio.Project.Script.Runtime;
using Obnevio.Project.Script.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.Scripting;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The script step in the designer: its properties pane shows the step's scripts, and the workflow file keeps
    // them with the tokens registered for them.
    public class ScriptStepTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void TheScriptEditControlShowsTheStepsDefaultScript()
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            // Shown, as in the designer: the tree tells its selection only once it has a window.
            using (Form form = new Form())
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer { Dock = DockStyle.Fill })
            {
                form.Controls.Add(pane);
                // The form is shown before the step is selected, so the tree already has a window
                // when it reports its selection.
                form.Show();
                pane.SelectedObject = step;
                // The ScriptFolders property's edit control holds the controls below. Find with
                // true also searches nested controls.
                Control control = (Control)pane.GetProperty("ScriptFolders").EditControl;
                TreeView tree = (TreeView)control.Controls.Find("uxFileStructure", true).Single();
                TextBox preview = (TextBox)control.Controls.Find("uxPreview", true).Single();

                IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
                // The tree's single root node is named after the step's SafeName, and the step's
                // one script is preselected under it.
                Assert.Equal(step.SafeName, tree.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(script.Name, tree.SelectedNode.Text);
                Assert.Equal(script.Code, preview.Text);
                // The generated namespace is built from SafeName, and the class text names
                // ScriptClass90.
                Assert.Contains("namespace WorkflowActivity.Scripting." + step.SafeName, script.Code);
                Assert.Contains("ScriptClass90", script.Code);

                // Another language gives the step a script of that language.
                step.Language = Obnevio.ComponentModel.ScriptLanguage.VisualBasic;
                // Setting Language replaces the folder's document with one generated in Visual
                // Basic, where the base class appears after Inherits.
                Assert.Contains("Inherits ScriptClass90", step.CurrentScriptFolder.Documents.Single().Code);
            }
        }

        [Fact]
        public void AScriptStepSavedAndReopenedKeepsItsScriptsAndTokens()
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
            // IndexOf("void Execute()") finds the method, IndexOf('{', ...) finds its body's
            // brace, and + 1 inserts just after it. For example, a brace at index 200 puts the
            // call at 201.
            script.Code = script.Code.Insert(script.Code.IndexOf('{', script.Code.IndexOf("void Execute()")) + 1, "SetActivityTokenValue(\"Total\", 3);");
            // The detector scans the new code and returns the token Total that the inserted call
            // sets.
            step.ScriptTokens = new TokenDetector().GetAllScriptTokens(script.Code);

            // GetTempFileName creates the file, and the finally block deletes it even when an
            // assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                WorkflowSerializer.Instance.SaveWorkflow(workflow, file, true);
                var reopened = (ScriptingActivityProxy)WorkflowSerializer.Instance.LoadWorkflow(file).RootActivity.Children.Single();

                IScriptDocument reopenedScript = reopened.CurrentScriptFolder.Documents.Single();
                // The script's Key and Code must survive the save and load unchanged.
                Assert.Equal(script.Key, reopenedScript.Key);
                Assert.Equal(script.Code, reopenedScript.Code);
                ScriptToken token = reopened.ScriptTokens.Single();
                Assert.Equal("Total", token.Name);
                // A token set through SetActivityTokenValue comes back as an activity token, not a
                // global one.
                Assert.False(token.GlobalToken);
                // The reopened step also reports Total among its managed tokens.
                Assert.Equal("Total", reopened.GetManagedTokens(null).Single().Name);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // The editor builds the step's folder within the workflow's script project, whose references the step sets.
        [Fact]
        public void TheStepsScriptBuildsInTheWorkflowsProject()
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
            // ScriptProjects is keyed by language, so this is the project for the step's current
            // language.
            IScriptProject project = root.ScriptProjects[step.Language];

            using (var projects = new ScriptStudioProjectManager())
            {
                // A null parent adds the project at the top, and the folder goes under it. The
                // index -1 is passed to both calls.
                projects.AddItem(null, project, -1);
                projects.AddItem(project, step.CurrentScriptFolder, -1);
                // The unchanged generated script must compile with no errors.
                Assert.Empty(ScriptCompiler.Compile(project).Errors);

                script.Code = script.Code.Insert(script.Code.IndexOf('{', script.Code.IndexOf("void Execute()")) + 1, "UndeclaredCall();");
                // A call to an undeclared method must now give errors, which shows that the step's
                // folder is compiled as part of this project.
                Assert.NotEmpty(ScriptCompiler.Compile(project).Errors);
                projects.RemoveItem(step.CurrentScriptFolder);
            }
        }

        // Publishing: the server's workflow compiler builds the script steps' scripts into the script assembly it stores.
        [Fact]
        public void TheServerCompilesTheScriptStepsIntoTheScriptAssembly()
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            // A random folder name keeps this test's files apart from others in the temp
            // directory.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            try
            {
                string wfx = Path.Combine(folder, "Orders.wfx"), references = Path.Combine(folder, "references.xml");
                WorkflowSerializer.Instance.SaveWorkflow(workflow, wfx, true);
                using (XmlWriter writer = XmlWriter.Create(references))
                    new AllowedScriptReferences().Save(writer);

                CompileResult result = WorkflowCompiler.Compile(new CompilerCommandLine { WfxFile = wfx, ScriptReferencesFile = references, Version = "1.0.0.0", WorkflowId = "7" });

                Assert.Empty(result.Exceptions);
                // Loading from a byte array does not hold the assembly file open, so the folder
                // can still be deleted afterwards.
                Assembly scripts = Assembly.Load(File.ReadAllBytes(result.CSharpScriptAssembly));
                // The assembly must hold ScriptTemplate in the namespace built from the step's
                // SafeName.
                Assert.NotNull(scripts.GetType("WorkflowActivity.Scripting." + step.SafeName + ".ScriptTemplate"));
                // The step's script is C#, so no Visual Basic assembly is expected.
                Assert.Null(result.VBScriptAssembly);
                // Cleanup runs before the folder is deleted.
                result.Cleanup();
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        // The script editor: a script opened from the step's folder, changed and saved changes the step's script; the
        // namespace line of the folder stays as it is.
        [Fact]
        public void AScriptEditedAndSavedInTheEditorChangesTheStepsScript()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
            using (var projects = new ScriptStudioProjectManager())
            using (var editor = new WFScriptEditor(step))
            {
                IScriptProject project = root.ScriptProjects[step.Language];
                projects.AddItem(null, project, -1);
                projects.AddItem(project, step.CurrentScriptFolder, -1);
                editor.Initialize(projects);
                editor.Show();

                // Opening the document makes it current, and its editor control is a RichTextBox.
                ScriptManager.Instance.DocumentManager.Open(script);
                RichTextBox text = (RichTextBox)ScriptManager.Instance.DocumentManager.CurrentDocumentControl.EditorControl;
                text.AppendText("// checked");
                // Typing alone does not mark the editor modified.
                Assert.False(editor.IsModified);
                ScriptManager.Instance.DocumentManager.Save(script);

                // Only Save writes the text back into the script's Code and marks the editor
                // modified.
                Assert.EndsWith("// checked", script.Code);
                Assert.True(editor.IsModified);
                // The caret is placed at "Scripting" in the namespace line. Its offset comes from
                // script.Code, which matches the text box after saving.
                text.Select(script.Code.IndexOf("Scripting", System.StringComparison.Ordinal), 0);
                KeyPressEventArgs typed = new KeyPressEventArgs('x');
                // OnKeyPress is protected, so reflection raises it as a typed 'x' would. Handled
                // set to true means the key is refused on the namespace line.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(text, new object[] { typed });
                Assert.True(typed.Handled);
                projects.RemoveItem(step.CurrentScriptFolder);
            }
        }

        // A script file imported into the step's folder takes the folder's namespace, also when its namespace line is
        // the file's last line.
        [Fact]
        public void AnImportedScriptTakesTheFoldersNamespace()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".cs");
            // The namespace line is the file's last line, with no newline after it.
            File.WriteAllText(file, "using System;\nnamespace Imported { public class Extra { } }");
            using (var projects = new ScriptStudioProjectManager())
            using (var editor = new WFScriptEditor(step))
            {
                IScriptProject project = root.ScriptProjects[step.Language];
                projects.AddItem(null, project, -1);
                projects.AddItem(project, step.CurrentScriptFolder, -1);
                editor.Initialize(projects);
                editor.Show();

                IScriptDocument imported = ((ScriptStudioDocumentManager)ScriptManager.Instance.DocumentManager).Import(step.CurrentScriptFolder,
                    new ScriptTemplate(step.CurrentScriptFolder.Documents.First().GetType()), file);

                // Only the namespace name changes, to the folder's namespace. The using line and
                // the class text stay as they were.
                Assert.Equal("using System;\nnamespace WorkflowActivity.Scripting." + step.SafeName + " { public class Extra { } }", imported.Code);
                projects.RemoveItem(step.CurrentScriptFolder);
            }
            File.Delete(file);
        }

        // A script made at the project's top level (namespace WorkflowActivity.Scripting) moved into the step's folder: its
        // namespace is not that of its old place, so its code stays as it is.
        [Fact]
        public void AScriptMovedFromTheProjectIntoTheStepsFolderKeepsItsCode()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            using (var projects = new ScriptStudioProjectManager())
            using (var editor = new WFScriptEditor(step))
            {
                IScriptProject project = root.ScriptProjects[step.Language];
                projects.AddItem(null, project, -1);
                projects.AddItem(project, step.CurrentScriptFolder, -1);
                editor.Initialize(projects);
                editor.Show();
                // The helper is created at the project's top level, beside the step's folder
                // rather than inside it.
                IScriptDocument helper = ((ScriptStudioDocumentManager)ScriptManager.Instance.DocumentManager).CreateDocument(project,
                    new ScriptTemplate(step.CurrentScriptFolder.Documents.First().GetType()), "Helper.cs", null);
                string code = helper.Code;

                // Adding the existing document under the folder moves it there, as Parent shows.
                projects.AddItem(step.CurrentScriptFolder, helper, -1);

                Assert.Same(step.CurrentScriptFolder, helper.Parent);
                Assert.Equal(code, helper.Code);
                // The helper leaves the manager before the folder does.
                projects.RemoveItem(helper);
                projects.RemoveItem(step.CurrentScriptFolder);
            }
        }

        // The designer's script editor for a step (what the step's edit control opens): it shows the script asked for, builds
        // the scripts when it closes and keeps what was open for the next time.
        [Fact]
        public void TheEditorOpenedForAStepShowsItsScriptAndKeepsWhatWasOpen()
        {
            WFSettings.Current = WFSettings.Current ?? new WFSettings();
            using (MainForm form = new MainForm { Size = new System.Drawing.Size(900, 700) })
            {
                DUIManager.Instance.Initialize(form);
                var root = new LfSequentialWorkflowProxy();
                DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), root, "Orders");
                var step = new ScriptingActivityProxy { DisplayName = "Check order" };
                root.AddChild(step);
                IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
                IScriptDocument shown = null;
                // ShowEditor is expected to return once the editor closes. The timer's ticks, run
                // by the message loop while the editor is up, look every 200 ms for a visible
                // editor, record its current document and close it.
                using (Timer close = new Timer { Interval = 200 })
                {
                    close.Tick += (sender, e) =>
                    {
                        WFScriptEditor editor = Application.OpenForms.OfType<WFScriptEditor>().FirstOrDefault();
                        if (editor != null && editor.Visible)
                        {
                            // Stopping first keeps later ticks from closing anything again.
                            close.Stop();
                            shown = ScriptManager.Instance.DocumentManager.CurrentDocument;
                            editor.Close();
                        }
                    };
                    close.Start();
                    ScriptCompilerMessage[] messages;
                    // The key passed here is the document the editor should show. The messages
                    // come from the build done when it closes.
                    new WFScriptManager(root).ShowEditor(step, script.Key, out messages);
                    Assert.Empty(messages);
                }
                Assert.Same(script, shown);
                // On closing, the editor's state is stored per language: the current document's
                // key and the list of opened documents.
                WFScriptEditorUIState state = step.ScriptFoldersUIStates[step.Language];
                Assert.Equal(script.Key, state.CurrentDocumentKey);
                Assert.Equal(new[] { script.Key }, state.OpenedDocuments);
            }
        }

        // A test run's watched values in the editor's watch window: one row per name with its last value, the earlier ones
        // as its history.
        [Fact]
        public void TheWatchWindowShowsARunsLastValuesWithTheirHistory()
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            using (var projects = new ScriptStudioProjectManager())
            using (var editor = new WFScriptEditor(step))
            {
                editor.Initialize(projects);
                editor.Show();
                WatchItemRun run = new WatchItemRun();
                // Total is watched twice, first as 3 and then as 4.
                run.AddWatchItem(WatchItem.Create("Total", 3));
                run.AddWatchItem(WatchItem.Create("Total", 4));
                run.AddWatchItem(WatchItem.Create("Name", "Ada"));

                ScriptExtensions.AddToToolWindow(run);

                Control window = (Control)ScriptExtensions.FindToolWindow<IScriptWatchWindow>();
                DataGridView rows = (DataGridView)window.Controls.Find("uxWatchItems", true).Single();
                // The grid has one row per name, in first-seen order, showing the last value for
                // that name.
                Assert.Equal(new[] { "Total|4", "Name|Ada" }, rows.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value + "|" + row.Cells[1].Value));
                // Each row's Tag holds its WatchItem, and the earlier value 3 is kept in
                // PreviousItems.
                WatchItem total = (WatchItem)rows.Rows[0].Tag;
                Assert.Equal(new object[] { 3 }, total.PreviousItems.Select(item => item.Value));
            }
        }

        // What the script editor does on closing: the tokens the scripts set are detected; locked ones stay.
        [Fact]
        public void DetectingTokensKeepsLockedOnesAndAddsThoseTheScriptsSet()
        {
            // Stale is an unlocked token that no script sets, while Kept is locked.
            var step = DetectTokens("SetActivityTokenValue(\"Total\", 3); SetTokenValue(\"Approved\", true);", false,
                new ScriptToken { Name = "Kept", Locked = true }, new ScriptToken { Name = "Stale" });

            // Stale is dropped and Kept is kept first. Total and Approved follow in the order the
            // code sets them.
            Assert.Equal(new[] { "Kept", "Total", "Approved" }, step.ScriptTokens.Select(token => token.Name));
            // SetTokenValue gives a global token, while SetActivityTokenValue gives an activity
            // token.
            Assert.True(step.ScriptTokens.Last().GlobalToken);
            Assert.False(step.ScriptTokens.ElementAt(1).GlobalToken);
        }

        // A token that two of the step's scripts set is detected once.
        [Fact]
        public void ATokenSetByTwoScriptsIsDetectedOnce()
        {
            // With twice set, two scripts in the folder set Approved, yet it is listed once.
            Assert.Equal(new[] { "Approved" }, DetectTokens("SetTokenValue(\"Approved\", true);", true).ScriptTokens.Select(token => token.Name));
        }

        // A script step whose script runs the given code first (and with twice a second script of the same code beside it),
        // its token window set up as the script editor sets it up, holding the given tokens; the window's detection runs and
        // the step takes its tokens.
        private static ScriptingActivityProxy DetectTokens(string code, bool twice, params ScriptToken[] tokens)
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new SequentialWorkflowCanvas(root);
            var step = new ScriptingActivityProxy { DisplayName = "Check order" };
            root.AddChild(step);
            IScriptDocument script = step.CurrentScriptFolder.Documents.Single();
            // The code goes just after the Execute body's opening brace, as in the save test.
            script.Code = script.Code.Insert(script.Code.IndexOf('{', script.Code.IndexOf("void Execute()")) + 1, code);

            using (var projects = new ScriptStudioProjectManager())
            using (var window = new ScriptTokenRegistration())
            {
                IScriptProject project = root.ScriptProjects[step.Language];
                projects.AddItem(null, project, -1);
                projects.AddItem(project, step.CurrentScriptFolder, -1);
                if (twice)
                    projects.AddItem(step.CurrentScriptFolder, script.Clone(), -1);
                // The window's detection works through ScriptManager's project manager, so it must
                // be this manager holding the step's folder.
                ScriptManager.Instance.ProjectManager = projects;
                // The context gets the step and an empty array of tokens.
                window.SetContext(step, new Token[0]);
                window.Tokens = tokens;

                window.AutoDetectTokens();
                // The detected tokens are copied to the step before the window and manager are
                // disposed.
                step.ScriptTokens = window.Tokens;
            }
            return step;
        }
    }
}
