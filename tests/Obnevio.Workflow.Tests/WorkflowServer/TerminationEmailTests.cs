/*
 * Builds the notice for a terminated workflow instance, sends it through SMTP settings whose
 * pickup directory receives the message as a file, and checks the prefixed subject, the recipient
 * and the reason in that file.
 */
using System;
using System.IO;
using System.Workflow.Runtime;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.WorkflowServer
{
    // The e-mail about a terminated instance is composed and sent through an e-mail server that delivers to a pickup directory.
    public class TerminationEmailTests
    {
        [Fact]
        public void TerminatedInstanceEmailIsSentWithPrefixAndReason()
        {
            // A new directory with a GUID in its name, so that the single file found below can
            // only be this test's message.
            string pickup = Path.Combine(Path.GetTempPath(), "i21-pickup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pickup);
            // A terminated completion context with the reason "Disk full", which must appear in
            // the message text.
            var context = new WorkflowCompletionHandlerContext(Guid.NewGuid(), WorkflowStatus.Terminated, "Disk full", "Orders", 3, "Orders");
            var email = new TerminatedInstanceEmail(context) { EmailPrefix = "[WF]" };
            email.PrepareEmailForSend(null);
            // The recipient is set after PrepareEmailForSend, and the test expects it in the
            // written message.
            email.ToAddress = "admin@example.com";

            email.Send(new EmailServerProperties { Host = "localhost", PickupDirectory = pickup, SendTimeout = 5000, FromAddress = "wf@example.com" }, null);

            string message = File.ReadAllText(Assert.Single(Directory.GetFiles(pickup)));
            // The prefix must begin the subject, followed by a space.
            Assert.Contains("Subject: [WF] ", message);
            Assert.Contains("admin@example.com", message);
            Assert.Contains("Disk full", message);
            Directory.Delete(pickup, true);
        }
    }
}
