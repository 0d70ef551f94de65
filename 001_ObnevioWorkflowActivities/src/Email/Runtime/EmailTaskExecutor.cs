/*
 * Sends workflow e-mail tasks over SMTP. Execute looks up the server settings from stored external
 * objects and builds a MailMessage from the task options: subject, recipients, attachments and
 * body views. It then fills in the sender and reply-to, may write an XML trace, raises
 * SendingEmail so subscribers can inspect or cancel the send, and sends through a cached
 * SmtpClient. Failures are not thrown to the caller; they are stored on the returned TaskResult as
 * CriticalError, and Retry is set only for a few transient SMTP status codes. Warnings about
 * attachments are gathered in builders and added to the body before the body views are built. The
 * executor also registers EmailTaskService with the workflow runtime and trims the executor cache
 * during asynchronous maintenance.
 */
namespace Obnevio.Workflow.Activities.Email.Runtime
{
    using Obnevio.Connection.Lfso;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.ComponentModel.DirectoryServices;
    using Obnevio.Workflow.ComponentModel.IO;
    using Obnevio.Workflow.Runtime;
    using Obnevio.Workflow.Runtime.Forms;
    using Obnevio.Workflow.Runtime.Systems;
    using Obnevio.Workflow.Runtime.Systems.Tasks;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Mail;
    using System.Net.Mime;
    using System.Text;
    using System.Threading;
    using System.Workflow.Runtime;
    using System.Xml;

    /// <summary>
    /// Represents the executor responsible for handling <see cref="EmailTask"/> instances.
    /// </summary>
    public class EmailTaskExecutor : TaskExecutorBase<EmailTaskOptions>
    {
        /// <summary>
        /// Event handler when the email executor processes the <see cref="EmailTask"/>.
        /// </summary>
        public static event EventHandler<SendingMailEventArgs> SendingEmail;

        /// <summary>The result of an e-mail sent, or not sent on purpose.</summary>
        private const string SuccessResult = "Sent";

        /// <summary>
        /// Add the task service to the workflow runtime.
        /// </summary>
        /// <param name="runtime">The workflow runtime.</param>
        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            // Registers the e-mail task service as soon as the runtime is added, passing this
            // executor's runtime and task type.
            runtime.AddService(new EmailTaskService(this.Runtime, this.TaskType));
        }

