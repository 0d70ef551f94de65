using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RecordsManagement.UI;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.RecordsManagement
{
    [ProxyFor(typeof(RecordsManagementActivity))]
    [DesignerVisible(true)]
    [SRDisplayName("RecordsManagement_Name")]
    [SRDescription("RecordsManagement_Desc")]
    [SRBitmap("RecordsManagement")]
    [HelpTopic("Resources/Activities/Set-Records-Management-Properties")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [CombinedPropertiesSummary]
    public class RecordsManagementActivityProxy : ProfileActivityProxy, ISupportBindingValidation, ITokenRenamedTarget
    {
        #region Constructor
        public RecordsManagementActivityProxy()
            : base()
        {
            // Makes this proxy subscribe to display-name changes of other activities, which
            // OnAnyActivityDisplayNameChanged at the end of the class handles.
            SubscribeToAnyActivityDisplayNameChanged = true;
        }
        #endregion

        /// <summary>
        /// Names used as keys by GetProperty, SetProperty, refresh notifications and validation;
        /// Options and Entries must also match the property names on the runtime activity, since
        /// Publish and the runtime read them under these names.
        /// </summary>
        protected internal const string FilingDatePropertyName = "FilingDate";
        protected internal const string EventDatesPropertyName = "EventDates";
        protected internal const string RetentionScheduleOptionsName = "RetentionScheduleOptions";
        protected internal const string ActionPropertyName = "Action";
        protected internal const string EntriesPropertyName = "Entries";
        protected internal const string FreezeOptionsName = "FreezeOptions";
        protected internal const string CutoffInstructionOptionsName = "CutoffInstructionOptions";
        protected internal const string OptionsOptionsName = "Options";

        /// <summary>
        /// Initialised here so the pass-through properties below have an object to read and write
        /// from construction on.
        /// </summary>
        private RecordsManagementOptions options = new RecordsManagementOptions();

        [SRDisplayName("RecordsManagementActivity_Action_Name")]
        [EditControl(typeof(RecordsManagementEditControl), false)]
        public RecordsManagementOptions Options
        {
            get
            {
                return options;
            }
            set
            {
                // The change is raised only when a different object is assigned; assigning the
                // same reference again, even after its contents changed, notifies nothing.
                if (options != value)
                {
                    var oldVal = options;
                    options = value;
                    OnPropertyChanged(OptionsOptionsName, oldVal, value);
                }
            }
        }

        /// <summary>
        /// This and the hidden properties below read and write straight into the current Options
        /// object, so setting one changes Options in place without passing through the Options
        /// setter or raising its change.
        /// </summary>
        [Browsable(false)]
        public string FilingDate
        {
            get { return Options.FilingDate; }
            set { Options.FilingDate = value; }
        }

        [Browsable(false)]
        public RecordsManagementRSOptions RetentionScheduleOptions
        {
            get { return Options.RetentionScheduleOptions; }
            set { Options.RetentionScheduleOptions = value; }
        }

        [Browsable(false)]
        public RecordsManagementFreezeOptions FreezeOptions
        {
            get { return Options.FreezeOptions; }
            set { Options.FreezeOptions = value; }
        }

        [Browsable(false)]
        public RecordsManagementCutoffInstructionOptions CutoffInstructionOptions
        {
            get { return Options.CutoffInstructionOptions; }
            set { Options.CutoffInstructionOptions = value; }
        }

        [Browsable(false)]
        public RecordsManagementAction Action
        {
            get { return Options.Action; }
            set { Options.Action = value; }
        }

        [Browsable(false)]
        public System.Collections.Generic.List<RecordsManagementEventDate> EventDates
        {
            get { return Options.EventDates; }
            set { Options.EventDates = value; }
        }

        [SRDisplayName("RecordsManagementActivity_EntryInformation_Name")]
        [BindingTarget(true)]
        [EditControl(typeof(EntryListEditControl), UseDefaultEditControl = false)]
        [SingleMultiEntrySummary]
        public object Entries { get; set; }

        #region ITokenRenamedTarget
        public void OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string str;
            bool isDirty = false;

            // The field is replaced with a clone and assigned directly, so no Options change is
            // raised; the edits below are made through this clone.
            options = (RecordsManagementOptions)options.Clone();

            // Each candidate string is checked whatever Action is selected, so a rename also
            // updates values that belong to actions not currently chosen.
            if (ActivityTokenUtil.UpdateNameOfTokens(FilingDate, oldName, newName, part, data, out str))
            {
                FilingDate = str;
                base.NotifyPropertyRefresh(FilingDatePropertyName, false, true, true);
                isDirty = true;
            }

            // Each changed event date sends its own EventDates refresh, so three changed dates
            // give three notifications.
            foreach (var eventDate in EventDates)
            {
                if (ActivityTokenUtil.UpdateNameOfTokens(eventDate.Date, oldName, newName, part, data, out str))
                {
                    eventDate.Date = str;
                    base.NotifyPropertyRefresh(EventDatesPropertyName, false, true, true);
                    isDirty = true;
                }
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(FreezeOptions.AddFreezeOptions.Reason, oldName, newName, part, data, out str))
            {
                FreezeOptions.AddFreezeOptions.Reason = str;
                base.NotifyPropertyRefresh(FreezeOptionsName, false, true, true);
                isDirty = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(FreezeOptions.AddFreezeOptions.DueDate, oldName, newName, part, data, out str))
            {
                FreezeOptions.AddFreezeOptions.DueDate = str;
                base.NotifyPropertyRefresh(FreezeOptionsName, false, true, true);
                isDirty = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(FreezeOptions.RemoveFreezeOptions.Reason, oldName, newName, part, data, out str))
            {
                FreezeOptions.RemoveFreezeOptions.Reason = str;
                base.NotifyPropertyRefresh(FreezeOptionsName, false, true, true);
                isDirty = true;
            }

            // The summary is rebuilt once, and only when at least one string changed.
            if (isDirty)
            {
                Description.RefreshSummary();
            }
        }
        #endregion

        #region ActivityProxyEx
        /// <summary>
        /// Any name not matched here goes to the base class; the option parts are reachable by name
        /// even though GetPropertyNames lists only Entries and Options.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == ActionPropertyName)
            {
                return Action;
            }
            else if (propertyName == FilingDatePropertyName)
            {
                return FilingDate;
            }
            else if (propertyName == EventDatesPropertyName)
            {
                return EventDates;
            }
            else if (propertyName == RetentionScheduleOptionsName)
            {
                return RetentionScheduleOptions;
            }
            else if (propertyName == EntriesPropertyName)
            {
                return Entries;
            }
            else if (propertyName == FreezeOptionsName)
            {
                return FreezeOptions;
            }
            else if (propertyName == CutoffInstructionOptionsName)
            {
                return CutoffInstructionOptions;
            }
            else if (propertyName == OptionsOptionsName)
            {
                return Options;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Returns true for every name handled here. Most branches convert with as, so a value of
        /// the wrong type stores null; Action unboxes and Options casts directly, so a wrong type
        /// throws there, and so does a null Action value.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ActionPropertyName)
            {
                Action = (RecordsManagementAction)value;
                return true;
            }
            else if (propertyName == FilingDatePropertyName)
            {
                FilingDate = value as string;
                return true;
            }
            else if (propertyName == EventDatesPropertyName)
            {
                EventDates = value as System.Collections.Generic.List<RecordsManagementEventDate>;
                return true;
            }
            else if (propertyName == RetentionScheduleOptionsName)
            {
                RetentionScheduleOptions = value as RecordsManagementRSOptions;
                return true;
            }
            else if (propertyName == EntriesPropertyName)
            {
                Entries = value;
                return true;
            }
            else if (propertyName == FreezeOptionsName)
            {
                FreezeOptions = value as RecordsManagementFreezeOptions;
                return true;
            }
            else if (propertyName == CutoffInstructionOptionsName)
            {
                CutoffInstructionOptions = value as RecordsManagementCutoffInstructionOptions;
                return true;
            }
            else if (propertyName == OptionsOptionsName)
            {
                Options = (RecordsManagementOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Only Entries and Options are added to the base names; the individual option parts
            // are not listed, so code that enumerates names treats Options as one unit.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(EntriesPropertyName);
            list.Add(OptionsOptionsName);

            return list.AsReadOnly();
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            // The publisher receives a clone, not this proxy's own Options object.
            var options = (RecordsManagementOptions)Options.Clone();
            publisher.AssignToProperty(this, OptionsOptionsName, options);
        }
        #endregion

        #region ISerializableActivityProxy
        /// <summary>
        /// Reads the base properties first and the options element after them; this order must
        /// match WriteProperties. Version and provider are passed as null.
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            Options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            Options.WriteXml(writer, null);
        }
        #endregion

        #region Validation
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            // Only the fields used by the selected action are checked; any other action adds
            // nothing beyond the base validation.
            if (propertyName == OptionsOptionsName)
            {
                string message;
                bool isWarning;
                switch (Options.Action)
                {
                    case RecordsManagementAction.SetFilingDate:
                        if (!ValidationUtility.ValidateDateTime(FilingDate, true, false, true, out message, out isWarning))
                        {
                            // For the filing date, a warning is added and the method returns at
                            // once, so no error is added for the same value.
                            if (isWarning)
                            {
                                collection.AddWarning(message);
                                return;
                            }
                            collection.AddError(message);
                        }
                        break;
                    case RecordsManagementAction.SetEventDates:
                        {
                            // Each event date is checked on its own, so several bad dates give
                            // several messages, and an empty list adds none.
                            foreach (var eventdate in EventDates)
                            {
                                if (!ValidationUtility.ValidateDateTime(eventdate.Date, true, false, true, out message, out isWarning))
                                {
                                    if (isWarning)
                                    {
                                        collection.AddWarning(message);
                                    }
                                    else
                                    {
                                        collection.AddError(message);
                                    }
                                }
                            }
                        }
                        break;
                    case RecordsManagementAction.AddFreeze:
                        // A blank hold reason is an error; it is checked apart from the due date
                        // so both problems can be reported together.
                        if (string.IsNullOrEmpty(FreezeOptions.AddFreezeOptions.Reason))
                        {
                            collection.AddError(ActivityWarnings.RecordsManagment_HoldReasonCannotBeBlank);
                        }

                        // The due date is optional: a failed check counts only when the text is
                        // not blank or whitespace, so an empty due date passes.
                        if (!ValidationUtility.ValidateDateTime(FreezeOptions.AddFreezeOptions.DueDate, true, false, true, out message, out isWarning)
                            && !string.IsNullOrWhiteSpace(FreezeOptions.AddFreezeOptions.DueDate))
                        {
                            if (isWarning)
                            {
                                collection.AddWarning(message);
                            }
                            else
                            {
                                collection.AddError(message);
                            }
                        }

                        break;
                    default:
                        break;
                }
            }

            if (propertyName == EntriesPropertyName)
            {
                // Entries is validated through its binding, not through its value.
                var errors = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(errors);
            }
        }
        #endregion

        #region ISupportBindingValidation Members
        public string[] GetPropertiesWithBindingsToValidate()
        {
            return new string[] { EntriesPropertyName };
        }

        /// <summary>
        /// Only Entries has bindings; the returned array holds the single result of GetBinding, and
        /// any other property name gives null.
        /// </summary>
        public ActivityBindingProxy[] GetBindings(string property)
        {
            if (property == EntriesPropertyName)
            {
                var binding = GetBinding(property);

                return new ActivityBindingProxy[] { binding };
            }

            return null;
        }

        public Type[] GetBindingTypes(string property)
        {
            if (property == EntriesPropertyName)
            {
                // Bindings for Entries are limited to these three types: an entry collection, an
                // entry listing or a single entry.
                return new Type[] { typeof(EntryInformationCollection), typeof(EntryListing), typeof(EntryInformation82) };
            }
            return null;
        }
        #endregion

        #region Protected method

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            var binding = GetBinding(RecordsManagementActivityProxy.EntriesPropertyName);
            // Only a rename of the activity that Entries is bound to refreshes the summary;
            // renames of other activities, or any rename while Entries is unbound, are ignored.
            if (activity != null && binding != null && activity == binding.BoundActivityProxy)
            {
                Description.RefreshSummary();
            }
        }

        #endregion
    }
}
