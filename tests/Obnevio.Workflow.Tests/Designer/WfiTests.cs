/*
 * Two export-and-import round trips through a .wfi file. The first uses WorkflowServer, an
 * in-process WCF service that lists one workflow, records each publish and answers downloads, and
 * calls WorkflowImporter directly to check the conflict and the rename. The second publishes a
 * workflow with a delay step through the test runtime server and exports it. A timer then steps
 * through WorkflowImportWizard, renaming the workflow on the conflicts page. Each run happens in
 * its own application domain and returns strings that the facts compare in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using Obnevio.Workflow.Actions;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer.Wfi;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A workflow exported from the server to a .wfi file and imported back: the import finds that the
    // server has a workflow of its name; renamed, it is published as a new workflow under the new name.
    public class WfiTests : IClassFixture<Obnevio.Workflow.Tests.UI.EditControlTests.Display>
    {
        /// <summary>
        /// A ServiceHost built on an existing instance needs InstanceContextMode.Single. That is
        /// also what lets the test read Workflows and Published from the object it created.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
        class WorkflowServer : IManageWorkflow, IWorkflowServerApi
        {
            /// <summary>
            /// The server starts with one workflow, id 7, whose name is also the name in the
            /// definition served below. That is what makes the importer see a conflict.
            /// </summary>
            public readonly List<WorkflowInformation> Workflows = new List<WorkflowInformation> { new WorkflowInformation(7, "Orders", "Sorts orders", 3) };
            public readonly List<string> Published = new List<string>();
            /// <summary>
            /// Holds the name and id of the publish under way, between its two ExecuteCommand
            /// calls.
            /// </summary>
            private string name;

            public ConnectionResults Connect(ConnectionOptions options) { return new ConnectionResults { SessionId = Guid.NewGuid(), ServerName = "localhost", ServerVersion = "10.4" }; }
            public void Disconnect() { }
            public void Ping() { }

            /// <summary>
            /// A publish arrives in two calls. The first has no upload: it stores the name and id
            /// and answers with a pending upload for "Source". The second carries that upload and
            /// is recorded with the stored name. It also adds workflow 8, "Orders 2", and returns
            /// publish results for id 8.
            /// </summary>
            public OperationResult ExecuteCommand(OperationCommand data)
            {
                if (data.Upload == null)
                {
                    name = data.GetNameParameter() + " id=" + data.GetIdParameter<int>();
                    return new OperationResult { OperationId = Guid.NewGuid(), PendingUploads = new List<MissingParameterData> { new MissingParameterData { ParameterName = "Source" } } };
                }
                Published.Add(name + " " + Encoding.UTF8.GetString(data.Upload.UploadData.Content));
                Workflows.Add(new WorkflowInformation(8, "Orders 2", "Sorts orders", 1));
                var results = new ParameterSet();
                results[WcfOperationResult.ValueName] = new WorkflowPublishResults(8, new List<string>());
                return new OperationResult { Executed = true, Results = results };
            }

            /// <summary>
            /// The workflow list is served as a MemoryDownload of Workflows. Every other item type
            /// gets a fixed definition named "Orders".
            /// </summary>
            public TransferData TransferDataFromServer(ItemData data)
            {
                byte[] content = data.ItemType == KnownTransfer.Workflow
                    ? new MemoryDownload<WorkflowInformation>(Workflows).GetContent()
                    : Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>Orders</Name><Description>Sorts orders</Description></SequentialWorkflowActivityProxy>");
                return new TransferData { ItemType = data.ItemType, Content = content };
            }
        }

        public class IsolatedRun : MarshalByRefObject
        {
            public string[] ExportAndImport()
            {
                var server = new WorkflowServer();
                var registration = new WorkflowServerRegistration("localhost:18733");
                var host = new ServiceHost(server);
                // Both BasicHttp endpoints raise MaxReceivedMessageSize to int.MaxValue from the
                // 65,536-byte default. The API endpoint sits at "Api" relative to the management
                // address.
                host.AddServiceEndpoint(typeof(IManageWorkflow), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, registration.ManagementAddress);
                host.AddServiceEndpoint(typeof(IWorkflowServerApi), new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new Uri(registration.ManagementAddress, "Api"));
                host.Open();
                // The finally deletes this temporary file and closes the host, whether or not the
                // run throws.
                string file = Path.GetTempFileName();
                try
                {
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, null))
                    {
                        connection.Connect();
                        // Exports every workflow the server lists, which here is only "Orders",
                        // stamped with the same 10.4 that Connect reports.
                        WorkflowExporter.Export(connection.Database.GetPublishedWorkflows(), file, connection, new Version(10, 4));

                        var importer = new WorkflowImporter(connection, true);
                        importer.LoadExportedWorkflows(file);
                        // Single requires that the file held exactly one workflow.
                        ImportWorkflowName workflow = importer.GetWorkflowNames().Single();
                        // Records the importer's own decision before any change. "Conflict 7"
                        // means the Conflict action against the server workflow with id 7.
                        var found = workflow.PublishAction + " " + workflow.ServerWorkflow.Id;
                        workflow.PublishAction = ImportAction.Rename;
                        // A new name equal to the one the server already has must leave ErrorText
                        // set, which the fact expects as "True".
                        workflow.NewName = "Orders";
                        var refused = workflow.ErrorText != null;
                        workflow.NewName = "Orders 2";
                        // TryImport is given a callback that does nothing, and its result is
                        // expected to be Completed.
                        var result = importer.TryImport(action => { });
                        // Returns the decision, the refusal, the import result, the single publish
                        // recorded (stored name and id text plus the uploaded definition), and the
                        // name of the single import result.
                        return new[] { found, refused.ToString(), result.ToString(), server.Published.Single(), importer.Results.Single().Name };
                    }
                }
                finally
                {
                    File.Delete(file);
                    host.Close();
                }
            }
        }

        // Workflow > Import workflow: the wizard over a .wfi file exported from the server, its workflow renamed on
        // the page of those the server has, imports it to the server (published under the new name, with the
        // activities of the exported definition), and the designer tells that the import succeeded.
        public class WizardRun : MarshalByRefObject
        {
            public string[] ImportThroughTheWizard()
            {
                var wcf = new Obnevio.Workflow.WcfSubsystem(new Obnevio.Workflow.Operations.DefaultCommunicationFactory(), new Obnevio.Workflow.Operations.CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (new Obnevio.Workflow.Tests.Runtime.Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:19800");
                    var host = ManagementHost.Open(wcf, registration);
                    string file = Path.GetTempFileName();
                    try
                    {
                        WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false };
                        // The renamed name adds " imported" to a GUID-unique name, so no workflow
                        // on the server has it.
                        string name = "Reminder " + Guid.NewGuid().ToString("N"), renamed = name + " imported";
                        var seen = new List<string>();
                        using (var form = new Obnevio.Workflow.Designer.MainForm())
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy(), name);
                            // The five-minute delay step is what the last check looks for in the
                            // imported definition, as Minutes="5".
                            document.Workflow.RootActivity.AddChild(new Obnevio.Workflow.Activities.Delay.DelayActivityProxy { Duration = new DurationInformation { Minutes = "5" } });
                            // Publishing under the same name is what makes the wizard later show
                            // this workflow among those that conflict with the server's.
                            Assert.Null(new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt).Invoke().Error);
                            // The export holds only this workflow, fetched by its name, and
                            // carries the designer's version.
                            using (var connection = WorkflowConnection.CreateDefaultConnection())
                                WorkflowExporter.Export(new[] { connection.Database.GetPublishedWorkflow(name, true) }, file, connection, DUIManager.Instance.Version);

                            // The user goes through the wizard, renaming the workflow where it shows among those the server has.
                            var user = new System.Windows.Forms.Timer { Interval = 200 };
                            // Each tick handles every open modal form. A form other than the
                            // wizard is taken as the closing message: its text comes from a
                            // private msgbox_text field when the form has one, otherwise from its
                            // title, and the form is dismissed with OK. For the wizard, the
                            // current page's name is recorded and Next or Finish is clicked.
                            user.Tick += (s, e) =>
                            {
                                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                                {
                                    var wizard = open as WorkflowImportWizard;
                                    if (wizard == null)
                                    {
                                        // The designer's message at the end (Import succeeded; else an error).
                                        var text = open.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                                        seen.Add(open.GetType().Name + ": " + (text == null ? open.Text : text.GetValue(open)));
                                        open.DialogResult = DialogResult.OK;
                                        continue;
                                    }
                                    // The wizard's page host is found by control name at any
                                    // depth, and Single requires exactly one.
                                    var pages = (Obnevio.UI.Wizard.Wizard)wizard.Controls.Find("uxWizard", true).Single();
                                    seen.Add(pages.Page.Name);
                                    if (pages.Page.Name == "uxConflictingWorkflowsPage")
                                    {
                                        // In the first grid row, column 1 takes the action and
                                        // column 2 takes the new name.
                                        var grid = (DataGridView)pages.Page.Controls.Find("uxConflictingWorkflowsGrid", true).Single();
                                        grid[1, 0].Value = ImportAction.Rename;
                                        grid[2, 0].Value = renamed;
                                    }
                                    // The first button in the page tree captioned "Next >" or
                                    // "Finish" is clicked.
                                    AllButtons(pages).First(b => b.Text == "Next >" || b.Text == "Finish").PerformClick();
                                }
                            };
                            user.Start();
                            new ShowImportWizardAction(file).Invoke();
                            // Waits at most 400 × 50 ms = 20 s for an entry containing ": ". Only
                            // the message-form branch adds one, since page names have no colon.
                            for (int wait = 0; wait < 400 && !seen.Any(t => t.Contains(": ")); wait++)
                            {
                                System.Threading.Thread.Sleep(50);
                                Application.DoEvents();
                            }
                            user.Dispose();
                            using (var connection = WorkflowConnection.CreateDefaultConnection())
                            {
                                // A fresh connection looks the workflow up on the server under the
                                // new name.
                                PublishedWorkflow imported = connection.Database.GetPublishedWorkflow(renamed, false);
                                // There are three outcomes: missing, found under the new name, or
                                // found under another name, which is then recorded as that name.
                                seen.Add(imported == null ? "not on the server" : imported.Name == renamed ? "renamed on the server" : imported.Name);
                                var data = new ItemData(KnownTransfer.DefinitionXml);
                                if (imported != null)
                                {
                                    // Only when the workflow is found is its definition XML
                                    // downloaded by id and searched for the delay's minutes.
                                    data.SetParameter(ParameterSet.IdParameter, imported.Id);
                                    seen.Add(Encoding.UTF8.GetString(connection.Transfer(data).Content).Contains("Minutes=\"5\"") ? "with the delay" : "without the delay");
                                }
                            }
                        }
                        // Distinct drops page names recorded on more than one tick, so each page
                        // counts once in the compared sequence.
                        return seen.Distinct().ToArray();
                    }
                    finally
                    {
                        File.Delete(file);
                        host.Close();
                    }
                }
            }

            /// <summary>
            /// Walks every child control depth first, yielding a button before any buttons nested
            /// inside it.
            /// </summary>
            private static IEnumerable<Button> AllButtons(Control parent)
            {
                foreach (Control child in parent.Controls)
                {
                    if (child is Button)
                        yield return (Button)child;
                    foreach (Button inner in AllButtons(child))
                        yield return inner;
                }
            }
        }

        [Fact]
        public void TheImportWizardImportsAnExportedWorkflowToTheServer()
        {
            string[] seen = ManagementHost.InServerDomain<WizardRun>("ImportWizard").ImportThroughTheWizard();
            // The expected order is the three wizard pages, then the message form showing the
            // resource text for a successful import, then the two server checks.
            Assert.Equal(new[] { "uxStartPage", "uxConflictingWorkflowsPage", "uxFinishPage", "MessageBoxForm: " + Obnevio.Workflow.Designer.Resources.Import_Succeeded, "renamed on the server", "with the delay" }, seen);
        }

        [Fact]
        public void ExportedWorkflowIsImportedBackUnderANewName()
        {
            // The server and client run in a domain of their own, as in LicenceCheckTests, which stays
            // loaded: unloading it under Mono's closing listener threads aborted the run.
            AppDomain domain = AppDomain.CreateDomain("Designer", null, AppDomain.CurrentDomain.SetupInformation);
            // CreateInstanceAndUnwrap returns a proxy. ExportAndImport runs in the new domain, and
            // only its string array crosses back.
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            // The recorded upload shows the definition's Name changed from Orders to Orders 2
            // before it reached the server, with its Description kept.
            Assert.Equal(new[]
            {
                "Conflict 7", "True", "Completed",
                "Orders 2 id= <SequentialWorkflowActivityProxy><Name>Orders 2</Name><Description>Sorts orders</Description></SequentialWorkflowActivityProxy>",
                "Orders 2",
            }, run.ExportAndImport());
        }
    }
}
