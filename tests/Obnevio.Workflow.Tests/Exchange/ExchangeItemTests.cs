/*
 * Runs the Exchange activities' task options through ExchangeActivityTaskExecutor, against a
 * folder unique to each test. The executor gets that folder as the service URL, in file URI form.
 * The saved items are then read back with an Exchange Web Services client over the same URI, bound
 * by the id in the returned reference. Field values are always set as string arrays. The iCalendar
 * tests read the .ics file written under the folder's Windows path instead. One fact designs,
 * compiles and runs a two-step workflow in the server domain. xUnit makes a new instance for each
 * test and calls Dispose after it, so every test gets and removes its own folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Workflow.ComponentModel;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTemplate.UI;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.Exchange;
using Obnevio.Workflow.Activities.Exchange.UI;
using Obnevio.Workflow.Activities.Exchange.Runtime;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Workflow.Tests.Activities;
using Obnevio.Workflow.Tests.UI;
using Obnevio.UI.EditPanel;
using Xunit;
using EwsTask = Microsoft.Exchange.WebServices.Data.Task;

namespace Obnevio.Workflow.Tests.Exchange
{
    // The Exchange item activities' task: the item's fields as the designer keeps them (text, a choice by its
    // shown name), saved by the Exchange task executor through the mail store that stands in for the server.
    public class ExchangeItemTests : IDisposable, IClassFixture<EditControlTests.Display>
    {
        /// <summary>
        /// The GUID in "N" format makes the folder name unique under the temp path.
        /// </summary>
        private readonly string store = Path.Combine(Path.GetTempPath(), "ews-test-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder is deleted recursively, and only if something created it.
            if (Directory.Exists(store))
                Directory.Delete(store, true);
        }

        /// <summary>
        /// Every create goes through here. The server is named "Mail", the item is carried in the
        /// proxy options, and the web service points at the folder's file URI with a
        /// domain-qualified user name. A new TaskExecutorContext is used on each call.
        /// </summary>
        private TaskResult Create(ExchangeItem item)
        {
            CreateExchangeItemTaskOptions options = new CreateExchangeItemTaskOptions { ServerName = "Mail" };
            options.ProxyOptions.ExchangeItem = item;
            options.SetWebService(new WebServiceProperties { ServiceURL = new Uri(store).AbsoluteUri, UserName = @"CORP\anna" });
            return (TaskResult)new ExchangeActivityTaskExecutor().Execute(options, new TaskExecutorContext());
        }

        [Fact]
        public void CreatesATaskInTheMailboxOfTheUser()
        {
            ExchangeTaskItem item = new ExchangeTaskItem();
            item.SetField(ExchangeItemField.Subject, new[] { "Review contract" });
            // The status is given by its shown name and the due date as text. The executor must
            // turn them into TaskStatus.InProgress and a DateTime.
            item.SetField(ExchangeItemField.Status, new[] { "In progress" });
            item.SetField(ExchangeItemField.DueDate, new[] { "2027-01-15" });

            TaskResult result = Create(item);

            Assert.Empty(result.Warnings);
            // The reference comes from the first result, and its ServerName is the "Mail" given in
            // the options.
            ExchangeItemReference reference = ((CreateExchangeItemTaskResult)result.Results[0]).Reference;
            Assert.Equal("Mail", reference.ServerName);
            // The item is read back with the user name without its domain and an empty password.
            ExchangeService service = new ExchangeService { Url = new Uri(store), Credentials = new WebCredentials("anna", "") };
            EwsTask saved = EwsTask.Bind(service, new ItemId(reference.ExchangeItemId));
            Assert.Equal("Review contract", saved.Subject);
            Assert.Equal(TaskStatus.InProgress, saved.Status);
            Assert.Equal(new DateTime(2027, 1, 15), saved.DueDate);
        }

        // A subject typed in the designer's item dialog (the field-value control of that field) is the subject of the item made.
        [Fact]
        public void SubjectTypedInTheItemDialogIsSavedWithTheItem()
        {
            CreateExchangeItemOptions designed;
            // The dialog's edit context is built over a delete-entry activity proxy, with its
            // other two arguments null.
            using (CreateExchangeItemSelectionDialog dialog = new CreateExchangeItemSelectionDialog(new PropertyEditContext(new DeleteEntryActivityProxy(), null, null)))
            {
                dialog.Options = new CreateExchangeItemOptions { ExchangeItem = new ExchangeTaskItem() };
                dialog.Show();
                // The dialog is shown and messages are pumped once before its controls are
                // searched.
                System.Windows.Forms.Application.DoEvents();
                // AssignTemplateTests.All walks the dialog's control tree. The Subject field-value
                // control is found by field name, and ?. passes over controls that have no field.
                EditExchangeItemFieldValueControl subject = AssignTemplateTests.All(dialog).OfType<EditExchangeItemFieldValueControl>().Single(c => c.Field?.FieldName == ExchangeItemField.Subject);
                AssignTemplateTests.All(subject).OfType<TextFieldControl>().Single().Text = "Call supplier";
                // The options are read after the edit and before the dialog is disposed.
                designed = dialog.Options;
            }

            ExchangeItemReference reference = ((CreateExchangeItemTaskResult)Create(designed.ExchangeItem).Results[0]).Reference;
            EwsTask saved = EwsTask.Bind(new ExchangeService { Url = new Uri(store), Credentials = new WebCredentials("anna", "") }, new ItemId(reference.ExchangeItemId));
            Assert.Equal("Call supplier", saved.Subject);
        }

        // Update binds the item of the reference and saves the new field values on it.
        [Fact]
        public void UpdateChangesTheItemOfItsReference()
        {
            ExchangeTaskItem item = new ExchangeTaskItem();
            item.SetField(ExchangeItemField.Subject, new[] { "Draft" });
            // The item is created first so that its id can be updated.
            string id = ((CreateExchangeItemTaskResult)Create(item).Results[0]).Reference.ExchangeItemId;
            ExchangeTaskItem changed = new ExchangeTaskItem();
            changed.SetField(ExchangeItemField.Subject, new[] { "Final" });
            UpdateExchangeItemTaskOptions options = new UpdateExchangeItemTaskOptions { ExchangeItemReference = new ExchangeItemReference { ServerName = "Mail", ExchangeItemId = id } };
            // The update names the same server and id, sets Action to Update, and carries an item
            // holding only the new subject.
            options.ProxyOptions.Action = ActivityAction.Update;
            options.ProxyOptions.ExchangeItem = changed;
            options.SetWebService(new WebServiceProperties { ServiceURL = new Uri(store).AbsoluteUri, UserName = @"CORP\anna" });

            TaskResult result = (TaskResult)new ExchangeActivityTaskExecutor().Execute(options, new TaskExecutorContext());

            Assert.Empty(result.Warnings);
            // An update's result is also a CreateExchangeItemTaskResult, and its reference keeps
            // the same id.
            Assert.Equal(id, ((CreateExchangeItemTaskResult)result.Results[0]).Reference.ExchangeItemId);
            Assert.Equal("Final", EwsTask.Bind(new ExchangeService { Url = new Uri(store), Credentials = new WebCredentials("anna", "") }, new ItemId(id)).Subject);
        }

        // A second delete of the same item finds nothing: a not-found warning, not a failure.
        [Fact]
        public void DeletingAGoneItemWarnsThatItIsNotFound()
        {
            ExchangeTaskItem item = new ExchangeTaskItem();
            item.SetField(ExchangeItemField.Subject, new[] { "Old" });
            string id = ((CreateExchangeItemTaskResult)Create(item).Results[0]).Reference.ExchangeItemId;
            DeleteExchangeItemTaskOptions options = new DeleteExchangeItemTaskOptions { ExchangeItemReference = new ExchangeItemReference { ServerName = "Mail", ExchangeItemId = id } };
            // HardDelete removes the item outright, so running the same options again finds no
            // item.
            options.ProxyOptions.AdvancedOptions.DeleteMethod = DeleteMethod.HardDelete;
            options.SetWebService(new WebServiceProperties { ServiceURL = new Uri(store).AbsoluteUri, UserName = @"CORP\anna" });

            Assert.Empty(((TaskResult)new ExchangeActivityTaskExecutor().Execute(options, new TaskExecutorContext())).Warnings);
            TaskResult again = (TaskResult)new ExchangeActivityTaskExecutor().Execute(options, new TaskExecutorContext());

            // The warning is a plain Exception whose inner ServiceResponseException has
            // ErrorItemNotFound as its error code.
            Exception warning = Assert.IsType<Exception>(Assert.Single(again.Warnings));
            Assert.Equal(ServiceError.ErrorItemNotFound, Assert.IsType<ServiceResponseException>(warning.InnerException).ErrorCode);
        }

        // An iCalendar event is written as a .ics file under the task's workflow folder, its times in UTC.
        [Fact]
        public void AnICalendarEventIsWrittenToItsFile()
        {
            // The factory builds the item from its type, here an iCalendar event.
            ExchangeItem item = ExchangeItem.CreateExchangeItemInstanceFromItemType(ExchangeItemType.ICalendarEvent);
            item.SetField(ExchangeItemField.StartDate, new[] { "2027-03-01 09:00" });
            item.SetField(ExchangeItemField.EndDate, new[] { "2027-03-01 10:00" });
            item.SetField(ExchangeItemField.Location, new[] { "Room 4" });
            // ICalFileName "review" names the file the executor writes, review.ics.
            item.SetField(ExchangeItemField.ICalFileName, new[] { "review" });
            CreateICalItemTaskOptions options = new CreateICalItemTaskOptions { FileDirectory = store };
            options.ProxyOptions.ExchangeItem = item;
            // WFDirectoryInfo maps the store path to a Windows file reference. The folder at its
            // WindowsPath is created before executing and deleted in the finally, before the
            // reference is disposed.
            using (WindowsFileRef folder = new WFDirectoryInfo(store).GetWindowsFileReference())
            {
                Directory.CreateDirectory(folder.WindowsPath);
                try
                {
                    TaskResult result = (TaskResult)new ExchangeActivityTaskExecutor().Execute(options, new TaskExecutorContext());

                    Assert.Empty(result.Warnings);
                    string ics = File.ReadAllText(Path.Combine(folder.WindowsPath, "review.ics"));
                    Assert.Contains("BEGIN:VEVENT", ics);
                    // The expected DTSTART is the local 09:00 start converted to UTC in the basic
                    // iCalendar form with a trailing Z, so the check holds in any time zone.
                    Assert.Contains("DTSTART:" + new DateTime(2027, 3, 1, 9, 0, 0, DateTimeKind.Local).ToUniversalTime().ToString("yyyyMMdd'T'HHmmss'Z'"), ics);
                    Assert.Contains("LOCATION:Room 4", ics);
                }
                finally
                {
                    Directory.Delete(folder.WindowsPath, true);
                }
            }
        }

        // Optional attendees are written with their role and the free/busy setting under its iCalendar name, TRANSP.
        [Fact]
        public void AnICalendarEventKeepsOptionalAttendeesAndTransparency()
        {
            ExchangeItem item = ExchangeItem.CreateExchangeItemInstanceFromItemType(ExchangeItemType.ICalendarEvent);
            item.SetField(ExchangeItemField.StartDate, new[] { "2027-03-01 09:00" });
            item.SetField(ExchangeItemField.EndDate, new[] { "2027-03-01 10:00" });
            item.SetField(ExchangeItemField.OptionalAttendees, new[] { "bob@corp.example" });
            // Transparency is given as text, and the file gets the name optional.ics.
            item.SetField(ExchangeItemField.ICalTransparency, new[] { "TRANSPARENT" });
            item.SetField(ExchangeItemField.ICalFileName, new[] { "optional" });
            CreateICalItemTaskOptions options = new CreateICalItemTaskOptions { FileDirectory = store };
            options.ProxyOptions.ExchangeItem = item;
            using (WindowsFileRef folder = new WFDirectoryInfo(store).GetWindowsFileReference())
            {
                Directory.CreateDirectory(folder.WindowsPath);
                try
                {
                    new ExchangeActivityTaskExecutor().Execute(options, new TaskExecutorContext());

                    string ics = File.ReadAllText(Path.Combine(folder.WindowsPath, "optional.ics"));
                    Assert.Contains("ATTENDEE;ROLE=OPT-PARTICIPANT:MAILTO:bob@corp.example", ics);
                    Assert.Contains("TRANSP:TRANSPARENT", ics);
                }
                finally
                {
                    Directory.Delete(folder.WindowsPath, true);
                }
            }
        }

        /// <summary>
        /// Created in the server domain. The mail folder path comes in as a string, and only
        /// strings come back.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The subject and due date of the task item made, and the mailbox's out-of-office state and replies.</summary>
            public string[] CreateItemAndSetAutoReply(string store)
            {
                // DesignedRun is disposed when the block ends. Its Name names both the server's
                // external object and the workflow's web service, which is how the steps reach the
                // mail server.
                using (DesignedRun run = new DesignedRun(19209))
                {
                    // The server's web service setting of the mail server, which the workflow's web service names.
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = run.Name, Type = WorkflowExternalObjectType.ServiceReference, Value = new WebServiceProperties { ServiceURL = new Uri(store).AbsoluteUri, UserName = @"CORP\anna" }.SaveXml() });
                    WorkflowWebService service = new WorkflowWebService { Name = run.Name };
                    CreateExchangeItemActivityProxy lease = new CreateExchangeItemActivityProxy { DisplayName = "Lease" };
                    CreateAutoReplyActivityProxy autoReply = new CreateAutoReplyActivityProxy { DisplayName = "Auto reply" };
                    // The steps are designed first. The web service is then added to the
                    // workflow's list, and each step points at it by its InternalId.
                    LfSequentialWorkflowProxy designed = run.Design(lease, autoReply);
                    designed.GetWebServices(true).Add(service);
                    lease.WebServiceId = service.InternalId;
                    lease.ExchangeItem.SetField(ExchangeItemField.Subject, new[] { "Sign lease" });
                    lease.ExchangeItem.SetField(ExchangeItemField.DueDate, new[] { "2027-02-01" });
                    autoReply.WebServiceId = service.InternalId;
                    // Auto-reply options: the mailbox's SMTP address, the Enabled state, the
                    // internal and external messages, and OverwriteMessage set.
                    autoReply.Options.SmtpAddress = "anna@corp.example";
                    autoReply.Options.AutoReplyState = OutOfOfficeState.Enabled;
                    autoReply.Options.InternalReply = "Back on Monday";
                    autoReply.Options.ExternalReply = "I am out of the office";
                    autoReply.Options.OverwriteMessage = true;
                    Activity root = run.Complete(designed, null).WorkflowDefinition;

                    // The first activity of the returned definition is the compiled item step, and
                    // after the run it holds the reference to the item it made.
                    ExchangeItemReference reference = ((CreateExchangeItemActivity)((CompositeActivity)root).Activities[0]).ExchangeItemReference;
                    ExchangeService mail = new ExchangeService { Url = new Uri(store), Credentials = new WebCredentials("anna", "") };
                    EwsTask saved = EwsTask.Bind(mail, new ItemId(reference.ExchangeItemId));
                    OofSettings oof = mail.GetUserOofSettings("anna@corp.example");
                    // A ServerName equal to run.Name is reported as "server", so the expected
                    // array does not depend on that name. The due date is formatted as yyyy-MM-dd.
                    return new[] { reference.ServerName == run.Name ? "server" : reference.ServerName, saved.Subject, saved.DueDate.Value.ToString("yyyy-MM-dd"), oof.State.ToString(), oof.InternalReply.Message, oof.ExternalReply.Message };
                }
            }
        }

        // A task item step and an auto-reply step made in the designer (their server one of the workflow's web services),
        // published through the server's compiler and run: the item is made in the mailbox, whose out-of-office replies
        // are turned on (the messages sent as HTML).
        [Fact]
        public void DesignedStepsCreateTheItemAndSetTheMailboxOutOfOffice()
        {
            Assert.Equal(new[] { "server", "Sign lease", "2027-02-01", "Enabled", "<html><body>Back on Monday</body></html>", "<html><body>I am out of the office</body></html>" },
                ManagementHost.InServerDomain<IsolatedRun>("Exchange").CreateItemAndSetAutoReply(store));
        }

        [Fact]
        public void AnAppointmentWithoutItsStartIsNotCreated()
        {
            ExchangeAppointmentItem item = new ExchangeAppointmentItem();
            item.SetField(ExchangeItemField.Subject, new[] { "Kick-off" });
            // The appointment has a subject and an end but no start. The only warning's message
            // must contain "Start", and HasResult must be false.
            item.SetField(ExchangeItemField.EndDate, new[] { "2027-01-15 10:00" });

            TaskResult result = Create(item);

            Assert.Contains("Start", Assert.IsType<Exception>(Assert.Single(result.Warnings)).Message);
            Assert.False(result.HasResult);
        }
    }
}
