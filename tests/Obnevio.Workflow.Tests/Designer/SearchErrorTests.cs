/*
 * Runs inside a server domain, with a main window whose registration points at an address where no
 * server answers. It records the error from SearchFinished, and a Windows Forms timer plays the
 * user: every 200 ms it logs each open ShortErrorDialog with the thread that owns it and whether
 * its message matches that error, then closes the dialogs owned by the window's thread. After the
 * click, messages are pumped until the search has ended, the button shows its idle text again and
 * no error dialog is open, or for at most 300 rounds. The test compares the returned lines to an
 * exact list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Designer;
using Obnevio.Workflow.Designer.UI;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Tests.UI;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.UI.Search;
using Xunit;

namespace Obnevio.Workflow.Tests.Designer
{
    // A search that ends with an error (the designer's default search, with no workflow server answering) shows the error
    // in a dialog on the window's thread, where it can be closed, and the search pane takes its next search: with the
    // search toolbox closed, as it is while designing.
    public class SearchErrorTests : IClassFixture<EditControlTests.Display>
    {
        public class IsolatedRun : MarshalByRefObject
        {
            public string[] SearchWithAnError()
            {
                var seen = new List<string>();
                // No workflow server answers at this address.
                var registration = new WorkflowServerRegistration("localhost:19920");
                WFSettings.Current = new WFSettings();
                using (MainForm form = new MainForm())
                {
                    DUIManager.Instance.Initialize(form);
                    WorkflowApplication.Default.Registration = registration;
                    Exception error = null;
                    bool ended = false;
                    // e.Value carries the search's exception, and ended is set whether or not
                    // there was one.
                    SearchManager.Instance.SearchFinished += (s, e) => { error = e.Value; ended = true; };
                    var user = new System.Windows.Forms.Timer { Interval = 200 };
                    user.Tick += (s, e) =>
                    {
                        foreach (ShortErrorDialog dialog in Application.OpenForms.OfType<ShortErrorDialog>().ToList())
                        {
                            // InvokeRequired is true for a dialog created on another thread. If
                            // the error has not yet arrived, error?.Message is null and the match
                            // reads False.
                            seen.Add((dialog.InvokeRequired ? "worker thread: " : "window's thread: ") + (dialog.Error.Message == error?.Message));
                            // Only dialogs owned by this thread are closed, by setting
                            // DialogResult.
                            if (!dialog.InvokeRequired)
                                dialog.DialogResult = DialogResult.OK;
                        }
                    };
                    user.Start();
                    SearchContainer pane = DUIManager.Instance.SearchControl;
                    // A healthy-connection notification reaches the pane before the click,
                    // although no server answers.
                    pane.ProcessNotification(new Notifications.ConnectionHealthNotification(true));
                    Button search = pane.Controls.OfType<Button>().Single();
                    // The button's text is read before the click, and the loop below waits for it
                    // to return to that value.
                    string idle = search.Text;
                    search.PerformClick();
                    // At most 300 rounds of a 50 ms sleep, about 15 seconds, before the results
                    // are recorded anyway.
                    for (int wait = 0; wait < 300 && (!ended || search.Text != idle || Application.OpenForms.OfType<ShortErrorDialog>().Any()); wait++)
                    {
                        Thread.Sleep(50);
                        Application.DoEvents();
                    }
                    // The timer is disposed before the final lines are added, so no further tick
                    // can append after them.
                    user.Dispose();
                    seen.Add("error: " + (error != null));
                    seen.Add("search pane ready: " + (search.Text == idle));
                }
                return seen.ToArray();
            }
        }

        [Fact]
        public void ASearchErrorIsShownOnTheWindowsThread()
        {
            // Exactly one dialog line is expected, from the window's thread with a matching
            // message; a dialog shown from a worker thread would add a different line.
            Assert.Equal(new[] { "window's thread: True", "error: True", "search pane ready: True" },
                ManagementHost.InServerDomain<IsolatedRun>("SearchError").SearchWithAnError());
        }
    }
}
