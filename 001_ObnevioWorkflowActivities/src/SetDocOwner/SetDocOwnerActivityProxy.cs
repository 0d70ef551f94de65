/*
 * Design-time proxy for the set-owner task activity. It holds a SetDocOwnerProxyOptions value that
 * picks how the new owner is chosen: the initiator, a name string that may contain tokens, a user
 * bound from another activity, or clearing the owner. It exposes that value through the generic
 * property-name API, validates it, writes it to XML and reads it back. On Publish it turns the
 * value into runtime SetDocOwnerOptions on the task activity and publishes the Owner binding. The
 * options' SourceActivity is copied from the proxy's own "Options" binding whenever that binding
 * changes, so the two stay in step for summaries, validation and publishing.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using System.ComponentModel;
using Obnevio.Workflow.Activities.SetDocOwner.UI;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Common;
using System.Collections.ObjectModel;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
    /// <summary>
    /// An activity proxy that serves as a design-time representation
    /// of the <see cref="SetDocOwnerTaskActivity"/>.
    /// </summary>
    [ProxyFor(typeof(SetDocOwnerTaskActivity))]
    [SRDisplayName("SetDocOwnerActivity_Name")]
    [SRDescription("SetDocOwnerActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("SetDocOwnerIcon")]
    [DesignerVisible(true)]    
    [DefaultProperty("Owner")]
    [HelpTopic("Set Entry Owner")]
    [SRManagedToken("NewUserName", typeof(string), true, MetaTypes = TokenMetaTypes.Loose | TokenMetaTypes.ElectronicRecord)]
    [SRManagedToken("OldUserName", typeof(string), true, MetaTypes = TokenMetaTypes.Loose | TokenMetaTypes.ElectronicRecord)]
    [SRFormatSummary("SetDocOwnerActivity_Summary", new string[] { "Options", "EntryInformation" })]
    [LFActivityValidatorAttribute(typeof(SetDocOwnerValidator))]
    public class SetDocOwnerActivityProxy : SingleEntryActivityProxy
        , ITokenRenamedTarget
        , ISupportBindingValidation
    {
        #region Properties

        #region Options
        public const string ProxyOptionsPropertyName = "Options";
        // Starts as a default options object. Serialization, validation and publishing read its
        // flags directly, without a null check.
        private SetDocOwnerProxyOptions proxyOptions = new SetDocOwnerProxyOptions();
        [SortableAttribute(12)]
        [SRDisplayName("SetDocOwnerActivity_NewName_Name")]
        [EditControl(typeof(SetDocOwnerEditControl), false)]
        [BindingTarget(true)]
        public SetDocOwnerProxyOptions Options
        {
            get { return this.proxyOptions; }
            set
            {
                // SetDocOwnerProxyOptions does not overload equality, so this is a reference
                // comparison. Mutating the current instance and assigning it back raises no
                // change, which is why callers assign a clone.
                if (this.proxyOptions != value)
                {
                    // The old value is snapshotted before replacement so listeners get a distinct
                    // old object. MemberwiseClone is shallow, so SourceActivity is shared between
                    // the snapshot and the value it came from.
                    SetDocOwnerProxyOptions dif = this.proxyOptions.Clone();
                    this.proxyOptions = value;
                    // This goes through the override below. Since "Options" lacks the
                    // "BindingChanged: " prefix, that override only forwards it to the base.
                    this.OnPropertyChanged(ProxyOptionsPropertyName, dif, value);
                }
            }
        }
        #endregion // Options

        #region EntryInformation

        [SRDisplayName("SetDocumentOwner_EntryName")]
        [Sortable(80)]
        [BindingTarget(true)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [SingleEntrySummary]
        public override EntryInformation82 EntryInformation
        {
            get { return base.EntryInformation; }
            set { base.EntryInformation = value; }
        }
        #endregion

        #endregion // Properties

        #region Publishing and Unpublishing
        // Generic property access writes the field directly, skipping the Options setter, so no
        // clone is taken and no change is raised. A value that is not SetDocOwnerProxyOptions
        // throws InvalidCastException; null is stored as is.
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == SetDocOwnerActivityProxy.ProxyOptionsPropertyName)
            {
                this.proxyOptions = (SetDocOwnerProxyOptions)value;
                return true;
            }
            else
            {
                return base.SetProperty(propertyName, value);
            }
        }
        public override object GetProperty(string propertyName)
        {
            if (propertyName == SetDocOwnerActivityProxy.ProxyOptionsPropertyName)
            {
                return this.proxyOptions;
            }
            else
            {
                return base.GetProperty(propertyName);
            }
        }
        // Appends "Options" to the base list so generic enumeration reaches the property that
        // SetProperty and GetProperty handle here.
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(ProxyOptionsPropertyName);
            return propertyNames.AsReadOnly();
        }
        #endregion //Publishing and Unpublishing

        #region ISupportBindingValidation Members

        // Options bindings must produce a LookupTrustee, the same type as the runtime Owner
        // property. EntryInformation expects EntryInformation82. Any other property yields null.
        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == ProxyOptionsPropertyName)
            {
                return new Type[] { typeof(LookupTrustee) };
            }
            else if (property == "EntryInformation")
            {
                return new Type[] { typeof(EntryInformation82) };
            }
            return null;
        }

        // For Options, a binding is reported only in by-activity mode (neither ToInitiator nor
        // ByName) with a SourceActivity set; otherwise it falls through to null. For
        // EntryInformation, the current binding is wrapped in a one-element array even if
        // GetBinding returns null.
        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == ProxyOptionsPropertyName)
            {
                if (this.proxyOptions != null && !this.proxyOptions.ToInitiator && !this.proxyOptions.ByName)
                {
                    if (this.proxyOptions.SourceActivity != null)
                    {
                        List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                        bindings.Add(this.proxyOptions.SourceActivity);
                        return bindings.ToArray();
                    }
                }
            }
            else if (property == "EntryInformation")
            {
                List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                bindings.Add(this.GetBinding(property));
                return bindings.ToArray();
            }
            return null;
        }

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // These are the two properties whose bindings are checked, matching the two cases
            // GetBindings handles.
            return new string[] { SetDocOwnerActivityProxy.ProxyOptionsPropertyName, "EntryInformation" };
        }
        #endregion

        #region Overridden methods

        // Types Options bindings as LookupTrustee so they are checked against the Owner property
        // they feed at runtime.
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == ProxyOptionsPropertyName)
            {
                return typeof(LookupTrustee);
            }
            return base.GetBindingPropertyType(publisher, property, binding);
        }

        // The Owner binding is published onto SetDocOwnerTaskActivity under this proxy's SafeName,
        // and only in by-activity mode with a bound proxy. The Options property is swallowed
        // because Publish assigns it as a plain value. Everything else goes to the base.
        protected override void OnPublishBinding(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == SetDocOwnerTaskActivity.OwnerPropertyName)
            {
                if (!this.proxyOptions.ToInitiator && !this.proxyOptions.ByName && binding != null)
                {
                    if (binding.BoundActivityProxy != null)
                    {
                        binding.BoundActivityProxy.PublishBinding(publisher, binding, typeof(SetDocOwnerTaskActivity), this.SafeName, property);
                    }
                }
                return;
            }
            else if (property == SetDocOwnerActivityProxy.ProxyOptionsPropertyName)
            {
                return;
            }
            base.OnPublishBinding(publisher, property, binding);
        }

        // When the proxy's "Options" binding changes, a clone gets that binding as SourceActivity
        // and is assigned through the setter. The clone is a new reference, so the setter fires a
        // plain "Options" change, which does not re-enter this branch.
        protected override void OnPropertyChanged(string property, object oldValue, object newValue)
        {
            base.OnPropertyChanged(property, oldValue, newValue);

            const string BindingChangedPrefix = "BindingChanged: ";
            if (property.StartsWith(BindingChangedPrefix))
            {
                string boundName = property.Substring(BindingChangedPrefix.Length);
                if (boundName == ProxyOptionsPropertyName && this.Options != null)
                {
                    SetDocOwnerProxyOptions optionsInfo = this.Options.Clone();
                    optionsInfo.SourceActivity = GetBinding(ProxyOptionsPropertyName);
                    this.Options = optionsInfo;
                }
            }
        }

        // The base publishes first. Then the Owner binding is published from SourceActivity, then
        // runtime options are built and assigned.
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);

            this.OnPublishBinding(publisher, SetDocOwnerTaskActivity.OwnerPropertyName, this.proxyOptions.SourceActivity);

            // Create an options object for the assignment
            SetDocOwnerOptions options = new SetDocOwnerOptions();
            options.ByName = proxyOptions.ByName;
            options.ClearOwner = proxyOptions.ClearOwner;
            // TrusteeName is filled only in by-name mode. It keeps the raw Name text; tokens are
            // resolved at runtime by the task activity.
            options.ToInitiator = proxyOptions.ToInitiator;
            // If we are publishing a set as a string, then put that into the options
            options.TrusteeName = proxyOptions.ByName ? proxyOptions.Name : null;

            // Assign the options object to the activity property
            ActivityBindingProxy oldOptions = this.GetBinding(ProxyOptionsPropertyName);
            // The Options binding is removed for the direct AssignToProperty call, then the saved
            // binding is put back. Publishing therefore leaves the design-time binding as it was.
            this.SetBinding(ProxyOptionsPropertyName, null, true);
            publisher.AssignToProperty(this, ProxyOptionsPropertyName, options);
            this.SetBinding(ProxyOptionsPropertyName, oldOptions, true);
        }

        // The summary shows the bound activity's name, so a rename of that activity, matched by
        // reference against the proxy's Options binding, refreshes the property and the summary.
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            ActivityBindingProxy binding = this.GetBinding(SetDocOwnerActivityProxy.ProxyOptionsPropertyName);
            if (binding != null && object.ReferenceEquals(binding.BoundActivityProxy, activity))
            {
                this.NotifyPropertyRefresh(SetDocOwnerActivityProxy.ProxyOptionsPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
            base.OnAnyActivityDisplayNameChanged(activity, e);
        }
        #endregion

        #region ITokenRenamedTarget

        /// <summary>
        /// Called when a managed token is renamed. Allows this provider to update values
        /// that are dependant on the name of a managed token. 
        /// </summary>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Only the Name text is rewritten, and it is rewritten whatever mode is selected, as
            // long as Name is non-empty. The clone goes straight into the field, bypassing the
            // setter, and the refresh is raised explicitly.
            bool needsToRefreshSummary = false;

            string replaced;
            if (!String.IsNullOrEmpty(proxyOptions.Name) &&
                ActivityTokenUtil.UpdateNameOfTokens(proxyOptions.Name, oldName, newName, part, data, out replaced))
            {
                SetDocOwnerProxyOptions optionsInfo = this.proxyOptions.Clone();
                optionsInfo.Name = replaced;
                this.proxyOptions = optionsInfo;
                this.NotifyPropertyRefresh(ProxyOptionsPropertyName, false, true, true);

                needsToRefreshSummary = true;
            }

            if (needsToRefreshSummary)
            {
                //Reset the summary string if the newName parameter changed.
                this.Description.RefreshSummary();
            }
        }

        #endregion

        #region Serialization

        // Options are written after the base properties. ReadProperties must keep the same order.
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            this.proxyOptions.WriteXml(writer, null);
        }
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads into the existing options instance with no change notification. If the reader
            // is not on a SetDocOwnerProxyOptions element, nothing is read and the current values
            // stay.
            this.proxyOptions.ReadXml(reader, version: null, provider: null);
        }

        #endregion //Serialization

        #region Validation

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == SetDocOwnerActivityProxy.ProxyOptionsPropertyName)
            {
                // Initiator and clear modes need no user. By-name with blank or whitespace Name
                // reports NameIsBlank. By-activity without a source or a bound proxy reports
                // NoUserSpecified.
                if (!this.proxyOptions.ToInitiator && !this.proxyOptions.ClearOwner)
                {
                    if (this.proxyOptions.ByName && string.IsNullOrWhiteSpace(this.proxyOptions.Name))
                    {
                        collection.AddError(ActivityWarnings.Validation_SetDocOwner_NameIsBlank);
                    }
                    else if (!this.proxyOptions.ByName)
                    {
                        if (this.proxyOptions.SourceActivity == null || this.proxyOptions.SourceActivity.BoundActivityProxy == null)
                        {
                            collection.AddError(ActivityWarnings.Validation_SetDocOwner_NoUserSpecified);
                        }
                    }
                }

                // Binding validation runs whenever neither ByName nor ToInitiator is set. That
                // includes ClearOwner with ByName false, even though the first block is skipped
                // for that case.
                if (!this.Options.ByName && !this.Options.ToInitiator)
                {
                    collection.AddErrors(ActivityBindingUtil.ValidateBindings(this, propertyName,
                        ActivityBindingUtil.BindingTypeForValidationMessage.EntryBinding));
                }
            }
        }
        #endregion // Validation
    }
}