        /// <summary>
        /// The event will be raised by the workflow runtime if an event was attempted
        /// but the target service does not exist.
        /// </summary>
        /// <param name="runtime">The workflow runtime.</param>
        /// <param name="taskServiceType">Type of the external service.</param>
        /// <returns>
        /// True if the task service of the current type was added; otherwise,
        /// false if the task service of the <paramref name="taskServiceType"/> is not supported.
        /// </returns>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // Any requested service type that IEmailService can be assigned to gets a new
            // EmailTaskService registered on demand; any other type is left to other handlers by
            // returning false.
            if (typeof(IEmailService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new EmailTaskService(this.Runtime, this.TaskType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method is called at various interval to allow the executor to do
        /// periodic clean up.
        /// </summary>
        /// <param name="subsystemContext">The subsystem context with which the method must work.</param>
        /// <param name="collectionContext">The collection context with which the method must work.</param>
        public override void PerformMaintenance(SubsystemContextBase subsystemContext, GCContext collectionContext)
        {
            // Cache maintenance runs only on collection passes that include the asynchronous
            // level; other levels leave the executor cache alone.
            if (collectionContext.HasLevel(GCLevels.Async))
            {
                ExecutorCache.PerformMaintenance();
            }
        }

        /// <summary>
        /// Server option lookups go through this instance-wide options system: finding the mail
        /// server, the default sender address and the default subject.
        /// </summary>
        private OptionsSystem optionsSystem = ServerApplication.GetOptions();
        /// <summary>
        /// Counts the Execute calls running at the same moment on this executor. It is changed only
        /// with Interlocked, so parallel tasks keep an exact count.
        /// </summary>
        private int counter = 0;

        /// <summary>
        /// Sends an email
        /// </summary>
        /// <param name="options">The email task options.</param>
        /// <param name="context">The task executor context.</param>
        /// <returns>The task result.</returns>
        protected override ITaskResult Execute(EmailTaskOptions options, TaskExecutorContext context)
        {
            TaskResult result = new TaskResult();
            // Starts as non-retryable; only the transient SMTP status codes handled below switch
            // it to true.
            result.Retry = false;

            DateTime now = DateTime.UtcNow;

            // Snapshot of the concurrency level including this call. For example, if two sends are
            // already in progress, c is 3; the value is attached to any error as EmailSyncLevel.
            int c = Interlocked.Increment(ref counter);

            try
            {
                // When options are null nothing is sent and the result is returned with neither a
                // result value nor an error.
                if (options != null)
                {
                    ExecutorCache executorCache = ExecutorCache.GetCache();

                    EmailServerOptions emailServerOptions = GetEmailServerOptions(options);

                    // A missing server setting becomes an exception here, and the outer catch
                    // turns it into the result's CriticalError like any other failure.
                    if (emailServerOptions == null)
                    {
                        throw WER.NewInvalidOperationException(WEC.CouldNotConnectEmailServer);
                    }

                    // The message is fully built, including attachments and body views, before
                    // sender and reply-to are set. Disposing it at the end of the block also
                    // releases the attachment streams opened while building it.
                    using (MailMessage message = CreateMailMessage(emailServerOptions, options, result))
                    {
                        // The client comes from the shared executor cache and is not disposed
                        // here.
                        SmtpClient smtpClient = executorCache.CreateSmtpClient(emailServerOptions);

                        // Sender and reply-to are set before the debug trace so that the trace
                        // file records the final From value.
                        SetFromAddress(message, emailServerOptions, options);
                        SetReplyToAddress(message, options);

                        if (options.HasFlag(EmailTaskFlags.DebugMode))
                        {
                            string fileName;
                            // The task's "file" property, if present, names the trace file;
                            // otherwise a new GUID keeps each trace separate.
                            if (!options.Properties.TryGetValue("file", out fileName))
                                fileName = Guid.NewGuid().ToString();

                                // Tracing never affects sending, because TraceMessage logs its own
                                // errors instead of throwing.
                                TraceMessage(message, context.WorkflowId, fileName);
                        }

                        try
                        {
                            // The DontSend flag skips the SMTP call but still reports success, so
                            // the task completes as if the mail had gone out.
                            bool send = !options.HasFlag(EmailTaskFlags.DontSend);

                            // Subscribers receive the live client and message and may change them
                            // or set Cancel. A cancelled send is still reported with the success
                            // result.
                            if (send && SendingEmail != null)
                            {
                                SendingMailEventArgs sendingMailEventArgs = new SendingMailEventArgs(smtpClient, message);
                                SendingEmail(this, sendingMailEventArgs);
                                send = !sendingMailEventArgs.Cancel;
                            }

                            if (send)
                            {
                                smtpClient.Send(message);
                            }

                            // Reached when the mail was sent, deliberately skipped by DontSend, or
                            // cancelled by a subscriber; all three count as success.
                            result.SetResult(SuccessResult);
                        }
                        catch (SmtpFailedRecipientsException sfre)
                        {
                            // This clause must come before the single-recipient and general SMTP
                            // clauses, because SmtpFailedRecipientsException derives from
                            // SmtpFailedRecipientException, which derives from SmtpException.
                            // Recipient failures are never retried.
                            result.Retry = false;

                            StringBuilder errorBuilder = null;
                            if (sfre.InnerExceptions != null)
                            {
                                // Logs each inner failure and builds a bracketed list of the
                                // failed recipients. For two failures on a and b, the text
                                // appended to the message is "[a; b]".
                                foreach (SmtpFailedRecipientException innerException in sfre.InnerExceptions)
                                {
                                    WfLog.HandleExceptionDontCare(innerException);
                                    if (errorBuilder == null)
                                    {
                                        errorBuilder = new StringBuilder("[");
                                        errorBuilder.Append(innerException.FailedRecipient);
                                    }
                                    else
                                    {
                                        errorBuilder.Append("; ");
                                        errorBuilder.Append(innerException.FailedRecipient);
                                    }
                                }
                            }

                            // When there are no inner exceptions, the outer exception's single
                            // FailedRecipient is bracketed instead.
                            if (errorBuilder == null)
                            {
                                errorBuilder = new StringBuilder(String.Format("[{0}]", sfre.FailedRecipient));
                            }
                            else
                            {
                                // Closes the list that was opened with "[" when the first inner
                                // recipient was added.
                                errorBuilder.Append("]");
                            }

                            string error = sfre.Message + errorBuilder;
                            result.CriticalError = new InvalidOperationException(error, sfre);
                        }
                        catch (SmtpFailedRecipientException sfre)
                        {
                            // A single failed recipient is reported as the SMTP message followed
                            // by the recipient in brackets, and is not retried.
                            string error = String.Format("{0} [{1}]", sfre.Message, sfre.FailedRecipient);
                            result.CriticalError = new InvalidOperationException(error, sfre);
                        }
                        catch (SmtpException smtpe)
                        {
                            // Only the three status codes listed first mark the result as
                            // retryable; every other SMTP status is recorded as a final error with
                            // Retry left false.
                            switch (smtpe.StatusCode)
                            {
                                // These are transient exception.
                                case SmtpStatusCode.ServiceClosingTransmissionChannel:
                                case SmtpStatusCode.ServiceNotAvailable:
                                case SmtpStatusCode.MailboxBusy:
                                    result.Retry = true;
                                    result.CriticalError = smtpe;
                                    break;

                                // These shouldn't be a transient exception
                                default:
                                    result.CriticalError = smtpe;
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception eX)
            {
                // guard errors that maybe encountered beyond smtp stage:
                //      - attachment inacessible
                //      - exceeding message size limit
                result.CriticalError = eX;
            }
            finally
            {
                // Runs on every path, including exceptions, so the concurrency counter always
                // returns to its previous value.
                Interlocked.Decrement(ref counter);
            }

            // Only failed results carry the concurrency snapshot, stored in the exception's Data
            // dictionary.
            if (result.CriticalError != null)
            {
                result.CriticalError.Data["EmailSyncLevel"] = c;
            }

            return result;
        }

        /// <summary>
        /// Returns null when no usable server is found or its XML has no EmailServer element;
        /// Execute treats null as a connection failure.
        /// </summary>
        private EmailServerOptions GetEmailServerOptions(EmailTaskOptions taskOptions)
        {
            EmailServerOptions options = null;
            // Looks the server up first by the name given in the task options.
            ExternalObjectData externalObjectData = optionsSystem.GetExternalObject(
                taskOptions.EmailServerName,
                WorkflowExternalObjectType.EmailServer,
                true);

            if (externalObjectData == null)
            {
                // Falls back to the server whose id is stored as the default e-mail server; an id
                // of zero or below means no default is set.
                int externalId = (int)optionsSystem.GetServerOption(WorkflowServerOptionType.DefaultEmailServerId);
                if (externalId > 0)
                {
                    externalObjectData = optionsSystem.GetExternalObject(externalId, true, false);
                    if (externalObjectData != null)
                    {
                        // The default id may point to an external object of another kind; such a
                        // match is discarded, so the method returns null.
                        if (externalObjectData.Type != WorkflowExternalObjectType.EmailServer)
                        {
                            externalObjectData = null;
                        }
                    }
                }
            }

            if (externalObjectData != null)
            {
                // A disabled server stops the task with an error naming the requested server, even
                // when it was reached through the default id.
                if (externalObjectData.HasOption(WorkflowExternalObjectOptions.Disabled))
                    throw WER.NewInvalidOperationException(WEC.EmailServerIsDisabled, taskOptions.EmailServerName);

                // Overwrites the object's name with the task's requested server name, including
                // when the default server was used.
                externalObjectData.Name = taskOptions.EmailServerName;

                // The stored value is XML; the first EmailServer element, with comments and
                // whitespace skipped, is read into a new options object.
                using (StringReader stringReader = new StringReader(externalObjectData.Value))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.IgnoreComments = true;
                    settings.IgnoreWhitespace = true;

                    using (XmlReader xmlReader = XmlReader.Create(stringReader, settings))
                    {
                        if (xmlReader.ReadToFollowing("EmailServer"))
                        {
                            options = new EmailServerOptions();

                            options.ReadXml(xmlReader, null, null);
                        }
                    }
                }
            }

            return options;
        }

        /// <summary>
        /// Writes a readable XML summary of the message for debugging. Any failure, such as an
        /// unwritable path, is logged and swallowed so that sending goes on.
        /// </summary>
        private void TraceMessage(MailMessage message, int workflowId, string fileName)
        {
            try
            {
                // Grab the log file
                string filePath = String.Format(@"Logs\EmailTrace\{0}\{1}.xml", workflowId, fileName);

                // Specify settings for the writer
                XmlWriterSettings settings = new XmlWriterSettings();
                // Relative path, so the trace lands under Logs\EmailTrace\<workflowId> below the
                // process's current directory.
                settings.Indent = true;
                // Turning off character checking lets bodies and subjects with characters that are
                // invalid in XML be written without the writer throwing.
                settings.CheckCharacters = false;

                string dir = Path.GetDirectoryName(filePath);
                // Creates the per-workflow folder on first use.
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Grab the file & open the writer
                FileInfo fileInfo = new FileInfo(filePath);
                using (XmlWriter xmlWriter = XmlWriter.Create(fileInfo.FullName, settings))
                {
                    // Write the start tags
                    xmlWriter.WriteStartElement("Email");
                    xmlWriter.WriteElementString("To", message.To.ToString());
                    xmlWriter.WriteElementString("CC", message.CC.ToString());
                    xmlWriter.WriteElementString("BCC", message.Bcc.ToString());
                    xmlWriter.WriteElementString("From", message.From.ToString());
                    xmlWriter.WriteElementString("Subject", message.Subject);
                    xmlWriter.WriteElementString("Priority", message.Priority.ToString());
                    xmlWriter.WriteElementString("Body", message.Body);
                    xmlWriter.WriteStartElement("Attachments");

                    foreach (System.Net.Mail.Attachment attachment in message.Attachments)
                    {
                        xmlWriter.WriteStartElement("Attachment");
                        xmlWriter.WriteAttributeString("Name", attachment.Name);
                        // Size is taken from the attachment's content stream length, so it
                        // reflects the bytes that would be sent.
                        xmlWriter.WriteAttributeString("Size", attachment.ContentStream.Length.ToString());
                        xmlWriter.WriteEndElement();
                    }

                    // close all our tags
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
            }
            catch (Exception e)
            {
                WfLog.HandleException(e);
            }
        }

        /// <summary>
        /// Reply-to text goes through the same address parsing as recipients, so it may hold
        /// several separated addresses or user names. A FormatException is logged and the message
        /// keeps whatever reply-to entries were added before it.
        /// </summary>
        private void SetReplyToAddress(MailMessage message, EmailTaskOptions taskOptions)
        {
            try
            {
                string replyToMail = string.Empty;
                if (!string.IsNullOrEmpty(taskOptions.ReplyTo))
                {
                    ProcessAddresses(message.ReplyToList, taskOptions.ReplyTo);
                }
            }
            catch (FormatException fe)
            {
                WfLog.HandleException(fe);
            }
        }

        /// <summary>
        /// Chooses the sender in this order: the task's FromAddress, then the server's FromAddress,
        /// then the DefaultEmailAddress server option. It fails only when none of these gives a
        /// usable address.
        /// </summary>
        private void SetFromAddress(MailMessage message, EmailServerOptions serverOptions, EmailTaskOptions taskOptions)
        {
            try
            {
                string fromMail = string.Empty;
                if (!string.IsNullOrEmpty(taskOptions.FromAddress))
                {
                    fromMail = taskOptions.FromAddress;
                }
                else if (!string.IsNullOrEmpty(serverOptions.FromAddress))
                {
                    fromMail = serverOptions.FromAddress;
                }

                if (string.IsNullOrEmpty(fromMail))
                {
                    // With no task or server sender, the default server address is used as-is; if
                    // that is empty too, the task fails with a missing-from-address error.
                    string defaultFromPostfix = (String)optionsSystem.GetServerOption(WorkflowServerOptionType.DefaultEmailAddress);
                    if (string.IsNullOrEmpty(defaultFromPostfix))
                    {
                        throw WER.NewInvalidOperationException(WEC.EmailFromAddressMissing);
                    }
                    message.From = new MailAddress(defaultFromPostfix);
                    return;
                }

                if (!fromMail.Contains("@"))
                {
                    fromMail = string.Format("{0}@{1}.com", fromMail, Environment.UserDomainName);
                }

                message.From = new MailAddress(fromMail);
            }
            catch (FormatException ex)
            {
                // A malformed sender is logged and replaced by the default server address; with no
                // default, the original FormatException is rethrown to Execute.
                ExceptionHandler.DiagnosticException(ex);
                string defaultFromPostfix = (String)optionsSystem.GetServerOption(WorkflowServerOptionType.DefaultEmailAddress);
                if (string.IsNullOrEmpty(defaultFromPostfix))
                {
                    throw;
                }

                message.From = new MailAddress(defaultFromPostfix);
            }
        }

        /// <summary>
        /// Builds the message in a fixed order. Recipients are added first, then attachments, whose
        /// warnings may be appended to Body, then the body views. ProcessBody must run last because
        /// it encodes the final Body text.
        /// </summary>
        private MailMessage CreateMailMessage(EmailServerOptions serverOptions, EmailTaskOptions taskOptions, TaskResult result)
        {
            MailMessage mailMessage = new MailMessage();
            string mailSubject = string.Empty;
            // Subject order: the task subject, then the server's default subject, then the
            // DefaultEmailSubject server option.
            if (!string.IsNullOrEmpty(taskOptions.Subject))
            {
                mailSubject = taskOptions.Subject;
            }
            else if (!string.IsNullOrEmpty(serverOptions.DefaultSubject))
            {
                mailSubject = serverOptions.DefaultSubject;
            }
            else
            {
                mailSubject = (String)optionsSystem.GetServerOption(WorkflowServerOptionType.DefaultEmailSubject);
            }
            mailMessage.Subject = TrimSubject(mailSubject);
            mailMessage.Priority = taskOptions.Priority;
            mailMessage.Body = taskOptions.Body;
            // Provisional setting; ProcessBody sets IsBodyHtml again unless a body token handles
            // the body.
            mailMessage.IsBodyHtml = taskOptions.HasFlag(EmailTaskFlags.BodyIsHtml);
            mailMessage.DeliveryNotificationOptions = EmailDeliveryNotificationOptionToDeliveryNotificationOptions(taskOptions.DeliveryReceipts);

            ProcessDestinationAddresses(taskOptions, mailMessage);
            ProcessAttachmentsAndBody(taskOptions, mailMessage, result);
            ProcessBody(taskOptions, mailMessage);

            return mailMessage;
        }

        /// <summary>
        /// Maps the workflow's delivery-receipt choice onto the .NET flags. Always requests
        /// success, failure and delay notices together, and any unknown value falls back to None.
        /// </summary>
        private DeliveryNotificationOptions EmailDeliveryNotificationOptionToDeliveryNotificationOptions(EmailDeliveryNotificationOption options)
        {
            switch (options)
            {
                case EmailDeliveryNotificationOption.Delay:
                    return DeliveryNotificationOptions.Delay;

                case EmailDeliveryNotificationOption.OnSuccess:
                    return DeliveryNotificationOptions.OnSuccess;

                case EmailDeliveryNotificationOption.OnFailure:
                    return DeliveryNotificationOptions.OnFailure;

                case EmailDeliveryNotificationOption.Never:
                    return DeliveryNotificationOptions.Never;

                case EmailDeliveryNotificationOption.Always:
                    return DeliveryNotificationOptions.OnSuccess | DeliveryNotificationOptions.OnFailure | DeliveryNotificationOptions.Delay;

                case EmailDeliveryNotificationOption.None:
                default:
                    return DeliveryNotificationOptions.None;
            }
        }

        /// <summary>
        /// Only subjects that fail the ASCII check are shortened, and then to their first 60
        /// characters. For example, a 75-character subject containing an accented letter keeps 60
        /// characters, while a 75-character plain ASCII subject is left whole.
        /// </summary>
        private static string TrimSubject(string subject)
        {
            if (!IsAscii(subject))
            {
                if (subject.Length >= 60)
                {
                    return subject.Substring(0, 60);
                }
            }

            return subject;
        }

        /// <summary>
        /// Returns true for null or empty text. Returns false as soon as a character above 127 or a
        /// carriage return or line feed is found, so a multi-line ASCII subject is treated as
        /// non-ASCII.
        /// </summary>
        private static bool IsAscii(string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                foreach (char ch in text)
                {
                    
                    if (ch > 127)
                    {
                        return false;
                    }
                    
                    if (ch == '\r' || ch == '\n')
                    {
                        return false;
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Adds every listed attachment, then merges the size, missing-content and type warnings
        /// into one block. The shared size builder receives entries from both plain files and
        /// volumes.
        /// </summary>
        private void ProcessAttachmentsAndBody(EmailTaskOptions email, MailMessage message, TaskResult result)
        {
            StringBuilder sizeNotifications = null;
            StringBuilder contentNotifications = null;
            StringBuilder typeNotifications = null;
            StringBuilder attachmentNotifications = null;
            EmailAttachmentOptions attachments = email.Attachments;

            if (attachments != null)
            {
                foreach (EmailAttachmentPath element in attachments.Attachments)
                {
                    var elementType = element.AttachmentType;
                    switch (elementType)
                    {
                        case EmailAttachmentType.File:
                            // Plain files go through AppendAttachment, which may list oversized
                            // files in the same size builder that volumes use.
                            AppendAttachment(element, email, message, ref sizeNotifications);
                            break;
                        case EmailAttachmentType.Volume:
                            WFFileInfo file = new WFFileInfo(element.FullWorkflowPath);
                            // Volume paths are accepted with or without the .wfv extension; a
                            // volume that does not exist is skipped without a warning.
                            if (file.Extension != ".wfv")
                            {
                                file = new WFFileInfo(element.FullWorkflowPath + ".wfv");
                            }
                            if (file.Exists)
                            {
                                AppendAttachmentVolume(file, email, message, element.ExpectedType, result, ref sizeNotifications, ref contentNotifications, ref typeNotifications);
                            }
                            break;
                        case EmailAttachmentType.Folder:
                        case EmailAttachmentType.FolderTree:
                            // Folder attachments abort the whole task, because the exception
                            // reaches the outer catch in Execute.
                            throw WER.NewNotImplementedException();
                    }
                }
            }


            // Merge order is fixed: size warnings, then missing-content warnings, then type
            // warnings, each group separated by a blank line.
            AppendNotification(sizeNotifications, ref attachmentNotifications);
            AppendNotification(contentNotifications, ref attachmentNotifications);
            AppendNotification(typeNotifications, ref attachmentNotifications);


            if (attachmentNotifications != null)
            {
                // With the Reference flag the warnings are collected but not written into the
                // body.
                bool isReference = email.HasFlag(EmailTaskFlags.Reference);
                if (!isReference)
                {
                    string mutableBody = message.Body;
                    if (String.IsNullOrEmpty(mutableBody))
                    {
                        mutableBody = attachmentNotifications.ToString();
                    }
                    else
                    {
                        // Keeps the original body and adds the warnings after three line breaks;
                        // an empty body is replaced by the warnings alone.
                        mutableBody = string.Format("{0}{1}{1}{1}{2}", mutableBody, Environment.NewLine, attachmentNotifications.ToString());
                    }
                    message.Body = mutableBody;
                }
            }
        }

        /// <summary>
        /// Appends one warning group to the combined builder. The first group creates the builder,
        /// and every later group is preceded by an empty line.
        /// </summary>
        private void AppendNotification(StringBuilder notification, ref StringBuilder attachmentNotifications)
        {
            if (notification != null)
            {
                if (attachmentNotifications == null)
                    attachmentNotifications = new StringBuilder();
                else
                    attachmentNotifications.AppendLine();

                attachmentNotifications.AppendLine(notification.ToString());
            }
        }

        /// <summary>
        /// Attaches the files stored in a workflow volume and records warnings for skipped or
        /// unexpected entries. Any exception is logged as an activity warning and stops processing
        /// of this volume, but attachments already added stay on the message.
        /// </summary>
        internal static void AppendAttachmentVolume(WFFileInfo file, EmailTaskOptions email, MailMessage message, LFEntryType expectedType, TaskResult result, ref StringBuilder sizeNotifications, ref StringBuilder contentNotifications, ref StringBuilder typeNotifications)
        {
            try
            {
                // A cutoff of zero or less means no size limit.
                int sizeCutoff = email.Attachments.AttachmentSizeCutoff;
                if (sizeCutoff <= 0)
                    sizeCutoff = Int32.MaxValue;

                bool notifyAboutCutFiles = email.Attachments.NotifyAboutCutFiles;
                bool notifyAboutFilesWithNoContent = email.Attachments.NotifyAboutFilesWithNoContent;
                string friendlyName = string.Empty;

                using (WFVolumeReader volume = WFVolume.OpenReader(file))
                {
                    foreach (WFVolumeFile item in volume)
                    {
                        // Per-entry attributes can override the size check: Big forces a skip,
                        // NoContent marks an empty entry, ActualExt gives the extension to report,
                        // and Attach decides attachment outright.
                        string skipDueToBig = item.GetAttributeValue(WFVolumeFile.BigAttribute);
                        string attach = item.GetAttributeValue(WFVolumeFile.AttachAttribute);
                        string extension = item.GetAttributeValue(WFVolumeFile.ActualExtAttribute);
                        string noContent = item.GetAttributeValue(WFVolumeFile.NoContentAttribute);

                        StringBuilder notifications = null;

                        bool skip = false;
                        if (!String.IsNullOrEmpty(skipDueToBig))
                        {
                            Boolean.TryParse(skipDueToBig, out skip);
                        }

                        bool shouldAttach = true;
                        bool isEntryNoContent = false;

                        // An entry is cut when its file exists and is larger than the cutoff, or
                        // when its Big attribute parses as true. It is listed under the size
                        // header only if cut files are reported.
                        if ((item.File.Exists && item.Size > sizeCutoff) || skip)
                        {
                            shouldAttach = false;
                            if (notifyAboutCutFiles)
                            {
                                if (sizeNotifications == null)
                                {
                                    sizeNotifications = new StringBuilder();
                                    sizeNotifications.AppendLine(ActivityWarnings.EmailSizeExceeded);
                                }
                                notifications = sizeNotifications;
                            }
                        }
                        else if (!item.File.Exists)
                        {
                            isEntryNoContent = true;
                            shouldAttach = false;
                        }

                        // A present NoContent attribute always prevents attachment; its parsed
                        // value, false if unparsable, replaces the missing-file decision.
                        if (!String.IsNullOrEmpty(noContent))
                        {
                            shouldAttach = false;
                            Boolean.TryParse(noContent, out isEntryNoContent);
                        }

                        // When both apply, the entry is listed under the missing-content header
                        // instead of the size header, because this assignment overrides the
                        // earlier one.
                        if (isEntryNoContent && notifyAboutFilesWithNoContent)
                        {
                            if (contentNotifications == null)
                            {
                                contentNotifications = new StringBuilder();
                                contentNotifications.AppendLine(ActivityWarnings.AttachmentHasNoContent);
                            }
                            notifications = contentNotifications;
                        }

                        if (notifications != null)
                        {
                            // The listed name uses the ActualExt attribute, with a dot added if
                            // needed, in place of the file's own extension. For example, name
                            // "report" with ActualExt "pdf" is listed as "report.pdf" under its
                            // relative path.
                            string actualExt = item.Extension;
                            if (extension != null)
                            {
                                if (extension == String.Empty || extension.StartsWith("."))
                                {
                                    actualExt = extension;
                                }
                                else
                                {
                                    actualExt = String.Format(".{0}", extension);
                                }
                            }
                            string name = item.Name;
                            if (!name.EndsWith(actualExt))
                            {
                                name = name + actualExt;
                            }
                            notifications.AppendLine(Path.Combine(item.RelativePath, name));
                        }

                        // A present Attach attribute overrides every earlier decision; an
                        // unparsable value parses to false, so the entry is not attached.
                        if (!String.IsNullOrEmpty(attach))
                        {
                            Boolean.TryParse(attach, out shouldAttach);
                        }

                        if (shouldAttach)
                        {
                            // Passes the next attachment number so that an unusable name becomes a
                            // numbered fallback name.
                            string fileName = ReplaceInvalid(item.Name, message.Attachments.Count + 1);
                            if (!fileName.EndsWith(item.Extension))
                            {
                                // Remembers the first attachment name that lacked its extension;
                                // the type warning below uses it as the display name.
                                if (String.IsNullOrWhiteSpace(friendlyName))
                                {
                                    friendlyName = fileName;
                                }
                                fileName += item.Extension;
                            }

                            Attachment attachment = new Attachment(item.File.OpenRead(), fileName);
                            try
                            {
                                // If no content type can be built from the extension, the
                                // attachment keeps the default type set by Attachment.
                                attachment.ContentType = new ContentType(MIMEUtility.GetMimeType(item.Extension));
                            }
                            catch
                            {
                                // Do nothing
                            }
                            message.Attachments.Add(attachment);
                        }
                    }

                    // The volume records the entry type it holds. A recorded type that differs
                    // from the expected type adds a warning both to the body notices and to the
                    // task result.
                    if (!String.IsNullOrEmpty(volume.AdditionalProperty) && expectedType.ToString() != volume.AdditionalProperty)
                    {
                        if (typeNotifications == null)
                        {
                            typeNotifications = new StringBuilder();
                        }

                        if (String.IsNullOrWhiteSpace(friendlyName))
                        {
                            // Falls back to the volume file's own name when no attachment name was
                            // captured.
                            friendlyName = Path.GetFileNameWithoutExtension(file.Name);
                        }

                        string expectedTypeName = AttributeHelper.GetDisplayName<LFEntryType>(expectedType).ToLower();
                        string typeWarning = String.Format(ActivityWarnings.AttachmentDoesNotMetExpectedType, friendlyName, volume.AdditionalProperty.ToLower(), expectedTypeName);

                        typeNotifications.AppendLine(typeWarning);
                        result.AddWarning(typeWarning);
                    }
                }
            }
            catch (Exception e)
            {
                WfLog.HandleActivityWarning(e);
            }
        }

        /// <summary>
        /// Replaces each run of invalid file-name characters with a single underscore; for example,
        /// "a&lt;&gt;b" becomes "a_b". A null or empty name, or a name reduced to a lone
        /// underscore, returns the Attachment prefix followed by count, for example the prefix plus
        /// 3 for the third attachment.
        /// </summary>
        private static string ReplaceInvalid(string name, int count)
        {
            StringBuilder newName = new StringBuilder();
            bool lastWasInvalid = String.IsNullOrEmpty(name);
            try
            {
                const char invalidReplacement = '_';
                if (!lastWasInvalid)
                {
                    var invalidPathChars = new HashSet<Char>(Path.GetInvalidFileNameChars());
                    string nameToAddress = name;
                    foreach (char entry in nameToAddress)
                    {
                        if (invalidPathChars.Contains(entry))
                        {
                            if (!lastWasInvalid)
                            {
                                newName.Append(invalidReplacement);
                                lastWasInvalid = true;
                            }
                        }
                        else
                        {
                            lastWasInvalid = false;
                            newName.Append(entry);
                        }
                    }
                }
            }
            catch
            {
                // Do nothing.
                newName = null;
            }
            // A result that ends in an underscore is kept if anything comes before it; for
            // example, "a<" gives "a_", while "<>" gives only "_" and so gets the numbered
            // fallback.
            if (newName == null || (lastWasInvalid && newName.Length <= 1))
            {
                return String.Format("{0}{1}", CommonWorkflowStrings.Attachment, count);
            }
            return newName.ToString();
        }

        /// <summary>
        /// Attaches one plain file, or, when it is over the size cutoff, lists it in the size
        /// warnings instead. The ref builder is the caller's shared size-warning builder. A missing
        /// file only logs a warning and adds nothing.
        /// </summary>
        private void AppendAttachment(EmailAttachmentPath attachmentInfo, EmailTaskOptions email, MailMessage message, ref StringBuilder attachmentNotifications)
        {
            FileInfo fileInfo = null;
            bool usedFallback = false;

            WFFileInfo wfFileInfo = new WFFileInfo(attachmentInfo.FullWorkflowPath);
            // When the workflow file is not found, the same full path is tried as an ordinary
            // file-system file before giving up.
            if (!wfFileInfo.Exists)
            {
                try
                {
                    fileInfo = new FileInfo(wfFileInfo.FullPath);
                    if (!fileInfo.Exists)
                    {
                        WfLog.HandleActivityWarning(WER.NewFileNotFoundException(wfFileInfo.FullPath));
                        return;
                    }

                    usedFallback = true;
                }
                catch
                {
                    // Any error while checking the fallback is reported with the attachment's
                    // display name when one is set, otherwise with a generic not-found error.
                    var explanation = !String.IsNullOrEmpty(attachmentInfo.AttachmentName) ? WER.NewFileNotFoundException(attachmentInfo.AttachmentName) : WER.NewException(WEC.EmailAttachmentNotFound);
                    WfLog.HandleActivityWarning(explanation);
                    return;
                }
            }

            string attachmentName;
            long fileLength;
            if (usedFallback)
            {
                // A set attachment name replaces the file name but keeps the real file's
                // extension; for example, name "Invoice" on "x.pdf" becomes "Invoice.pdf".
                attachmentName = String.IsNullOrWhiteSpace(attachmentInfo.AttachmentName) ? fileInfo.Name : String.Format("{0}{1}", attachmentInfo.AttachmentName, fileInfo.Extension);
                fileLength = fileInfo.Length;
            }
            else
            {
                attachmentName = String.IsNullOrWhiteSpace(attachmentInfo.AttachmentName) ? wfFileInfo.Name : String.Format("{0}{1}", attachmentInfo.AttachmentName, wfFileInfo.Extension);
                fileLength = wfFileInfo.Length;
            }

            int sizeCutoff = email.Attachments.AttachmentSizeCutoff;
            if (sizeCutoff <= 0)
                sizeCutoff = Int32.MaxValue;

            bool notifyAboutCutFiles = email.Attachments.NotifyAboutCutFiles;

            // Size is larger than cut-off size
            if (fileLength > sizeCutoff)
            {
                if (notifyAboutCutFiles)
                {
                    if (attachmentNotifications == null)
                    {
                        attachmentNotifications = new StringBuilder();
                        attachmentNotifications.AppendLine(ActivityWarnings.EmailSizeExceeded);
                    }

                    try
                    {
                        // An oversized file is expected to hold an XML summary whose Entry gives
                        // the size and path to list in the warning.
                        if (usedFallback)
                        {
                            using (Stream stream = fileInfo.OpenRead())
                            {
                                ReadFromFile(attachmentNotifications, stream);
                            }
                            return;
                        }

                        using (Stream stream = wfFileInfo.OpenRead())
                        {
                            ReadFromFile(attachmentNotifications, stream);
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the summary cannot be read or parsed, the warning lists the
                        // attachment name without its extension instead.
                        WfLog.HandleActivityWarning(ex);
                        attachmentNotifications.AppendLine(Path.GetFileNameWithoutExtension(attachmentName));
                    }
                }
                return;
            }

            // Less than cut-off size
            Attachment item;
            if (usedFallback)
            {
                item = new Attachment(fileInfo.OpenRead(), attachmentName);
            }
            else
            {
                item = new Attachment(wfFileInfo.OpenRead(), attachmentName);
            }

            try
            {
                // The content type always comes from the workflow file's extension, also when the
                // fallback file was used; a failure keeps the default type.
                item.ContentType = new ContentType(MIMEUtility.GetMimeType(wfFileInfo.Extension));
            }
            catch
            {
                // Do nothing
            }
            message.Attachments.Add(item);
        }

        /// <summary>
        /// Reads the first Entry element, whose children must appear in the order Size, TotalSize,
        /// Path. It appends a line such as "docs/a.bin (4 KB)" for a Size of 5000, since the
        /// division by 1024 discards the remainder. A non-numeric Size throws to the caller.
        /// </summary>
        private void ReadFromFile(StringBuilder attachmentNotifications, Stream stream)
        {
            using (XmlTextReader xmlTextReader = new XmlTextReader(stream))
            {
                // With no resolver, DTDs or external entities named in the file are not fetched.
                xmlTextReader.XmlResolver = null;
                xmlTextReader.WhitespaceHandling = WhitespaceHandling.None;
                if (xmlTextReader.ReadToFollowing("Entry"))
                {
                    xmlTextReader.ReadStartElement("Entry");
                    string size = xmlTextReader.ReadElementString("Size");
                    string totalSize = xmlTextReader.ReadElementString("TotalSize");
                    string path = xmlTextReader.ReadElementString("Path");
                    attachmentNotifications.AppendFormat("{0} ({1} KB)", path, int.Parse(size) / 1024);
                    attachmentNotifications.AppendLine();
                }
            }
        }

        /// <summary>
        /// Sets the final body encoding and views, and must run after attachment warnings have been
        /// added to Body. A body token, if present, takes over completely and skips both branches
        /// below.
        /// </summary>
        private static void ProcessBody(EmailTaskOptions email, MailMessage message)
        {
            if (email.BodyToken != null)
            {
                email.BodyToken.SetBody(message);
                return;
            }

            if (email.BodyFormat == EmailBodyFormat.Text)
            {
                // A plain-text format sends Body directly as UTF-8 text with no alternate views.
                message.IsBodyHtml = false;
                message.BodyEncoding = UTF8Encoding.UTF8;
                return;
            }

            // Always check that the first alternative view is plain text. If the first alternative view is HTML and the email
            // client being used does not support HTML, the email will be garbled. With the plain text view first and the HTML
            // after, the email client will always default to the plain text view if it cannot handle the HTML view.
            ContentType textPlain = new ContentType(MediaTypeNames.Text.Plain);
            textPlain.CharSet = Encoding.UTF8.WebName;
            byte[] buffer = UTF8Encoding.UTF8.GetBytes(message.Body);
            MemoryStream memoryStream = new MemoryStream(buffer);
            AlternateView alternateView = new AlternateView(memoryStream, textPlain);
            message.AlternateViews.Add(alternateView);

            // The formatter rewrites message.Body, and the rewritten text becomes the HTML view.
            // The plain view above already holds the body from before formatting.
            EmailBodyFormatterBase formatter = new Obnevio.Workflow.Activities.Email.Runtime.Formatters.HtmlEmailFormatter();
            formatter.FormatBody(message, EmailBodyFormat.Text);
            byte[] buffer2 = UTF8Encoding.UTF8.GetBytes(message.Body);
            MemoryStream memoryStream2 = new MemoryStream(buffer2);

            ContentType textHtml = new ContentType(MediaTypeNames.Text.Html);
            textHtml.CharSet = Encoding.UTF8.WebName;

            AlternateView alternateView2 = new AlternateView(memoryStream2, textHtml);
            message.AlternateViews.Add(alternateView2);
            // Body is also the formatted HTML here, so it is marked as HTML to match the second
            // view.
            message.IsBodyHtml = true;
            message.BodyEncoding = UTF8Encoding.UTF8;
        }

        /// <summary>
        /// To, CC and BCC each accept the same forms of input as ProcessAddresses.
        /// </summary>
        private static void ProcessDestinationAddresses(EmailTaskOptions options, MailMessage message)
        {
            ProcessAddresses(message.To, options.ToAddresses);
            ProcessAddresses(message.CC, options.CCAddresses);
            ProcessAddresses(message.Bcc, options.BCCAddresses);
        }

        /// <summary>
        /// Accepts a single string, a single MailAddress, or any enumerable of strings and
        /// MailAddress objects. Null, and any other value or item type, is ignored.
        /// </summary>
        private static void ProcessAddresses(MailAddressCollection mailAddressCollection, object addresses)
        {
            // Strings are checked first because a string is itself IEnumerable and would otherwise
            // be walked character by character.
            if (addresses is string)
            {
                ProcessStringAddresses(mailAddressCollection, (string)addresses);
                return;
            }

            if (addresses is System.Collections.IEnumerable)
            {
                System.Collections.IEnumerable enumerable = (System.Collections.IEnumerable)addresses;
                foreach (object address in enumerable)
                {
                    if (address is string)
                    {
                        ProcessStringAddresses(mailAddressCollection, (string)address);
                    }
                    else if (address is MailAddress)
                    {
                        mailAddressCollection.Add((address as MailAddress));
                    }
                }
                return;
            }

            if (addresses is MailAddress)
            {
                mailAddressCollection.Add((addresses as MailAddress));
                return;
            }
        }

        private static void ProcessStringAddresses(MailAddressCollection mailAddressCollection, string addresses)
        {
            if (addresses != null && (addresses.Contains(";") || addresses.Contains(",") || addresses.Contains(Environment.NewLine)))
            {
                string[] formattedAddresses = addresses.Split(new string[] { ";", ",", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string formattedAddress in formattedAddresses)
                {
                    ProcessStringAddress(mailAddressCollection, formattedAddress);
                }
                return;
            }

            ProcessStringAddress(mailAddressCollection, addresses);
        }

        /// <summary>
        /// Adds one address token. Text containing "@" is parsed directly, so a FormatException
        /// goes to the caller. Other text is first resolved as a workflow user by name; if that
        /// fails, it is parsed as an address and a failure is only logged.
        /// </summary>
        private static void ProcessStringAddress(MailAddressCollection mailAddressCollection, string address)
        {
            if (address != null)
            {
                address = address.Trim();
            }
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            if (address.Contains("@"))
            {
                // trust developer on valid format.
                mailAddressCollection.Add(new MailAddress(address));
                return;
            }

            WorkflowUser user = UserManager.TryResolveUser(address);
            if (user != null && !String.IsNullOrEmpty(user.Email))
            {
                // A resolved user is added with their stored e-mail and display name; a user
                // without an e-mail falls through to direct parsing.
                mailAddressCollection.Add(new MailAddress(user.Email, user.DisplayName));
                return;
            }

            try
            {
                mailAddressCollection.Add(new MailAddress(address));
            }
            catch (Exception ex)
            {
                WfLog.HandleActivityWarning(ex);
            }
        }

        /// <summary>
        ///  Represents a sending mail event.
        /// </summary>
        public class SendingMailEventArgs : EventArgs
        {
            /// <summary>
            /// The constructor is internal, so only this assembly creates these arguments;
            /// subscribers can only read them and set Cancel.
            /// </summary>
            internal SendingMailEventArgs(SmtpClient client, MailMessage message)
            {
                SmtpClient = client;
                Message = message;
                // Sending goes ahead unless a subscriber sets Cancel to true.
                Cancel = false;
            }

            /// <summary>
            /// Gets or sets a value indicating whether to cancel the send operation.
            /// </summary>
            /// <value>True to canceling this send operation; otherwise, false.</value>
            public bool Cancel { get; set; }

            /// <summary>
            /// Gets the mail message.
            /// </summary>
            public MailMessage Message { get; protected set; }

            /// <summary>
            /// Gets the SMTP client.
            /// </summary>
            public SmtpClient SmtpClient { get; protected set; }

        }
    }
}
