using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.BusinessProcess.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// This activity associates an entry that is to be recorded for business process.
    /// </summary>
    [ProxyFor(typeof(UpdateEntityActivity))]
    [SRDisplayName("AssociateEntryActivity_Name")]
    [SRDescription("AssociateEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryBusinessProcess")]
    [SRBitmap("AssociateEntryActivity")]
    [DesignerVisible(true)]
    [DefaultProperty("Options")]
    [HelpTopic("Associate Entries")]
    [CombinedPropertiesSummary(new string[] { "Options" })]
    public class AssociateEntryActivityProxy : ActivityProxyEx, ISupportBindingValidation
    {
        internal const string OptionsPropertyName = "Options";
        private UpdateEntityProxyOptions options = new UpdateEntityProxyOptions();

        /// <summary>
        /// Initializes a new instance of the <see cref="AssociateEntryActivityProxy"/> class.
        /// </summary>
        public AssociateEntryActivityProxy()
        {
            // The collection starts empty rather than null, so a freshly dropped activity reports
            // the "no entries" error instead of failing on a null collection.
            Options.AssociatedEntries = new ActivityBindingProxyCollection();
            // Both subscriptions are needed so the handlers below see renames and property changes
            // on other activities, including the root workflow's business process options.
            SubscribeToAnyActivityDisplayNameChanged = true;
            SubscribeToAnyActivityPropertyChanged = true;
        }

        /// <summary>
        /// Gets or sets the options of this activity.
        /// </summary>
        [Sortable(11)]
        [SRDisplayName("AssociateEntry_Entries_Name")]
        [DefaultVisible(true)]
        [EditControl(typeof(AssociateEntryEditControl), false)]
        public UpdateEntityProxyOptions Options
        {
            get
            {
                return options;
            }

            set
            {
                // Reference comparison only; assigning the same instance raises no change
                // notification even if its contents were edited.
                if (options != value)
                {
                    UpdateEntityProxyOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the value of a specific property of activity
        /// </summary>
        /// <param name="propertyName">The name of the property being gotten</param>
        /// <returns>The property's value</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of a specific property of activity
        /// </summary>
        /// <param name="propertyName">The property name</param>
        /// <param name="value">The value of the property</param>
        /// <returns>True iff the operation successfully sets the property</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                Options = (UpdateEntityProxyOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the collections of all property names for this activity
        /// </summary>
        /// <returns>A list containing property names</returns>
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // The base names are copied first so "Options" is appended after them and the returned
            // list cannot be modified by callers.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(OptionsPropertyName);
            return list.AsReadOnly();
        }

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] { OptionsPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Returns null for any other property or when options is null, and an empty array when
            // no entries are associated.
            if (property == OptionsPropertyName && options != null)
            {
                var rv = new List<ActivityBindingProxy>();

                if (options.AssociatedEntries != null)
                {
                    rv.AddRange(options.AssociatedEntries);
                }

                return rv.ToArray();
            }

            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == OptionsPropertyName)
            {
                // These are the types an associated entry binding may resolve to; any other bound
                // type is reported by binding validation.
                return new Type[]
                {
                    typeof(EntryInformation82),
                    typeof(EntryInformationCollection),
                    typeof(EntryListing)
                };
            }
            return null;
        }

        /// <summary>
        /// Gets the type of the variable that this activity expects at design time to be bound to a specified property.
        /// </summary>
        /// <param name="publisher">The workflow being published to the authoring engine</param>
        /// <param name="property">The name of the property</param>
        /// <param name="binding">The binding object for the proxy</param>
        /// <returns>A System.Type object describing the output type of the specified property, or null.</returns>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // The single "EntryInformation" property is always typed as EntryInformation82,
            // independent of what the binding points at.
            if (property == "EntryInformation")
            {
                return typeof(EntryInformation82);
            }

            // Eight matches the entry limit checked in ValidateProperty; indexed entry properties
            // 0 to 7 take the type of whatever the binding is bound to.
            for (var i = 0; i < 8; i++)
            {
                var entryProtocolPropertyName = EntryInformation82.GetEntryPropertyName(i);
                var entryListingPropertyName = EntryListing.GetEntryPropertyName(i);
                if (property == entryProtocolPropertyName || property == entryListingPropertyName)
                {
                    return binding.GetBoundPropertyType();
                }
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        /// <summary>
        /// Publishes additional activity to the workflow via IWorkflowProxyPublisher if necessary.
        /// </summary>
        /// <param name="publisher">The workflow publisher</param>
        /// <param name="property">The bound property</param>
        /// <param name="binding">The bount proxy</param>
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == "EntryInformation")
            {
                // A null binding or unbound binding is skipped silently, and the base publishing
                // is never reached for "EntryInformation".
                if (binding != null && binding.BoundActivityProxy != null)
                {
                    binding.BoundActivityProxy.PublishBinding(publisher, binding, typeof(EntryInformation82), SafeName, property);
                }

                return;
            }

            base.OnPublishBinding(publisher, property, binding);
        }

        /// <summary>
        /// Reads the proxy properties
        /// </summary>
        /// <param name="reader">The reader to be read</param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // An optional ProfileId element is read and discarded so older saved workflows still
            // load; its value is not kept, and the reader is left on the options content.
            if (reader.IsStartElement("ProfileId"))
            {
                XmlUtility.ReadElementContentAsGuid(reader, Guid.Empty);
            }

            // Must run after the base properties and any ProfileId element, matching the order
            // WriteProperties emits them in.
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes the proxy properties.
        /// </summary>
        /// <param name="writer">The writer to be written.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // No ProfileId is written, so files saved here load through the options read alone.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Validates the activity and checks for common errors and warnings
        /// </summary>
        /// <param name="collection">The collection of errors reported by the activity</param>
        protected override void Validate(IValidationErrorCollection collection)
        {
            base.Validate(collection);

            ISupportBusinessProcessOptions p = RootActivity as ISupportBusinessProcessOptions;
            if (p != null && p.Options != null)
            {
                // A disabled business process is reported as an error, while a process that
                // records no entity is only a warning.
                if (!p.Options.Enabled)
                {
                    collection.AddError(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                }

                if (!p.Options.Flags.HasFlag(WorkflowBusinessProcessFlags.RecordEntity))
                {
                    collection.AddWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotRecordingEntity);
                }
            }
        }

        /// <summary>
        /// Validates the property and checks for common errors and warnings
        /// </summary>
        /// <param name="propertyName">The property being validate/</param>
        /// <param name="collection">The collection of errors reported by the activity</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            if (propertyName == OptionsPropertyName)
            {
                ISupportBusinessProcessOptions p = RootActivity as ISupportBusinessProcessOptions;

                ActivityBindingProxyCollection associations = Options.AssociatedEntries;
                // Exactly one of these three branches applies: empty is an error, more than 8 is a
                // warning and skips profile checks, and only 1 to 8 entries reach the profile
                // validation.
                if (associations == null || associations.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_AssociateEntriesEmpty, 1);
                }
                else if (associations.Count > 8)
                {
                    // The argument 8 fills the limit into the warning text.
                    collection.AddWarning(ActivityWarnings.TooManyEntries, 3, new object[] { 8 });
                }
                else if (p != null && p.Options != null)
                {
                    Guid id;
                    // A profile id that is missing, unparsable or the empty Guid all produce the
                    // same "no profile" error.
                    if (!string.IsNullOrEmpty(p.Options.ConnectionProfileId) &&
                        Guid.TryParse(p.Options.ConnectionProfileId, out id) &&
                        id != Guid.Empty)
                    {
                        string[] errorMessages;
                        if (!EntityProxyUtils.ValidateProfileIds(id, RootActivity, ParentInstanceMethod.None, null, Options.AssociatedEntries, out errorMessages))
                        {
                            foreach (string message in errorMessages)
                            {
                                collection.AddError(message, 1);
                            }
                        }
                    }
                    else
                    {
                        collection.AddError(ActivityWarnings.BusinessProcessActivity_Warning_NoProfile);
                    }
                }

                // Binding validation runs in every case above, including when there are no entries
                // or too many.
                var errors = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(errors);
            }
        }

        /// <summary>
        /// Handle the event when any activities' Name property is changed.
        /// </summary>
        /// <param name="activity">The activity which its Name property is changed.</param>
        /// <param name="e">The event arguments which includes the old and new values of the Name property</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            ActivityBindingProxyCollection options = Options.AssociatedEntries;
            // Only a rename of an activity that one of the entries is bound to refreshes this
            // activity's property and summary.
            if (options != null && EntityProxyUtils.IsBoundTo(activity, options))
            {
                NotifyPropertyRefresh(OptionsPropertyName);
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Handles the event when any activities' property except Name is changed.
        /// </summary>
        /// <param name="activity">The activity which its property is changed.</param>
        /// <param name="e">The event argument which includes which property was changed.</param>
        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);

            if (activity == RootActivity
                && activity is ISupportBusinessProcessOptions)
            {
                // Refresh our validation when business process option changes
                ISupportBusinessProcessOptions options = (ISupportBusinessProcessOptions)activity;
                // Only changes to the root's business process options property refresh both this
                // property's and the activity-level validation.
                if (options.OptionsPropertyName == e.PropertyName)
                {
                    RefreshPropertyValidationErrors(OptionsPropertyName);
                    RefreshOtherValidationErrors();
                }
            }

            // Profile changes, binding changes, or the root's profile collection changing
            // revalidate only when the changed activity is one of the bound entries.
            if (e.PropertyName == "ProfileId"
                || e.PropertyName.StartsWith(string.Format("BindingChanged: {0}", string.Empty))
                || activity == RootActivity && e.PropertyName == "ProfileCollection")
            {
                ActivityBindingProxyCollection options = Options.AssociatedEntries;
                if (options != null && EntityProxyUtils.IsBoundTo(activity, options))
                {
                    RefreshPropertyValidationErrors(OptionsPropertyName);
                }
            }
        }
    }
}
