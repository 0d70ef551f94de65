/*
 * Sends an email as a workflow step through an IEmailService obtained from the execution context.
 * ExecuteTask builds an EmailTaskOptions by resolving tokens in the body, the addresses, the
 * sender, the subject and the reply-to, and by copying the attachment settings, where each file
 * attachment is looked up in one of eight WorkflowFileData slots. It then fills in the server id
 * and name from the Email's server reference and hands everything to the service. When the service
 * reports Async the activity stays Executing; otherwise the direct results are processed at once.
 * Attachments and Email are dependency properties registered in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Workflow.ComponentModel;
using System.IO;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.Email.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.IO;

namespace Obnevio.Workflow.Activities.Email
{
	public class EmailActivity : TaskActivityBase, System.Workflow.Activities.IEventActivity, System.Workflow.ComponentModel.IActivityEventListener<System.Workflow.ComponentModel.QueueEventArgs>
	{
		public const string AttachmentsPropertyName = "Attachments";
		public const string EmailPropertyName = "Email";
        public static System.Workflow.ComponentModel.DependencyProperty AttachmentsProperty;

		public static System.Workflow.ComponentModel.DependencyProperty EmailProperty;
		/// <summary>
		/// Applied only when Email.UseBodyLengthLimit is true, and counted in characters of the
		/// resolved body, so a 30000-character body is cut to its first 25000 characters.
		/// </summary>
		public static Int32 BodyLengthLimit = 25000;

		static EmailActivity()
		{
			// Both properties are registered with DependencyPropertyOptions.Metadata, which in
			// Windows Workflow makes them definition-time values that cannot be data-bound.
			AttachmentsProperty = System.Workflow.ComponentModel.DependencyProperty.Register(AttachmentsPropertyName, typeof(EmailAttachmentOptions), typeof(EmailActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));
			EmailProperty = System.Workflow.ComponentModel.DependencyProperty.Register(EmailPropertyName, typeof(Email), typeof(EmailActivity), new System.Workflow.ComponentModel.PropertyMetadata(System.Workflow.ComponentModel.DependencyPropertyOptions.Metadata));
		}

        #region Workflow File Daxa

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData0
        /// </summary>
        public WorkflowFileData WorkflowFileData0Property
        {
            // These eight slots hold file data bound at publish time;
            // GetWorkflowFileDataByPropertyName reads them back by name when file attachments are
            // resolved.
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData0Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData0Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData1
        /// </summary>
        public WorkflowFileData WorkflowFileData1Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData1Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData1Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData2
        /// </summary>
        public WorkflowFileData WorkflowFileData2Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData2Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData2Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData3
        /// </summary>
        public WorkflowFileData WorkflowFileData3Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData3Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData3Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData4
        /// </summary>
        public WorkflowFileData WorkflowFileData4Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData4Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData4Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData5
        /// </summary>
        public WorkflowFileData WorkflowFileData5Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData5Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData5Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData6
        /// </summary>
        public WorkflowFileData WorkflowFileData6Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData6Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData6Property, value);
        }

        /// <summary>
        /// Gets or sets the value for property WorkflowFileData7
        /// </summary>
        public WorkflowFileData WorkflowFileData7Property
        {
            get => (WorkflowFileData)this.GetValue(WorkflowFileData.WorkflowFileData7Property);
            set => this.SetValue(WorkflowFileData.WorkflowFileData7Property, value);
        }
        #endregion Workflow File Daxa

        public EmailActivity()
		{
		}

		public EmailAttachmentOptions Attachments
		{
			get { return ((EmailAttachmentOptions)(base.GetValue(EmailActivity.AttachmentsProperty))); }
			set { base.SetValue(EmailActivity.AttachmentsProperty, value); }
		}

		public Email Email
		{
			get { return ((Email)(base.GetValue(EmailActivity.EmailProperty))); }
			set { base.SetValue(EmailActivity.EmailProperty, value); }
		}
        protected override System.Workflow.ComponentModel.ActivityExecutionStatus ExecuteTask(System.Workflow.ComponentModel.ActivityExecutionContext executionContext)
		{
			IEmailService service = ActivityUtils.GetService<IEmailService>(executionContext);
			// Without the service nothing can be sent, so the error is tracked, the activity
			// unsubscribes and it closes at once.
			if (service == null)
			{
				TrackError(WER.NewInvalidOperationException(WFErr.ServiceMissing, "IEmailService"));
				Unsubscribe(executionContext, this);
                return System.Workflow.ComponentModel.ActivityExecutionStatus.Closed;
			}
			ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
			// The calling activity is the context used to resolve tokens; it falls back to this
			// activity when no execution context is given.
			Activity callingActivity = (executionContext != null) ? executionContext.Activity : this;

			EmailAttachmentOptions attachments = Attachments;
			// CreateOptions sets AttachmentName and FullWorkflowPath on attachment items and
			// removes unresolved ones, so it works on a clone to leave the stored Attachments
			// value unchanged.
			EmailAttachmentOptions attachmentsCopy = attachments != null ? attachments.Clone() : null;

			EmailTaskOptions options = CreateOptions(tokenService, callingActivity, this.Email, attachmentsCopy);
			// If the reference is missing from the server collection, or the collection is null,
			// EmailServerId and EmailServerName keep their defaults.
			if (!string.IsNullOrEmpty(this.Email.ServerReference))
			{
				EmailServerReferenceCollection connStrings = ActivityUtils.GetEmailServers(executionContext);
				if (connStrings != null)
				{
					EmailServerReference connRef = connStrings.GetProperty(this.Email.ServerReference);
					if (connRef != null)
					{
						options.EmailServerId = connRef.Id;
						options.EmailServerName = connRef.Name;
					}
				}
			}
			ExecuteTaskResult result = service.Execute(CreateExecuteOptions(executionContext), options);
			// The task token is stored before the status is checked, so it is kept whether the
			// task runs asynchronously or directly.
			TaskToken = result.TaskToken;
			if (result.Status == ExecuteTaskStatus.Async)
				return System.Workflow.ComponentModel.ActivityExecutionStatus.Executing;

            return this.ProcessTaskDirectlyExecutedEvent(executionContext, result.DirectExecuteResults);
		}

		protected override ExecuteTaskOptions CreateExecuteOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
		{
			ExecuteTaskOptions options = base.CreateExecuteOptions(context);
			object opt = ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.RunEmailActivitiesAsTasks);
			// When the server option is true the service may not run the email inline.
			options.NeverExecuteDirectly = (bool)opt;
			return options;
		}
		private EmailTaskOptions CreateOptions(ITokenService tokenService, Activity activity, Email email, EmailAttachmentOptions attachments)
		{
			EmailTaskOptions options = new EmailTaskOptions();
            List<TokenParserMatch> tokens = TokenParser.RetrieveTokens(email.Body);

			bool savedBodyTokenValue = false;
			// A body made of exactly one token, such as a body holding only a single token
			// expression, may resolve to an EmailBodyToken, which is passed as BodyToken; the text
			// Body is then left unset.
			if (tokens.Count == 1 // one token
				&& tokens[0].IsWholeString) // and the whole body
			{
				var res = tokenService.ResolveTokens(activity, email.Body, ResolveTokenMethod.LastValue, false);
				if (res.ResultValue is EmailBodyToken)
				{
					options.BodyToken = (EmailBodyToken)res.ResultValue;
					savedBodyTokenValue = true; // we saved the value so we have no need to resolve tokens in the Body
				}
			}
            
			// Also reached when the single token resolves to something other than an
			// EmailBodyToken, so that body is resolved again as ordinary text.
			if (!savedBodyTokenValue)
			{
                // Token values are HTML-encoded and spreadsheet reports use their HTML form only
                // when the body will be sent as HTML.
                var opts = new ResolveTokenOptions(email.Body, activity, true, ResolveTokenMethod.FirstAvailableValue);
                // Token values are HTML-encoded only for HTML bodies.
                opts.HtmlEncodeTokenValues = !email.TextOnlyBodyFormat;
                if (!email.TextOnlyBodyFormat)
                    opts.ReplaceWithSpecialFormatWhenAvailable = SpecialTextFormat.SpreadsheetReportHTML;

                options.Body = tokenService.ResolveTokens(opts).ResultText;
				if (options.Body != null)
				{
					// Truncation needs a non-null resolved body and UseBodyLengthLimit set to
					// true; null or false leaves the body at full length.
					if (email.UseBodyLengthLimit.HasValue)
					{
						if (email.UseBodyLengthLimit.Value == true)
						{
							if (options.Body.Length > BodyLengthLimit)
							{
								options.Body = options.Body.Substring(0, BodyLengthLimit);
							}
						}
					}
				}
			}
			// Resolved addresses are appended to the option collections, and one source entry can
			// yield zero, one or several addresses.
			ProcessTokensInAddress(tokenService, activity, email.ToAddresses, options.ToAddresses);
            ProcessTokensInAddress(tokenService, activity, email.CCAddresses, options.CCAddresses);
            ProcessTokensInAddress(tokenService, activity, email.BCCAddresses, options.BCCAddresses);
			
			options.FromAddress = tokenService.ResolveTokens(activity, email.FromAddress);
            options.Subject = tokenService.ResolveTokens(activity, email.Subject);
            options.ReplyTo = tokenService.ResolveTokens(activity, email.ReplyTo);

            options.Priority = email.Priority;
			options.DeliveryReceipts = email.DeliveryReceipts;
			// Flags is assigned rather than combined, so BodyIsHtml replaces any earlier flags for
			// HTML bodies and text bodies leave Flags untouched.
			options.BodyFormat = email.TextOnlyBodyFormat ? EmailBodyFormat.Text : EmailBodyFormat.Html;
			if (options.BodyFormat == EmailBodyFormat.Html)
			{
				options.Flags = EmailTaskFlags.BodyIsHtml;
			}
			if (attachments != null)
			{
				// AddRange shares the cloned item objects, so the changes made in the loop below
				// land on those clones.
				options.Attachments.Attachments.AddRange(attachments.Attachments);
				options.Attachments.AttachmentSizeCutoff = attachments.AttachmentSizeCutoff;
				options.Attachments.NotifyAboutCutFiles = attachments.NotifyAboutCutFiles;
				options.Attachments.NotifyAboutFilesWithNoContent = attachments.NotifyAboutFilesWithNoContent;
				// The loop walks a ToList snapshot because items can be removed from the
				// underlying list during the loop.
				foreach (EmailAttachmentPath item in options.Attachments.Attachments.ToList())
				{
					if (item.AttachmentType == EmailAttachmentType.File)
					{
						WorkflowFileData workflowFileData = GetWorkflowFileDataByPropertyName(item.FilePropertyName);
                        // The attachment name is resolved with this activity as context, not with
                        // the calling activity passed in.
                        item.AttachmentName = tokenService.ResolveTokens(this, item.AttachmentName);
						if (workflowFileData == null)
						{
							// A file slot that is unset produces a warning and the attachment is
							// dropped; the email is still sent without it.
							TrackWarning(new Exception(string.Format(ActivityWarnings.EmailAttachment_FileNotFound, item.AttachmentName ?? string.Empty)));
							options.Attachments.Attachments.Remove(item);
							continue;
						}
						item.FullWorkflowPath = workflowFileData.WorkflowPath;
					}
					else
					{
						// Non-file attachments have their stored path made absolute relative to
						// the calling activity.
						item.FullWorkflowPath = WFPath.CreateAbsolutePath(activity, item.FullWorkflowPath);
					}
				}
			}
			return options;
		}

		private WorkflowFileData GetWorkflowFileDataByPropertyName(string propertyName)
		{
			// The name is looked up among properties registered on WorkflowFileData, so it has to
			// be one of the slot names set by the proxy at publish time.
			var propertyToken = DependencyProperty.FromName(propertyName, typeof(WorkflowFileData));
			return (WorkflowFileData)GetValue(propertyToken);
		}

		private static void ProcessTokensInAddress(ITokenService tokenService, Activity activity, ICollection<string> sourceAddresses, ICollection<string> destinationAddresses)
		{
			var res = ResolveTokensInAddresses(tokenService, activity, sourceAddresses);
			foreach (string str in res)
			{
				destinationAddresses.Add(str);
			}
		}

		/// <summary>
		/// An address with no tokens is kept verbatim. Otherwise tokens resolve to blanks when no
		/// value is available, and each non-null resolved value becomes its own entry, so a token
		/// with two values yields two addresses.
		/// </summary>
		private static List<string> ResolveTokensInAddresses(ITokenService tokenService, Activity activity, ICollection<string> addresses)
		{
			List<string> list = new List<string>();
			foreach (string current in addresses)
			{
                List<TokenParserMatch> tokens = TokenParser.RetrieveTokens(current);
                if (tokens.Count == 0)
				{
					// No tokens, so don't have to resolve
                    list.Add(current);
				}
				else
				{
                    ResolveTokenOptions options = new ResolveTokenOptions();
                    options.ResolveMethod = ResolveTokenMethod.FirstAvailableValue;
                    options.ContextActivity = activity;
                    options.ReplaceWithBlanks = true;
                    options.Text = current;
				    var res = tokenService.ResolveTokens(options);
                    List<object> resolvedValues = new List<object>();
                    res.AddResultValuesToList(resolvedValues, true);
                    foreach (object o in resolvedValues)
					{
						if (o != null)
						{
							list.Add(Convert.ToString(o));
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Returns the same service type that ExecuteTask uses to send the email.
		/// </summary>
		protected override ITaskServiceBase GetTaskService(System.Workflow.ComponentModel.ActivityExecutionContext context)
		{
			return ActivityUtils.GetService<IEmailService>(context);
		}
	}
}
