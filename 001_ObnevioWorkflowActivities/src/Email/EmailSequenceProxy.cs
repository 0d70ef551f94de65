using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Workflow.Activities;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.DownloadEntry;
using Obnevio.Workflow.Activities.Files;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.ZipFiles;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using PropertyChangedEventArgs = Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs;


namespace Obnevio.Workflow.Activities.Email
{

	/// <summary>
	/// Client side proxy for EmailSequenceActivity
	/// </summary>
	[ProxyForAttribute(typeof(SequenceActivity))]
	[CommonWorkflowDisplayName("Email")]
	[SRDescription("EmailActivity_Desc")]
	[CommonWorkflowCategory("CategoryObnevio")]
	[SRBitmap("Email")]
	[DefaultProperty("Email")]
	[HelpTopic("E-mail")]
	[CombinedPropertiesSummaryAttribute("Email")]
	[Designer(typeof(EmailValidator), typeof(LFValidatorBase))]
	public class EmailSequenceProxy : ActivityProxyEx, IAttachedPropertyActivity<EmailServerReference>, ISupportBindingValidation, IAdditionalAttachedProperty<WorkflowConnectionProfile>, ITokenRenamedTarget
	{
		public const string EmailPropertyName = "Email";

		#region Constructors

		/// <summary>
		/// Creates a new instance of the EmailSequenceProxy object.
		/// </summary>
		public EmailSequenceProxy()
			: base()
		{
			this.SubscribeToAnyActivityDisplayNameChanged = true;
			this.emailOptions.ValueChanged += Email_ValueChanged;
		}

		#endregion

		#region Private fields

		private Email emailOptions = new Email();

		#endregion
		#region IAttachedPropertyActivity Members

		[System.ComponentModel.Browsable(false)]
		string IAttachedPropertyActivity<EmailServerReference>.AttachedPropertyId
		{
			get { return emailOptions.ServerReference; }
			set
			{
				// The setter runs only when the reference changes, so the options are cloned
				// first. Assigning the copy then moves the ValueChanged subscription and raises
				// the property-change notification.
				Email newEmailOptions = this.Email.Clone();
				newEmailOptions.ServerReference = value;
				Email = newEmailOptions;
			}
		}

		#endregion

		#region IAdditionalAttachedProperty Members

