/*
 * Design-time proxy for EmailActivity that holds Email and Attachments as plain fields and exposes
 * them by name through GetProperty and SetProperty. It reads and writes them as XML in that order.
 * Publish turns each file-type export entry of the Email into a binding on a numbered
 * WorkflowFileData property plus a matching attachment entry, then assigns both values to the
 * published activity. Setting Email also refreshes the root summary.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Conditions;

namespace Obnevio.Workflow.Activities.Email
{
	[ProxyFor(typeof(EmailActivity))]
    [DesignerVisible(false)]
    [SRBitmap("Email")]
    [CombinedPropertiesSummary(nameof(Email))]
    public class EmailActivityProxy : ActivityProxyEx, IAttachedPropertyActivity<EmailServerReference>
    {
	    public const string AttachmentsProperty = "Attachments";
		public const string EmailPropertyName = "Email";
        /// <summary>
        /// Matches the eight WorkflowFileData slots on EmailActivity; exceeding it surfaces in
        /// Publish as the export file-limit error.
        /// </summary>
        private const int MaxAttachmentFiles = 8;

        private EmailAttachmentOptions attachments;
		private Email email;

		/// <summary>
		/// Creates an instance of the EmailActivityProxy class.
		/// </summary>
		public EmailActivityProxy()
		{
		}

		public EmailAttachmentOptions Attachments
		{
			get { return attachments; }
			set
			{
				// Change notification uses reference equality, so editing the same instance in
				// place raises nothing; that is why AttachedPropertyId clones before assigning.
				if (Object.ReferenceEquals(attachments, value) == false)
				{
					EmailAttachmentOptions oldValue = attachments;
					attachments = value;
					base.OnPropertyChanged(AttachmentsProperty, oldValue, value);
				}
			}
		}

		public Email Email
		{
			get { return email; }
			set
			{
				if (Object.ReferenceEquals(email, value) == false)
				{
					Email oldValue = email;
					email = value;
					base.OnPropertyChanged(EmailPropertyName, oldValue, value);
                    RefreshRootSummary();
				}
			}
		}

		public override object GetProperty(string propertyName)
		{
			if (propertyName == AttachmentsProperty)
				return Attachments;
			if (propertyName == EmailPropertyName)
				return Email;
			return base.GetProperty(propertyName);
		}

		public override bool SetProperty(string propertyName, object value)
		{
			if (propertyName == AttachmentsProperty)
			{
				this.Attachments = (EmailAttachmentOptions)value;
				return true;
			}
			if (propertyName == EmailPropertyName)
			{
				this.Email = (Email)value;
				return true;
			}
			return base.SetProperty(propertyName, value);
		}

		public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
		{
			List<string> list = new List<string>(base.GetPropertyNames());
			list.Add(AttachmentsProperty);
			list.Add(EmailPropertyName);
			return list.AsReadOnly();
		}

		#region IAttachedPropertyActivity Members

		[System.ComponentModel.Browsable(false)]
		public string AttachedPropertyId
		{
			get { return email.ServerReference; }
			set
			{
				// A fresh clone gives the Email setter a new reference, so it raises the change
				// and refreshes the summary.
				Email updatedEmail = Email.Clone();
				updatedEmail.ServerReference = value;
				this.Email = updatedEmail;
			}
		}

		#endregion

		public override void Publish(IWorkflowProxyPublisher publisher)
		{
			base.Publish(publisher);

			try
			{
				// Publishing works on a clone or a new instance, so the designer's Attachments
				// value is not changed by the entries added below.
				EmailAttachmentOptions attachments = (Attachments == null) ? new EmailAttachmentOptions() : Attachments.Clone();
				int straightFileIndex = 0;
				int attachmentIndex = 0;
                // straightFileIndex counts only file entries and picks the slot name, while
                // attachmentIndex counts every entry. With entries path, file, file, the files get
                // slots 0 and 1 and are inserted at positions 1 and 2.
                foreach (var attachment in Email.Attachments.ExportedEntries)
                {
                    if (attachment.TypeOfAttachment == ComponentModel.AttachmentType.File)
                    {
                        string propertyName = WorkflowFileData.GetFileDataPropertyName(straightFileIndex++, MaxAttachmentFiles);
                        OnPublishBinding(publisher, propertyName, attachment.Entry);

                        EmailAttachmentPath email = new EmailAttachmentPath();
                        email.AttachmentType = EmailAttachmentType.File;
                        email.FilePropertyName = propertyName;
                        if (attachment.Options != null && !string.IsNullOrWhiteSpace(attachment.Options.Name))
                            email.AttachmentName = attachment.Options.Name;
                        // Zip mode appends to the end; otherwise the entry is inserted at the
                        // position of its export entry.
                        if (Email.AdvancedOptions.UseZipFile)
                            attachments.Attachments.Add(email);
                        else
                        {
                            attachments.Attachments.Insert(attachmentIndex, email);
                        }
                    }
                    attachmentIndex++;
                }

				publisher.AssignToProperty(this, AttachmentsProperty, attachments);
				publisher.AssignToProperty(this, EmailPropertyName, Email);
			}
			catch (ArgumentOutOfRangeException e)
			{
				// Any out-of-range error whose parameter is named "index" is reported as exceeding
				// MaxAttachmentFiles; other out-of-range errors are rethrown unchanged.
				if (e.ParamName == "index")
					throw WER.NewInvalidOperationException(WorkflowString.ExportMaximumFileLimitExceeded, e, MaxAttachmentFiles);

				throw;
			}
		}

		protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
		{
			// Bindings on the numbered file slots are typed as WorkflowFileData, which the base
			// lookup would not supply.
			if (property.StartsWith("WorkflowFileData"))
				return typeof(WorkflowFileData);
			return base.GetBindingPropertyType(publisher, property, binding);
		}

		protected override void ReadProperties(XmlReader reader)
		{
			base.ReadProperties(reader);
			// The read order, Attachments then Email, mirrors WriteProperties; changing one order
			// without the other would misread saved data.
			Attachments = PropertySerializer.Deserialize<EmailAttachmentOptions>(reader, AttachmentsProperty);
			Email = PropertySerializer.Deserialize<Email>(reader, EmailPropertyName);
		}

		protected override void WriteProperties(XmlWriter writer)
		{
			base.WriteProperties(writer);
			PropertySerializer.Serialize<string>(Attachments, writer, AttachmentsProperty);
			PropertySerializer.Serialize<Email>(Email, writer, EmailPropertyName);
		}
	}
}
