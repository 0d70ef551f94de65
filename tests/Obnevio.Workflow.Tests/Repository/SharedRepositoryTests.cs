/*
 * Runs repository work in separate application domains made by ManagementHost, and once in a
 * separate processor process, all pointed at one repository root through OBNEVIO_REPOSITORY_ROOT.
 * This shows that what one side stores, another side sees. Side and ProcessSide derive from
 * MarshalByRefObject, so the test calls them through proxies and their fields live in their own
 * domain between calls. The variable is set before any domain is made and cleared in finally, and
 * each test uses a fresh GUID-named root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.PDF;
using Obnevio.Workflow.Activities.PDF.Field;
using Obnevio.Workflow.Activities.PDF.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.PDF.Field;
using Obnevio.Workflow.Pdf;
using Obnevio.Workflow.Tests.Processor;
using Xunit;

namespace Obnevio.Workflow.Tests.Repository
{
    // The processes of this machine that name one OBNEVIO_REPOSITORY_ROOT share its repositories: the external
    // processor, started in a process of its own as the runtime starts it, writes a PDF field of a document; the
    // test's side (a domain that reads that root), which holds the repository and listens to its notifications,
    // hears of the processor's write and reads the new value back. A domain has its own copy of the stand-in's objects,
    // as a process has.
    public class SharedRepositoryTests
    {
        /// <summary>
        /// Calls must come in order: AddDocumentAndListen opens the connection and subscribes, and
        /// Heard and CustomerOf then use those fields, which are null before it.
        /// </summary>
        public class Side : MarshalByRefObject
        {
            readonly ConnectionProfile profile = new ConnectionProfile("shared", "localhost", "SharedJobs", "admin", "secret");
            LFConnection connection;
            LFNotificationManager notifications;

            public int AddDocumentAndListen(string pdf)
            {
                // AddDocument runs inside this domain, so the document goes into the root the
                // domain reads.
                int entryId = PdfProcessorTests.AddDocument(profile, pdf);
                // The connection is kept in a field and left open after the method returns, so the
                // subscription below is still in place when Heard waits.
                connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90);
                notifications = connection.Repository.GetNotificationManager();
                notifications.Connect();
                // Subscribes to all activity, so any change in the repository, including a write
                // by another process, yields a notification.
                notifications.SubscribeNotification(LFSubscriptionType.All, null, LFNotificationSubscription.AllActivity, LFNotificationFlags.None);
                return entryId;
            }

            /// <summary>
            /// The options are built and serialized inside the domain; only the option file's path
            /// crosses back to the test.
            /// </summary>
            public string WriteOptions(int entryId, string dir)
            {
                PDFFieldProxy customer = PDFFieldProxyFactory.CreatePDFFieldProxy("Customer", "Customer", PDFFieldType.TextBox, 1, 0);
                customer.Selected = true;
                PDFUtility.SetFieldValue(customer, "Globex Ltd");
                var options = new PDFFormFieldTaskOptions
                {
                    TaskType = PDFFormFieldTaskType.FieldWriter,
                    ConnectionProfile = profile,
                    EntryInformation = new EntryInformation82 { Id = entryId },
                    PDFFields = new PDFFieldProxyCollection { customer },
                    PDFGroups = new System.Collections.Generic.List<PDFFieldGroup>(),
                    ResultPath = Path.Combine(dir, "result.xml"),
                    TargetPDFDestination = string.Empty
                };
                string optionFile = Path.Combine(dir, "run.PDFFields");
                using (XmlWriter writer = XmlWriter.Create(optionFile))
                    options.WriteXml(writer, null);
                return optionFile;
            }

            public string Heard()
            {
                // Waits with a limit of 10000 for the next notification; ?. yields null when none
                // arrives, and a using block accepts null. The result is the activity type's name,
                // which the test compares with WriteEdoc.
                using (LFNotification notification = notifications.WaitGetNotification(10000))
                    return notification?.Activity.Type.ToString();
            }

            /// <summary>
            /// Uses the connection opened by AddDocumentAndListen to export the entry's current PDF
            /// into the folder and return its Customer field.
            /// </summary>
            public string CustomerOf(int entryId, string dir)
            {
                string stored = Path.Combine(dir, "stored.pdf");
                using (LFElectFile electFile = ((ILFDocument)connection.Repository.GetEntryById(entryId)).ElectFile)
                using (LFElectFileReadStream stream = electFile.ReadStream)
                    stream.Export(stored);
                var reader = new PdfReader(stored);
                string value = reader.AcroFields.GetField("Customer");
                reader.Close();
                return value;
            }
        }

        // A business process and its entity, made in one process as the designer and the workflow server make them, are
        // read in another (through the server-object library, as a server set to use it reads them).
        public class ProcessSide : MarshalByRefObject
        {
            /// <summary>
            /// A repository of its own, apart from the one Side uses.
            /// </summary>
            readonly ConnectionProfile profile = new ConnectionProfile("shared", "localhost", "SharedProcesses", "admin", "secret");

            public long[] Make()
            {
                // Created without an existence check, which works because every test starts from a
                // fresh root.
                Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(profile.Repository, "admin", "secret");
                using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo()))
                using (LFBusinessProcessDatabase processes = connection.Repository.GetBusinessProcessDatabase())
                using (LFBusinessProcess process = processes.CreateBusinessProcess())
                using (LFBusinessProcessEntity entity = processes.CreateBusinessProcessEntity())
                {
                    process.Name = "Orders";
                    process.Create();
                    entity.Name = "Order-17";
                    // The entity links to its process by the ID the process got from Create, so
                    // process.Create must run first.
                    entity.BusinessProcessId = process.Id;
                    entity.Create();
                    // Returns the process ID and the entity ID, in that order, for Read to look up
                    // in another domain.
                    return new[] { process.Id, entity.Id };
                }
            }

            /// <summary>
            /// Opens its own connection, finds the entity by ID and its process through the
            /// entity's BusinessProcessId, and returns entity name, process name and whether the
            /// process ID matches, joined by "|", e.g. "Order-17|Orders|True".
            /// </summary>
            public string Read(int processId, long entityId)
            {
                using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                using (LFBusinessProcessDatabase processes = connection.Repository.GetBusinessProcessDatabase())
                using (LFBusinessProcessEntity entity = processes.LookupEntityByID(entityId))
                using (LFBusinessProcess process = processes.LookupProcessByID(entity.BusinessProcessId))
                    return entity.Name + "|" + process.Name + "|" + (process.Id == processId);
            }
        }

        [Fact]
        public void BusinessProcessAndEntityMadeInOneProcessAreReadInAnother()
        {
            string dir = Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid().ToString("N"));
            // Set before either domain is made, so both the maker and the reader read this root.
            Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", dir);
            try
            {
                // The maker and the reader are domains with different names, so the reader holds
                // no objects created by the maker.
                long[] made = ManagementHost.InServerDomain<ProcessSide>("process-maker").Make();
                // made[0] is narrowed to int to fit Read's parameter.
                Assert.Equal("Order-17|Orders|True", ManagementHost.InServerDomain<ProcessSide>("process-reader").Read((int)made[0], made[1]));
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void PdfWriterRunInItsOwnProcessIsHeardOfAndReadBackInAnother()
        {
            string dir = Path.Combine(Path.GetTempPath(), "shared-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "order.pdf");
            PdfProcessorTests.WriteForm(pdf, "Order form", "Customer", "Acme");
            // The repositories sit in a subfolder, so the option file, result and exported PDF
            // stay beside them in dir.
            Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", Path.Combine(dir, "repositories"));
            try
            {
                var side = ManagementHost.InServerDomain<Side>("shared-repository");
                int entryId = side.AddDocumentAndListen(pdf);
                // The command is built with ExternalCommandBuilder for the PDF fields processor,
                // naming the option file the side wrote and an error file.
                string command = ExternalCommandBuilder.CreateCommand("processor", ExternalProcessorProcess.PDFFields.ToString(),
                    ExternalCommandKey.OptionFile, side.WriteOptions(entryId, dir), ExternalCommandKey.ErrorFile, Path.Combine(dir, "run.error"));
                var start = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obnevio.Workflow.Activities.83.Processor.exe"), command)
                    { CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden };
                // WaitForExit before reading ExitCode guarantees the processor has finished before
                // the side is asked what it heard.
                using (Process processor = WorkflowProcess.Start(start, "PDF fields"))
                {
                    processor.WaitForExit();
                    Assert.Equal(0, processor.ExitCode);
                }

                // WriteEdoc shows that the other process's write of the electronic file reached
                // the subscription made in the domain.
                Assert.Equal(LFActivityType.WriteEdoc.ToString(), side.Heard());
                // Read through the side's own connection, the stored PDF carries the value written
                // by the processor.
                Assert.Equal("Globex Ltd", side.CustomerOf(entryId, dir));
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                Directory.Delete(dir, true);
            }
        }
    }
}
