using System.Linq;
using System.Windows.Forms;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.Delay;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.UI
{
    // The properties pane shows an activity's properties in the edit controls its attributes name;
    // what is typed in a control goes to the activity.
    public class EditControlTests
    {
        [Fact]
        public void DaysTypedInTheDelayEditControlReachTheActivity()
        {
            DelayActivityProxy delay = new DelayActivityProxy();
            using (PropertyEditPanelContainer pane = new PropertyEditPanelContainer())
            {
                pane.SelectedObject = delay;
                Control control = (Control)pane.GetProperty("Duration").EditControl;
                TokenSpinControlWithMenu days = (TokenSpinControlWithMenu)control.Controls.Find("uxDays", true).Single();

                days.Value = "3";

                Assert.Equal("3", delay.Duration.Days);
                Assert.False(delay.Duration.UseSpecificDateTime);
            }
        }
    }
}
