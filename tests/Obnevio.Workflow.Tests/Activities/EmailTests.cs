using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.Activities.Web;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's email step through the task runtime against SMTP on this machine.
    public class EmailTests
    {
        // A step that names no email server sends through the one the server options name as default (the executor's
        // fallback; WorkflowActivityTests sends through a named one).
        [Fact]
        public void WithoutAServerOfItsOwnTheStepUsesTheServersDefault()
        {
            List<string> received = Send((name, id) =>
            {
                ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.DefaultEmailServerId, id);
                SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                workflow.Activities.Add(new EmailActivity { Name = "Mail", Email = Mail(null) });
                return workflow;
            });
            Assert.Contains("MAIL FROM:<workflow@localhost>", received);
            Assert.Contains("RCPT TO:<someone@localhost>", received);
        }

        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>
            /// The lines the SMTP listener received from the designed email step, its server one of the workflow's; with an
            /// electronic file given, the step attaches the starting entry, a document holding that file.
            /// </summary>
            public string[] SendDesignedMail(string edoc = null)
            {
                TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
                smtp.Start();
                List<string> received = new List<string>();
                new Thread(() => Serve(smtp, received)) { IsBackground = true }.Start();
                try
                {
                    // The server makes each workflow's folder of files as its runtime starts (WorkflowFileSystem): the
                    // download step's options and the entry it downloads for the send step are kept there.
                    using (DesignedRun run = new DesignedRun(19114, new WorkflowFileSystem()))
                    {
                        EmailServerProperties properties = new EmailServerProperties { Name = run.Name, Host = "127.0.0.1", Port = ((IPEndPoint)smtp.LocalEndpoint).Port, FromAddress = "workflow@localhost" };
                        int id = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = run.Name, Type = WorkflowExternalObjectType.EmailServer, Value = properties.SaveXml() }, true);
                        EmailServerReference link = new EmailServerReference { Id = id, Name = run.Name };
                        Email email = Mail(link.InternalId);
                        Obnevio.RepositoryServer.Entry invoice = null;
                        if (edoc != null)
                        {
                            invoice = Invoice(run, edoc);
                            // No binding: the starting entry, its electronic file exported.
                            email.Attachments.ExportedEntries.Add(new ExportedEntryProxy { TypeOfAttachment = AttachmentType.Entry, Type = LFEntryType.Document,
                                Options = new ExportedEntryOptions { DocumentExportOption = DocumentExportStyle.ExportContents } });
                        }
                        var designed = run.Design(new EmailSequenceProxy { DisplayName = "Notify", Email = email });
                        designed.GetEmailServers(true).Add(link);
                        run.Complete(designed, invoice);
                    }
                }
                finally
                {
                    smtp.Stop();
                }
                lock (received)
                    return received.ToArray();
            }

            /// <summary>
            /// The files in the volume that a designed download step, its options as new (named by the entry's name token),
            /// writes into its output folder (one of the instance's) of the starting entry, the document "Invoice 7" holding a text file.
            /// </summary>
            public string[] DownloadDesignedEntry()
            {
                using (DesignedRun run = new DesignedRun(19116, new WorkflowFileSystem()))
                {
                    Obnevio.RepositoryServer.Entry invoice = Invoice(run, "order 7");
                    var download = new DownloadEntryActivityProxy { DisplayName = "Download", ProfileId = run.Profile.ProfileId, OutputPath = "Exports" };
                    WorkflowCompletedEventArgs done = run.Complete(run.Design(download), invoice);
                    string volume = WFPath.CreateAbsolutePath(ActivityUtils.GetWorkflowId(done.WorkflowDefinition), done.WorkflowInstance.InstanceId, @"Exports\" + WFVolumeBase.VolumeFileExtension);
                    using (WFVolumeReader reader = WFVolume.OpenReader(volume, WFVolumePathType.Workflow))
                        return reader.Select(file => file.Name + file.Extension).ToArray();
                }
            }

            /// <summary>The document "Invoice 7" in the run's repository, its electronic file a text file holding the text.</summary>
            private static Obnevio.RepositoryServer.Entry Invoice(DesignedRun run, string text)
            {
                Obnevio.RepositoryServer.Entry invoice = run.Repository.Create(null, run.Repository.Root, "Invoice 7", Obnevio.RepositoryServer.EntryKind.Document, false);
                using (run.Repository.Change())
                {
                    invoice.ElectronicFile = Encoding.ASCII.GetBytes(text);
                    invoice.Extension = "txt";
                }
                return invoice;
            }
        }

        // The email step of the designer, published through the server (a sequence holding the send step it publishes,
        // ActivityPublisher), mails through the workflow's email server, a server's one that points at SMTP on this machine.
        [Fact]
        public void DesignedEmailStepIsPublishedWithItsSendStep()
        {
            string[] received = ManagementHost.InServerDomain<IsolatedRun>("Mail").SendDesignedMail();
            Assert.Contains("MAIL FROM:<workflow@localhost>", received);
            Assert.Contains("RCPT TO:<someone@localhost>", received);
            Assert.Contains("Subject: Report", received);
        }

        // The email step attaching the starting entry: its download step (the processor's run, in a process of its own that
        // reaches the repository through the folder that the server's side names) puts the entry's electronic file among
        // the send step's attachments.
        [Fact]
        public void DesignedEmailStepAttachesTheStartingEntry()
        {
            string[] received = InSharedRepositories(() => ManagementHost.InServerDomain<IsolatedRun>("Mail").SendDesignedMail("order 7"));
            Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("order 7")), received);
        }

        // A download step as new names the exported file by the entry's name token: the processor gets the entry's name.
        [Fact]
        public void DesignedDownloadStepNamesTheFileAfterTheEntry()
        {
            Assert.Equal(new[] { "Invoice 7.lfe" }, InSharedRepositories(() => ManagementHost.InServerDomain<IsolatedRun>("Mail").DownloadDesignedEntry()));
        }

        // What the run gives with the repositories kept in a fresh folder (OBNEVIO_REPOSITORY_ROOT), which the external
        // processor's own process reaches too.
        private static T InSharedRepositories<T>(Func<T> run)
        {
            string repositories = Path.Combine(Path.GetTempPath(), "mail-repositories-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", repositories);
            try
            {
                return run();
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                try { Directory.Delete(repositories, true); } catch (IOException) { }
            }
        }

        // An email step of the designer attaching the starting entry and a file (the result file of a web request): the entry
        // is downloaded by a step of its own into the send step's attachments, the file goes into a file slot of the send step.
        [Fact]
        public void EntryAndFileAttachmentsArePublishedEachTheirWay()
        {
            Activity root = PublishMail(AttachmentType.Entry, AttachmentType.File);
            Assert.NotNull(root.GetActivityByName("Notify_Entry_0"));
            EmailActivity send = (EmailActivity)root.GetActivityByName("Notify_EmailWithAttachments");
            Assert.Equal(new[] { EmailAttachmentType.Volume, EmailAttachmentType.File }, send.Attachments.Attachments.Select(a => a.AttachmentType).ToArray());
        }

        // Five file attachments take the first five of the send step's eight file slots.
        [Fact]
        public void FileAttachmentsArePublishedIntoTheFileSlotsInTurn()
        {
            EmailActivity send = (EmailActivity)PublishMail(Enumerable.Repeat(AttachmentType.File, 5).ToArray()).GetActivityByName("Notify_EmailWithAttachments");
            Assert.Equal(new[] { "WorkflowFileData0", "WorkflowFileData1", "WorkflowFileData2", "WorkflowFileData3", "WorkflowFileData4" },
                send.Attachments.Attachments.Select(a => a.FilePropertyName));
        }

        // A workflow of a web request and the email step Notify with attachments of these types (a file: the request's result
        // file; an entry: the starting entry), published as the server's compiler does.
        private static Activity PublishMail(params AttachmentType[] attachments)
        {
            HttpWebRequestActivityProxy fetch = new HttpWebRequestActivityProxy { DisplayName = "Fetch" };
            Email email = Mail(null);
            foreach (AttachmentType type in attachments)
                email.Attachments.ExportedEntries.Add(new ExportedEntryProxy { TypeOfAttachment = type, Entry = type == AttachmentType.File ? new ActivityBindingProxy(fetch, "ResultFile") : null });
            SequentialWorkflowActivityProxy designed = new SequentialWorkflowActivityProxy { DisplayName = "Mails" };
            designed.AddChild(fetch);
            designed.AddChild(new EmailSequenceProxy { DisplayName = "Notify", Email = email });
            new SequentialWorkflowCanvas(designed);
            return new ProxyPublisher().Publish(designed);
        }

        private static Email Mail(string serverReference)
        {
            Email email = new Email { Subject = "Report", Body = "All done.", TextOnlyBodyFormat = true, ServerReference = serverReference };
            email.ToAddresses.Add("someone@localhost");
            return email;
        }

        // Runs the workflow made for an email server (its name and id) that points at an SMTP listener on this
        // machine; the lines the listener received. The default email server option is put back afterwards.
        private static List<string> Send(Func<string, int, Activity> workflowFor)
        {
            TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
            smtp.Start();
            List<string> received = new List<string>();
            new Thread(() => Serve(smtp, received)) { IsBackground = true }.Start();
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            {
                int previous = ServerApplication.GetOptions().GetServerOption<int>(WorkflowServerOptionType.DefaultEmailServerId);
                try
                {
                    string name = "Mail" + DateTime.UtcNow.Ticks;
                    EmailServerProperties properties = new EmailServerProperties { Name = name, Host = "127.0.0.1", Port = ((IPEndPoint)smtp.LocalEndpoint).Port, FromAddress = "workflow@localhost" };
                    int id = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.EmailServer, Value = properties.SaveXml() }, true);
                    Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflowFor(name, id))));
                }
                finally
                {
                    ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.DefaultEmailServerId, previous);
                    smtp.Stop();
                }
            }
            lock (received)
                return new List<string>(received);
        }

        // One SMTP session: every command is answered as a mail server does, each line kept.
        private static void Serve(TcpListener listener, List<string> received)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
            using (StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                writer.WriteLine("220 localhost");
                bool data = false;
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    lock (received) received.Add(line);
                    if (data)
                    {
                        if (line == ".")
                        {
                            data = false;
                            writer.WriteLine("250 queued");
                        }
                        continue;
                    }
                    string command = line.Length < 4 ? line : line.Substring(0, 4).ToUpperInvariant();
                    if (command == "EHLO" || command == "HELO")
                        writer.WriteLine("250 localhost");
                    else if (command == "DATA")
                    {
                        data = true;
                        writer.WriteLine("354 end with .");
                    }
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    else
                        writer.WriteLine("250 ok");
                }
            }
        }
    }
}
