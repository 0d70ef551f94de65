/*
 * Runs workflow tasks that either write iCalendar files or work with an Exchange server through
 * the EWS managed API. Execute checks the runtime type of the options and picks one of four paths.
 * An iCalendar event or to-do is assembled as text in a StringBuilder and written once to workflow
 * storage. Out-of-office settings are merged with the mailbox's current settings and applied.
 * Tasks, appointments and contacts are created or updated and a server reference is returned, and
 * items can be deleted. One TaskResult is passed through the helpers and collects warnings,
 * messages and the final result; exceptions raised inside Execute's try are turned into warnings
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems;
using Obnevio.Workflow.Runtime.Systems.Delegator;
using Obnevio.Workflow.ComponentModel.Objects;
using Microsoft.Exchange.WebServices.Data;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Task = System.Threading.Tasks.Task;
using Obnevio.Workflow.UI.FieldControls;

namespace Obnevio.Workflow.Activities.Exchange.Runtime
{
    using StringList = Microsoft.Exchange.WebServices.Data.StringList;

    /// <summary>
    /// Task executor for the Exchange activities. Its options type is the general
    /// ITaskOptionsSerialize, so Execute downcasts to the concrete options class. It also registers
    /// ExchangeActivityTaskService with the workflow runtime through the two runtime hooks near the
    /// end.
    /// </summary>
    public class ExchangeActivityTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
    {
        #region Constants

        /// <summary>
        /// Custom .NET format string: year, month, day, a literal T, then hours, minutes and
        /// seconds, and a literal Z. The format does not convert anything, so callers must pass a
        /// value that is already UTC: either DateTime.UtcNow, or a value from DoIfProperDate with
        /// convertToUTC set.
        /// </summary>
        private const string ICalendarDateTimeFormat = "yyyyMMddTHHmmssZ";
        /// <summary>
        /// Cap on the combined size of all attachments embedded in one iCalendar file, not on each
        /// file. AddAttachemtnsToICalendarFile compares its running total against this after it
        /// adds each file's length.
        /// </summary>
        private const long MaxAttachmentSizeAllowed = 1048576; // 1MB
        
        #endregion Constants
        #region Protected Methods

        /// <summary>
        /// The options types are tested in order, and the iCal options come first. Every branch
        /// writes into the one TaskResult, except the delete branch, which replaces it. The outer
        /// catch turns any exception into a warning, so callers see failures in the result rather
        /// than as exceptions.
        /// </summary>
        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {
            var result = new TaskResult();
            var taskResult = new CreateExchangeItemTaskResult();

            try
            {
                if (options is CreateICalItemTaskOptions)
                {
                    CreateICalItemTaskOptions op = (CreateICalItemTaskOptions)options;
                    CreateExchangeItemOptions proxyOptions = op.ProxyOptions;
                    // The path is worked out before either builder runs. An invalid file name
                    // therefore throws before any iCalendar text is produced.
                    string filePath = GetICalFilePath(op);

                    // Any item type other than ICalendarEvent produces a VTODO file.
                    if (proxyOptions.ExchangeItem.ItemType == ExchangeItemType.ICalendarEvent)
                    {
                        CreateICalendarEventItem(op, filePath, result);
                    }
                    else
                    {
                        CreateICalendarTodoItem(op, filePath, result);
                    }
                }
                else if (options is CreateAutoReplyTaskOptions)
                {
                    CreateAutoReplyTaskOptions op = (CreateAutoReplyTaskOptions)options;
                    string serverName = op.ServerName;
                    WebServiceProperties webService = op.WebService;
                    CreateAutoReplyOptions proxyOptions = op.ProxyOptions;

                    // When AcceptInvalidCertificates is set, a registration for the service URL is
                    // held for the length of this block and disposed at its end. Otherwise the
                    // using statement gets null, which C# allows, and nothing is disposed. All EWS
                    // calls for this branch must stay inside the block.
                    using (webService.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(webService.ServiceURL) : null)
                    {
                        var service = GetWebServiceProperties(webService, serverName);
                        OofSettings serverSettings = null;

                        // The mailbox's current settings are read only when at least one of
                        // duration or message is to be kept from the server. When both are
                        // overwritten, serverSettings stays null and the options alone decide.
                        // GetAutoReplySetting also returns null on any failure, so a failed read
                        // falls back to the options.
                        if (!proxyOptions.OverwriteDuration || !proxyOptions.OverwriteMessage)
                        {
                            serverSettings = GetAutoReplySetting(service, proxyOptions.SmtpAddress);
                        }

                        var executeResult = new CreateAutoReplyTaskResult();
                        OofSettings outOfOffice = CreateAutoReplySetting(proxyOptions, result, executeResult, serverSettings);
                        // Null means a scheduled time window was rejected. CreateAutoReplySetting
                        // has already added the Invalid_TimeWindow warning, so in that case the
                        // result holds two warnings and the server is not contacted.
                        if (outOfOffice != null)
                        {
                            ExecuteAutoReply(outOfOffice, proxyOptions.SmtpAddress, result, executeResult, service);
                        }
                        else
                        {
                            result.AddWarning(string.Format(Resources.Unable_SetAutoReply, proxyOptions.SmtpAddress));
                        }
                    }
                }
                else if (options is CreateExchangeItemTaskOptions || options is UpdateExchangeItemTaskOptions)
                {
                    // id stays null when the item is none of the three handled types.
                    // exchangeItemId is filled only on update, and the create helpers bind to it
                    // only when Action is not Create.
                    string id = null;
                    string exchangeItemId = null;
                    Microsoft.Exchange.WebServices.Data.ExchangeService service;
                    string assignTo;
                    CreateExchangeItemOptions proxyOptions;
                    string serverName;
                    WebServiceProperties webService;

                    if (options is CreateExchangeItemTaskOptions)
                    {
                        var op = options as CreateExchangeItemTaskOptions;
                        service = GetWebServiceProperties(op.WebService, op.ServerName);
                        assignTo = op.ProxyOptions.ExchangeItem.GetFieldValueOrNull(ExchangeItemField.AssignTo);
                        proxyOptions = op.ProxyOptions;
                        serverName = op.ServerName;
                        webService = op.WebService;
                    }
                    else
                    {
                        var op = options as UpdateExchangeItemTaskOptions;
                        // An update takes its server name from the stored reference, so the item
                        // is looked up on the server recorded when it was created.
                        service = GetWebServiceProperties(op.WebService, op.ExchangeItemReference.ServerName);
                        assignTo = op.ProxyOptions.ExchangeItem.GetFieldValueOrNull(ExchangeItemField.AssignTo);
                        proxyOptions = op.ProxyOptions;
                        serverName = op.ExchangeItemReference.ServerName;
                        exchangeItemId = op.ExchangeItemReference.ExchangeItemId;
                        webService = op.WebService;
                    }

                    using (webService.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(webService.ServiceURL) : null)
                    {
                        // Impersonation is set on the service object itself. Every later call for
                        // this item, including folder binds, folder searches and the save, then
                        // runs as the assigned user. With the SaveToFolder method,
                        // GetTargetFolderId handles AssignTo instead.
                        if (!string.IsNullOrWhiteSpace(assignTo) &&
                            proxyOptions.AdvancedOptions.AssignToMethod == AssignMethod.Impersonation)
                        {
                            service.ImpersonatedUserId =
                                new ImpersonatedUserId(ConnectingIdType.SmtpAddress, assignTo);
                        }

                        // The first matching item type wins. An unmatched type makes no server
                        // call and leaves id null.
                        if (proxyOptions.ExchangeItem is ExchangeTaskItem)
                        {
                            id = this.CreateExchangeTaskItem(proxyOptions, service, exchangeItemId, result);
                        }
                        else if (proxyOptions.ExchangeItem is ExchangeAppointmentItem)
                        {
                            id = this.CreateExchangeAppointmentItem(proxyOptions, service, exchangeItemId, result);
                        }
                        else if (proxyOptions.ExchangeItem is ExchangeContactItem)
                        {
                            id = this.CreateExchangeContactItem(proxyOptions, service, exchangeItemId, result);
                        }
                    }

                    // The reference pairs the returned item id with the server name, which is what
                    // the update and delete paths read back later. It is set even when id is null.
                    taskResult.Reference = new ExchangeItemReference();
                    taskResult.Reference.ExchangeItemId = id;
                    taskResult.Reference.ServerName = serverName;
                    result.SetResult(taskResult);
                }
                else if (options is DeleteExchangeItemTaskOptions)
                {
                    var op = (DeleteExchangeItemTaskOptions)options;
                    using (op.WebService.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(op.WebService.ServiceURL) : null)
                    {
                        try
                        {
                            var service = GetWebServiceProperties(op.WebService, op.ExchangeItemReference.ServerName);
                            DeleteExchangeItem(op, service, result);
                        }
                        catch (ServiceResponseException sre)
                        {
                            // A missing item yields one warning and an early return, so the result
                            // holds only that warning. Any other service error is rethrown, and
                            // the outer catch records it as a warning too.
                            if (sre.ErrorCode == ServiceError.ErrorItemNotFound)
                            {
                                var itemException = new Exception(string.Format(Resources.ExchangeItemNotFound, op.ExchangeItemReference.ExchangeItemId), sre);
                                result.AddWarning(itemException);
                                return result;
                            }
                            else
                            {
                                throw sre;
                            }
                        }

                        // DeleteExchangeItem writes nothing into the result. After a successful
                        // delete, a fresh TaskResult carrying an empty
                        // CreateExchangeItemTaskResult is returned.
                        result = new TaskResult();
                        result.SetResult(new CreateExchangeItemTaskResult());
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches everything raised above, including validation exceptions thrown by the
                // iCal and item helpers, and records it as a warning.
                result.AddWarning(ex);
            }

            return result;
        }

        /// <summary>
        /// Any exception from the server call, for example an unknown mailbox or a connection
        /// failure, becomes null. The caller treats null the same as having no server settings to
        /// keep.
        /// </summary>
        private static OofSettings GetAutoReplySetting(ExchangeService service, string smtpAddress)
        {
            try
            {
                return service.GetUserOofSettings(smtpAddress);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the OofSettings to send. It returns null only when a scheduled window has to be
        /// taken from the options and they fail to parse or to order correctly; in every other case
        /// it returns settings. A Disabled state returns settings that carry only the state.
        /// </summary>
        private static OofSettings CreateAutoReplySetting(CreateAutoReplyOptions options, TaskResult result, CreateAutoReplyTaskResult executeResult, OofSettings serverSettings)
        {
            OofSettings outOfOffice = new OofSettings();
            outOfOffice.State = CreateAutoReplyOptions.TransStateEnum(options.AutoReplyState);

            if (outOfOffice.State != OofState.Disabled)
            {
                if (outOfOffice.State == OofState.Scheduled)
                {
                    // The server's window is kept only when the duration is not overwritten, the
                    // settings were read, they hold a Duration, and the server state is itself
                    // Scheduled. If the server's state is Enabled and it still has a leftover
                    // duration, the window is taken from the options instead.
                    if (!options.OverwriteDuration && serverSettings != null && serverSettings.Duration != null && serverSettings.State == OofState.Scheduled )
                    {
                        outOfOffice.Duration = serverSettings.Duration;
                    }
                    else
                    {
                        DateTime start;
                        DateTime end;
                        // Both strings go through DateTime.TryParse with the current culture, and
                        // the end must be strictly after the start. For example, a start and end
                        // at the same time fail the end > start test, so the method adds a warning
                        // and returns null.
                        if (DateTime.TryParse(options.StartDateTime, out start) && DateTime.TryParse(options.EndDateTime, out end) && end > start)
                        {
                            outOfOffice.Duration = new TimeWindow(start, end);
                        }
                        else
                        {
                            result.AddWarning(string.Format(Resources.Invalid_TimeWindow, options.StartDateTime, options.EndDateTime));
                            return null;
                        }
                    }

                    if (outOfOffice.Duration != null)
                    {
                        // Records the window that will be applied, whether it came from the server
                        // or from the options.
                        executeResult.StartDateTime = outOfOffice.Duration.StartTime;
                        executeResult.EndDateTime = outOfOffice.Duration.EndTime;
                    }
                }

                outOfOffice.ExternalAudience = CreateAutoReplyOptions.TransExternalAudienceEnum(options.ExternalAudience);

                // Each reply is decided on its own. The server's text is kept only when its
                // Message is not blank; otherwise the option text is used. executeResult receives
                // a reply text only when it came from the options, while kept server texts are
                // reported through messages instead.
                if (!options.OverwriteMessage && serverSettings != null)
                {
                    if (serverSettings.InternalReply != null && !string.IsNullOrWhiteSpace(serverSettings.InternalReply.Message))
                    {
                        outOfOffice.InternalReply = serverSettings.InternalReply;
                        result.AddMessage(Resources.Internal_Server_Message);
                    }
                    else
                    {
                        // The option text is plain text and is converted to HTML before it is
                        // sent. executeResult keeps the unconverted text.
                        outOfOffice.InternalReply = new OofReply(HtmlConverter.ToHtml(options.InternalReply));
                        executeResult.InternalReply = options.InternalReply;
                    }

                    if (serverSettings.ExternalReply != null && !string.IsNullOrWhiteSpace(serverSettings.ExternalReply.Message))
                    {
                        outOfOffice.ExternalReply = serverSettings.ExternalReply;
                        result.AddMessage(Resources.External_Server_Message);
                    }
                    else
                    {
                        outOfOffice.ExternalReply = new OofReply(HtmlConverter.ToHtml(options.ExternalReply));
                        executeResult.ExternalReply = options.ExternalReply;
                    }
                }
                else
                {
                    outOfOffice.InternalReply = new OofReply(HtmlConverter.ToHtml(options.InternalReply));
                    outOfOffice.ExternalReply = new OofReply(HtmlConverter.ToHtml(options.ExternalReply));
                    executeResult.InternalReply = options.InternalReply;
                    executeResult.ExternalReply = options.ExternalReply;
                }

                // This is only a warning: the settings are still returned and applied.
                // ExternalReply has been assigned on every path by this point, so reading Message
                // here is always possible.
                if (outOfOffice.ExternalAudience != OofExternalAudience.None && string.IsNullOrWhiteSpace(outOfOffice.ExternalReply.Message))
                {
                    result.AddWarning(Resources.Empty_External_Message);
                }
            }

            return outOfOffice;
        }

        /// <summary>
        /// The address is checked before the server is contacted. SetResult runs only after a
        /// successful call, so an invalid address or a failed call leaves only warnings and no
        /// CreateAutoReplyTaskResult.
        /// </summary>
        private static void ExecuteAutoReply(OofSettings outOfOffice, string smtpAddress, TaskResult result, CreateAutoReplyTaskResult executeResult, ExchangeService service)
        {
            try
            {
                if (CreateAutoReplyOptions.IsValidEmail(smtpAddress))
                {
                    service.SetUserOofSettings(smtpAddress, outOfOffice);
                    executeResult.SmtpAddress = smtpAddress;
                    result.SetResult(executeResult);
                }
                else
                {
                    result.AddWarning(Resources.Invalid_Email_Format);
                }
            }
            catch (Exception ex)
            {
                result.AddWarning(string.Format(Resources.Unable_SetAutoReply, ex.Message));
            }
        }
        /// <summary>
        /// Describes the written file for the task result. The extension is stored separately and
        /// FileName has no extension; for example, the path "dir\Meeting.ics" gives FileName
        /// "Meeting" and WorkflowPath the full path.
        /// </summary>
        private FileBookmark CreateICalResultFileBookmark(string filePath)
        {
            var result = new FileBookmark()
            {
                Extension = ".ics",
                MimeType = "text/calendar",
                FileName = Path.GetFileNameWithoutExtension(filePath),
                WorkflowPath = filePath
            };

            return result;
        }

        /// <summary>
        /// The name comes from the ICalFileName field, or a new GUID when the field gives null, so
        /// unnamed files do not share a path. A name containing invalid file-name characters
        /// throws, and Execute records that as a warning. The result is the directory, a backslash,
        /// the name and ".ics": for example "Report" becomes "&lt;FileDirectory&gt;\Report.ics",
        /// while "Report.ics" would become "Report.ics.ics".
        /// </summary>
        private string GetICalFilePath(CreateICalItemTaskOptions options)
        {
            string fileName = options.ProxyOptions.ExchangeItem.GetFieldValueOrNull(ExchangeItemField.ICalFileName);

            if (fileName == null)
            {
                fileName = Guid.NewGuid().ToString();
            }

            if(fileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new InvalidOperationException(string.Format(Resources.Validation_InvalidFileName, AttributeHelper.GetEnumDisplayName(ExchangeItemField.ICalFileName)));
            }

            return string.Format(@"{0}\{1}.ics", options.FileDirectory, fileName);
        }

        /// <summary>
        /// Writes a VCALENDAR holding one VTODO. Each optional property is written only when its
        /// field is present on the item, in the order of the calls below. The whole text is built
        /// in memory and written by one WriteToFile call, so an exception before that call leaves
        /// no file.
        /// </summary>
        private void CreateICalendarTodoItem(CreateICalItemTaskOptions taskOptions, string filePath, TaskResult result)
        {
            CreateExchangeItemOptions options = taskOptions.ProxyOptions;
            ExchangeItem item = options.ExchangeItem;

            StringBuilder writer = new StringBuilder();

            AppendInitialICalendarInfo(writer);
            writer.AppendLine("BEGIN:VTODO");
            AppendICalendarUIDAndTimeStamp(writer);

            // The due date is read in the item's time zone, or the server's local zone when none
            // is given, converted to UTC and written in the compact iCalendar form.
            DoIfProperDate(item, ExchangeItemField.DueDate, writer, "DUE:{0}", AppendLineToWriter, useICalDateFormat: true, convertToUTC: true);
            DoForEachFieldValueJoined(item, ExchangeItemField.Categories, writer, "CATEGORIES:{0}", ",", AppendLineToWriter);
            DoIfValueExists(item, ExchangeItemField.PercentComplete, writer, "PERCENT-COMPLETE:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.Location, writer, "LOCATION:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalUrl, writer, "URL:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalDescription, writer, "DESCRIPTION:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalClass, writer, "CLASS:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalTodoStatus, writer, "STATUS:{0}", AppendLineToWriter, item.GetFieldValueAsEnumDefaultValue<CalendarTodoItemStatus>);
            DoIfValueExists(item, ExchangeItemField.ICalPriority, writer, "PRIORITY:{0}", AppendLineToWriter, item.GetFieldValueAsEnumDisplayName<CalendarItemPriority>);
            DoIfValueExists(item, ExchangeItemField.ICalOrganizer, writer, "ORGANIZER:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalComment, writer, "COMMENT:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalContact, writer, "CONTACT:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalSummary, writer, "SUMMARY:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            // The Advanced field is written verbatim as a whole line with no property name and no
            // escaping. This lets it carry extra iCalendar property lines exactly as typed.
            DoIfValueExists(item, ExchangeItemField.Advanced, writer, "{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoForEachFieldValue(item, ExchangeItemField.ICalFileURIAttachments, writer, "ATTACH:{0}", AppendLineToWriter);

            // The embedded files come from taskOptions.AttachmentList, not from the item's fields.
            // The two fields only decide whether that list is embedded at all.
            if (item.HasField(ExchangeItemField.ICalFileAttachments) || item.HasField(ExchangeItemField.ICalServerAttachments))
            {
                AddAttachemtnsToICalendarFile(taskOptions.AttachmentList, writer, result);
            }
            writer.AppendLine("END:VTODO");
            AppendFinalICalendarInfo(writer);

            var file = WriteToFile(filePath, writer);
            result.SetResult(new CreateICalItemTaskResult(file));
        }

        /// <summary>
        /// Writes a VCALENDAR holding one VEVENT. Start and end dates are required, and both are
        /// checked before any text is built, so a missing one throws and no file is written. Unlike
        /// the to-do, METHOD is written at calendar level before BEGIN:VEVENT, and the UID block
        /// comes after the organizer.
        /// </summary>
        private void CreateICalendarEventItem(CreateICalItemTaskOptions taskOptions, string filePath, TaskResult result)
        {
            CreateExchangeItemOptions options = taskOptions.ProxyOptions;
            ExchangeItem item = options.ExchangeItem;

            DateTime? dtStart = item.GetFieldValueAsDateTime(ExchangeItemField.StartDate);

            if (!dtStart.HasValue)
            {
                throw new Exception(string.Format(Resources.Validation_ExchangeRequiredValueEmpty, new ExchangeItemFieldData(ExchangeItemField.StartDate, null).FieldName));
            }
            if (!item.GetFieldValueAsDateTime(ExchangeItemField.EndDate).HasValue)
            {
                throw new Exception(string.Format(Resources.Validation_ExchangeRequiredValueEmpty, new ExchangeItemFieldData(ExchangeItemField.EndDate, null).FieldName));
            }

            StringBuilder writer = new StringBuilder();

            AppendInitialICalendarInfo(writer);
            DoIfValueExists(item, ExchangeItemField.ICalMethod, writer, "METHOD:{0}", AppendLineToWriter, item.GetFieldValueAsEnumDefaultValue<CalendarEventItemMethod>);
            writer.AppendLine("BEGIN:VEVENT");
            DoIfProperDate(item, ExchangeItemField.StartDate, writer, "DTSTART:{0}", AppendLineToWriter, useICalDateFormat: true, convertToUTC: true);
            DoIfProperDate(item, ExchangeItemField.EndDate, writer, "DTEND:{0}", AppendLineToWriter, useICalDateFormat: true, convertToUTC: true);
            DoIfValueExists(item, ExchangeItemField.ICalOrganizer, writer, "ORGANIZER:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            AppendICalendarUIDAndTimeStamp(writer);
            DoForEachFieldValue(item, ExchangeItemField.RequiredAttendees, writer, "ATTENDEE;ROLE=REQ-PARTICIPANT:MAILTO:{0}", AppendLineToWriter);
            DoForEachFieldValue(item, ExchangeItemField.OptionalAttendees, writer, "ATTENDEE;ROLE=OPT-PARTICIPANT:MAILTO:{0}", AppendLineToWriter);
            DoForEachFieldValueJoined(item, ExchangeItemField.Categories, writer, "CATEGORIES:{0}", ",", AppendLineToWriter);
            DoIfValueExists(item, ExchangeItemField.Location, writer, "LOCATION:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalUrl, writer, "URL:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalClass, writer, "CLASS:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalEventStatus, writer, "STATUS:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalPriority, writer, "PRIORITY:{0}", AppendLineToWriter, item.GetFieldValueAsEnumDisplayName<CalendarItemPriority>);
            DoIfValueExists(item, ExchangeItemField.ICalTransparency, writer, "TRANSP:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            // DESCRIPTION is the only property here passed with escapeCharacters set. The other
            // text values are written as they stand.
            DoIfValueExists(item, ExchangeItemField.ICalDescription, writer, "DESCRIPTION:{0}", AppendLineToWriter, item.GetFieldValueOrNull, true);
            DoIfValueExists(item, ExchangeItemField.ICalComment, writer, "COMMENT:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.ICalSummary, writer, "SUMMARY:{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoIfValueExists(item, ExchangeItemField.Advanced, writer, "{0}", AppendLineToWriter, item.GetFieldValueOrNull);
            DoForEachFieldValue(item, ExchangeItemField.ICalFileURIAttachments, writer, "ATTACH:{0}", AppendLineToWriter);

            if(item.HasField(ExchangeItemField.ICalFileAttachments) || item.HasField(ExchangeItemField.ICalServerAttachments))
            {
                AddAttachemtnsToICalendarFile(taskOptions.AttachmentList, writer, result);
            }
            writer.AppendLine("END:VEVENT");
            AppendFinalICalendarInfo(writer);

            var file = WriteToFile(filePath, writer);
            result.SetResult(new CreateICalItemTaskResult(file));
        }

        /// <summary>
        /// Escapes text for an iCalendar property value. Backslashes are doubled first, so the
        /// backslashes added by the later replacements are not doubled again. For example,
        /// "a,b;c\d" becomes "a\,b\;c\\d".
        /// </summary>
        private string ReplaceICalTextCharacters(string text)
        {
            string temp = text.Replace(@"\", @"\\");
            temp = temp.Replace(@";", @"\;");
            temp = temp.Replace(@",", @"\,");
            // Line breaks become the two characters backslash and n. Paired forms are replaced
            // before a lone CR or LF, so one CRLF in "a\r\nb" becomes a single escape and gives
            // "a\nb" written literally.
            temp = temp.Replace("\n\r", @"\n");
            temp = temp.Replace("\r\n", @"\n");
            temp = temp.Replace("\r", @"\n");
            temp = temp.Replace("\n", @"\n");

            return temp;
        }

        /// <summary>
        /// Each file is read, base64-encoded and written as one ATTACH line with inline binary
        /// data. A missing file adds a warning and is skipped without counting toward the size cap.
        /// </summary>
        private void AddAttachemtnsToICalendarFile(List<FileBookmark> list, StringBuilder writer, TaskResult result)
        {
            long totalSize = 0;
            foreach(FileBookmark file in list)
            {
                string path = null;

                // Files flagged for direct access are read from their path on disk. Other files
                // are resolved from their workflow path to a Windows path through a disposable
                // file reference.
                if (file.HasFlag(WorkflowFileFlags.DirectFileSystemAccess))
                {
                    FileInfo fileInfo = new FileInfo(file.WorkflowPath);
                    if(!fileInfo.Exists)
                    {
                        result.AddWarning(WER.NewFileNotFoundException(file.WorkflowPath));
                        continue;
                    }
                    
                    totalSize += fileInfo.Length;
                    path = fileInfo.FullName;
                }
                else
                {
                    WFFileInfo fileInfo = new WFFileInfo(file.WorkflowPath);
                    using (WindowsFileRef fileRef = fileInfo.GetWindowsFileReference())
                    {
                        if (File.Exists(fileRef.WindowsPath))
                        {
                            totalSize += fileInfo.Length;
                            path = fileRef.WindowsPath;
                        }
                        else
                        {
                            result.AddWarning(WER.NewFileNotFoundException(fileRef.WindowsPath));
                            continue;
                        }
                    }
                }

                // The running total is checked after the current file's length is added. A file
                // that pushes the total over the cap is therefore not embedded, and the loop
                // stops. For example, two files of 614400 bytes each: after the first the total is
                // 614400, which passes; after the second it is 1228800, which exceeds 1048576, so
                // a warning is added and only the first is attached.
                if(totalSize > MaxAttachmentSizeAllowed)
                {
                    result.AddWarning(WER.NewException(WFErr.MaximumAttachmentSize));
                    break;
                }

                if (path != null)
                {
                    byte[] array = File.ReadAllBytes(path);
                    string base64EncodedData = Convert.ToBase64String(array);

                    string mimeType = file.MimeType;
                    // The bookmark's FullName is preferred, and the on-disk file name is used when
                    // FullName is empty. Either one goes through SanitizeForAttachment before it
                    // is placed in the X-FILENAME parameter.
                    string filename = SanitizeForAttachment(string.IsNullOrEmpty(file.FullName) ? Path.GetFileName(path) : file.FullName);

                    // The whole base64 payload is written on a single line together with the
                    // format type and file name parameters.
                    writer.AppendLine(string.Format(@"ATTACH;FMTTYPE={0};ENCODING=BASE64;X-FILENAME={1};VALUE=BINARY:{2}", mimeType, filename, base64EncodedData));
                }
            }
        }
        /// <summary>
        /// Dots are trimmed only from the ends. The listed characters and every control character
        /// up to U+001F become underscores, and Unicode separator characters such as a no-break
        /// space become a plain space. For example, "..a:b|c.txt." becomes "a_b_c.txt".
        /// </summary>
        private string SanitizeForAttachment(string fileName)
        {
            fileName = fileName.Trim('.');
            var hash = new HashSet<char> { '"', '/', ':', '<', '>', '|', '\\' };

            var sb = new StringBuilder();
            foreach (char c in fileName)
            {
                if (hash.Contains(c) || c <= '\u001F')
                {
                    sb.Append('_');
                }
                else if (char.IsSeparator(c))
                {
                    sb.Append(' ');
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each call makes a new GUID for UID, so every generated file carries a distinct
        /// identifier under a fixed domain suffix. DTSTAMP and LAST-MODIFIED each read the clock
        /// separately, so they can differ by a tick. The Z suffix is correct because UtcNow is
        /// already UTC.
        /// </summary>
        private void AppendICalendarUIDAndTimeStamp(StringBuilder text)
        {
            text.AppendLine(string.Format(@"DTSTAMP:{0}", DateTime.UtcNow.ToString(ICalendarDateTimeFormat)));
            text.AppendLine(string.Format(@"UID:{0}@obnevio.example", Guid.NewGuid().ToString()));
            text.AppendLine(string.Format(@"LAST-MODIFIED:{0}", DateTime.UtcNow.ToString(ICalendarDateTimeFormat)));
        }

        /// <summary>
        /// Closes the calendar opened by AppendInitialICalendarInfo. Every builder calls the two as
        /// a pair around its component.
        /// </summary>
        private void AppendFinalICalendarInfo(StringBuilder text)
        {
            text.AppendLine("END:VCALENDAR");
        }

        /// <summary>
        /// Calendar header with the product identifier and iCalendar version 2.0. It must be the
        /// first text written, because the component blocks are nested inside it.
        /// </summary>
        private void AppendInitialICalendarInfo(StringBuilder text)
        {
            text.AppendLine("BEGIN:VCALENDAR");
            text.AppendLine("PRODID:-//Obnevio//NONSGML Workflow//EN");
            text.AppendLine("VERSION:2.0");
        }

        /// <summary>
        /// Binds the referenced item by id and deletes it. The cast to DeleteMode depends on
        /// DeleteMethod's numeric values matching the EWS enum. When the server reports
        /// ErrorItemNotFound, Execute turns it into a warning.
        /// </summary>
        private void DeleteExchangeItem(DeleteExchangeItemTaskOptions options, ExchangeService service, TaskResult result)
        {
            Microsoft.Exchange.WebServices.Data.Item item = Microsoft.Exchange.WebServices.Data.Item.Bind(service, new Microsoft.Exchange.WebServices.Data.ItemId(options.ExchangeItemReference.ExchangeItemId));
            item.Delete((DeleteMode)options.ProxyOptions.AdvancedOptions.DeleteMethod);
        }

        /// <summary>
        /// For Create, a new unsaved contact is built; otherwise the existing contact is bound by
        /// itemId. A property is assigned only when its field is present, so an update leaves
        /// absent properties as they are. Returns the server's unique id after saving.
        /// </summary>
        private string CreateExchangeContactItem(CreateExchangeItemOptions options, ExchangeService service, string itemId, TaskResult result)
        {
            ExchangeContactItem item = (ExchangeContactItem)options.ExchangeItem;
            Microsoft.Exchange.WebServices.Data.Contact newContact;

            if (options.Action == ActivityAction.Create)
            {
                newContact = new Microsoft.Exchange.WebServices.Data.Contact(service);
            }
            else
            {
                newContact = Microsoft.Exchange.WebServices.Data.Contact.Bind(service, new ItemId(itemId));
            }

            if (item.HasField(ExchangeItemField.FileAs))
            {
                newContact.FileAs = item.GetFieldValueOrNull(ExchangeItemField.FileAs);
            }

            if (item.HasField(ExchangeItemField.GivenName))
            {
                newContact.GivenName = item.GetFieldValueOrNull(ExchangeItemField.GivenName);
            }

            if (item.HasField(ExchangeItemField.Note))
            {
                // The string is assigned to Body and its type is then set to plain text. The body
                // type is set after the assignment so that it applies to the body just assigned.
                newContact.Body = item.GetFieldValueOrNull(ExchangeItemField.Note);
                newContact.Body.BodyType = BodyType.Text;
            }

            if (item.HasField(ExchangeItemField.Surname))
            {
                newContact.Surname = item.GetFieldValueOrNull(ExchangeItemField.Surname);
            }

            if (item.HasField(ExchangeItemField.Company))
            {
                newContact.CompanyName = item.GetFieldValueOrNull(ExchangeItemField.Company);
            }

            if (item.HasField(ExchangeItemField.JobTitle))
            {
                newContact.JobTitle = item.GetFieldValueOrNull(ExchangeItemField.JobTitle);
            }

            if (item.HasField(ExchangeItemField.EmailAddress))
            {
                // Only the first email address slot is written.
                newContact.EmailAddresses[EmailAddressKey.EmailAddress1] = item.GetFieldValueOrNull(ExchangeItemField.EmailAddress);
            }

            if (item.HasField(ExchangeItemField.Department))
            {
                newContact.Department = item.GetFieldValueOrNull(ExchangeItemField.Department);
            }

            if (item.HasField(ExchangeItemField.Office))
            {
                newContact.OfficeLocation = item.GetFieldValueOrNull(ExchangeItemField.Office);
            }

            if (item.HasField(ExchangeItemField.Profession))
            {
                newContact.Profession = item.GetFieldValueOrNull(ExchangeItemField.Profession);
            }

            if (item.HasField(ExchangeItemField.ManagersName))
            {
                newContact.Manager = item.GetFieldValueOrNull(ExchangeItemField.ManagersName);
            }

            if (item.HasField(ExchangeItemField.AssistantsName))
            {
                newContact.AssistantName = item.GetFieldValueOrNull(ExchangeItemField.AssistantsName);
            }
            
            if (item.HasField(ExchangeItemField.Nickname))
            {
                newContact.NickName = item.GetFieldValueOrNull(ExchangeItemField.Nickname);
            }

            if (item.HasField(ExchangeItemField.Spouse))
            {
                newContact.SpouseName = item.GetFieldValueOrNull(ExchangeItemField.Spouse);
            }

            if (item.HasField(ExchangeItemField.Birthday))
            {
                newContact.Birthday = item.GetFieldValueAsDateTime(ExchangeItemField.Birthday);
            }

            if (item.HasField(ExchangeItemField.Anniversary))
            {
                newContact.WeddingAnniversary = item.GetFieldValueAsDateTime(ExchangeItemField.Anniversary);
            }

            if (item.HasField(ExchangeItemField.WorkPhone))
            {
                // A present field whose value is null is stored as an empty string rather than
                // null.
                newContact.PhoneNumbers[PhoneNumberKey.BusinessPhone] = item.GetFieldValueOrNull(ExchangeItemField.WorkPhone)?? string.Empty;
            }

            if (item.HasField(ExchangeItemField.HomePhone))
            {
                newContact.PhoneNumbers[PhoneNumberKey.HomePhone] = item.GetFieldValueOrNull(ExchangeItemField.HomePhone)?? string.Empty;
            }

            if (item.HasField(ExchangeItemField.CellPhone))
            {
                newContact.PhoneNumbers[PhoneNumberKey.MobilePhone] = item.GetFieldValueOrNull(ExchangeItemField.CellPhone)?? string.Empty;
            }

            if (item.HasField(ExchangeItemField.HomeAddress))
            {
                AddressField homeAddress = item.GetFieldWithXmlSource<AddressField>(ExchangeItemField.HomeAddress);
                if (homeAddress != null)
                {
                    // An entry is created first when the contact has none for this key, so the
                    // lines below always have an entry to write into. All five parts are then
                    // assigned from the address field, including any null parts.
                    if (!newContact.PhysicalAddresses.Contains(PhysicalAddressKey.Home))
                    {
                        newContact.PhysicalAddresses[PhysicalAddressKey.Home] = new PhysicalAddressEntry();
                    }

                    newContact.PhysicalAddresses[PhysicalAddressKey.Home].City = homeAddress.City;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Home].Street = homeAddress.Street;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Home].State = homeAddress.State;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Home].PostalCode = homeAddress.Zip;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Home].CountryOrRegion = homeAddress.Country;
                }
            }

            if (item.HasField(ExchangeItemField.BusinessAddress))
            {
                AddressField businessAddress = item.GetFieldWithXmlSource<AddressField>(ExchangeItemField.BusinessAddress);
                if (businessAddress != null)
                {
                    if (!newContact.PhysicalAddresses.Contains(PhysicalAddressKey.Business))
                    {
                        newContact.PhysicalAddresses[PhysicalAddressKey.Business] = new PhysicalAddressEntry();
                    }

                    newContact.PhysicalAddresses[PhysicalAddressKey.Business].City = businessAddress.City;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Business].Street = businessAddress.Street;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Business].State = businessAddress.State;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Business].PostalCode = businessAddress.Zip;
                    newContact.PhysicalAddresses[PhysicalAddressKey.Business].CountryOrRegion = businessAddress.Country;
                }
            }

            // The folder is resolved for both create and update, but it is used only when
            // creating. On update, resolving it can still bind a mailbox folder or add a
            // folder-not-found warning.
            FolderId targetFolder = GetTargetFolderId(service, options, ExchangeItemField.ContactSubfolder, WellKnownFolderName.Contacts, result);

            if (options.Action == ActivityAction.Create)
            {
                if (targetFolder != null)
                {
                    newContact.Save(targetFolder);
                }
                else
                {
                    newContact.Save();
                }
            }
            else
            {
                // AutoResolve is passed as the conflict mode for this update.
                newContact.Update(ConflictResolutionMode.AutoResolve);
            }

            // The unique id is available once Save or Update has run against the server.
            return newContact.Id.UniqueId;
        }

        /// <summary>
        /// Creates or binds an appointment and copies across only the fields that are present. On
        /// create it saves into the resolved folder with the chosen invitation mode. On update it
        /// either cancels the meeting or updates it with the chosen mode. Returns the server's
        /// unique id.
        /// </summary>
        private string CreateExchangeAppointmentItem(CreateExchangeItemOptions options, ExchangeService service, string itemId, TaskResult result)
        {
            ExchangeAppointmentItem item = (ExchangeAppointmentItem)options.ExchangeItem;
            Appointment newAppointment;

            if (options.Action == ActivityAction.Create)
            {
                newAppointment = new Appointment(service);
            }
            else
            {
                newAppointment = Appointment.Bind(service, new ItemId(itemId));
            }

            SetFieldsForBaseExchangeItem(item, newAppointment);

            if (item.HasField(ExchangeItemField.TimeZone))
            {
                // One zone is applied to both ends, so the start and end times are read in the
                // same zone.
                TimeZoneInfo timeZone = item.GetFieldValueAsTimeZone(ExchangeItemField.TimeZone);
                newAppointment.StartTimeZone = timeZone;
                newAppointment.EndTimeZone = timeZone;
            }

            if (item.HasField(ExchangeItemField.Location))
            {
                newAppointment.Location = item.GetFieldValueOrNull(ExchangeItemField.Location);
            }

            DateTime? startDate = item.GetFieldValueAsDateTime(ExchangeItemField.StartDate);
            // Start and end dates are required only when creating. An update may omit them to keep
            // the existing times. Both checks run before any server call.
            if (startDate == null && options.Action != ActivityAction.Update)
            {
                throw new Exception(string.Format(Resources.Validation_ExchangeRequiredValueEmpty, new ExchangeItemFieldData(ExchangeItemField.StartDate, null).FieldName));
            }
            if (item.GetFieldValueAsDateTime(ExchangeItemField.EndDate) == null && options.Action != ActivityAction.Update)
            {
                throw new Exception(string.Format(Resources.Validation_ExchangeRequiredValueEmpty, new ExchangeItemFieldData(ExchangeItemField.EndDate, null).FieldName));
            }

            if (item.HasField(ExchangeItemField.StartDate))
            {
                DateTime? start = item.GetFieldValueAsDateTime(ExchangeItemField.StartDate);
                if (start.HasValue)
                {
                    newAppointment.Start = start.Value;
                }
            }

            if (item.HasField(ExchangeItemField.EndDate))
            {
                DateTime? end = item.GetFieldValueAsDateTime(ExchangeItemField.EndDate);
                if (end.HasValue)
                {
                    newAppointment.End = end.Value;
                }
            }

            if (item.HasField(ExchangeItemField.AllDayEvent))
            {
                // Any value other than No turns all-day on, so an unparsed value is treated as
                // yes.
                newAppointment.IsAllDayEvent = (item.GetFieldValueAsEnum<NoYes>(ExchangeItemField.AllDayEvent, true) == NoYes.No ? false : true);
            }

            // Whether the reminder is on follows the presence of the minutes field alone. On
            // update, leaving the field out turns an existing reminder off. A present field with
            // no integer value sets the reminder to 0 minutes.
            newAppointment.IsReminderSet = item.HasField(ExchangeItemField.ReminderMinutesBeforeStart);
            if (item.HasField(ExchangeItemField.ReminderMinutesBeforeStart))
            {
                newAppointment.ReminderMinutesBeforeStart = item.GetFieldValueAsInt(ExchangeItemField.ReminderMinutesBeforeStart) ?? 0;
            }

            if (item.HasField(ExchangeItemField.Categories))
            {
                newAppointment.Categories = item.HasField(ExchangeItemField.Categories) ? new StringList(item.GetFieldValuesOrEmpty(ExchangeItemField.Categories)) : null;
            }

            if (item.HasField(ExchangeItemField.OptionalAttendees))
            {
                // Blank entries are skipped. On update, these are added to the attendees already
                // on the bound appointment.
                foreach (string emailAddress in item.GetFieldValuesOrEmpty(ExchangeItemField.OptionalAttendees))
                {
                    if (!string.IsNullOrWhiteSpace(emailAddress))
                    {
                        newAppointment.OptionalAttendees.Add(emailAddress);
                    }
                }
            }

            if (item.HasField(ExchangeItemField.RequiredAttendees))
            {
                foreach (string emailAddress in item.GetFieldValuesOrEmpty(ExchangeItemField.RequiredAttendees))
                {
                    if (!string.IsNullOrWhiteSpace(emailAddress))
                    {
                        newAppointment.RequiredAttendees.Add(emailAddress);
                    }
                }
            }

            FolderId targetFolderId = GetTargetFolderId(service, options, ExchangeItemField.Subcalendar, WellKnownFolderName.Calendar, result);

            if (options.Action == ActivityAction.Create)
            {
                // Both invitation-mode casts depend on the activity enums having the same numeric
                // values as the EWS enums.
                var sendInvitationMode = item.GetFieldValueAsEnum<ExchangeAppointmentSendInvitationsMode>(ExchangeItemField.SendInvitationsMode, true);

                if (targetFolderId != null)
                {
                    newAppointment.Save(targetFolderId, (SendInvitationsMode)sendInvitationMode);
                }
                else
                {
                    newAppointment.Save((SendInvitationsMode)sendInvitationMode);
                }
            }
            else
            {
                // When CancelMeeting is Yes, CancelMeeting is called and Update is not.
                if (item.HasField(ExchangeItemField.CancelMeeting) && item.GetFieldValueAsEnum<NoYes>(ExchangeItemField.CancelMeeting, true) == NoYes.Yes)
                {
                    newAppointment.CancelMeeting();
                }
                else
                {
                    var sendInvitationModeForUpdate = item.GetFieldValueAsEnum<ExchangeAppointmentSendInvitationsModeForUpdate>(ExchangeItemField.SendInvitationsModeUpdate, true);
                    newAppointment.Update(ConflictResolutionMode.AutoResolve, (SendInvitationsOrCancellationsMode)sendInvitationModeForUpdate);
                }
            }

            return newAppointment.Id.UniqueId;
        }

        /// <summary>
        /// Creates or binds an Exchange task, sets the shared and task-specific fields that are
        /// present, and saves or updates it. Returns the server's unique id.
        /// </summary>
        private string CreateExchangeTaskItem(CreateExchangeItemOptions options, ExchangeService service, string itemId, TaskResult result)
        {
            ExchangeTaskItem item = (ExchangeTaskItem)options.ExchangeItem;
            Microsoft.Exchange.WebServices.Data.Task newTask;
            if (options.Action == ActivityAction.Create)
            {
                newTask = new Microsoft.Exchange.WebServices.Data.Task(service);
            }
            else
            {
                newTask = Microsoft.Exchange.WebServices.Data.Task.Bind(service, new ItemId(itemId));
            }

            SetFieldsForBaseExchangeItem(item, newTask);

            if (item.HasField(ExchangeItemField.Start))
            {
                newTask.StartDate = item.GetFieldValueAsDateTime(ExchangeItemField.Start);
            }

            if (item.HasField(ExchangeItemField.BillingInformation))
            {
                newTask.BillingInformation = item.GetFieldValueOrNull(ExchangeItemField.BillingInformation);
            }

            if (item.HasField(ExchangeItemField.Companies))
            {
                newTask.Companies = item.HasField(ExchangeItemField.Companies) ? new StringList(item.GetFieldValuesOrEmpty(ExchangeItemField.Companies)) : null;
            }

            if (item.HasField(ExchangeItemField.Contacts))
            {
                newTask.Contacts = item.HasField(ExchangeItemField.Contacts) ? new StringList(item.GetFieldValuesOrEmpty(ExchangeItemField.Contacts)) : null;
            }

            if (item.HasField(ExchangeItemField.Categories))
            {
                newTask.Categories = item.HasField(ExchangeItemField.Categories) ? new StringList(item.GetFieldValuesOrEmpty(ExchangeItemField.Categories)) : null;
            }
            
            if (item.HasField(ExchangeItemField.CompleteDate))
            {
                newTask.CompleteDate = item.GetFieldValueAsDateTime(ExchangeItemField.CompleteDate);
            }

            if (item.HasField(ExchangeItemField.DueDate))
            {
                newTask.DueDate = item.GetFieldValueAsDateTime(ExchangeItemField.DueDate);
            }

            if (item.HasField(ExchangeItemField.Mileage))
            {
                newTask.Mileage = item.GetFieldValueOrNull(ExchangeItemField.Mileage);
            }

            if (item.HasField(ExchangeItemField.TotalWork))
            {
                newTask.TotalWork = item.GetFieldValueAsInt(ExchangeItemField.TotalWork);
            }

            if (item.HasField(ExchangeItemField.Status))
            {
                newTask.Status = (TaskStatus)item.GetFieldValueAsEnum<ExchangeTaskStatus>(ExchangeItemField.Status, true);
            }

            if (item.HasField(ExchangeItemField.PercentComplete))
            {
                // A present field that does not parse as a number gives 0.
                newTask.PercentComplete = item.GetFieldValueAsDouble(ExchangeItemField.PercentComplete) ?? 0.0;
            }

            if (item.HasField(ExchangeItemField.ReminderDueBy))
            {
                // A present ReminderDueBy must parse as a date, otherwise this throws with the
                // field's display name and Execute records a warning. The reminder is switched on
                // only in this branch, so ReminderMinutesBeforeStart has no effect on tasks
                // without a due-by date.
                DateTime? result2 = item.GetFieldValueAsDateTime(ExchangeItemField.ReminderDueBy);
                if (result2 == null)
                {
                    throw new Exception(string.Format(Resources.Validation_FieldInvalidValue, item.GetField(ExchangeItemField.ReminderDueBy, true).GetDisplayName()));
                }

                newTask.IsReminderSet = true;

                if (item.HasField(ExchangeItemField.ReminderDueBy))
                {
                    newTask.ReminderDueBy = result2.Value;
                }

                if (item.HasField(ExchangeItemField.ReminderMinutesBeforeStart))
                {
                    newTask.ReminderMinutesBeforeStart = item.GetFieldValueAsInt(ExchangeItemField.ReminderMinutesBeforeStart) ?? 0;
                }
            }

            FolderId targetFolder = GetTargetFolderId(service, options, ExchangeItemField.Subfolder, WellKnownFolderName.Tasks, result);

            if (options.Action == ActivityAction.Create)
            {
                if (targetFolder != null)
                {
                    newTask.Save(targetFolder);
                }
                else
                {
                    newTask.Save();
                }
            }
            else
            {
                // Tasks are updated with AlwaysOverwrite, while contacts and appointments use
                // AutoResolve.
                newTask.Update(ConflictResolutionMode.AlwaysOverwrite);
            }

            return newTask.Id.UniqueId;
        }

        /// <summary>
        /// Searches the whole tree below parentFolder for a folder whose display name equals
        /// subfolderName. The view requests up to 10 matches but only the first is used, so with
        /// duplicate names the server's first result wins. Returns that folder's unique id, or null
        /// when nothing matches.
        /// </summary>
        private string FindSubFolderId(
            ExchangeService service,
            FolderId parentFolder,
            string subfolderName)
        {
            FolderView view = new FolderView(10);
            view.Traversal = FolderTraversal.Deep;
            view.PropertySet = new PropertySet(BasePropertySet.IdOnly);
            view.PropertySet.Add(FolderSchema.DisplayName);

            SearchFilter searchFilter =
                new SearchFilter.IsEqualTo(FolderSchema.DisplayName, subfolderName);

            FindFoldersResults folders = service.FindFolders(parentFolder, searchFilter, view);

            if (folders.TotalCount > 0 && folders.Folders.Count > 0)
            {
                return folders.Folders[0].Id.UniqueId;
            }

            return null;
        }

        /// <summary>
        /// Sets the fields shared by appointments and tasks, each only when present. Sensitivity
        /// and importance are cast from the activity enums, so their numeric values must match the
        /// EWS enums.
        /// </summary>
        private void SetFieldsForBaseExchangeItem(ExchangeItem itemOptions, Microsoft.Exchange.WebServices.Data.Item newItem)
        {
            if (itemOptions.HasField(ExchangeItemField.Subject))
            {
                newItem.Subject = itemOptions.GetFieldValueOrNull(ExchangeItemField.Subject);
            }

            if (itemOptions.HasField(ExchangeItemField.Sensitivity))
            {
                newItem.Sensitivity = (Sensitivity)itemOptions.GetFieldValueAsEnum<ExchangeItemSensitivity>(ExchangeItemField.Sensitivity, true);
            }

            if (itemOptions.HasField(ExchangeItemField.InReplyTo))
            {
                newItem.InReplyTo = itemOptions.GetFieldValueOrNull(ExchangeItemField.InReplyTo);
            }

            if (itemOptions.HasField(ExchangeItemField.Importance))
            {
                newItem.Importance = (Importance)itemOptions.GetFieldValueAsEnum<ExchangeItemImportance>(ExchangeItemField.Importance, true);
            }

            if (itemOptions.HasField(ExchangeItemField.BodyText))
            {
                newItem.Body = itemOptions.GetFieldValueOrNull(ExchangeItemField.BodyText);
                newItem.Body.BodyType = BodyType.Text;
            }
        }

        /// <summary>
        /// Uses the given properties when supplied. Otherwise it loads the service reference stored
        /// under serverName in the server application's options, and throws ExchangeServerNotFound
        /// when none is stored. The connector then builds the ExchangeService from those
        /// properties.
        /// </summary>
        private ExchangeService GetWebServiceProperties(WebServiceProperties webService, string serverName)
        {
            WebServiceProperties properties = webService;
            if (webService == null)
            {
                string xml =  ServerApplication.GetOptions().GetExternalObjectXml(serverName, WorkflowExternalObjectType.ServiceReference, true);
                if (string.IsNullOrWhiteSpace(xml))
                {
                    throw WER.NewInvalidOperationException(WFErr.ExchangeServerNotFound, serverName);
                }

                properties = new WebServiceProperties();
                properties.LoadXml(xml, "WebService", null, null, true);
            }
                       
            return ExchangeConnector.GetExchangeService(properties);
        }


        /// <summary>
        /// Registers the Exchange task service when the runtime asks for a type that
        /// IExchangeActivityTaskService is assignable to, and returns true to report the request
        /// handled. Any other type returns false.
        /// </summary>
        public override bool HandleMissingTaskService(System.Workflow.Runtime.WorkflowRuntime runtime, Type taskServiceType)
        {
            if (typeof(IExchangeActivityTaskService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new ExchangeActivityTaskService(Runtime, TaskType));
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns the folder to save into, or null to let Save use the default folder. For
        /// example, with SaveToFolder, AssignTo set and a subfolder "Projects" that cannot be
        /// found, the result is the assigned mailbox's base folder plus a warning.
        /// </summary>
        private FolderId GetTargetFolderId(ExchangeService service, CreateExchangeItemOptions options, ExchangeItemField subFolderField, WellKnownFolderName baseFolder, TaskResult result)
        {
            FolderId targetFolder = null;
            ExchangeItem item = options.ExchangeItem;

            // With the SaveToFolder method, the item is stored in the assigned mailbox's well-known
            // folder; Folder.Bind fails here if that mailbox's folder cannot be reached.
            if (item.HasField(ExchangeItemField.AssignTo) && options.AdvancedOptions.AssignToMethod == AssignMethod.SaveToFolder)
            {
                Folder folder = Folder.Bind(service, new FolderId(baseFolder, new Mailbox(item.GetFieldValueOrNull(ExchangeItemField.AssignTo))));
                targetFolder = folder.Id;
            }

            if (item.HasField(subFolderField))
            {
                string subCalendarName = item.GetFieldValueOrNull(subFolderField);

                // Without a mailbox folder from the step above, the search runs under this user's
                // own well-known base folder.
                var subCalendarId = FindSubFolderId(service, targetFolder ?? (FolderId)baseFolder, subCalendarName);
                if (subCalendarId == null)
                {
                    // A missing subfolder is only a warning. The folder chosen earlier, possibly
                    // null, is still returned.
                    result.AddWarning(new Exception(string.Format(Resources.ExchangeItem_FolderNotFound, subCalendarName)));
                }
                else
                {
                    targetFolder = (FolderId)subCalendarId;
                }
            }

            return targetFolder;
        }

        /// <summary>
        /// Registers the Exchange task service every time a workflow runtime is added.
        /// </summary>
        public override void NotifyWorkflowRuntimeAdded(System.Workflow.Runtime.WorkflowRuntime runtime)
        {
            runtime.AddService(new ExchangeActivityTaskService(Runtime, TaskType));
        }

        /// <summary>
        /// Builds the result bookmark, then creates the file through WFFile and writes the text.
        /// StreamWriter writes UTF-8 by default. Disposing the writer flushes it before the stream
        /// is closed.
        /// </summary>
        private FileBookmark WriteToFile(string filePath, StringBuilder text)
        {
            var resultFile = CreateICalResultFileBookmark(filePath);
            using (Stream stream = WFFile.Create(filePath))
            {
                using (StreamWriter sw = new StreamWriter(stream))
                {
                    sw.Write(text);
                }
            }

            return resultFile;
        }

        /// <summary>
        /// Matches StringBuilderWriteAction, so it can be passed to the Do helpers. It formats and
        /// appends one line.
        /// </summary>
        private void AppendLineToWriter(StringBuilder writer, string formatString, params string[] parameters)
        {
            writer.AppendLine(string.Format(formatString, parameters));
        }

        /// <summary>
        /// Writes one line for each non-blank value of a multi-valued field. For example, two
        /// attendee addresses give two ATTENDEE lines.
        /// </summary>
        private void DoForEachFieldValue(ExchangeItem item, ExchangeItemField field, StringBuilder writer, string formatString, StringBuilderWriteAction whatToDo)
        {
            if (item.HasField(field))
            {
                foreach (var value in item.GetFieldValuesOrEmpty(field))
                {
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        whatToDo(writer, formatString, value);
                    }
                }
            }
        }

        /// <summary>
        /// Joins every value into a single line and skips it when the joined text is blank. For
        /// example, "Work" and "Urgent" with a comma give "CATEGORIES:Work,Urgent".
        /// </summary>
        private void DoForEachFieldValueJoined(ExchangeItem item, ExchangeItemField field, StringBuilder writer, string formatString, string joinSeparator, StringBuilderWriteAction whatToDo)
        {
            if (item.HasField(field))
            {
                var value = string.Join(joinSeparator, item.GetFieldValuesOrEmpty(field));
                if (!string.IsNullOrWhiteSpace(value))
                {
                    whatToDo(writer, formatString, value);
                }
            }
        }

        /// <summary>
        /// Writes a line whenever the field is present, even if the getter returns null.
        /// Convert.ToString turns a null object into an empty string, so the property is written
        /// with an empty value. The getter chooses how the value becomes text, such as the raw
        /// value, an enum display name or an enum default value.
        /// </summary>
        private void DoIfValueExists(ExchangeItem item, ExchangeItemField field, StringBuilder writer, string formatString, StringBuilderWriteAction whatToDo, Func<ExchangeItemField, object> getValueAction, bool escapeCharacters = false)
        {
            if (item.HasField(field))
            {
                var value = Convert.ToString(getValueAction(field));
                if (escapeCharacters)
                {
                    value = ReplaceICalTextCharacters(value);
                }

                whatToDo(writer, formatString, value);
            }
        }

        /// <summary>
        /// The time zone comes from the item's TimeZone field, or TimeZoneInfo.Local when that
        /// field is absent or gives null. TimeZoneInfo.ConvertTime throws when the value's Kind
        /// disagrees with the source zone (an Unspecified Kind always agrees), and Execute records
        /// the exception as a warning. For example, 09:00 in a zone at UTC+2 converts to 07:00 UTC
        /// and is written as "...T070000Z". An unparsable date writes nothing.
        /// </summary>
        private void DoIfProperDate(ExchangeItem item, ExchangeItemField field, StringBuilder writer, string formatString, StringBuilderWriteAction whatToDo, bool useICalDateFormat = false, bool convertToUTC = true)
        {
            if (item.HasField(field))
            {
                TimeZoneInfo timeZone = null;
                if (item.HasField(ExchangeItemField.TimeZone))
                {
                    timeZone = item.GetFieldValueAsTimeZone(ExchangeItemField.TimeZone);
                }
                if (timeZone == null)
                {
                    timeZone = TimeZoneInfo.Local;
                }

                var date = item.GetFieldValueAsDateTime(field);
                if (date.HasValue)
                {
                    var value = convertToUTC ? TimeZoneInfo.ConvertTime(date.Value, timeZone, TimeZoneInfo.Utc) : date.Value;
                    var valueToAppend = useICalDateFormat ? value.ToString(ICalendarDateTimeFormat) : value.ToString();
                    whatToDo(writer, formatString, valueToAppend);
                }
            }
        }

        /// <summary>
        /// Signature shared by the line writers the Do helpers call. It takes the target builder, a
        /// format string and its string arguments.
        /// </summary>
        private delegate void StringBuilderWriteAction(StringBuilder writer, string formatString, params string[] parameters);
        #endregion Protected Methods
    }

}
