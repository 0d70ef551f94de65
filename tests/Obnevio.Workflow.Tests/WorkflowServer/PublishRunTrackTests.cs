/*
 * Exercises the workflow server end to end, through the management connection and through the
 * designer's own actions and windows. Each scenario runs in an IsolatedRun made by
 * ManagementHost.InServerDomain in another domain, builds a WcfSubsystem, a Server and a
 * management host on its own port, and closes the host in finally. The facts only call a scenario
 * and check what it returns. Designer scenarios initialize DUIManager with a MainForm and point
 * WorkflowApplication.Default at the test's registration before invoking actions. WinForms timers
 * answer the modal dialogs those actions open, and searches are awaited by pumping messages until
 * SearchFinished signals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.IdentityModel.Tokens;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Services;
using Obnevio.Workflow.Tests.Runtime;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // A workflow published through the management service, started by the creation service (the licence refuses
    // a direct start), runs to completion and the server's tracking download and the designer's instance search find its instance.
    public class PublishRunTrackTests : IClassFixture<EditControlTests.Display>
    {

        /// <summary>
        /// A MarshalByRefObject, so the facts call it through a proxy. Its methods hand back only
        /// string arrays, int arrays, a string, or nothing.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>
            /// The steps run in this order: connect, publish, change termination options, start and
            /// await an instance, fetch it through tracking, then open it and search for it in the
            /// designer.
            /// </summary>
            public void PublishRunAndTrack()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                // The wcfOperations configuration is created before the Server takes the
                // subsystem, because the management host opens on the same subsystem.
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18734");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Publish test"))
                        {
                            connection.Connect();
                            // The version the designer checks and the invoke-workflow module compares.
                            Assert.Equal(WorkflowConnectionVersions.CurrentVersion, connection.ConnectionVersion);
                            // The designer's start job: its user's saved searches, asked by account name.
                            Assert.NotNull(connection.Database.Tracking.GetUserSearchFilters(System.Security.Principal.WindowsIdentity.GetCurrent().Name));
                            // The GUID keeps the workflow name unique among other tests' workflows
                            // in the same database.
                            string name = "Published " + Guid.NewGuid().ToString("N");
                            var publish = new OperationCommand(KnownOperation.PublishDefinition);
                            // Besides the name inside the uploaded markup, the name is also passed
                            // as the command's name parameter.
                            publish.SetParameter(ParameterSet.NameParameter, name);
                            var source = new BinaryFileUpload { FileName = "published.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name></SequentialWorkflowActivityProxy>") };
                            // The result is keyed by WcfOperationResult.ValueName and cast for the
                            // new workflow's id. Later steps need the id to attach to its runtime
                            // and to compare with tracking.
                            int workflowId = ((WorkflowPublishResults)connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } }).Results[WcfOperationResult.ValueName]).WorkflowId;

                            // The designer's termination options of the workflow are kept by the server.
                            PublishedWorkflow published = connection.Database.GetPublishedWorkflow(name, true);
                            // A freshly published workflow starts with e-mail on termination
                            // switched off.
                            TerminationOptions termination = published.GetTerminationOptions();
                            Assert.False(termination.SendEmailOnTermination);
                            termination.ProcessEmails = "admin@localhost";
                            // Update writes the options to the server. Both reads below go back to
                            // the server: one through the published workflow, one through the
                            // server's own store of the workflow's admin e-mails.
                            termination.Update();
                            Assert.Equal("admin@localhost", published.GetTerminationOptions().ProcessEmails);
                            Assert.Equal("admin@localhost", ServerApplication.GetOptions().GetWorkflowOption(workflowId, WorkflowServerOptionType.WorkflowAdminEmails, false));

                            // Stays Guid.Empty until the completion handler runs.
                            Guid instanceId = Guid.Empty;
                            using (var completed = new ManualResetEvent(false))
                            {
                                // Attached before the start so a fast completion is not missed.
                                server.GetWorkflowRuntime(workflowId).WorkflowCompleted += (s, e) => { instanceId = e.WorkflowInstance.InstanceId; completed.Set(); };
                                // The rule name given here comes back on the tracked instance
                                // below.
                                new CreationService().CreateWorkflow(new InstanceCreationData { WorkflowName = name, RuleName = "Test rule" });
                                // After 30 seconds without completion, the scenario fails here.
                                Assert.True(completed.WaitOne(TimeSpan.FromSeconds(30)));
                            }

                            var query = new ItemData(KnownTransfer.RetrieveWorkflowInstanceData);
                            query.SetParameter(ParameterSet.IdParameter, instanceId);
                            // Indexing with [0] throws on an empty result rather than returning
                            // nothing, so a missing instance fails here.
                            WorkflowInstanceData found = connection.TransferItems<WorkflowInstanceData>(query)[0];
                            Assert.Equal(workflowId, found.WorkflowId);
                            Assert.Equal(WorkflowStatusProxy.Completed, found.InstanceStatus);
                            // Shows that the creation data's rule name was recorded with the
                            // instance.
                            Assert.Equal("Test rule", found.WorkflowRuleName);

                            // Opened from the designer, the instance shows in a window of its own with the workflow version it ran.
                            WFSettings.Current = WFSettings.Current ?? new WFSettings();
                            // Disposed at the end of the block, together with what was opened in
                            // it.
                            using (MainForm form = new MainForm())
                            {
                                // The designer's window (its status bar) makes the designer's application the default one: pointed at this server as its choose-server dialog does.
                                DUIManager.Instance.Initialize(form);
                                // Set after Initialize, so the registration that the window's
                                // setup installs is replaced with this server's.
                                WorkflowApplication.Default.Registration = registration;

                                // Saved under a name, the search is among the user's saved searches (the designer's start job) with its criteria.
                                SearchFilter saved = connection.Database.Tracking.ConstructNewSearchFilter();
                                saved.Options = new SearchFilterOptions { WorkflowName = name };
                                saved.Author = Environment.UserName;
                                saved.Name = name;
                                // Create stores the filter on the server. The action below then
                                // lists the user's searches the way the designer does at start.
                                saved.Create();
                                // The action's result is a notification carrying the user's
                                // searches. Exactly one of them must have the saved filter's id,
                                // and it must keep the workflow name.
                                var listing = (Notifications.UpdateUserSearchListingNotification)new Actions.RetrieveUserSearchFiltersAction().Invoke();
                                Assert.Equal(name, Assert.Single(listing.UserSearches, search => search.FilterId == saved.FilterId).Options.WorkflowName);

                                // Opening adds an instance-details item to DUIManager. Single
                                // fails if none or more than one is open.
                                new OpenWorkflowInstanceAction(instanceId).Invoke();
                                DUIInstanceDetails details = Assert.Single(DUIManager.Instance.Items.OfType<DUIInstanceDetails>());
                                Assert.Equal(instanceId, details.Details.InstanceId);
                                Assert.Equal(name, details.Title);
                                // The canvas of the version the instance ran must have loaded.
                                Assert.False(details.FailedToLoadCanvas);
                                Assert.NotNull(details.WorkflowUI);

                                // The search toolbox's quick links over running and ended instances together list the instance
                                // (their criteria kept to this workflow: the database holds other tests' instances too).
                                var toolbox = DUIManager.Instance.SearchToolbox;
                                // Reading Handle forces the toolbox's window to be created on this
                                // thread.
                                Assert.NotEqual(IntPtr.Zero, toolbox.Handle);
                                Exception error = null;
                                var finished = new AutoResetEvent(false);
                                // The handlers are attached once and serve both links. Each
                                // search's criteria get this workflow's name as it starts.
                                SearchManager.Instance.SearchStarting += (s, e) => e.Value.WorkflowName = name;
                                // The event's value is the search's exception, null on success.
                                // The AutoResetEvent resets itself after each wait, ready for the
                                // next link.
                                SearchManager.Instance.SearchFinished += (s, e) => { error = e.Value; finished.Set(); };
                                foreach (string link in new[] { "Activity in the last 15 minutes", "Today's Activity" })
                                {
                                    ((Obnevio.UI.Toolbox2.ToolboxItem)toolbox.Categories.SelectMany(c => c.Items).Single(i => i.Name == link)).Activate();
                                    Assert.True(Pumped(finished));
                                    Assert.Null(error);
                                    // Distinct collapses several result rows of the same instance.
                                    // This instance must be the only one found.
                                    Assert.Equal(new[] { instanceId }, SearchManager.Instance.Results.Select(r => r.WorkflowInstance.InstanceId).Distinct());
                                }
                            }
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }

            // Waits up to 30 seconds for the search to finish, the window's messages handled meanwhile (the results pane
            // shows what it found on the window's thread).
            private static bool Pumped(WaitHandle finished)
            {
                // 600 waits of 50 ms make 30 seconds. The wait's result is taken before DoEvents,
                // so a signal during a wait still counts once that round's messages are handled.
                for (int wait = 0; wait < 600; wait++)
                {
                    bool done = finished.WaitOne(50);
                    Application.DoEvents();
                    // Returns only after DoEvents, so results that the finished search posts to
                    // the window are in place before the caller reads them.
                    if (done)
                        return true;
                }
                // Not signalled within all 600 rounds.
                return false;
            }

            // The designer's Workflow > Delete: the workflow checked in the server's list is deleted on the server, and
            // then read by its name as one that must be there: the server's name and the deleted workflow's, then what the
            // server logged while deleting (its deleter made for the workflow's type). The list of File > Open published
            // (closed here unanswered) and that of Delete bear their commands' titles.
            public string[] DeleteFromTheDesigner()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18736");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Delete test"))
                        {
                            connection.Connect();
                            string name = "Deleted " + Guid.NewGuid().ToString("N");
                            var publish = new OperationCommand(KnownOperation.PublishDefinition);
                            var source = new BinaryFileUpload { FileName = "deleted.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name></SequentialWorkflowActivityProxy>") };
                            // Published without a name parameter; the workflow is found by the
                            // name in its markup just after.
                            connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } });
                            // With false, a missing workflow gives null, as checked after the
                            // delete. With true it throws, as checked further down.
                            Assert.NotNull(connection.Database.GetPublishedWorkflow(name, false));

                            // Designer actions connect through the default application, so it is
                            // pointed at this server before they run.
                            WorkflowApplication.Default.Registration = registration;
                            // The user checks the workflow in the list and answers OK.
                            var titles = new List<string>();
                            // A WinForms timer ticks on this thread's message loop, which keeps
                            // running while each modal chooser is shown. That lets it act on the
                            // dialogs the actions open.
                            var chooser = new System.Windows.Forms.Timer { Interval = 200 };
                            chooser.Tick += (s, e) =>
                            {
                                ChooseWorkflowDialog dialog = Application.OpenForms.OfType<ChooseWorkflowDialog>().FirstOrDefault();
                                // Skips ticks with no chooser open, or with one already answered
                                // and still closing, so each dialog is recorded once.
                                if (dialog == null || dialog.DialogResult != DialogResult.None)
                                    return;
                                titles.Add(dialog.Text);
                                // The first chooser is the open action's and is cancelled
                                // unanswered. Any later chooser is the delete list.
                                if (titles.Count == 1)
                                {
                                    dialog.DialogResult = DialogResult.Cancel;
                                    return;
                                }
                                CheckedListBox list = dialog.Controls.OfType<CheckedListBox>().Single();
                                // The list's items are PublishedWorkflow objects. The one whose
                                // name matches is checked before OK.
                                list.SetItemChecked(list.Items.Cast<PublishedWorkflow>().ToList().FindIndex(w => w.Name == name), true);
                                dialog.DialogResult = DialogResult.OK;
                            };
                            chooser.Start();
                            // Invoked before the delete so the first chooser, and the first title,
                            // belong to File > Open.
                            new Obnevio.Workflow.Actions.OpenWorkflowAction().Invoke();
                            var log = new StringWriter();
                            var listener = new System.Diagnostics.TextWriterTraceListener(log);
                            // The Server was created in this domain, so what it writes to Trace
                            // during the delete lands in this listener.
                            System.Diagnostics.Trace.Listeners.Add(listener);
                            new Obnevio.Workflow.Actions.DeleteWorkflowsAction().Invoke();
                            System.Diagnostics.Trace.Listeners.Remove(listener);
                            chooser.Dispose();
                            Assert.Null(connection.Database.GetPublishedWorkflow(name, false));
                            // The fact reads this array by position: the two titles, the name, the
                            // exception's message, then the trace log.
                            titles.Add(name);
                            // ThrowsAny returns the exception, whose message the fact checks for
                            // the deleted workflow's name.
                            titles.Add(Assert.ThrowsAny<Exception>(() => connection.Database.GetPublishedWorkflow(name, true)).Message);
                            titles.Add(log.ToString());
                            return titles.ToArray();
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }

            // The designer's Workflow > Publish: the workflow open on the canvas is published new, then again over itself as
            // its next version; the canvas keeps the server's id and version.
            public int[] PublishFromTheDesigner()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18740");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        // Turns off the missing-rules prompts for new and updated workflows, so
                        // both publishes run without an answer.
                        WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false, ShowNoRulesPromptForUpdatedWorkflows = false };
                        string name = "Designer " + Guid.NewGuid().ToString("N");
                        using (MainForm form = new MainForm())
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            // A new sequential canvas with an empty root, named for the workflow
                            // to be published.
                            IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy(), name);
                            var first = (Notifications.WorkflowPublishedNotification)new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt).Invoke();
                            Assert.True(first.CreatedNew);
                            Assert.Equal(name, first.WorkflowObject.Name);
                            // UpdateWithoutPrompt lets the second publish replace the existing
                            // workflow without asking.
                            var again = (Notifications.WorkflowPublishedNotification)new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt | PublishWorkflowActionFlags.UpdateWithoutPrompt).Invoke();
                            Assert.False(again.CreatedNew);
                            Assert.True(document.HasBeenPublished);
                            var metadata = ((ISupportCanvasMetadata)document.Workflow.RootActivity).MetadataStore;
                            // The order is: first id, second id, the id kept in the canvas
                            // metadata, first version, then the kept version (0 if none is
                            // stored). For example, a first version of 1 must leave 2 in the
                            // metadata.
                            return new[] { first.WorkflowObject.Id, again.WorkflowObject.Id, metadata.GetMetadataItem(CanvasMetadataItem.ServerObjectId, 0), first.WorkflowObject.Version, metadata.GetMetadataItem(CanvasMetadataItem.ServerObjectVersion, 0) };
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }

            // Published from the designer with the publisher's address to be subscribed (the options' termination e-mails): a
            // new workflow, which has no addresses yet, gets it.
            public string PublishSubscribingThePublisher()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:19363");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        // Turns on auto-subscription to termination e-mails with the publisher's
                        // address, and turns off the new-workflow rules prompt.
                        WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false, AutoSubscribeToTerminationEmails = true, EmailAddressForPublisher = "designer@localhost" };
                        using (MainForm form = new MainForm())
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy(), "Subscribed " + Guid.NewGuid().ToString("N"));
                            var published = (Notifications.WorkflowPublishedNotification)new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt).Invoke();
                            // Read back from the server, through the published object's
                            // termination options.
                            return published.WorkflowObject.GetTerminationOptions().ProcessEmails;
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }

            // Publishing a business process whose name a live process of another source (a forms server) holds in the
            // repository asks first; answered Yes, the process is taken over (its source becomes this server) and the
            // workflow is published.
            public string[] PublishTakingOverABusinessProcess()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18742");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        WFSettings.Current = new WFSettings { ShowNoRulesPromptForNewWorkflows = false };
                        string name = "Process " + Guid.NewGuid().ToString("N");
                        // The repository takes the workflow's name, so the business process and
                        // the rule below can share it.
                        Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(name, "admin", "secret");
                        var profile = new Obnevio.Connection.ConnectionProfile(name, "localhost", name, "admin", "secret");
                        // The profile is stored on the server as an external object under the same
                        // name that the workflow's profile reference uses.
                        ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() });
                        // The repository access library has no business-process database (it throws NotImplemented there): the COM library's.
                        Obnevio.Connection.ConnectionInfo.DefaultLFSOVersion = Obnevio.Connection.LfsoVersion.Lfso90;
                        // Declared outside the using block so its Source and StartInstructions can
                        // go into the returned array.
                        Obnevio.Connection.Lfso.LFBusinessProcess process;
                        using (var repository = Obnevio.Connection.Lfso.LFConnection.OpenConnection(profile.ToConnectionInfo()))
                        using (var processes = repository.Repository.GetBusinessProcessDatabase())
                        {
                            process = processes.CreateBusinessProcess();
                            process.Name = name;
                            // A source other than this server, so the publish must ask before
                            // taking the process over.
                            process.Source = "Forms:srv1";
                            process.Create();
                        }
                        Guid profileId = Guid.NewGuid();
                        var root = new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy();
                        // The workflow's profile reference gets a new id. The business-process
                        // options below point at the same id as text.
                        root.SetAttachedPropertyContainer(new WorkflowConnectionProfileCollection().Name, new WorkflowConnectionProfileCollection { new WorkflowConnectionProfile { Name = name, ProfileId = profileId } });
                        root.BusinessProcessOptions = new Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessOptions { Enabled = true, Flags = Obnevio.Workflow.ComponentModel.BusinessProcess.WorkflowBusinessProcessFlags.ApprovalType, ConnectionProfileId = profileId.ToString() };
                        using (MainForm form = new MainForm())
                        using (var answer = new System.Windows.Forms.Timer { Interval = 200 })
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), root, name);
                            string asked = null;
                            answer.Tick += (s, e) =>
                            {
                                // Looks for any window other than the main one with a button whose
                                // text contains Yes, which is the take-over question. Stop keeps
                                // this timer from clicking later boxes.
                                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Controls.OfType<Button>().Any(b => b.Text.Contains("Yes")));
                                if (box == null)
                                    return;
                                answer.Stop();
                                // The box's title is kept; the fact only checks that a question
                                // was asked.
                                asked = box.Text;
                                box.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
                            };
                            answer.Start();
                            // Invoke blocks in the question box's modal loop until the timer
                            // clicks Yes.
                            var published = (Notifications.WorkflowPublishedNotification)new PublishWorkflowAction(document, PublishWorkflowActionFlags.HideResultPrompt).Invoke();

                            // Its business-process rule configured (Workflow > Business Process): the instructions typed in the
                            // dialog go to the repository's process and the rule on the server names the process.
                            StartingRule rule = published.WorkflowObject.ConstructNewStartingRule(Obnevio.Workflow.ComponentModel.Conditions.Rules.StartingRuleType.BusinessProcess);
                            rule.Name = name;
                            rule.Create();
                            // The first timer is finished before the second starts, so the two
                            // handlers never click at the same time.
                            answer.Dispose();
                            using (var configure = new System.Windows.Forms.Timer { Interval = 200 })
                            {
                                configure.Tick += (s, e) =>
                                {
                                    // A box with a Yes button is answered first. While one is
                                    // open, the tick does nothing more.
                                    Form warning = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.OfType<Button>().Any(b => b.Text.Contains("Yes")));
                                    if (warning != null)
                                        warning.Controls.OfType<Button>().First(b => b.Text.Contains("Yes")).PerformClick();
                                    BusinessProcessConfigurationForm dialog = Application.OpenForms.OfType<BusinessProcessConfigurationForm>().FirstOrDefault();
                                    // Instructions already set means OK has been posted, so later
                                    // ticks only answer warnings.
                                    if (dialog == null || warning != null || dialog.InstructionsControl.Instructions == "Sign the order")
                                        return;
                                    dialog.InstructionsControl.Instructions = "Sign the order";
                                    // Clicked after the tick, so that the next tick answers the no-filters warning OK asks first.
                                    dialog.BeginInvoke((Action)((Button)dialog.Controls.Find("uxOK", true).Single()).PerformClick);
                                };
                                configure.Start();
                                var manage = new ManageBusinessProcessAction(published.WorkflowObject, rule);
                                // Invoke blocks in the configuration dialog's modal loop, where
                                // the timer fills the dialog in and confirms it.
                                Assert.Null(manage.Invoke().Error);
                                Assert.False(manage.WasCancelled);
                            }
                            var ruleDocument = new Obnevio.Workflow.ComponentModel.Objects.ClientStartingRuleDocument();
                            // The rule stored on the server is parsed so its process id can be
                            // compared with the repository process's id.
                            ruleDocument.LoadXml(published.WorkflowObject.Connection.Database.GetStartingRule(name).RuleValue);
                            // The fact reads this array by position and expects the source to be
                            // WF: followed by the service name.
                            return new[] { published.WorkflowObject.Name, process.Source, asked, ServerApplication.Instance.ServiceName, process.StartInstructions, ruleDocument.BusinessProcessId == process.Id ? "same" : "other" };
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }

            // The search pane and toolbox: the criteria saved under the name typed in the name dialog show among the
            // toolbox's saved searches; the pane's Search and the toolbox item each run them on the server (over running and
            // ended instances together) and the button reads Search again.
            public string SaveAndSearchFromThePane()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18738");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        WFSettings.Current = WFSettings.Current ?? new WFSettings();
                        string name = "Pane " + Guid.NewGuid().ToString("N");
                        using (MainForm form = new MainForm())
                        {
                            DUIManager.Instance.Initialize(form);
                            WorkflowApplication.Default.Registration = registration;
                            var pane = DUIManager.Instance.SearchControl;
                            var toolbox = DUIManager.Instance.SearchToolbox;
                            // With its window made, the toolbox shows the search's error on this thread.
                            Assert.NotEqual(IntPtr.Zero, toolbox.Handle);
                            pane.ProcessNotification(new Notifications.ConnectionHealthNotification(true));
                            // The criteria are limited to a name no other test uses, so only this
                            // search's results could match.
                            pane.LoadFilterOptions(new SearchFilterOptions { WorkflowName = name });
                            // The user names the search and closes the error box.
                            var user = new System.Windows.Forms.Timer { Interval = 200 };
                            // Every tick answers OK to each open dialog, and a rename dialog first
                            // gets the search's name.
                            user.Tick += (s, e) =>
                            {
                                foreach (AbstractDialogForm dialog in Application.OpenForms.OfType<AbstractDialogForm>().ToList())
                                {
                                    if (dialog is RenameDialog)
                                        ((RenameDialog)dialog).NewName = name;
                                    dialog.DialogResult = DialogResult.OK;
                                }
                            };
                            user.Start();
                            // The pane's menu as a click on its item tells it (Mono's PerformClick does not reach the menu's ItemClicked).
                            Action<string> click = item => typeof(ToolStrip).GetMethod("OnItemClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                                .Invoke(pane.ContextMenuStrip, new object[] { new ToolStripItemClickedEventArgs(pane.ContextMenuStrip.Items[item]) });
                            // The save prompts for a name, which the timer supplies.
                            click("uxSaveMenuItem");
                            // Listed as at the designer's start, the saved search shows in the search toolbox.
                            new Actions.RetrieveUserSearchFiltersAction().Invoke();
                            // Single fails unless exactly one toolbox item has the saved name.
                            var saved = (Obnevio.UI.Toolbox2.ToolboxItem)toolbox.Categories.SelectMany(c => c.Items).Single(i => i.Name == name);

                            Exception error = null;
                            var searched = new List<string>();
                            var finished = new AutoResetEvent(false);
                            // Records the workflow name of each search as it starts. Two entries
                            // are expected, one per run.
                            SearchManager.Instance.SearchStarting += (s, e) => searched.Add(e.Value.WorkflowName);
                            SearchManager.Instance.SearchFinished += (s, e) => { error = e.Value; finished.Set(); };
                            click("uxSearchMenuItem");
                            Assert.True(Pumped(finished));
                            // Once finished, the pane's only button reads Search again.
                            Assert.Equal("Search", pane.Controls.OfType<Button>().Single().Text);
                            // Activated in the toolbox, the saved search runs again.
                            saved.Activate();
                            Assert.True(Pumped(finished));
                            user.Dispose();
                            // Both searches, from the pane and from the toolbox, ran with the
                            // saved criteria's name.
                            Assert.Equal(new[] { name, name }, searched);
                            // Null means no search reported an error, which the fact asserts.
                            return error == null ? null : error.Message;
                        }
                    }
                    finally
                    {
                        host.Close();
                    }
                }
            }
        }

        [Fact]
        public void PublishedWorkflowRunsAndIsFoundInTracking()
        {
            ManagementHost.InServerDomain<IsolatedRun>("Server").PublishRunAndTrack();
        }

        [Fact]
        public void AWorkflowIsDeletedFromTheDesigner()
        {
            string[] deleted = ManagementHost.InServerDomain<IsolatedRun>("Delete").DeleteFromTheDesigner();
            // The titles of the two choosers, in the order the actions opened them.
            Assert.Equal(new[] { "Open published workflows", "Delete workflow" }, deleted.Take(2));
            // The message for a missing workflow must name it.
            Assert.Contains("Workflow has not been found: " + deleted[2], deleted[3]);
            // The trace output of the delete must have no unrecognized-type message.
            Assert.DoesNotContain("Unrecognized type", deleted[4]);
        }

        [Fact]
        public void ASearchIsSavedAndRunFromTheSearchPane()
        {
            Assert.Null(ManagementHost.InServerDomain<IsolatedRun>("Search").SaveAndSearchFromThePane());
        }

        [Fact]
        public void AWorkflowIsPublishedFromTheDesigner()
        {
            int[] ids = ManagementHost.InServerDomain<IsolatedRun>("Publish").PublishFromTheDesigner();
            // The second publish updated the same workflow, and the canvas stored that id.
            Assert.Equal(ids[0], ids[1]);
            Assert.Equal(ids[0], ids[2]);
            // The kept version is one more than the first publish's, so it is the second publish's
            // version.
            Assert.Equal(ids[3] + 1, ids[4]);
        }

        [Fact]
        public void PublishingFromTheDesignerSubscribesThePublisherToTerminationEmails()
        {
            // The new workflow's termination e-mails must hold the address the settings gave.
            Assert.Equal("designer@localhost", ManagementHost.InServerDomain<IsolatedRun>("Subscribe").PublishSubscribingThePublisher());
        }

        [Fact]
        public void ABusinessProcessIsTakenOverAndConfiguredFromTheDesigner()
        {
            string[] result = ManagementHost.InServerDomain<IsolatedRun>("Process").PublishTakingOverABusinessProcess();
            Assert.StartsWith("Process ", result[0]);
            // result[3] is the server's service name, and the taken-over process's source becomes
            // WF: followed by it.
            Assert.Equal("WF:" + result[3], result[1]);
            Assert.NotNull(result[2]);
            Assert.Contains("Sign the order", result[4]);
            // The stored rule names the same process id as the repository's process.
            Assert.Equal("same", result[5]);
        }
    }
}
