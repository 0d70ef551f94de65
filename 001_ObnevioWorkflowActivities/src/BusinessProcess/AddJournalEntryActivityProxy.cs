/*
 * Adds an editable Options value (journal entry type and message) to the designer proxy of
 * AddJournalEntryActivity, on top of the single-entry properties it inherits. Options joins the
 * name-keyed property path (GetPropertyNames, GetProperty, SetProperty), is saved to XML right
 * after the base properties, and is handed to the publisher after the base publish. Validation
 * requires a non-blank message. When a token is renamed, tokens in the message are rewritten, and
 * the property display and summary are refreshed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess;
using Obnevio.Workflow.Activities.BusinessProcess.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    [ProxyFor(typeof(AddJournalEntryActivity))]
    [SRDisplayName("AddJournalEntryActivity_Name")]
    [SRDescription("AddJournalEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryBusinessProcess")]
    [DesignerVisible(false)]
    [System.ComponentModel.DefaultProperty(OptionsPropertyName)]
    [System.ComponentModel.Designer(typeof(AddJournalEntryActivityValidator), typeof(LFValidatorBase))]
    [HelpTopic("Add Journal Entry")]
    [SRFormatSummary(
        "AddJournalEntry_Summary",
        new string[] { "ProfileId", "EntryInformation", OptionsPropertyName } )]
    public class AddJournalEntryActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        // This one name keys Options in GetProperty, SetProperty, GetPropertyNames, Publish,
        // validation and the summary format list, so renaming it changes all of them together.
        protected const string OptionsPropertyName = "Options";

        // Starts as a fresh instance, so XML reading, writing, publishing and token renaming use
        // it without a null check until the setter replaces it.
        protected AddJournalEntryOptions options = new AddJournalEntryOptions();

        public AddJournalEntryActivityProxy()
        {
        }

        [SortableAttribute(70)]
        [SRDisplayName("AddJournalEntry_Options_Name")]
        [EditControl(
            typeof(AddJournalEntryEditControl), ConstructorArguments = new object[] { true }, 
            ShowInstructions = false)]
        [AddJournalOptionsSummaryAttribute]
        public virtual AddJournalEntryOptions Options
        {
            get
            {
                return this.options;
            }

            set
            {
                // Change notification fires only when the != check finds a different value, and
                // the previous value is kept so listeners receive both old and new.
                if (this.options != value)
                {
                    AddJournalEntryOptions oldValue = this.options;
                    this.options = value;

                    this.OnPropertyChanged(AddJournalEntryActivityProxy.OptionsPropertyName, oldValue, value);
                }
            }
        }

        [SRDisplayName("AddJournalEntry_Entry_Name")]
        [SortableAttribute(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [EntryInformationSummary(true)]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                return base.EntryInformation;
            }

            set
            {
                base.EntryInformation = value;
            }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == AddJournalEntryActivityProxy.OptionsPropertyName)
            {
                return this.Options;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        // A value that is not AddJournalEntryOptions fails the cast, while null passes and clears
        // Options. After Options is set, the name still goes to base.SetProperty, and its result
        // is returned.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == AddJournalEntryActivityProxy.OptionsPropertyName)
            {
                this.Options = (AddJournalEntryOptions)value;
            }

            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Options is appended after the base names, so base names [A, B] give [A, B, Options],
            // returned as a read-only wrapper over the new list.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(AddJournalEntryActivityProxy.OptionsPropertyName);
            return propertyNames.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // Runs after the base publish and passes the options field itself, not a clone, under
            // the Options name.
            publisher.AssignToProperty(this, AddJournalEntryActivityProxy.OptionsPropertyName, this.options);
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source,
            TokenRenamedPart part, object data)
        {
            string newString;
            // UpdateNameOfTokens reports whether anything changed. Only then is the message
            // replaced and the display refreshed, so renames that do not touch the message cause
            // no refresh.
            if (ActivityTokenUtil.UpdateNameOfTokens(this.options.Message, oldName, newName, part, data, out newString, null))
            {
                this.options.Message = newString;
                this.NotifyPropertyRefresh(OptionsPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // Options is read immediately after the base properties, the same order
            // WriteProperties uses, so changing either order alone would misread saved XML.
            this.options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            this.options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == OptionsPropertyName)
            {
                // Runs only for the Options name. A null Options, an empty message or a message of
                // only spaces each add the same must-be-specified error.
                if (this.Options == null || string.IsNullOrWhiteSpace(this.Options.Message))
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.AddJournalEntry_Options_Name);
                }
            }
        }

        // Builds the bullet summary for Options; the type line is left out when it is
        // PlainText, and an empty message is shown as Unknown.
        private class AddJournalOptionsSummaryAttribute : SummaryGenerationAttribute
        {
            public override string GetSummary(ActivitySummaryContext context)
            {
                AddJournalEntryOptions options = (AddJournalEntryOptions)context.Value;
                StringBuilder rtf = new StringBuilder();
                // For example, a non-PlainText type with message "Done" gives two bullets, type
                // first and then message, while PlainText with an empty message gives one bullet
                // reading Unknown.
                if (options.JournalEntryType != JournalEntryType.PlainText)
                {
                    rtf.AppendBulletProperty(Summaries.AddJournalEntry_Options_Type, AttributeHelper.GetEnumDisplayName(options.JournalEntryType));
                }

                string message = string.IsNullOrWhiteSpace(options.Message) ? CommonWorkflowStrings.Unknown : options.Message;
                rtf.AppendBulletProperty(Summaries.AddJournalEntry_Options_Message, message);

                return rtf.ToString();
            }
        }
    }
}
