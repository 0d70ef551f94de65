/*
 * Design-time counterpart of ExportBriefcaseActivity that holds the editable settings in an
 * ExportBriefcaseOptions and turns them into the runtime options. Entries and ExportPath are
 * exposed as bindable properties, and both the name-based accessors and the binding-validation
 * members dispatch on the same two property names. Publish builds the
 * ExportBriefcaseActivityOptions that the runtime activity reads through its Options property, and
 * turns the bound entries into targets. XML persistence writes the options after the base
 * properties and reads them back in the same order. Event overrides keep validation and summaries
 * current when a bound activity's ProfileId or display name changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.Briefcases.Runtime;
using Obnevio.Workflow.Activities.Briefcases.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using EntryInformation = Obnevio.Workflow.ComponentModel.EntryInformation82;

namespace Obnevio.Workflow.Activities.Briefcases
{
    [ProxyFor(typeof(ExportBriefcaseActivity))]
    [SRDisplayName("ExportBriefcaseActivity_Name")]
    [SRDescription("ExportBriefcaseActivity_Desc")]
    [DefaultProperty("Entries")]
    [Designer(typeof(ExportBriefcaseActivityValidator), typeof(LFValidatorBase))]
    [HelpTopic("Export Briefcase")]
    [DesignerVisible(false)]
    [CombinedPropertiesSummary("ProfileId", "EntryList", "ExportPath", "EntryOptions")]
    public class ExportBriefcaseActivityProxy : ProfileActivityProxy, ISupportBindingValidation, ITokenRenamedTarget
    {
        public ExportBriefcaseActivityProxy()
        {
            // These subscriptions let changes to other activities reach
            // OnAnyActivityPropertyChanged and OnAnyActivityDisplayNameChanged below.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
            this.SubscribeToAnyActivityPropertyChanged = true;
        }

        public const string EntriesPropertyName = "Entries";
        public const string ExportPathPropertyName = "ExportPath";
        public const string EntryListPropertyName = "EntryList";
        public const string EntryOptionsPropertyName = "EntryOptions";

        /// <summary>
        /// Single store for this proxy's settings; the Entries, ExportPath, EntryList and
        /// EntryOptions properties read from it, and ReadProperties and WriteProperties persist it.
        /// </summary>
        ExportBriefcaseOptions options = new ExportBriefcaseOptions();

        /// <summary>
        /// The list of files and entries to export
        /// </summary>
        [Obnevio.ComponentModel.Sortable(11)]
        [SRDisplayName("ExportBriefcase_Entries_Name")]
        [DefaultVisible(true)]
        [EditControl(typeof(StreamBriefcaseEditControl), false)]
        public EntryExportCollection Entries
        {
            // The setter raises a change notification only when the new value differs from the
            // current one, passing the old value along for undo and refresh.
            get { return options.Entries; }
            set
            {
                if (options.Entries != value)
                {
                    EntryExportCollection oldValue = options.Entries;
                    options.Entries = value;
                    this.OnPropertyChanged(ExportBriefcaseActivityProxy.EntriesPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// The path at which to save the exported briefcase
        /// </summary>
        [SRDisplayName("ExportBriefcase_ExportPath_Name")]
        [EditControl(typeof(ServerFilePathBrowserEditControl))]
        [BindingTarget(true)]
        public virtual WorkflowFileData ExportPath
        {
            get { return options.ExportPath; }
            set
            {
                if (options.ExportPath != value)
                {
                    // The old value is taken through the getter before the field is replaced, so
                    // the notification carries the previous path.
                    WorkflowFileData oldValue = ExportPath;
                    options.ExportPath = value;
                    this.OnPropertyChanged(ExportBriefcaseActivityProxy.ExportPathPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid and used only for the summary, as a bulleted list of the
        /// entry bindings; null when there are no options or entries.
        /// </summary>
        [Browsable(false)]
        [SRListSummary("ExportBriefcase_Summary_Entries", UseBullets = true)]
        public ActivityBindingProxyCollection EntryList
        {
            get
            {
                if (this.options == null || this.options.Entries == null)
                {
                    return null;
                }
                return this.options.Entries.Entries;
            }
        }

        /// <summary>
        /// Summary-only view of the export flags, formatted one value per line; reports None when
        /// the options or entries are missing.
        /// </summary>
        [Browsable(false)]
        [FlagsEnumSummary(typeof(EntryExportOptions), Format = "        {0}", PrefixText = "StreamBriefcase_AdvancedOptions", UseLineBreaksToSeparateValues = true)]
        public EntryExportOptions EntryOptions
        {
            get
            {
                if (this.options == null || this.options.Entries == null)
                {
                    return EntryExportOptions.None;
                }
                return this.options.Entries.Options;
            }
        }

        /// <summary>
        /// Lets code within the assembly read or replace the whole options object directly, without
        /// raising any property-change notification.
        /// </summary>
        [Browsable(false)]
        internal ExportBriefcaseOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        #region IProxyValuePublisher Members

        public override object GetProperty(string propertyName)
        {
            // Names other than Entries and ExportPath fall through to the base proxy, so the
            // profile properties stay reachable by name.
            if (propertyName == ExportBriefcaseActivityProxy.EntriesPropertyName)
            {
                return Entries;
            }
            else if (propertyName == ExportBriefcaseActivityProxy.ExportPathPropertyName)
            {
                return ExportPath;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == ExportBriefcaseActivityProxy.EntriesPropertyName)
            {
                // The cast throws if the value is not an EntryExportCollection; true tells the
                // caller that this proxy handled the name.
                Entries = (EntryExportCollection)value;
                return true;
            }
            else if (propertyName == ExportBriefcaseActivityProxy.ExportPathPropertyName)
            {
                ExportPath = (WorkflowFileData)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Appends this proxy's two names to the base list, so callers that enumerate names see
            // both sets.
            List<string> names = new List<string>(base.GetPropertyNames());
            names.Add(ExportBriefcaseActivityProxy.EntriesPropertyName);
            names.Add(ExportBriefcaseActivityProxy.ExportPathPropertyName);

            return names.AsReadOnly();
        }

        #endregion

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] {
                ExportBriefcaseActivityProxy.EntriesPropertyName,
                ExportBriefcaseActivityProxy.ExportPathPropertyName
            };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == ExportBriefcaseActivityProxy.EntriesPropertyName)
            {
                // Entries returns every entry binding it holds. ExportPath returns its single
                // binding only when that property is actually bound, and null otherwise.
                if (Entries != null && Entries.Entries != null)
                {
                    return Entries.Entries.ToArray();
                }
                else
                {
                    return null; // no bindings
                }
            }
            else if (property == ExportBriefcaseActivityProxy.ExportPathPropertyName && IsBound(property))
            {
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }
            else
            {
                return null; // no bindings
            }
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == ExportBriefcaseActivityProxy.EntriesPropertyName)
            {
                // allow binding to an entry, an entrycollection, or a folder listing
                return new Type[] { typeof(EntryInformation), typeof(EntryInformationCollection), typeof(EntryListing) };
            }
            else if (property == ExportBriefcaseActivityProxy.ExportPathPropertyName)
            {
                // allow the export path to be a bound to a file path
                return new Type[] { typeof(WorkflowFileData) };
            }
            else
            {
                return null; // no binding type to validate against
            }
        }

        #endregion

        #region ITokenRenamedTarget

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            string newValue;
            // Only the export path text is scanned for the renamed token; the summary is refreshed
            // separately after the property refresh, which is told not to do it.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.ExportPath.WorkflowPath, oldName, newName, part, data, out newValue))
            {
                options.ExportPath.WorkflowPath = newValue;
                this.NotifyPropertyRefresh(ExportBriefcaseActivityProxy.ExportPathPropertyName, refreshSummary: false, refreshBindings: true, refreshUI: true);
                this.Description.RefreshSummary();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The runtime step's options: the entries to export as its targets (each bound entry published on its entry
        /// property, the starting entry as such), the file, the cipher and the export flags.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            // The export flags come from the entry collection rather than from a separate field,
            // and Targets starts empty until ProcessOptionsForPublishing adds the entries and
            // their bindings. The result is assigned to the runtime activity's "Options" property.
            base.Publish(publisher);
            ExportBriefcaseActivityOptions published = new ExportBriefcaseActivityOptions { ExportPath = options.ExportPath, BriefcaseCipher = options.BriefcaseCipher, ExportOptions = options.Entries.Options };
            MultipleEntryTargetUtils.ProcessOptionsForPublishing(publisher, this, published.Targets, options.Entries.Entries, this.OnPublishBinding);
            publisher.AssignToProperty(this, "Options", published);
        }

        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // For entry properties the type comes from the bound source itself. "Entries" needs
            // its own test because it does not start with "Entry": its fifth letter is 'i', not
            // 'y'.
            if (property.StartsWith("Entry") || property == ExportBriefcaseActivityProxy.EntriesPropertyName)
            {
                return binding.GetBoundPropertyType();
            }
            else
            {
                return base.GetBindingPropertyType(publisher, property, binding);
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            // The options element is read right after the base properties, the same order
            // WriteProperties writes them in; ReadXml throws if the reader is not on that element.
            base.ReadProperties(reader);

            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer, null);
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == ExportBriefcaseActivityProxy.EntriesPropertyName)
            {
                // An empty entry list blocks the activity; binding, profile and count checks run
                // only when at least one entry exists.
                if (this.Entries.Entries.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_BriefcaseItemRequired, ValidationErrorLevel.Blocking);
                }
                else
                {
                    IEnumerable<string> bindingValidationMessages = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Unknown);
                    collection.AddErrors(bindingValidationMessages);

                    IEnumerable<string> profileValidationMessages = Entries.ValidateProfileId(this);
                    // Entries whose profile does not match are reported as warnings, not errors,
                    // so the workflow can still be saved.
                    collection.AddErrors(profileValidationMessages, ValidationErrorLevel.Warning);

                    // Above 8 entries only a recommendation is added, with 8 passed in for the
                    // message text; 9 entries trigger it, 8 do not.
                    if (this.Entries.Entries.Count > 8)
                    {
                        collection.AddWarning(ActivityWarnings.TooManyEntries, ValidationErrorLevel.Recommendation, 8);
                    }
                }
            }
            if (propertyName == ExportBriefcaseActivityProxy.ExportPathPropertyName)
            {
                // A bound export path is allowed to have empty text, since the path then comes
                // from the binding at run time.
                if (!IsBound(ExportPathPropertyName) && string.IsNullOrEmpty(options.ExportPath.WorkflowPath))
                {
                    collection.AddError(ActivityWarnings.Validation_ExportFileNotSet, ValidationErrorLevel.Required);
                }
            }
        }

        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);

            // Only ProfileId changes on other activities matter, and only when one of this proxy's
            // entries is bound to that activity, because those entries are checked against its
            // profile.
            if (!(object.ReferenceEquals(activity, this)) && e.PropertyName == "ProfileId")
            {
                if (options.Entries.IsBoundTo(activity, this.RootActivity))
                {
                    RefreshPropertyValidationErrors(EntriesPropertyName);
                }
            }
        }

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            // A bound activity's new display name changes how the entry appears in the summary, so
            // the Entries property and the summary are refreshed.
            if (options.Entries.IsBoundTo(activity, this.RootActivity))
            {
                NotifyPropertyRefresh(ExportBriefcaseActivityProxy.EntriesPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        #endregion
    }
}
