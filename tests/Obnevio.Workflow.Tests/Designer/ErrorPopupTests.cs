/*
 * Test that starts the designer in its own AppDomain with a saved workflow server on
 * localhost:19802 that does not answer. It shows the main form at fixed bounds and polls until the
 * error popup is visible. The isolated run reports the popup's offsets from the window's bottom
 * right corner and whether it runs on the window's thread as strings, which are compared in the
 * default domain.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // The designer starts with the workflow server chosen last, which does not answer: the error pops up at the bottom
    // right corner of the window as the designer placed it, shown on the window's thread.
    public class ErrorPopupTests : IClassFixture<EditControlTests.Display>
    {
        /// <summary>
        /// The class derives from MarshalByRefObject, so the test calls it through a proxy into the
        /// other domain; only the string array comes back.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] StartWithAServerThatDoesNotAnswer()
            {
                var seen = new List<string>();
                // Settings changed here belong to the isolated domain and are gone when the test's
                // own domain reads its settings.
                Obnevio.Workflow.Designer.Properties.Settings.Default.WorkflowServer = "localhost:19802";
                Obnevio.Workflow.Designer.Properties.Settings.Default.WorkflowServerHasBeenSet = true;
                WFSettings.Current = new WFSettings();
                using (MainForm form = new MainForm())
                {
                    DUIManager.Instance.Initialize(form);
                    // As DUIManagerSerializer.LoadFormPosition places the window before it shows.
                    form.StartPosition = FormStartPosition.Manual;
                    form.Bounds = new Rectangle(60, 40, 900, 700);
                    form.Show();
                    ErrorPopupForm popup = null;
                    // Polling 50 ms at a time for up to 600 rounds allows about 30 seconds;
                    // DoEvents pumps the form's messages in between.
                    for (int wait = 0; wait < 600 && popup == null; wait++)
                    {
                        Thread.Sleep(50);
                        Application.DoEvents();
                        // Only a popup that is visible with nonzero opacity counts as shown.
                        popup = Application.OpenForms.OfType<ErrorPopupForm>().FirstOrDefault(shown => shown.Visible && shown.Opacity > 0);
                    }
                    Assert.NotNull(popup);
                    // The offsets are the form's right and bottom edges minus the popup's, and
                    // "10, 10" is expected.
                    seen.Add("corner: " + (form.Right - popup.Right) + ", " + (form.Bottom - popup.Bottom));
                    // A false InvokeRequired means the popup belongs to the thread running this
                    // code, which also created the form.
                    seen.Add("window's thread: " + !popup.InvokeRequired);
                }
                return seen.ToArray();
            }
        }

        [Fact]
        public void AnErrorPopsUpAtTheWindowsCorner()
        {
            // The new domain gets the current setup, so it loads the same assemblies, but its
            // static state (DUIManager.Instance, settings) starts fresh.
            AppDomain domain = AppDomain.CreateDomain("ErrorPopup", null, AppDomain.CurrentDomain.SetupInformation);
            var run = (IsolatedRun)domain.CreateInstanceAndUnwrap(typeof(IsolatedRun).Assembly.FullName, typeof(IsolatedRun).FullName);
            Assert.Equal(new[] { "corner: 10, 10", "window's thread: True" }, run.StartWithAServerThatDoesNotAnswer());
        }
    }
}
