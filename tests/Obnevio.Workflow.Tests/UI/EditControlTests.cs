using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.AssignTemplate;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.DocumentEditing;
using Obnevio.Workflow.Activities.DocumentEditing.UI;
using Obnevio.Workflow.Activities.Json;
using Obnevio.Workflow.Activities.Json.UI;
using Obnevio.Workflow.Activities.ScheduleOcr;
using Obnevio.Workflow.Activities.Sequence;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // The properties pane shows an activity's properties in the edit controls its attributes name;
    // what is entered in a control goes to the activity.
    public class EditControlTests : IClassFixture<EditControlTests.Display>
    {
        [Fact]
        public void PurgeCheckedInTheDeleteEntryEditControlReachesTheActivity()
        {
            DeleteEntryActivityProxy delete = new DeleteEntryActivityProxy();
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = delete;
                Control control = (Control)pane.GetProperty("Options").EditControl;
                CheckBox purge = (CheckBox)control.Controls.Find("uxPurgeCheckbox", true).Single();

                purge.Checked = true;

                Assert.True(delete.Options.PurgeEntry);
                Assert.False(delete.Options.EmptyFoldersOnly);
            }
        }

        // The Read JSON step's expression dialog, opened on the second of three expressions: its token list offers the
        // expressions before it as previous items, not those after it, and its own unchanged name is no duplicate.
        [Fact]
        public void ReadJsonDialogOffersOnlyTheExpressionsBeforeTheOneEdited()
        {
            ReadJsonActivityProxy step = new ReadJsonActivityProxy { DisplayName = "Order" };
            step.Options = new System.Collections.Generic.List<JsonParsingOptions> { new JsonParsingOptions { Name = "First", JPathExpression = "$.a" }, new JsonParsingOptions { Name = "Second", JPathExpression = "$.b" }, new JsonParsingOptions { Name = "Third", JPathExpression = "$.c" } };
            string[] offered = null;
            bool canConfirm = false;
            using (Form host = new Form())
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                pane.SelectedObject = step;
                host.Controls.Add(pane);
                host.Show(); // a record is selected only in a list that shows
                RecordList records = ((Control)pane.GetProperty("Options").EditControl).Controls.OfType<RecordList>().Single();
                answer.Tick += (s, e) =>
                {
                    ReadJsonDialog dialog = Application.OpenForms.OfType<ReadJsonDialog>().FirstOrDefault();
                    if (dialog == null)
                        return;
                    answer.Stop();
                    ControlWithTokensMenu expression = (ControlWithTokensMenu)dialog.Controls.Find("uxJPathControlWithTokensMenu", true).Single();
                    expression.TokenButton.PerformClick();
                    offered = expression.Tokens.Single(t => t.Text == Obnevio.Workflow.Resources.PreviousItems).Children.Select(t => t.Text).ToArray();
                    canConfirm = dialog.Controls.Find("uxOK", true).Single().Enabled;
                    ((Button)dialog.Controls.Find("uxCancel", true).Single()).PerformClick();
                };
                answer.Start();
                records.Controls.OfType<ListView>().Single().Items[1].Selected = true;
                records.EditSelected();
            }
            Assert.Equal(new[] { "First" }, offered);
            Assert.True(canConfirm);
        }

        // The Read JSON step's expression dialog: all matches as multiple values stored into a token that holds one value is
        // an error that keeps OK off; choosing to generate a token instead clears it.
        [Fact]
        public void ReadJsonDialogClearsTheMultiValueErrorWhenATokenIsGenerated()
        {
            var root = new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy { DisplayName = "Orders" };
            var workflow = new Obnevio.Workflow.ComponentModel.SequentialWorkflowCanvas(root);
            root.AddChild(new ReadJsonActivityProxy { DisplayName = "First", Options = new System.Collections.Generic.List<JsonParsingOptions> { new JsonParsingOptions { Name = "Total", JPathExpression = "$.t", GenerateToken = true } } });
            ReadJsonActivityProxy step = new ReadJsonActivityProxy { DisplayName = "Order" };
            root.AddChild(step);
            JsonParsingOptions item = new JsonParsingOptions { Name = "Totals", JPathExpression = "$.a", GenerateToken = false, SurrogateTokenName = "%(First_Total)", MatchType = Obnevio.Workflow.Activities.PatternMatching.PatternMatchingMatchType.AllMatchesMV };
            using (ReadJsonDialog dialog = new ReadJsonDialog(step, item, new System.Collections.Generic.List<JsonParsingOptions> { item }))
            {
                Control ok = dialog.Controls.Find("uxOK", true).Single();
                Assert.False(ok.Enabled);

                ((RadioButton)dialog.Controls.Find("uxGenerateTokenRadio", true).Single()).Checked = true;

                Assert.True(ok.Enabled);
            }
        }

        // The assign-template step's template control refreshes its context (tokens, template list) when it is shown.
        [Fact]
        public void RemoveChosenInTheTemplateEditControlReachesTheActivity()
        {
            AssignTemplateActivityProxy assign = new AssignTemplateActivityProxy();
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = assign;
                Control control = (Control)pane.GetProperty("Template").EditControl;

                ((RadioButton)control.Controls.Find("uxRemove", true).Single()).Checked = true;

                Assert.Equal(AssignTemplateAction.Remove, assign.Template.Action);
            }
        }

        // The synchronization sequence's options control: the workflow scope chosen reaches the proxy's options (a new clone), the rest kept.
        [Fact]
        public void WorkflowScopeChosenInTheSynchronizationEditControlReachesTheSequence()
        {
            SimpleSynchronizationSequenceProxy sequence = new SimpleSynchronizationSequenceProxy();
            SimpleSynchronizationOptions before = sequence.Options;
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = sequence;
                Control control = (Control)pane.GetProperty("Options").EditControl;

                ((RadioButton)control.Controls.Find("uxWorkflowScope", true).Single()).Checked = true;

                Assert.True(sequence.Options.WorkflowScoped);
                Assert.NotSame(before, sequence.Options);
                Assert.Equal(before.LockingCriteria, sequence.Options.LockingCriteria);
                Assert.Equal(60000, sequence.Options.LockingTimeout);
            }
        }

        // The schedule-OCR step's settings control: the language chosen (English first in its list) and the speed choice reach the proxy.
        [Fact]
        public void LanguageChosenInTheOcrSettingsEditControlReachesTheStep()
        {
            ScheduleOcrActivityProxy ocr = new ScheduleOcrActivityProxy();
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = ocr;
                Control control = (Control)pane.GetProperty("OcrSettingOptions").EditControl;

                ((ComboBox)control.Controls.Find("uxLanguageCombobox", true).Single()).SelectedIndex = 0;
                ((RadioButton)control.Controls.Find("uxSpeedRadioButton", true).Single()).Checked = true;

                Assert.Equal("English", ocr.OcrSettingOptions.Language);
                Assert.Equal(OmniPageOcrOptimization.Speed, ocr.OcrSettingOptions.Optimization);
            }
        }

        // The Business Process Step's due-date control: its duration control shows the options' DueDate and writes
        // nothing to the step itself; the due date ticked and its days typed reach the step through the outer control
        // and stay there when the pane shows the due date again.
        [Fact]
        public void DueDateSetInTheBusinessProcessStepsDueDateEditControlReachesTheStep()
        {
            EntityStepActivityProxy step = new EntityStepActivityProxy();
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = step;
                Control control = (Control)pane.GetProperty("DueDate").EditControl;

                ((CheckBox)control.Controls.Find("uxHasADueDate", true).Single()).Checked = true;
                ((TokenSpinControlWithMenu)control.Controls.Find("uxDays", true).Single()).Value = "3";
                pane.UpdatePropertyValue("DueDate"); // as the designer does when a token in the due date is renamed

                Assert.True(step.DueDate.Enabled);
                Assert.Equal("3", step.DueDate.DueDate.Days);
            }
        }

        // The Word document step's dialog for one modification opens a data merge item that holds no merge items on its
        // data panel, and gives it back with its table and no merge items.
        [Fact]
        public void ADataMergeWithoutMergeItemsOpensInTheWordStepsModificationDialog()
        {
            MailMergeOptions merge = new MailMergeOptions { ItemType = ManipulationItemType.RegionMerge, TableName = "Orders", SimpleMergeItems = null };
            using (ConfigureModificationsDialog dialog = new ConfigureModificationsDialog(new ManipulateWordDocumentActivityProxy(), merge))
            {
                MailMergeOptions result = (MailMergeOptions)dialog.GetResult();
                Assert.Equal("Orders", result.TableName);
                Assert.Empty(result.SimpleMergeItems);
            }
        }

        // Windows Forms under Mono needs an X display: without one, a virtual one (Xvfb) is started,
        // once for the test run (Mono keeps its X connection for the whole process, so every class
        // using this fixture shares it); it ends with the tests' domain.
        public sealed class Display
        {
            private static readonly object started = new object();

            public Display()
            {
                lock (started)
                {
                    if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")) || Environment.OSVersion.Platform != PlatformID.Unix)
                        return;
                    int number = 90 + Process.GetCurrentProcess().Id % 100;
                    while (File.Exists("/tmp/.X" + number + "-lock"))
                        number++;
                    Process xvfb = Process.Start(new ProcessStartInfo("Xvfb", ":" + number + " -nolisten tcp") { UseShellExecute = false });
                    EventHandler stop = (sender, e) => { if (!xvfb.HasExited) xvfb.Kill(); };
                    AppDomain.CurrentDomain.DomainUnload += stop;
                    AppDomain.CurrentDomain.ProcessExit += stop;
                    for (int i = 0; i < 50 && !File.Exists("/tmp/.X11-unix/X" + number); i++)
                        Thread.Sleep(100);
                    Environment.SetEnvironmentVariable("DISPLAY", ":" + number);
                }
            }
        }
    }
}
