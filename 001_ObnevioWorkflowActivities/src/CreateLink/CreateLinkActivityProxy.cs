/*
 * Designer-side proxy for a create-link activity that keeps one CreateLinkInformation inside a
 * CreateLinkOptions object and exposes it as the Link property. Name-based property access,
 * binding publication, binding validation and XML persistence send the Link name to that options
 * object and pass every other name to ProfileActivityProxy. Validation checks the source and
 * targets for presence, count, overlap, binding validity and a matching profile id, and adds
 * numbered errors. Change events from any activity in the workflow re-run Link validation or
 * refresh its display when a Link binding points at that activity. A null binding stands for the
 * root activity's starting entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel.Design;
using System.Xml;
using System.Workflow.ComponentModel;

using Obnevio.ComponentModel;
using Obnevio.UI.Properties;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.CreateLink;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.CreateLink.UI;
using Obnevio.Collections;

namespace Obnevio.Workflow.Activities.CreateLink
{
    /// <summary>
    /// Creates a link between entries.
    /// </summary>
    [ProxyFor(typeof(CreateLinkTaskActivity))]
    [SRDisplayName("CreateLinkActivity_Name")]
    [SRDescription("CreateLinkActivity_Desc")]
    [CommonWorkflowCategory("CategoryMetadata")]
    [SRBitmap("createLink")]
    [DesignerVisible(true)]
    [global::System.ComponentModel.Designer(typeof(CreateLinkValidator), typeof(LFValidatorBase))]
    [global::System.ComponentModel.DefaultProperty("Link")]
    [HelpTopic("Create Link")]
    [CombinedPropertiesSummary("ProfileId", "Link")]
    public class CreateLinkActivityProxy : ProfileActivityProxy, ISupportBindingValidation
    {
        /// <summary>
        /// Property name used by GetProperty, SetProperty, GetPropertyNames, binding validation and
        /// the refresh calls, so these stay in step through this one constant.
        /// </summary>
        protected const string LinkPropertyName = "Link";
        public const string EntryInformationPropertyName = "EntryInformation";
        public const string TargetInformationPropertyName = "TargetInformation";

        /// <summary>
        /// Error number for profile mismatches; ValidateProperty uses 1 to 4 for its other Link
        /// errors.
        /// </summary>
        private const int ProfileIdErrorNumber = 5;

        /// <summary>
        /// Backing store for Link and the unit that ReadProperties and WriteProperties persist.
        /// </summary>
        private CreateLinkOptions options = new CreateLinkOptions();
       
        public CreateLinkActivityProxy()
        {
            // Both flags are set at construction so that the two OnAnyActivity overrides at the
            // end of the class can react to changes in other activities, not only this one.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
            this.SubscribeToAnyActivityPropertyChanged = true;
        }

        /// <summary>
        /// Link to create between the source entry and the target entries.
        /// </summary>
        [Sortable(12)]
        [SRDisplayName("CreateLinkActivity_Link_Name")]
        [EditControl(typeof(CreateLinkEditControl), false)]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.Required)]
        public CreateLinkInformation Link
        {
            get { return options.CreateLinkInfo; }
            set
            {
                // Raises the change only when the new value differs by !=, so assigning the
                // current value again sends no notification and no old/new pair.
                if (options.CreateLinkInfo != value)
                {
                    CreateLinkInformation old = options.CreateLinkInfo;
                    options.CreateLinkInfo = value;
                    OnPropertyChanged(LinkPropertyName, old, value);
                }
            }
        }

        #region implementation of ActivityProxyEx


        /// <summary>
        /// Gives name-based access to Link. Any other name, including unknown ones, is handled by
        /// the base class.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == LinkPropertyName)
            {
                return Link;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }

        /// <summary>
        /// Returns true when this class handled the name. The cast throws InvalidCastException for
        /// a non-null value of another type, while null is stored as is.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == LinkPropertyName)
            {
                Link = (CreateLinkInformation)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Copies the base names into a new list before adding Link, so the base collection is
            // not changed and callers get a read-only view.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(LinkPropertyName);
            return list.AsReadOnly();
        }


        #endregion

        #region ISupportBindings Members


        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // The exact "EntryInformation" check must stay ahead of the StartsWith test, because
            // that name also starts with "Entry" and would otherwise get the bound property's own
            // type instead of EntryInformation82.
            if (property == CreateLinkActivityProxy.EntryInformationPropertyName)
            {
                return typeof(EntryInformation82);
            }
            else if (property.StartsWith("Entry"))
            {
                return binding.GetBoundPropertyType();
            }
            else
            {
                return base.GetBindingPropertyType(publisher, property, binding);
            }
        }

        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // For EntryInformation, the bound activity publishes the binding typed as
            // EntryInformation82 under this proxy's SafeName. A null binding or one with no bound
            // activity publishes nothing, and the base class is not called for that name either.
            if (property == EntryInformationPropertyName)
            {
                if (binding != null && binding.BoundActivityProxy != null)
                {
                    binding.BoundActivityProxy.PublishBinding(publisher, binding, typeof(EntryInformation82), this.SafeName, property);
                }

            }
            else
            {
                base.OnPublishBinding(publisher, property, binding);
            }
        }

        #endregion

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Link is the only property whose bindings are checked by the shared binding
            // validation.
            return new string[] { LinkPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // Returns the source first and then every target, in order. A null source or null
            // target entries are included as they are. Other property names, or a missing link,
            // give null.
            if (property == LinkPropertyName && options != null && options.CreateLinkInfo != null)
            {
                List<ActivityBindingProxy> allBindings = new List<ActivityBindingProxy>();
                allBindings.Add(options.CreateLinkInfo.Source);
                if (options.CreateLinkInfo.Targets != null)
                {
                    allBindings.AddRange(options.CreateLinkInfo.Targets);
                }
                return allBindings.ToArray();
            }

            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == LinkPropertyName)
            {
                // A Link binding may resolve to a single entry, an entry collection or an entry
                // listing.
                return new Type[] { typeof(EntryInformation82), typeof(EntryInformationCollection), typeof(EntryListing) };
            }

            return null;
        }

        #endregion

        protected override void ReadProperties(XmlReader reader)
        {
            // The base properties are read before the options, which matches the order
            // WriteProperties uses. Changing one order without the other would read the XML out of
            // step.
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

            if (propertyName == LinkPropertyName)
            {
                CreateLinkInformation linkInfo = options.CreateLinkInfo;
                // Error numbers 1 to 5 identify each Link problem. An empty source name is error
                // 1.
                if (string.IsNullOrEmpty(linkInfo.SourceName))
                {
                    collection.AddError(ActivityWarnings.Validation_CreateLinkRelationshipIsNull, 1);
                }

                // No targets is error 2. More than eight adds warning 3 with 8 as its argument;
                // for example, 9 targets give the warning, and exactly 8 give nothing.
                if (linkInfo.Targets == null || linkInfo.Targets.Count == 0)
                {
                    collection.AddError(ActivityWarnings.Validation_CreateLinkTargetIsEmpty, 2);
                }
                else if (linkInfo.Targets.Count > 8)
                {
                    collection.AddWarning(ActivityWarnings.TooManyEntries, 3, 8);
                }

                // Validate bindings
                IEnumerable<string> bindingValidErrors = ActivityBindingUtil.ValidateBindings(this, propertyName);
                collection.AddErrors(bindingValidErrors);

                //verify that the source and targets aren't the same
                bool match = false;
                // Error 4 is raised when any target names the same entry as the source. Two null
                // bindings match because both mean the root's starting entry. Two non-null
                // bindings match when they share both the bound activity and the bound property.
                // The loop stops at the first match.
                if (linkInfo.Targets != null && linkInfo.Targets.Count > 0)
                {
                    ActivityBindingProxy source = linkInfo.Source;
                    foreach(ActivityBindingProxy target in linkInfo.Targets)
                    {
                        if (source == null && target == null)
                        {
                            match = true;
                            break;
                        }
                        if (source != null && target != null && source.BoundActivityProxy == target.BoundActivityProxy && source.BoundProperty == target.BoundProperty)
                        {
                            match = true;
                            break;
                        }
                    }
                }

                if (match)
                {
                    collection.AddError(ActivityWarnings.Validation_CreateLink_EntriesOverlap, 4);
                }

                // Each profile mismatch becomes its own error, all under number 5.
                string[] profileIdErrors;
                if (!ValidateProfileID(out profileIdErrors))
                {
                    foreach (string error in profileIdErrors)
                    {
                        collection.AddError(error, ProfileIdErrorNumber);
                    }
                }
            }

            // Link validity depends on the profile, so a ProfileId validation also refreshes the
            // Link errors.
            if (propertyName == "ProfileId")
            {
                RefreshPropertyValidationErrors(LinkPropertyName);
            }
            
        }

        /// <summary>
        /// A renamed activity that a Link binding points at causes the Link property and this
        /// activity's summary to be refreshed. Renames of unrelated activities are ignored.
        /// </summary>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);
            if (IsBoundTo(activity))
            {
                NotifyPropertyRefresh(LinkPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);
            // Reacts only to ProfileId changes or to property names that begin with the
            // "BindingChanged: " prefix.
            if (e.PropertyName == "ProfileId" || e.PropertyName.StartsWith(string.Format("BindingChanged: {0}", string.Empty)))
            {
                // Link errors are re-evaluated when the changed activity is the Link source or one
                // of its targets.
                bool isBound = IsBoundTo(activity);
                if (isBound)
                {
                    RefreshPropertyValidationErrors(LinkPropertyName);
                }

                // A change to this activity's own ProfileId also refreshes the Link editor, with
                // all three refresh flags set.
                if (activity == this && e.PropertyName == "ProfileId")
                {
                    NotifyPropertyRefresh(LinkPropertyName, true, true, true);                    
                }
            }
        }

        /// <summary>
        /// Compares the profile id of the source and of each target with this activity's ProfileId
        /// and collects one message per mismatch. A null binding is described as the root's
        /// starting entry. For example, a matching source and three targets of which two differ
        /// give two messages and a false result. When everything matches, errors is null, not an
        /// empty array.
        /// </summary>
        private bool ValidateProfileID(out string[] errors)
        {
            bool valid = true;
            Guid profileID = this.ProfileId;
            List<string> errMessages = new List<string>();
            ICompositeActivityProxyEx root = this.RootActivity;
            
            //Source
            if (GetProfileId(options.CreateLinkInfo.Source) != profileID)
            {
                ActivityBindingProxy sourceBinding = options.CreateLinkInfo.Source;
                string source;
                if (sourceBinding == null)
                {
                    source = string.Format("({0}::{1})", root.DisplayName, CommonWorkflowStrings.StartingEntry);
                }
                else
                {
                    source = sourceBinding.GetSummary();
                }
                errMessages.Add(string.Format(ActivityWarnings.Validation_CreateLink_SourceHasDifferentProfileID, source));
            }

            //Targets
            if (options.CreateLinkInfo.Targets != null)
            foreach (ActivityBindingProxy targetBinding in options.CreateLinkInfo.Targets)
            {
                if (GetProfileId(targetBinding) != profileID)
                {
                    string targetName;
                    if (targetBinding == null)
                    {
                        targetName = string.Format("({0}::{1})", root.DisplayName, CommonWorkflowStrings.StartingEntry);
                    }
                    else
                    {
                        targetName = targetBinding.GetSummary();
                    }
                    errMessages.Add(string.Format(ActivityWarnings.Validation_CreateLink_DifferentProfileID, targetName, CommonWorkflowStrings.ConnectionProfile));
                }
            }

            if (errMessages.Count > 0)
            {
                errors = errMessages.ToArray();
                valid = false;
            }
            else
            {
                errors = null;
            }

            return valid;
        }

        /// <summary>
        /// True when the source or any target is bound to the given activity, or when a null
        /// binding exists and the given activity is the root. Null bindings stand for the root's
        /// starting entry, as in ValidateProfileID.
        /// </summary>
        private bool IsBoundTo(IActivityProxyEx activity)
        {
            if (options.CreateLinkInfo.Source != null && options.CreateLinkInfo.Source.BoundActivityProxy == activity)
            {
                return true;
            }
            else if (options.CreateLinkInfo.Source == null && activity == this.RootActivity)
            {
                return true;
            }

            if (options.CreateLinkInfo.Targets != null)
            foreach (ActivityBindingProxy target in options.CreateLinkInfo.Targets)
            {
                if (target != null && target.BoundActivityProxy == activity)
                {
                    return true;
                }
                else if (target == null && activity == this.RootActivity)
                {
                    return true;
                }
            }
            // None of the Link bindings refer to the activity.
            return false;
        }
    }
}
