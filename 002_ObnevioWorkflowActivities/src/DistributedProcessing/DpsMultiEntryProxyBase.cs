using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI.Properties;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.DistributedProcessing.UI;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.DistributedProcessing
{
    /// <summary>
    /// Designer proxy for distributed processing activities that act on several target entries. It
    /// adds TargetDocumentOptions to the generic property access, the XML persistence, the binding
    /// lookups and the validation of DpsProxyBase.
    /// </summary>
    public abstract class DpsMultiEntryProxyBase:DpsProxyBase, ISupportBindingValidation
    {
        /// <summary>
        /// The same name appears as a string literal throughout this class, so a rename has to
        /// change every copy.
        /// </summary>
        public const string TargetDocumentOptionsPropertyName = "TargetDocumentOptions";
        /// <summary>
        /// The profile ID error number
        /// </summary>
        private const int ProfileIdErrorNumber = 5;
        /// <summary>
        /// new TargetDocumentOptions
        /// </summary>
        private TargetDocumentOptions targetDocumentOptions = new TargetDocumentOptions();

        /// <summary>
        /// Dps multi entry proxy base.
        /// </summary>
        public DpsMultiEntryProxyBase()
        {
            // Lets renames and edits of any activity in the workflow reach this proxy, so bound
            // target names in the summary stay current.
            base.SubscribeToAnyActivityDisplayNameChanged = true;
            base.SubscribeToAnyActivityPropertyChanged = true;
        }

        /// <summary>
        /// Gets or sets the target document options.
        /// </summary>
        /// <value>The target document options.</value>
        [Obnevio.ComponentModel.EditControlAttribute(typeof(Obnevio.Workflow.Activities.DistributedProcessing.UI.TargetDocumentsEditControl)), Obnevio.UI.Properties.PropertyDependencyAttribute("ProfileId", Obnevio.UI.Properties.PropertyDependencyRequirement.NonEmptyGuid), Obnevio.ComponentModel.SortableAttribute(15), Obnevio.Workflow.SRDisplayNameAttribute("ScheduleOcrActivityProxy_TargetDocumentOptions")]
        public TargetDocumentOptions TargetDocumentOptions
        {
            get { return this.targetDocumentOptions; }
            set
            {
                // OnPropertyChanged fires only on a change and receives the previous value.
                if (this.targetDocumentOptions != value)
                {
                    TargetDocumentOptions oldValue = this.targetDocumentOptions;
                    this.targetDocumentOptions = value;
                    this.OnPropertyChanged("TargetDocumentOptions", oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the bindings.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        public virtual ActivityBindingProxy[] GetBindings(string property)
        {
            // Only TargetDocumentOptions carries bindings, with each target returned as one
            // binding. Other properties, or null options, give null rather than an empty array.
            if (property == "TargetDocumentOptions" && this.TargetDocumentOptions != null)
            {
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                bindings.AddRange(this.TargetDocumentOptions.Targets);

                return bindings.ToArray();
            }
            return null;
        }
        /// <summary>
        /// Gets the binding types.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns></returns>
        public virtual Type[] GetBindingTypes(string property)
        {
            // A target binding may resolve to a single entry, a collection of entries or an entry
            // listing.
            if (property == "TargetDocumentOptions")
            {
                return new Type[] { 
					typeof(EntryInformation82), 
					typeof(EntryInformationCollection), 
					typeof(EntryListing) 
				};
            }
            return null;
        }
        /// <summary>
        /// Gets the properties with bindings to validate.
        /// </summary>
        /// <returns></returns>
        public virtual string[] GetPropertiesWithBindingsToValidate()
        {
            return new string[] { "TargetDocumentOptions" };
        }
        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == "TargetDocumentOptions")
            {
                return this.TargetDocumentOptions;
            }
            return base.GetProperty(propertyName);
        }
        /// <summary>
        /// Gets the property names.
        /// </summary>
        /// <returns></returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // The name is appended after the base names, so callers see the base properties first.
            List<string> list = new List<string>(base.GetPropertyNames())
			{
				"TargetDocumentOptions"
			};
            return list.AsReadOnly();
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == "TargetDocumentOptions")
            {
                // A value of any other type throws InvalidCastException here.
                this.TargetDocumentOptions = (TargetDocumentOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }
        /// <summary>
        /// Gets the type of the binding property.
        /// </summary>
        /// <param name="publisher">The publisher.</param>
        /// <param name="property">The property.</param>
        /// <param name="binding">The binding.</param>
        /// <returns></returns>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // Properties whose names start with "Entry" take their type from the bound property
            // rather than from the base lookup.
            if (property.StartsWith("Entry"))
            {
                return binding.GetBoundPropertyType();
            }
            return base.GetBindingPropertyType(publisher, property, binding);
        }
        /// <summary>
        /// Called when [any activity display name changed].
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <param name="e">The changed event data.</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, Obnevio.ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);
            // The refresh happens only when a target points at the renamed activity, or when the
            // renamed activity is the root and a target stands for its starting entry.
            if (this.IsBoundTo(activity))
            {
                this.NotifyPropertyRefresh("TargetDocumentOptions", true,false,false);
                this.Description.RefreshSummary();
            }
        }
        /// <summary>
        /// Reads the properties.
        /// </summary>
        /// <param name="reader">The reader.</param>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);

            // Must follow base.ReadProperties, in the same order WriteProperties writes. The
            // options are read into the existing instance, so no property-changed notification is
            // raised.
            this.targetDocumentOptions.ReadXml(reader, null, null);
            
        }
       
        /// <summary>
        /// Validates the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="collection">The collection.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == "TargetDocumentOptions")
            {
                TargetDocumentOptions target = this.TargetDocumentOptions;
                // No targets are defined.
                if (target.Targets == null || target.Targets.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_ScheduleOcrTargetIsEmpty, 2);
                }
                // Warning if 9 or more targets are defined.
                else if (target.Targets.Count > 8)
                {
                    // The 8 passed to the message must match the threshold in the condition.
                    // Exactly eight targets give no warning.
                    collection.AddWarning(ActivityWarnings.TooManyEntries, 3, new object[] { 8 });
                }
                // Binding errors are collected even when the target list is empty or too long.
                IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Entry);
                collection.AddErrors(errors);

                string[] profileErrors;
                // Each target with a mismatched profile adds its own error.
                if (!this.ValidateProfileID(out profileErrors))
                {
                    foreach (string error in profileErrors)
                    {
                        collection.AddError(error, 5);
                    }
                }
            }
            // Target validation depends on ProfileId, so a ProfileId change re-runs it.
            if (propertyName == "ProfileId")
            {
                base.RefreshPropertyValidationErrors("TargetDocumentOptions");
            }
        }

        /// <summary>
        /// Writes the base properties first and the target options after them, which is the order
        /// ReadProperties reads.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            this.targetDocumentOptions.WriteXml(writer, null);
        }

        /// <summary>
        /// Determines whether the specified activity is bound to.
        /// </summary>
        /// <param name="activity">The activity.</param>
        /// <returns>
        /// 	<c>true</c> if the specified activity is bound; otherwise, <c>false</c>.
        /// </returns>
        private bool IsBoundTo(IActivityProxyEx activity)
        {
            // A null target stands for the workflow's starting entry, which belongs to the root
            // activity. A root rename therefore counts as bound.
            foreach (ActivityBindingProxy item in this.TargetDocumentOptions.Targets)
            {
                if (item != null && item.BoundActivityProxy == activity)
                {
                    return true;
                }
                else if (item == null)
                {
                    if (activity == this.RootActivity)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Validates the profile ID.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <returns></returns>
        private bool ValidateProfileID(out string[] errors)
        {
            // Compares the profile of each target with this activity's ProfileId. It returns false
            // with one message per mismatch. On success, errors is null rather than an empty
            // array.
            Guid profileId = this.ProfileId;
            ICompositeActivityProxyEx rootAct = this.RootActivity;
           
            // Gives warning when the entries' profile ids are different from connection profile's id.
            List<string> invalidEntries = new List<string>();
            foreach (ActivityBindingProxy item in this.TargetDocumentOptions.Targets)
            {
                if (this.GetProfileId(item) != profileId)
                {
                    string entryName = null;
                    if (item == null)
                    {
                        // A null target is named after the root. For a root named "Main" this
                        // gives "(Main::" followed by the starting-entry text and ")".
                        entryName = string.Format("({0}::{1})", rootAct.DisplayName, CommonWorkflowStrings.StartingEntry);
                    }
                    else
                    {
                        entryName = item.GetSummary();
                    }
                    invalidEntries.Add(string.Format(ActivityWarnings.Validation_ScheduleOcr_DifferentProfileID, entryName, CommonWorkflowStrings.ConnectionProfile));
                }
            }
            if (invalidEntries.Count > 0)
            {
                errors = invalidEntries.ToArray();
                return false;
            }
            errors = null;
            return true;
        }
    }
}