		[System.ComponentModel.Browsable(false)]
		string[] IAdditionalAttachedProperty<WorkflowConnectionProfile>.AdditionalAttachedPropertyIds
		{
			get
			{
				// Each attachment contributes one profile id, and duplicates and Guid.Empty are
				// left out. For example, two attachments bound to profile A plus one current-entry
				// attachment with no default profile yield just { A }.
				List<string> profileId = new List<string>();
				Guid addedId;
				foreach (ExportedEntryProxy attachment in Email.Attachments.ExportedEntries)
				{
					if (attachment.Entry != null
						&& attachment.Entry.BoundActivityProxy is IWorkflowProfile)
					{
						addedId = ((IWorkflowProfile)attachment.Entry.BoundActivityProxy).ProfileId;
					}
					else
					{
						// Attachments with no entry, or whose entry is not bound to a
						// profile-aware activity, fall back to the root workflow's default
						// profile. RootActivity is cast directly to LfSequentialWorkflowProxyBase
						// here.
						WorkflowConnectionProfile defaultProfile = AttachedPropertyUtils.GetProfiles((LfSequentialWorkflowProxyBase)RootActivity).DefaultProfile;
						addedId = defaultProfile == null ? Guid.Empty : defaultProfile.ProfileId;
					}

					if (!profileId.Contains(addedId.ToString())
						&& (Guid.Empty != addedId))
					{
						profileId.Add(addedId.ToString());
					}
				}

				return profileId.ToArray();
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the email to send from this activity
		/// </summary>
		[CommonWorkflowDisplayName("Email")]
		[Sortable(3)]
		public Email Email
		{
			get { return emailOptions; }
			set
			{
				// This is a reference comparison. Unhooking the old instance first stops an email
				// object that is no longer assigned from triggering validation refreshes on this
				// proxy.
				if (emailOptions != value)
				{
					if (emailOptions != null)
					{
						emailOptions.ValueChanged -= Email_ValueChanged;
					}

					Email temp = emailOptions;
					emailOptions = value;

					if (emailOptions != null)
					{
						emailOptions.ValueChanged += Email_ValueChanged;
					}

					// Listeners receive both the previous and the new instance.
					OnPropertyChanged(EmailPropertyName, temp, value);
					RefreshRootSummary();
				}
			}
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// Renames tokens in the addresses, subject, body and attachment names of the given email.
		/// </summary>
		public static bool UpdateNameOfTokens(Email email, string oldName, string newName, TokenRenamedPart part, object data, out Email newEmail)
		{
			// Every part is rewritten even after an earlier match. The |= keeps the result true as
			// soon as any part changed, so all the out values are filled in.
			bool successful = false;
			List<string> toAddresses;
			successful |= UpdateTokensInAddressList(email.ToAddresses, oldName, newName, part, data, out toAddresses);
			List<string> ccAddresses;
			successful |= UpdateTokensInAddressList(email.CCAddresses, oldName, newName, part, data, out ccAddresses);
			List<string> bccAddresses;
			successful |= UpdateTokensInAddressList(email.BCCAddresses, oldName, newName, part, data, out bccAddresses);
			string subject;
			successful |= ActivityTokenUtil.UpdateNameOfTokens(email.Subject, oldName, newName, part, data, out subject);
			string body;
			successful |= ActivityTokenUtil.UpdateNameOfTokens(email.Body, oldName, newName, part, data, out body);
			// The clone keeps the collection-wide options, and its entry list is rebuilt below.
			// Attachments whose name did not change are reused as the same instances rather than
			// copied.
			ExportedEntryProxyCollection attachments = email.Attachments.Clone();
			attachments.ExportedEntries.Clear();
			foreach (ExportedEntryProxy attachment in email.Attachments.ExportedEntries)
			{
				string attachmentName;
				if (ActivityTokenUtil.UpdateNameOfTokens(attachment.Options.Name, oldName, newName, part, data, out attachmentName))
				{
					ExportedEntryProxy newAttachment = attachment.Clone();
					newAttachment.Options.Name = attachmentName;
					attachments.ExportedEntries.Add(newAttachment);
					successful = true;
				}
				else
				{
					attachments.ExportedEntries.Add(attachment);
				}
			}

			if (successful)
			{
				// The input email is never modified. A changed copy is returned only when
				// something was renamed, and otherwise the caller gets back the same reference.
				newEmail = email.Clone();
				newEmail.ToAddresses = toAddresses;
				newEmail.CCAddresses = ccAddresses;
				newEmail.BCCAddresses = bccAddresses;
				newEmail.Subject = subject;
				newEmail.Body = body;
				newEmail.Attachments = attachments;
			}
			else
			{
				newEmail = email;
			}

			return successful;
		}

		/// <summary>
		/// Gets the property with the given name.
		/// </summary>
		/// <param name="propertyName">The name of the property to get.</param>
		/// <returns>null if no property has been set for the given propertyName.</returns>
		public override object GetProperty(string propertyName)
		{
			if (propertyName == EmailPropertyName)
			{
				return Email;
			}
			return base.GetProperty(propertyName);
		}

		/// <summary>
		/// Sets the property with the given name.
		/// </summary>
		/// <param name="propertyName">The name of the property to set.</param>
		/// <param name="value">The value to set the property to.</param>
		/// <returns>True if the value could be set and false otherwise.</returns>
		public override bool SetProperty(string propertyName, object value)
		{
			if (propertyName == EmailPropertyName)
			{
				Email = (Email)value;
				return true;
			}
			return base.SetProperty(propertyName, value);
		}

		/// <summary>
		/// Gets a collection of this proxy's property names. The collection is used for property enumeration when saving the proxy's properties.
		/// </summary>
		/// <returns>A collection of this proxy's property names.</returns>
		public override ReadOnlyCollection<string> GetPropertyNames()
		{
			List<string> names = new List<string>(base.GetPropertyNames());
			names.Add(EmailPropertyName);
			return names.AsReadOnly();
		}

		/// <summary>
		/// Publishes this proxy.
		/// </summary>
		/// <param name="publisher">The publisher to use.</param>
		public override void Publish(IWorkflowProxyPublisher publisher)
		{
			base.Publish(publisher);

			// With attachments, the published steps run in this order: one download step per entry
			// attachment, an optional zip, the send, then deletion of the temporary folders. Each
			// later step reads the folder the earlier one filled.
			if ((Email != null) && (Email.Attachments.ExportedEntries.Count > 0))
			{
				//Setup the attachment options
				EmailAttachmentOptions emailAttachmentOptions = new EmailAttachmentOptions();
				emailAttachmentOptions.NotifyAboutCutFiles = Email.Attachments.Options.NotifyForEntriesFiles;
				emailAttachmentOptions.NotifyAboutFilesWithNoContent = emailOptions.Attachments.Options.NotifyForNoContentEntries;
				if (Email.Attachments.Options.LimitEntrySize)
				{
					emailAttachmentOptions.AttachmentSizeCutoff = this.Email.Attachments.Options.EntrySizeLimit;
				}

				//Figure out where the files are going so they get cleaned up when we're done
				string exportPath = string.Format("{0}_Export", SafeName);
				string zipPath = string.Format("{0}_Zip", SafeName);

				//Set up the file attachments
				int count = 0;
				// count advances only for Entry attachments, so the download steps and volume files
				// are numbered 0, 1, 2 across entry attachments alone, even when files are
				// mixed in; the send step adds the files itself.
				foreach (ExportedEntryProxy attachment in Email.Attachments.ExportedEntries)
				{
					//if its an entry attachment
					if (attachment.TypeOfAttachment == AttachmentType.Entry)
					{
						//set up the download entry section
						EmailAttachmentPath path = PublishAttachment(publisher, attachment, exportPath, count++);
						emailAttachmentOptions.Attachments.Add(path);
					}
				}

				//If the attachment is being zip'd, do that, and then clear out the attachments so they're just the zip file
				if (Email.Attachments.Options.UseZipFile)
				{
					EmailAttachmentPath zipPathObject = PublishZipFileProxy(publisher, exportPath, zipPath);
					emailAttachmentOptions.Attachments.Clear();
					emailAttachmentOptions.Attachments.Add(zipPathObject);
				}

				// Publish Email Activity Here
				PublishEmailActivity(publisher, emailAttachmentOptions);

				//Cleanup the temp files we created
				PublishCleanupActivities(publisher, exportPath, zipPath);
			}
			else
			{
				//Publish the email activity, no attachments necessary
				string emailActivityName = SafeName + "_Email";
				// Without attachments, only the send step is published, so no temporary folders
				// are created and no cleanup is needed.
				EmailActivityProxy activity = ActivityPublisher.StartPublishActivity<EmailActivityProxy>(publisher, this, emailActivityName);
				activity.Email = this.Email;
				ActivityPublisher.StopPublishActivity<EmailActivityProxy>(publisher, activity);
			}
		}

		private void PublishCleanupActivities(IWorkflowProxyPublisher publisher, string fileDirectory, string zipDirectory)
		{
			//Publish the delete file step
			string activityName = SafeName + "_DeleteWFFile";
			DeleteWFFileActivityProxy activity = ActivityPublisher.StartPublishActivity<DeleteWFFileActivityProxy>(publisher, this, activityName);
			activity.DeletePath = fileDirectory;
			ActivityPublisher.StopPublishActivity<DeleteWFFileActivityProxy>(publisher, activity);


			// The zip folder exists only when zipping was published, so its delete step is added
			// only in that case.
			if (Email.Attachments.Options.UseZipFile)
			{
				//Publish the delete zip file step
				activityName = SafeName + "_DeleteZip";
				DeleteWFFileActivityProxy activityZip = ActivityPublisher.StartPublishActivity<DeleteWFFileActivityProxy>(publisher, this, activityName);
				activityZip.DeletePath = zipDirectory;
				ActivityPublisher.StopPublishActivity<DeleteWFFileActivityProxy>(publisher, activityZip);
			}
		}

		private void PublishEmailActivity(IWorkflowProxyPublisher publisher, EmailAttachmentOptions attachments)
		{
			 string emailActivityName = SafeName + "_EmailWithAttachments";
			 EmailActivityProxy emailActivity = ActivityPublisher.StartPublishActivity<EmailActivityProxy>(publisher, this, emailActivityName);
			// The options are cloned, so the published step does not share the list this proxy
			// built.
			emailActivity.Attachments = attachments.Clone();
			emailActivity.Email = this.Email;
			ActivityPublisher.StopPublishActivity<EmailActivityProxy>(publisher, emailActivity);
		}

		private EmailAttachmentPath PublishZipFileProxy(IWorkflowProxyPublisher publisher, string fileDirectory, string zipDirectory)
		{
			string zipActivityName = SafeName + "_ZipFiles";
			ZipFilesActivityProxy zipActivity = ActivityPublisher.StartPublishActivity<ZipFilesActivityProxy>(publisher, this, zipActivityName);
			string attachmentFileName = CommonWorkflowStrings.Attachment;
			zipActivity.Options = new ZipOptions { VolumeZip = true, ZipFileName = string.Format("{0}.zip", attachmentFileName), InputPath = fileDirectory, OutputPath = zipDirectory};
			ActivityPublisher.StopPublishActivity<ZipFilesActivityProxy>(publisher, zipActivity);
			// The attachment path is the zip folder joined with the bare attachment name, with no
			// ".zip" added. It is marked as a Volume, like the downloaded files.
			return new EmailAttachmentPath {FullWorkflowPath = Path.Combine(zipDirectory, attachmentFileName), AttachmentType = EmailAttachmentType.Volume};
		}

		/// <summary>
		/// Publishes a single attachment.
		/// </summary>
		/// <param name="publisher">the publisher used to publish the attachment.</param>
		/// <param name="attachment">the attachment to process.</param>
		/// <param name="index">the index of this attachment in the activity properties.</param>
		/// <returns>an emailAttachmentpath object.</returns>
		protected virtual EmailAttachmentPath PublishAttachment(IWorkflowProxyPublisher publisher, ExportedEntryProxy attachment, string fileDirectory, int index)
		{
			// The collection-wide size and shortcut settings are written onto the stored
			// attachment's own options before those options are cloned into the download step.
			// This means the attachment held by this proxy is also changed.
			attachment.Options.EntrySizeLimit = Email.Attachments.Options.EntrySizeLimit;
			attachment.Options.LimitEntrySize = Email.Attachments.Options.LimitEntrySize;
			attachment.Options.ReplaceBigEntriesWithShortcut = Email.Attachments.Options.ReplaceBigEntriesWithShortcut;
			attachment.Options.NoContentShortcuts = Email.Attachments.Options.AttachShortcutForNoContentEntries;
			// For example, index 2 gives "Attachment2". The same name is joined to the export
			// folder below, so the send step looks for exactly the file this download step writes.
			attachment.Options.VolumeFile = String.Format("Attachment{0}", index);

			string publishId = String.Format("{0}_Entry_{1}", SafeName, index);
			DownloadEntryActivityProxy proxy = ActivityPublisher.StartPublishActivity<DownloadEntryActivityProxy>(publisher, this, publishId);
			proxy.Options = attachment.Options.Clone();
			proxy.OutputPath = fileDirectory;
			if (attachment.Entry != null && attachment.Entry.BoundActivityProxy is IWorkflowProfile)
			{
				proxy.ProfileId = ((IWorkflowProfile)attachment.Entry.BoundActivityProxy).ProfileId;
			}

			// If the attachment uses the current entry, and RootActivity also implements IAttachedPropertyCollection<WorkflowConnectionProfile>,
			// that means RootActivity is a LfSequentialWorkflowProxyBase that supports profiles. In this case, default to using the
			// default profile for this Email activity.
			if (attachment.Entry == null)
			{
				IAttachedPropertyCollection<WorkflowConnectionProfile> profileCollection =
					RootActivity as IAttachedPropertyCollection<WorkflowConnectionProfile>;
				if (profileCollection != null)
				{
					proxy.ProfileId = new Guid(profileCollection.DefaultInternaId);
				}
			}

			// The binding is set even when Entry is null.
			proxy.SetBinding("EntryInformation", attachment.Entry);
			ActivityPublisher.StopPublishActivity<DownloadEntryActivityProxy>(publisher, proxy);
			
			// Add to the email attachment list
			EmailAttachmentPath emailAttachmentPath = new EmailAttachmentPath();
			emailAttachmentPath.AttachmentType = EmailAttachmentType.Volume;
			emailAttachmentPath.FullWorkflowPath = Path.Combine(fileDirectory, attachment.Options.VolumeFile);
			emailAttachmentPath.ExpectedType = attachment.Type;
			return emailAttachmentPath;
		}

		/// <summary>
		/// Called when this proxy is added to the workflow.
		/// </summary>
		/// <param name="workflow">The workflow that this object was added to.</param>
		public override void Initialize(IWorkflow workflow)
		{
			base.Initialize(workflow);

			if (workflow != null)
			{
				// This subscription is paired with the removal in Uninitialize, which must receive
				// the same workflow so that the handler is detached from the same root.
				workflow.RootActivity.PropertyChanged += new EventHandler<PropertyChangedEventArgs>(RootActivity_PropertyChanged);
			}
		}

		/// <summary>
		/// Called when this proxy is removed from the workflow.
		/// </summary>
		/// <param name="workflow">The workflow that this object was removed from.</param>
		public override void Uninitialize(IWorkflow workflow)
		{
			base.Uninitialize(workflow);

			if (workflow != null)
			{
				workflow.RootActivity.PropertyChanged -= new EventHandler<PropertyChangedEventArgs>(RootActivity_PropertyChanged);
			}
		}

		#endregion

		#region ISupportBindingValidation Members

		string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
		{
			return new string[] { EmailPropertyName };
		}

		ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
		{
			if (property == EmailPropertyName)
			{
				List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
				if (emailOptions != null)
				{
					foreach (ExportedEntryProxy eep in emailOptions.Attachments.ExportedEntries)
					{
						// Every attachment's entry binding is returned, including null ones for
						// attachments that use the current entry.
						bindings.Add(eep.Entry);
					}
				}
				return bindings.ToArray();
			}
			return null;
		}

		Type[] ISupportBindingValidation.GetBindingTypes(string property)
		{
			if (property == EmailPropertyName)
			{
				// Attachment bindings are accepted when they resolve to either of these types.
				return new Type[] { typeof(EntryInformation82), typeof(WorkflowFileData) };
			}
			return null;
		}
		#endregion

		#region ITokenRenamedTarget Members

		void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
		{
			Email newEmailOptions;
			if (UpdateNameOfTokens(this.emailOptions, oldName, newName, part, data, out newEmailOptions))
			{
				// The field is assigned directly rather than through the Email setter, so the
				// ValueChanged handler is moved here. The refresh below replaces the setter's change
				// notification.
				emailOptions.ValueChanged -= Email_ValueChanged;
				emailOptions = newEmailOptions;
				emailOptions.ValueChanged += Email_ValueChanged;
				NotifyPropertyRefresh(EmailPropertyName, false, true, true);
				this.Description.RefreshSummary();
			}
		}

		#endregion

		#region Protected/Overrides of ActivityProxyBase

		/// <summary>
		/// Reads the properties of this proxy from the given reader.
		/// </summary>
		/// <param name="reader">The reader to read the properties from.</param>
		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
			// The email fields are read before the optional Attachments element, so the reader has
			// to be positioned on Attachments once ReadXml returns.
			Email.ReadXml(reader);

			// Read attachment information, this is handled elsewhere in earlier versions of activities
			if (reader.IsStartElement("Attachments"))
			{
				try
				{
					// If deserialization throws, the exception is swallowed and the attachments
					// read so far stay in place, so loading never fails because of this element.
					Email.Attachments = Obnevio.Workflow.ComponentModel.PropertySerializer.Deserialize<ExportedEntryProxyCollection>(reader, "Attachments");
					foreach (ExportedEntryProxy exportedEntryProxy in Email.Attachments.ExportedEntries)
					{
						// An attachment whose name is exactly this literal text is converted into
						// the attached-entry-name token, so it is handled like newly created
						// attachments.
						if (exportedEntryProxy.Options.Name == "%(Entry Name)")
						{
							exportedEntryProxy.Options.Name = TokenParser.CreateToken(CommonWorkflowTokens.AttachedEntryNameToken, true);
						}
					}
				}
				catch (Exception)
				{
				 //Do nothing
				}
			}
		}

		/// <summary>
		/// Writes this proxy's properties to the given writer.
		/// </summary>
		/// <param name="writer">The writer to write the properties to.</param>
		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			Email.WriteXml(writer);
		}

		/// <summary>
		/// Validates the given property
		/// </summary>
		/// <param name="propertyName">The name of the property to validate.</param>
		/// <param name="collection">The collection of errors.</param>
		protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
		{
			base.ValidateProperty(propertyName, collection);
			if (propertyName == EmailPropertyName)
			{
				if (Email == null)
				{
					collection.AddError(ActivityWarnings.Validation_MustBeSpecified, CommonWorkflowStrings.Email.ToLowerInvariant());
				}
				else
				{
					IEnumerable<string> errors = EmailValidator.Validate(this.Email, this);
					collection.AddErrors(errors);
					
					// Bindings are checked only once the activity sits under a parent and has at
					// least one attachment.
					if (Parent != null && Email.Attachments != null && Email.Attachments.ExportedEntries.Count > 0)
					{
						IEnumerable<string> attachmentBindingErrors = ActivityBindingUtil.ValidateBindings(this, EmailPropertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Email);
						collection.AddErrors(attachmentBindingErrors);
					}
				}
			}
		}

		/// <summary>
		/// Invoked when the display name of this <see cref="ActivityProxyEx"/> object under an <see cref="ActivityProxyEx"/>'s subtree has changed.
		/// </summary>
		/// <param name="activity">The <see cref="ActivityProxyEx"/> object <see cref="ActivityProxyEx"/> under its subtree has had its display name changed.</param>
		/// <param name="e">The event which occurred when the display name had changed.</param>
		protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
		{
			base.OnAnyActivityDisplayNameChanged(activity, e);
			// Attachment bindings display activity names, so any rename in the subtree refreshes
			// the Email property and the summary.
			NotifyPropertyRefresh(EmailPropertyName, true, false, false);
			this.Description.RefreshSummary();
		}

		#endregion

		#region Protected/Private Helper Methods

		private static bool UpdateTokensInAddressList(List<string> addresses, string oldName, string newName, TokenRenamedPart part, object data, out List<string> newAddresses)
		{
			bool successful = false;
			newAddresses = new List<string>();
			// Addresses keep their order. Unchanged addresses are copied as they are, so the new
			// list always has the same length as the old one.
			foreach (string address in addresses)
			{
				string newName2;
				if (ActivityTokenUtil.UpdateNameOfTokens(address, oldName, newName, part, data, out newName2))
				{
					newAddresses.Add(newName2);
					successful = true;
				}
				else
				{
					newAddresses.Add(address);
				}
			}
			return successful;
		}

		#endregion

		#region Event Handlers
		private void RootActivity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ProfileCollection")
			{
				// Only attachments that use the current entry depend on the root's default
				// profile. One such attachment is enough to revalidate, so the loop returns at the
				// first match.
				if (Email.Attachments != null && Email.Attachments.ExportedEntries.Count > 0)
				{
					foreach (ExportedEntryProxy exportedEntryProxy in Email.Attachments.ExportedEntries)
					{
						if (exportedEntryProxy.Entry == null)
						{
							RefreshPropertyValidationErrors(EmailPropertyName);
							return;
						}
					}
				}
			}
		}

		private void Email_ValueChanged(object sender, EventArgs e)
		{
			RefreshPropertyValidationErrors(EmailPropertyName);
		}
		#endregion
	}

}
