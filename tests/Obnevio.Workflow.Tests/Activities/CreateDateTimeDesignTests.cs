/*
 * Drives the Create Date/Time edit control as a user would, then runs the published workflow to
 * check the resulting token. A WinForms timer fires while AddNewRecord is running, finds the
 * dialog, fills it and clicks OK, so the token is added through the real UI path. The designed
 * workflow is then published and run on a fresh server, and the token is resolved against the
 * completed root.
 */
using System.Linq;
using System.Windows.Forms;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.ComponentModel;
using Obnevio.UI;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateDateTime;
using Obnevio.Workflow.Activities.CreateDateTime.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Compiler;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // A Create Date/Time step as the designer makes it: a token added through the step's edit control (its dialog
    // given a date by its parts and no time, the new token's "add 1 day" adjustment kept), published and run.
    public class CreateDateTimeDesignTests : IClassFixture<UI.EditControlTests.Display>
    {
        [Fact]
        public void ATokenMadeInTheDialogIsCalculatedWhenTheWorkflowRuns()
        {
            CreateDateTimeActivityProxy step = new CreateDateTimeActivityProxy { DisplayName = "Due" };
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Dates" };
            designed.AddChild(step);
            // Constructed only for its effect on the designed workflow; the instance is not kept.
            new SequentialWorkflowCanvas(designed);
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            using (Timer answer = new Timer { Interval = 50 })
            {
                pane.SelectedObject = step;
                Control control = (Control)pane.GetProperty("DateTimes").EditControl;
                // Every 50 ms the handler closes any form other than the dialog, so a stray window
                // cannot hold the test, and keeps waiting until the dialog appears.
                answer.Tick += (s, e) =>
                {
                    CreateDateTimeDialog dialog = Application.OpenForms.OfType<CreateDateTimeDialog>().FirstOrDefault();
                    foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != dialog).ToArray())
                        other.Close();
                    if (dialog == null)
                        return;
                    // Stopping first keeps a later tick from filling the dialog again while OK is
                    // being handled.
                    answer.Stop();
                    dialog.Controls.Find("uxName", true).Single().Text = "At";
                    ((SpecifyDateControl)dialog.Controls.Find("uxDate", true).Single()).Value = new SpecifyDateControl.Date(
                        DateSpecificationStyle.ComponentsDate, "", 1, "", System.DayOfWeek.Monday, "", "3", "14", "2026");
                    SpecifyTimeControl time = (SpecifyTimeControl)dialog.Controls.Find("uxTime", true).Single();
                    // The dialog's existing token time is carried over, so only the style changes
                    // to no time.
                    time.Value = new SpecifyTimeControl.Time(TimeSpecificationStyle.NoTime, time.Value.TokenTime, "", "", "", HourStyle.Am, "");
                    Button ok = (Button)dialog.Controls.Find("uxOK", true).Single();
                    // If the values leave OK disabled, the dialog is closed instead, and the test
                    // fails at step.DateTimes.Single() rather than hanging.
                    if (ok.Enabled)
                        ok.PerformClick();
                    else
                        dialog.Close();
                };
                answer.Start();
                control.Controls.OfType<RecordList>().Single().AddNewRecord();
            }
            CreateDateTimeTokenProxy token = step.DateTimes.Single();
            Assert.Equal(DateSpecificationStyle.ComponentsDate, token.DateStyle);

            using (Runtime.Server server = new Runtime.Server())
            {
                Activity workflow = new ProxyPublisher().Publish(designed);
                // The tick count in the name gives each run a new published name.
                Activity root = Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish("CreateDateTime" + System.DateTime.UtcNow.Ticks, workflow))).WorkflowDefinition;
                // The expected date is one day after the one entered in the dialog, formatted with
                // the thread culture's short date pattern.
                Assert.Equal(new System.DateTime(2026, 3, 15).ToShortDateString(), WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Due_At)"));
            }
        }
    }
}
