using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Workflow.Runtime;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.Email;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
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
                    ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.DefaultEmailServerId, id);
                    Email email = new Email { Subject = "Report", Body = "All done.", TextOnlyBodyFormat = true };
                    email.ToAddresses.Add("someone@localhost");
                    SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                    workflow.Activities.Add(new EmailActivity { Name = "Mail", Email = email });
                    Assert.IsType<WorkflowCompletedEventArgs>(server.Run(server.Publish(name, workflow)));
                }
                finally
                {
                    ServerApplication.GetOptions().SetServerOption(WorkflowServerOptionType.DefaultEmailServerId, previous);
                    smtp.Stop();
                }
            }
            lock (received)
            {
                Assert.Contains("MAIL FROM:<workflow@localhost>", received);
                Assert.Contains("RCPT TO:<someone@localhost>", received);
            }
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
