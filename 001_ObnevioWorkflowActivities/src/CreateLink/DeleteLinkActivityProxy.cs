/*
 * Designer-side proxy for the delete-link task. It keeps a DeleteLinkOptions object and exposes
 * its Link and WarnIfDoesntExist values in two ways: through typed properties and through
 * string-keyed GetProperty/SetProperty. Both paths go through setters that raise change
 * notifications. The options are serialized after the base properties. Validation of Link checks
 * the relationship, the bindings, the target count, whether a target overlaps the source, and
 * whether every entry uses this activity's profile. The proxy listens for changes to other
 * activities in the workflow and refreshes Link when a changed activity is one its source or
 * targets are bound to. A null source or target binding is treated as bound to the root activity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obnevio.ComponentModel;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.CreateLink.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

using Obnevio.UI.EditPanel;

namespace Obnevio.Workflow.Activities.CreateLink
{
    [ProxyFor(typeof(DeleteLinkTaskActivity))]
    [SRDisplayName("DeleteLinkActivity_Name")]
    [SRDescription("DeleteLinkActivity_Desc")]
    [CommonWorkflowCategory("CategoryMetadata")]
    [SRBitmap("deleteLink")]
    [DesignerVisible(true)]
    [System.ComponentModel.DefaultProperty("Link")]
    [System.ComponentModel.Designer(typeof(DeleteLinkValidator), typeof(LFValidatorBase))]
    [HelpTopic("Delete Link")]
    [CombinedPropertiesSummary("ProfileId", "Link", "WarnIfDoesntExist")]
    public class DeleteLinkActivityProxy : ProfileActivityProxy, ISupportBindingValidation
    {
        #region Properties

        /// <summary>
        /// These keys are shared by GetProperty, SetProperty, GetPropertyNames, change
        /// notifications and validation refreshes, so renaming one changes the property's external
        /// name everywhere.
        /// </summary>
        protected const string LinkPropertyName = "Link";
        protected const string WarnIfDoesntExistPropertyName = "WarnIfDoesntExist";

        /// <summary>
        /// The name of the EntryInformation property.
        /// </summary>
        public const string EntryInformationPropertyName = "EntryInformation";
        /// <summary>
        /// The name of the TargetInformation property.
        /// </summary>
        public const string TargetInformationPropertyName = "TargetInformation";

        /// <summary>
        /// Each profile mismatch message is added with this number. Codes 1 to 4 are used by the
        /// other Link checks in ValidateProperty.
        /// </summary>
        private const int ProfileIdErrorNumber = 5;

        #region Actual

        /// <summary>
        /// The single backing store for both public properties and for XML reading and writing. It
        /// is created up front, so the getters return a value before any XML has been read.
        /// </summary>
        private DeleteLinkOptions options = new DeleteLinkOptions();
        #endregion

        /// <summary>
        /// Both flags are turned on so that the OnAnyActivityDisplayNameChanged and
        /// OnAnyActivityPropertyChanged overrides below take part in workflow-wide change
        /// notifications.
        /// </summary>
        public DeleteLinkActivityProxy()
        {
            this.SubscribeToAnyActivityDisplayNameChanged = true;
            this.SubscribeToAnyActivityPropertyChanged = true;
        }

        #region Workflow Properties
        /// <summary>
        /// The information on the relationship to be deleted.
        /// </summary>
        [Obnevio.ComponentModel.Sortable(12)]
        [SRDisplayName("DeleteLinkActivity_Link_Name")]
        [EditControl(typeof(DeleteLinkEditControl), false)]
        [Obnevio.UI.Properties.PropertyDependency("ProfileId", PropertyDependencyRequirement.Valid)]
        public DeleteLinkInformation Link
        {
            set
            {
                // The notification fires only when the value actually changes. The old value is
                // captured before it is overwritten, so listeners receive both the previous and
                // the new DeleteLinkInformation.
                if (options.DeleteLinkInfo != value)
                {
                    DeleteLinkInformation oldValue = options.DeleteLinkInfo;
                    options.DeleteLinkInfo = value;
                    OnPropertyChanged(LinkPropertyName, oldValue, value);
                }
            }
            get
            {
                return options.DeleteLinkInfo;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating if this instance will warn if the link doesn't exist on the targets.
        /// </summary>
        [Sortable(13)]
        [SRDisplayName("DeleteLinkActivity_WarnIfDoesntExist_Name")]
        [EditControl(typeof(EditCheckboxControl), false, ShowInstructions = false)]
        [SRInstructions("DeleteLinkActivity_WarnIfDoesntExist_Text")]
        [SRCategory("Advanced")]
        [SRBooleanSummary("DeleteLinks_WarnIf", "")]
        public bool WarnIfDoesntExist
        {
            get
            {
                return options.WarnIfDoesntExist;
            }
            set
            {
                // Setting the same boolean again raises no notification. Otherwise, listeners
                // receive the old value and the new one.
                if (options.WarnIfDoesntExist != value)
                {
                    bool oldValue = options.WarnIfDoesntExist;
                    options.WarnIfDoesntExist = value;
                    OnPropertyChanged(WarnIfDoesntExistPropertyName, oldValue, value);
                }
            }
        }

        #endregion
        #endregion
        #region IWorkflowProperties
        /// <summary>
        /// Name-keyed read access for the two options properties. Any other name is handled by the
        /// base class.
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == LinkPropertyName)
            {
                return Link;
            }
            else if(propertyName == WarnIfDoesntExistPropertyName)
            {
                return this.WarnIfDoesntExist;
            }
            
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// The value is cast to the property's type, so a value of the wrong type throws. A null
        /// passed for WarnIfDoesntExist also fails on unboxing. Assigning through the property
        /// setters means change notifications fire here as well. Returns true when this class
        /// handled the name.
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == LinkPropertyName)
            {
                this.Link = (DeleteLinkInformation)value;
                return true;
            }
            else if (propertyName == WarnIfDoesntExistPropertyName)
            {
                this.WarnIfDoesntExist = (bool)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// The list keeps the base names first and appends Link and WarnIfDoesntExist, in the same
        /// order as GetProperty handles them.
        /// </summary>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> properties = new List<string>(base.GetPropertyNames());
            properties.Add(LinkPropertyName);
            properties.Add(WarnIfDoesntExistPropertyName);
            return properties.AsReadOnly();
        }

        /// <summary>
        /// When overridden in a derived class, this method gets the type to that the <paramref name="property"/>
        /// should be bound to.
        /// </summary>
        /// <remarks>
        /// If <see cref="ISupportBindingValidation.GetBindingTypes"/> was overridden, then this
        /// method shouldn't be overridden and <see cref="ActivityBindingProxy.GetBoundPropertyType()"/> should be
        /// returned.
        /// </remarks>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // This exact-name check must come before the prefix check. "EntryInformation" also
            // starts with "Entry", so without this check it would take its type from the binding
            // instead of always being EntryInformation82.
            if (property == EntryInformationPropertyName)
            {
                return typeof(EntryInformation82);
            }
            // Any other name starting with "Entry", such as "EntryList", takes its bound type from
            // the binding itself. A null property name would throw here.
            if (property.StartsWith("Entry"))
            {
                return binding.GetBoundPropertyType();
            }

            return base.GetBindingPropertyType(publisher, property, binding);
        }

        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            // For EntryInformation, the binding is published on the bound activity as
            // EntryInformation82 under this proxy's safe name. The method then returns without
            // calling the base class, even when there is no binding or bound activity.
            if (property == EntryInformationPropertyName)
            {
                if (binding != null && binding.BoundActivityProxy != null)
                {
                    binding.BoundActivityProxy.PublishBinding(publisher, binding, typeof(EntryInformation82), this.SafeName, property);
                }
                return;
            }

            base.OnPublishBinding(publisher, property, binding);
        }

        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Link is the only property whose bindings are checked by binding validation.
            return new string[] {LinkPropertyName};
        }
        /// <summary>
        /// When overriden in a derived class, this array contains the bindings the property should validate.
        /// </summary>
        /// <param name="property">A string that represents the property to validate.</param>
        /// <returns>An array of <see cref="ActivityBindingProxy"/> objects that are <paramref name="property"/>'s bindings.</returns>
        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            // The source binding is always added first, even when it is null. Targets are added
            // only when the link is not set to all entries. Any other property, or a missing
            // DeleteLinkInfo, yields null.
            if (property == LinkPropertyName && options != null &&  options.DeleteLinkInfo != null)
            {
                List<ActivityBindingProxy> proxies = new List<ActivityBindingProxy>();
                proxies.Add(options.DeleteLinkInfo.Source);
                if (!options.DeleteLinkInfo.AllEntries && options.DeleteLinkInfo.Targets != null)
                {
                    proxies.AddRange(options.DeleteLinkInfo.Targets);
                }
                return proxies.ToArray();
            }
            return null;
        }
        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == LinkPropertyName)
            {
                // A Link binding is accepted when it points to a single entry, an entry collection
                // or an entry listing.
                return new Type[] { typeof(EntryInformation82), typeof(EntryInformationCollection), typeof(EntryListing) };
            }
            return null;
        }

        #endregion
        #endregion
        #region XML
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            // Options are read after the base properties, matching the order in WriteProperties.
            // No version or service provider is passed on.
            base.ReadProperties(reader);
            options.ReadXml(reader, null, null);
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

        #endregion
        #region Validation
        /// <summary>
        /// Link checks report numbered problems: 1 for an empty relationship, 2 for no targets, 3
        /// as a warning for more than eight targets, 4 for a target overlapping the source, and 5
        /// for a profile mismatch. For example, nine targets give warning 3 with argument 8.
        /// </summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == LinkPropertyName)
            {
                DeleteLinkInformation link = this.options.DeleteLinkInfo;
                if (String.IsNullOrEmpty(link.Relationship))
                {
                    collection.AddError(ActivityWarnings.Validation_CreateLinkRelationshipIsNull, 1);
                }
                IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Entry);
                collection.AddErrors(errors);
                // When the link covers all entries, the target, overlap and profile checks are all
                // skipped, and only the relationship and binding checks apply.
                if (!options.DeleteLinkInfo.AllEntries)
                {
                    if (link.Targets == null || link.Targets.Count == 0)
                    {
                        collection.AddError(Obnevio.Workflow.ActivityWarnings.Validation_CreateLinkTargetIsEmpty, 2);
                    }
                    else if (link.Targets.Count > 8)
                    {
                        collection.AddWarning(ActivityWarnings.TooManyEntries, 3, 8);
                    }
                    // A target overlaps the source when both are null, since both then mean the
                    // root activity, or when both bind the same property of the same activity. The
                    // first match ends the scan.
                    bool hasOverlaps = false;
                    if (link.Targets != null && link.Targets.Count > 0)
                    {
                        ActivityBindingProxy sourceProxy = link.Source;
                        foreach (ActivityBindingProxy targetProxy in link.Targets)
                        {
                            if (sourceProxy == null && targetProxy == null)
                            {
                                hasOverlaps = true;
                                break;
                            }
                            else if (sourceProxy != null && targetProxy != null
                                && sourceProxy.BoundActivityProxy == targetProxy.BoundActivityProxy
                                && sourceProxy.BoundProperty == targetProxy.BoundProperty)
                            {
                                hasOverlaps = true;
                                break;
                            }
                        }
                    }
                    // Only a single error is added, however many targets overlap.
                    if(hasOverlaps) 
                    {
                        collection.AddError(ActivityWarnings.Validation_CreateLink_EntriesOverlap, 4);
                    }
                    string[] profileIDErrors;
                    if (!ValidateProfileID(out profileIDErrors))
                    {
                        foreach (string profileIDError in profileIDErrors)
                        {
                            collection.AddError(profileIDError, ProfileIdErrorNumber);
                        }
                    }
                }
            }
            // The profile checks compare against ProfileId, so a change to ProfileId re-runs Link
            // validation.
            if (propertyName == "ProfileId")
            {
                RefreshPropertyValidationErrors(LinkPropertyName);
            }
        }

        /// <summary>
        /// When overridden in a derived class, performs additional actions when an activity that is part of the
        /// same workflow has its display name changed.
        /// </summary>
        /// <param name="activity">The activity whose display name was changed.</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);
            // Only a rename of an activity this link is bound to, or of the root when a binding is
            // null, refreshes Link and the description summary.
            if (IsBoundTo(activity))
            {
                NotifyPropertyRefresh(LinkPropertyName, true, false, false);
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// When overridden in a derived class, performs additional actions when
        /// the property of an <see cref="IActivityProxyEx"/> that is part of the same workflow as
        /// this activity proxy is changed.
        /// </summary>
        /// <param name="activity">The activity whose property changed.</param>
        /// <param name="e">Contains information about the property changed event.</param>
        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);
            // The formatted string is just "BindingChanged: ", so this is a prefix test. For
            // example, a property name of "BindingChanged: Targets" matches.
            if (e.PropertyName == "ProfileId" || e.PropertyName.StartsWith(string.Format("{0}{1}", "BindingChanged: ", string.Empty)))
            {
                bool isBound = IsBoundTo(activity);
                if (isBound)
                {
                    // Link is re-validated only when the changed activity is one the link is bound
                    // to.
                    RefreshPropertyValidationErrors(LinkPropertyName);
                }
                // A change to this proxy's own ProfileId triggers a full refresh of Link, because
                // the Link editor depends on a valid ProfileId.
                if (activity == this && e.PropertyName == "ProfileId")
                {
                    NotifyPropertyRefresh(LinkPropertyName, true, true, true);
                }
            }
        }
        /// <summary>
        /// Compares the profile of the source and of each target with this activity's ProfileId.
        /// Null bindings are named as the workflow's starting entry, for example
        /// "(Flow::&lt;starting entry&gt;)". It returns false with every message collected, or true
        /// with errors set to null.
        /// </summary>
        private bool ValidateProfileID(out string[] errors)
        {
            Guid profileID=this.ProfileId;
            ICompositeActivityProxyEx flow = this.RootActivity;
            List<string> profileIDErrors = new List<string>();
            if (GetProfileId(options.DeleteLinkInfo.Source) != profileID)
            {
                ActivityBindingProxy proxy = options.DeleteLinkInfo.Source;
                string proxyName = proxy != null ? proxy.GetSummary() : String.Format("({0}::{1})", flow.DisplayName, Obnevio.Workflow.CommonWorkflowStrings.StartingEntry);
                profileIDErrors.Add(String.Format(ActivityWarnings.Validation_CreateLink_SourceHasDifferentProfileID, proxyName));
            }
            // The cast lets ?? supply an empty array, so a null Targets collection is simply
            // skipped rather than throwing.
            foreach (ActivityBindingProxy proxy in (IEnumerable<ActivityBindingProxy>)options.DeleteLinkInfo.Targets ?? new ActivityBindingProxy[0])
            {
                if (GetProfileId(proxy) != profileID)
                {
                    string proxyName = proxy != null ? proxy.GetSummary() : String.Format("({0}::{1})", flow.DisplayName, Obnevio.Workflow.CommonWorkflowStrings.StartingEntry);
                    profileIDErrors.Add(string.Format(ActivityWarnings.Validation_CreateLink_DifferentProfileID, proxyName, Obnevio.Workflow.CommonWorkflowStrings.ConnectionProfile));
                }
            }
            if (profileIDErrors.Count > 0)
            {
                errors = profileIDErrors.ToArray();
                return false;
            }
            errors = null;
            return true;
        }
        /// <summary>
        /// True when the source or any target is bound to the given activity. A null source or
        /// target counts as bound to the root activity. A non-null source that does not match does
        /// not end the search, so the targets are still checked.
        /// </summary>
        private bool IsBoundTo(IActivityProxyEx activity)
        {
            if (options.DeleteLinkInfo.Source != null && options.DeleteLinkInfo.Source.BoundActivityProxy == activity)
            {
                return true;
            }
            else if (options.DeleteLinkInfo.Source == null && activity == this.RootActivity)
            {
                return true;
            }
            if (options.DeleteLinkInfo.Targets != null)
            foreach (ActivityBindingProxy proxy in options.DeleteLinkInfo.Targets)
            {
                if (proxy != null && proxy.BoundActivityProxy == activity)
                {
                    return true;
                }
                else if (proxy == null && activity == this.RootActivity)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
