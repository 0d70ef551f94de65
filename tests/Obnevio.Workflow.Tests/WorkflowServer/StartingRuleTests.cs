/*
 * Runs the designer's Add Starting Rule and publishing wizard against a live server and checks the
 * rules the server stores. A workflow is published through the management API, then the wizard is
 * driven by a Windows Forms timer that fills in pages and presses Next on the UI thread while the
 * wizard's modal loop runs. The same tick handler is reused three times: for a condition rule, a
 * schedule rule, and a full publish of a new canvas. Between uses, ruleName and ticks are reset.
 * The work runs in a separate domain through a MarshalByRefObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.IdentityModel.Tokens;
using Obnevio.UI.Wizard;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Conditions.Rules;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Designer.UI.Publishing;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.Runtime;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The designer's Add Starting Rule and Publish: the publishing wizard publishes a canvas and makes condition and schedule rules that the server keeps.
    public class StartingRuleTests : IClassFixture<EditControlTests.Display>
    {

        /// <summary>
        /// Derives from MarshalByRefObject so that InServerDomain can create it in another domain
        /// and the test can call it across that boundary.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            public void AddConditionRule()
            {
                var wcf = new WcfSubsystem(new DefaultCommunicationFactory(), new CustomCommunicationFactory());
                wcf.Create("wcfOperations");
                using (var server = new Server(wcf))
                {
                    var registration = new WorkflowServerRegistration("localhost:18787");
                    var host = ManagementHost.Open(wcf, registration);
                    try
                    {
                        using (var connection = new WorkflowConnection(WorkflowApplication.Default, registration, "Rule test"))
                        {
                            connection.Connect();
                            // A GUID in the name keeps runs against the same database from
                            // clashing over workflow or rule names.
                            string name = "Ruled " + Guid.NewGuid().ToString("N");
                            var publish = new OperationCommand(KnownOperation.PublishDefinition);
                            // The smallest definition the test uses: a sequential workflow proxy
                            // with only a name.
                            var source = new BinaryFileUpload { FileName = "ruled.wfx", Content = Encoding.UTF8.GetBytes("<SequentialWorkflowActivityProxy><Name>" + name + "</Name></SequentialWorkflowActivityProxy>") };
                            connection.ExecuteCommand(publish, new Dictionary<string, BinaryFileUpload> { { "Source", source } });
                            PublishedWorkflow published = connection.Database.GetPublishedWorkflow(name, true);

                            // Existing designer settings are kept, and new ones are created only
                            // when none are set.
                            WFSettings.Current = WFSettings.Current ?? new WFSettings();
                            using (MainForm form = new MainForm())
                            {
                                DUIManager.Instance.Initialize(form);
                                // Points the designer's actions at this test's server.
                                WorkflowApplication.Default.Registration = registration;
                                // The user names the rule, picks the Move event started on the entry's source folder, keeps the blank condition and publishes.
                                string ruleName = "Rule " + name;
                                int ticks = 0;
                                // Runs on the UI thread each time the timer fires, about every 200
                                // ms. After 150 ticks, roughly 30 seconds, it closes every form
                                // except the main form, so the blocking wizard call returns and
                                // the test fails instead of hanging. Nothing is done until a
                                // wizard is open and its Next button is enabled.
                                EventHandler tick = (s, e) =>
                                {
                                    PublishingWizard wizard = Application.OpenForms.OfType<PublishingWizard>().FirstOrDefault();
                                    if (++ticks > 150)
                                        Application.OpenForms.OfType<Form>().Where(f => f != form).ToList().ForEach(f => f.Close());
                                    if (wizard == null || !wizard.WizardControl.NextEnabled)
                                        return;
                                    if (wizard.CurrentPageType == PublishingWizardPageType.RuleProperties)
                                        wizard.RuleName = ruleName;
                                    if (wizard.CurrentPageType == PublishingWizardPageType.ConditionProperties)
                                    {
                                        wizard.EventType = ConditionStartingRuleTrigger.Move;
                                        wizard.InvokedEntry = ConditionStartingRuleTarget.CurrentFolder;
                                    }
                                    // Posted, so that a dialog the step shows does not stop this timer.
                                    wizard.BeginInvoke(new Action(() => typeof(Wizard).GetMethod("Next", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(wizard.WizardControl, null)));
                                };
                                // A Windows Forms timer fires through the message loop, which the
                                // modal wizard keeps running, so the handler can reach the wizard
                                // while Invoke is blocked.
                                var user = new Timer { Interval = 200 };
                                user.Tick += tick;
                                user.Start();
                                DateTime before = DateTime.UtcNow;
                                // Blocks until the wizard closes. The result is cast to the
                                // notification that lists the rules that were created.
                                var created = (Notifications.RulesCreatedNotification)new AddStartingRuleAction(published).Invoke();
                                // Disposing stops the timer, so the handler no longer acts on
                                // later wizards.
                                user.Dispose();

                                Assert.Equal(ruleName, Assert.Single(created.StartingRules).Name);
                                // The rule is read back from the server's database, not from the
                                // designer's notification.
                                var rule = Assert.IsType<ConditionStartingRule>(connection.Database.GetStartingRule(ruleName));
                                Assert.Equal(published.Id, rule.WorkflowId);
                                Assert.True(rule.IsActive);
                                Assert.Equal(ConditionStartingRuleTrigger.Move, rule.Trigger);
                                Assert.Equal(ConditionStartingRuleTarget.CurrentFolder, rule.WorkflowInvokeTarget);
                                Assert.Contains("Type=\"Name\"", rule.RuleValue);
                                // The published workflow object the designer holds must also list
                                // the new rule.
                                Assert.Equal(ruleName, Assert.Single(published.StartingRules).Name);
                                // The subscribers see that the rules changed (and read them again).
                                Assert.True(connection.Database.PublishingStats.RulesLastModifedUTC >= before);

                                // A schedule rule (the schedule editor's new daily trigger) is scheduled by the server at once.
                                ruleName = "Schedule " + name;
                                // Reset so that the 150-tick limit counts again from zero for this
                                // run.
                                ticks = 0;
                                user = new Timer { Interval = 200 };
                                user.Tick += tick;
                                user.Start();
                                // The second argument, true, requests a schedule rule instead of a
                                // condition rule.
                                new AddStartingRuleAction(published, true).Invoke();
                                user.Dispose();
                                StartingRule schedule = connection.Database.GetStartingRule(ruleName);
                                Assert.Equal(StartingRuleType.Schedule, schedule.RuleType);
                                Assert.True(ScheduledTaskHelper.DoesScheduleExist(schedule.RuleId, published.Id));
                                // The stored RuleValue must parse as a trigger that has a next
                                // firing time after now.
                                Assert.NotNull(Obnevio.Project.TaskScheduler.Trigger.Create(schedule.RuleValue).NextEventAfter(DateTime.Now));

                                // Publish with the wizard: a new canvas is published under the name typed (the validation form answered OK), then its rule made.
                                string newName = "Wizard " + name;
                                ruleName = "Rule " + newName;
                                ticks = 0;
                                IWorkflowUIDocument document = DUIManager.Instance.CreateNewCanvas(typeof(SequentialWorkflowCanvas), new LfSequentialWorkflowProxy(), newName);
                                user = new Timer { Interval = 200 };
                                // Before the shared handler runs, this closes any other modal
                                // dialog, such as the validation form, with OK. On the workflow
                                // properties page it types the new name.
                                user.Tick += (s, e) =>
                                {
                                    // The matching forms are copied with ToList before the loop,
                                    // so setting DialogResult does not change the collection being
                                    // iterated.
                                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !(f is PublishingWizard)).ToList())
                                        open.DialogResult = DialogResult.OK;
                                    PublishingWizard wizard = Application.OpenForms.OfType<PublishingWizard>().FirstOrDefault();
                                    if (wizard != null && wizard.CurrentPageType == PublishingWizardPageType.WorkflowProperties)
                                        wizard.WorkflowName = newName;
                                    tick(s, e);
                                };
                                user.Start();
                                // The driver shows the wizard modally on the main form and returns
                                // its result, which must be OK.
                                using (var driver = new PublishingWizardDriver(document))
                                    Assert.Equal(DialogResult.OK, driver.ShowWizard(form));
                                user.Dispose();
                                // The workflow must exist under the name typed into the wizard and
                                // carry exactly the one rule made after publishing.
                                PublishedWorkflow wizardPublished = connection.Database.GetPublishedWorkflow(newName, true);
                                Assert.Equal(ruleName, Assert.Single(wizardPublished.StartingRules).Name);
                            }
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
        public void AConditionRuleMadeInTheWizardIsKeptByTheServer()
        {
            // Runs the whole scenario in a server domain named "Rule" and calls the isolated
            // method there.
            ManagementHost.InServerDomain<IsolatedRun>("Rule").AddConditionRule();
        }
    }
}
