using System;
using System.Workflow.ComponentModel;
using System.Workflow.ComponentModel.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.Common;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using Obnevio.Workflow.UI;
using System.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.Activities.BusinessProcess.UI;
using System.Collections.ObjectModel;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    /// <summary>
    /// Represents a workflow activity that updates the participants of a business process step.
    /// </summary>
    [ProxyFor(typeof(UpdateParticipantsActivity))]
    [SRDisplayNameAttribute("UpdateParticipantsActivity_Name")]
    [SRDescriptionAttribute("UpdateParticipantsActivity_Desc")]
    [CommonWorkflowCategoryAttribute("CategoryBusinessProcess")]
    [SRBitmapAttribute("UpdateParticipantsActivity")]
    [DesignerVisibleAttribute(true)]
    [DefaultProperty(UpdatesToParticipantsPropertyName)]
    [HelpTopicAttribute("Update Participant")]
    [CombinedPropertiesSummaryAttribute(StepParticipantsTargetPropertyName, UpdatesToParticipantsPropertyName)]
    [Designer(typeof(UpdateParticipantsActivityValidator), typeof(LFValidatorBase))]
    public class UpdateParticipantsActivityProxy : UpdateStepActivityProxyBase, ITokenRenamedTarget, ISupportBindingValidation, Obnevio.Workflow.ComponentModel.AttachedProperties.IReassignAttachedProperties<WorkflowProcessRole>,
        IAdditionalAttachedProperty<WorkflowProcessRole>
    {
        private const string OptionsPropertyName = "Options";
        public const string StepParticipantsTargetPropertyName = "StepParticipantsTarget";
        private const string UpdatesToParticipantsPropertyName = "UpdatesToParticipants";

        private UpdateParticipantsProxyOptions options = new UpdateParticipantsProxyOptions();

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateParticipantsActivityProxy"/> class.
        /// </summary>
        public UpdateParticipantsActivityProxy()
        {
            // Both subscriptions are needed for the two OnAnyActivity handlers below to run;
            // without them the participant list and its summary would not follow renames or
            // participant changes on other activities.
            SubscribeToAnyActivityDisplayNameChanged = true;
            SubscribeToAnyActivityPropertyChanged = true;
        }

        /// <summary>
        /// The options for the activity.
        /// </summary>
        [Browsable(false)]
        public UpdateParticipantsProxyOptions Options
        {
            get { return this.options; }
            set
            {
                // Compares references, so assigning the same instance raises no change
                // notification, while an equal but distinct instance still does.
                if (this.options != value)
                {
                    UpdateParticipantsProxyOptions oldOptions = this.options;
                    this.options = value;
                    OnPropertyChanged(OptionsPropertyName, oldOptions, value);
                }
            }
        }

        /// <summary>
        /// Gets an expression for the business process step that the user wants to modify
        /// </summary>
        [SRDisplayNameAttribute("UpdateStepInstructionsActivity_Step")]
        [BindingTargetAttribute(true)]
        [EditControlAttribute(typeof(BindingEditControl), new object[] { typeof(BusinessProcessStepReference) }, false)]
        [Sortable(20)]
        public override object StepReference
        {
            get
            {
                // Always returns null; the property exists so its attributes drive the designer's
                // binding editor, and the step is read from the binding through
                // GetBinding(StepReferencePropertyName).
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the business process step whose participants are updated
        /// </summary>
        [Browsable(false)]
        [SRFormatSummary("UpdateParticipants_StepParticipants_Summary")]
        public string StepParticipantsTarget
        {
            // Read-only view of the target step name, used by the combined summary; it is never
            // stored in the options.
            get { return this.TargetStep; }
        }

        /// <summary>
        /// A collection of <see cref="BusinessProcessParticipantProxy">user options</see> for business process user roles that get updated by this activity
        /// </summary>
        [SRDisplayName("UpdateParticipantsActivity_UpdatesToParticipants")]
        [EditControl(typeof(UpdateParticipantsEditControl), false)]
        [Sortable(15)]
        [ListSummaryAttribute(UseBullets = true)]
        public BusinessProcessParticipantProxyCollection UpdatesToParticipants
        {
            get
            {
                return this.options.UpdatesToParticipants;
            }
            set
            {
                // Reference comparison, as for Options; the collection lives inside the current
                // options object, so replacing Options also replaces this value.
                if (this.options.UpdatesToParticipants != value)
                {
                    BusinessProcessParticipantProxyCollection oldValue = this.options.UpdatesToParticipants;
                    this.options.UpdatesToParticipants = value;
                    OnPropertyChanged(UpdatesToParticipantsPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Properties that are bundled with the options property
        /// </summary>
        protected override IEnumerable<string> OptionsPropertyNames
        {
            get
            {
                // Lists only StepParticipantsTarget; UpdatesToParticipants is not named here even
                // though its value is stored in the options.
                return new List<string>() { StepParticipantsTargetPropertyName };
            }
        }

        /// <summary>
        /// Gets the value for the identified property formatted according to the proxy's schema.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <returns>The value for the property formatted according to the proxy's schema.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }
            else if (propertyName == StepParticipantsTargetPropertyName)
            {
                return StepParticipantsTarget;
            }
            else if (propertyName == UpdatesToParticipantsPropertyName)
            {
                return UpdatesToParticipants;
            }

            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the identified property to the specified value and determines if the value is formatted according to the proxy's schema.
        /// </summary>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="value">The value for the property formatted according to the proxy's schema.</param>
        /// <returns>A Boolean indicating if the value is formatted according to the proxy's schema.</returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // The cast throws InvalidCastException for a value of another type, and a null
                // value is stored as is.
                Options = (UpdateParticipantsProxyOptions)value;
                return true;
            }
            else if (propertyName == UpdatesToParticipantsPropertyName)
            {
                UpdatesToParticipants = (BusinessProcessParticipantProxyCollection)value;
                return true;
            }

            // Note that StepParticipantsTarget is not handled here, so setting it falls through to
            // the base class.
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets a read-only collection containing the names of all of the properties in the proxy.
        /// </summary>
        /// <returns>A read-only collection containing the names of all of the properties in the proxy.</returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Add the properties from the base class.
            List<string> properties = new List<string>(base.GetPropertyNames());

            // Add StepParticipantsTarget property.
            properties.Add(StepParticipantsTargetPropertyName);

            // Add UpdatesToParticipants property.
            properties.Add(UpdatesToParticipantsPropertyName);

            return properties.AsReadOnly();
        }
        #region ITokenRenamedTarget
        /// <summary>
        /// Called when a Token is renamed.  The IActivityBrowserCoordination instance can perform a name update if desired by casting activity parameter to ISupportsTokenRenamed
        /// and call OnTokenRenamed.
        /// </summary>
        /// <param name="oldName">The old Token name.</param>
        /// <param name="newName">The new name for the Token</param>
        /// <param name="activity">The activity containing the Token to be renamed.</param>
        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx activity, TokenRenamedPart part, object data)
        {
            // A new list is built and swapped in only after the loop, because the collection being
            // enumerated must not be modified during the foreach.
            List<BusinessProcessParticipantProxy> newParticipantsList = new List<BusinessProcessParticipantProxy>();
            bool tokensUpdated = false;
            foreach (BusinessProcessParticipantProxy participant in this.options.UpdatesToParticipants)
            {
                string replacedString;
                if (ActivityTokenUtil.UpdateNameOfTokens(participant.CustomTrusteeName, oldName, newName, part, data, out replacedString))
                {
                    // The new instance is replaced at once by the clone; only the clone's
                    // CustomTrusteeName is changed, so the original participant is left untouched.
                    BusinessProcessParticipantProxy replacedParticipant = new BusinessProcessParticipantProxy();
                    replacedParticipant = participant.Clone();
                    replacedParticipant.CustomTrusteeName = replacedString;
                    newParticipantsList.Add(replacedParticipant);
                    tokensUpdated = true;
                }
                else
                {
                    newParticipantsList.Add(participant);
                }
            }

            // Clearing, refreshing and re-summarizing happen only when a token actually changed,
            // which avoids needless change notifications on every rename.
            if (tokensUpdated == true)
            {
                this.options.UpdatesToParticipants.Clear();
                this.options.UpdatesToParticipants.AddRange(newParticipantsList);
                base.NotifyPropertyRefresh(UpdatesToParticipantsPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }
        #endregion

        #region ActivityBase overrides
        /// <summary>
        /// Reads the properties written by <see cref="System.Workflow.ComponentModel.Activity.WriteProperties">WriteProperties</see>.
        /// </summary>
        /// <param name="reader">An XmlReader that reads input.</param>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Options are read after the base properties, matching the order in WriteProperties;
            // swapping either side alone would break reading saved XML.
            options.ReadXml(reader, null, null);
        }

        /// <summary>
        /// Writes properties to an <see cref="System.Xml.XmlWriter">XmlWriter</see>.
        /// </summary>
        /// <param name="writer">An XmlWriter that writes output.</param>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Must stay after base.WriteProperties so the layout matches ReadProperties.
            options.WriteXml(writer, null);
        }
        #endregion

        #region IWorkflowProxy Members
        /// <summary>
        /// Bind properties of the activity proxy to the runtime activity that is created when the proxy is published to the <see cref="System.Workflow.ComponentModel.WorkflowDefinition">declarative workflow definition</see>.
        /// </summary>
        /// <param name="publisher">See <see cref="IWorkflowProxyPublisher">OnPublishingWorkflow</see>.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            UpdateParticipantsActivityOptions runtimeOptions = new UpdateParticipantsActivityOptions();
            // The index counts only FromActivity participants, so the first looked-up participant
            // gets trustee property 0 even if it is preceded by fixed ones; PublishBinding must
            // number them the same way.
            int index = 0;
            foreach (BusinessProcessParticipantProxy updatesTo in Options.UpdatesToParticipants)
            {
                BusinessProcessParticipant updatesToParticipant = null;

                if (updatesTo.Method == ParticipantLookupMethod.FromActivity)
                {
                    ActivityBindingProxy binding = updatesTo.ParticipantProxy;
                    string propertyId = LookupTrustee.GetTrusteePropertyName(index++);
                    // The binding is published under the generated trustee property id, and that
                    // same id is stored in the runtime participant so the runtime can find the
                    // looked-up value.
                    OnPublishBinding(publisher, propertyId, binding);
                    updatesToParticipant = new BusinessProcessParticipant(updatesTo, propertyId);
                    runtimeOptions.Participants.Add(updatesToParticipant);
                }
                else
                {
                    updatesToParticipant = new BusinessProcessParticipant(updatesTo);
                    runtimeOptions.Participants.Add(updatesToParticipant);
                }
            }

            // Replaces the published Options property with runtime options; the proxy options
            // themselves are never sent to the runtime.
            publisher.AssignToProperty(this, OptionsPropertyName, runtimeOptions);
        }
        #endregion

        #region IAdditionalAttachedProperty<WorkflowProcessRole>
        /// <summary>
        /// Gets the dynamic linked properties (<see name="WorkflowProcessRole" />) that this object has references to.
        /// </summary>
        /// <returns>The linked properties.</returns>
        string[] IAdditionalAttachedProperty<WorkflowProcessRole>.AdditionalAttachedPropertyIds
        {
            get
            {
                // A HashSet removes duplicate role ids when several entries update the same role;
                // a null InternalRoleId would also be added as an entry.
                HashSet<string> propertyIds = new HashSet<string>();

                foreach (BusinessProcessParticipantProxy participant in this.Options.UpdatesToParticipants)
                {
                    propertyIds.Add(participant.InternalRoleId);
                }

                return new List<string>(propertyIds).ToArray();
            }
        }
        #endregion

        #region ISupportBindingValidation Members
        /// <summary>
        /// Get the properties that have the specified binding types as specified in GetBindingTypes(property).
        /// </summary>
        /// <returns>The properties that may have <see cref="ActivityBindingProxy">bindings</see>.</returns>
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            return new string[] { StepReferencePropertyName, UpdatesToParticipantsPropertyName };
        }

        /// <summary>
        /// Get the bindings for the specified property.
        /// </summary>
        /// <param name="property">The property.</param>
        /// <returns>The <see cref="ActivityBindingProxy">bindings</see> for the property.</returns>
        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == StepReferencePropertyName)
            {
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }
            else if (property == UpdatesToParticipantsPropertyName)
            {
                // A property that has no participants returns null, the same as an unknown
                // property name, rather than returning an empty array.
                if (options != null && options.UpdatesToParticipants != null)
                {
                    List<ActivityBindingProxy> bindings = new List<ActivityBindingProxy>();
                    foreach (BusinessProcessParticipantProxy participant in options.UpdatesToParticipants)
                    {
                        // Participants with a fixed value carry no binding and are skipped, so the
                        // array may be shorter than the collection.
                        if (participant.Method == ParticipantLookupMethod.FromActivity && participant.ParticipantProxy != null)
                        {
                            bindings.Add(participant.ParticipantProxy);
                        }
                    }

                    return bindings.ToArray();
                }
            }

            return null;
        }

        /// <summary>
        /// Get the binding types the specified property accepts.
        /// </summary>
        /// <param name="property">The property to get the binding types for.</param>
        /// <returns>The binding types that the property accepts.</returns>
        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == StepReferencePropertyName)
            {
                return new Type[] { typeof(BusinessProcessStepReference) };
            }
            else if (property == UpdatesToParticipantsPropertyName)
            {
                return new Type[] { typeof(LookupTrustee) };
            }

            return null;
        }
        #endregion

        #region IPublishingProperties
        /// <summary>
        /// Gets the <see cref="System.Type"/> for the <see cref="ActivityBindingProxy">binding proxy</see> being assigned to <paramref name="binding"></paramref> for the <paramref name="property"/> <see cref="System.Type"/>.
        /// </summary>
        /// <param name="publisher">See <see cref="IWorkflowProxyPublisher">OnPublishingWorkflow</see>.</param>
        /// <param name="property">The name of the dependency property on the activity.</param>
        /// <param name="binding">The binding that is being assigned to this property.</param>
        /// <returns>Return the type required for the property.</returns>
        protected override Type GetBindingPropertyType(IWorkflowProxyPublisher publisher, string property, ActivityBindingProxy binding)
        {
            if (property == StepReferencePropertyName)
            {
                return typeof(BusinessProcessStepReference);
            }
            else if (property == UpdatesToParticipantsPropertyName || property.StartsWith("Trustee"))
            {
                return typeof(LookupTrustee);
            }
            
            return base.GetBindingPropertyType(publisher, property, binding);
        }

        /// <summary>
        /// Creates <see cref="ActivityBinding">bindings</see> between the property of the activity proxy and the activity that has already been created by <see cref="Publish" />.
        /// </summary>
        /// <param name="publisher">See <see cref="IWorkflowProxyPublisher">OnPublishingWorkflow</see>.</param>
        /// <param name="binding">The <see cref="ActivityBindingProxy">binding</see> to publish.</param>
        /// <param name="bindingType">The expected return type of the binding.</param>
        /// <param name="proxy">The name of the activity proxy that contains the binding.</param>
        /// <param name="property">The name of the dependency property on the activity created during Publish where the changed value from the activity gets assigned. This value may have a lifetime as short as the current scope of the script executing.</param>
        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            if (!String.IsNullOrEmpty(binding.BoundProperty) && binding.BoundProperty.StartsWith("Participant:"))
            {
                // Bound property is a participant role
                string participantRoleName = binding.BoundProperty.Substring("Participant:".Length);
                // This index counts only FromActivity entries, like the counter in Publish. When no
                // role name matches, the loop finishes at the last looked-up index, and no looked-up
                // entries leave it at -1.
                int index = -1;
                foreach (BusinessProcessParticipantProxy participant in options.UpdatesToParticipants)
                {
                    if (participant.Method != ParticipantLookupMethod.FromActivity)
                    {
                        continue;
                    }

                    index++;

                    if (participant.RoleName == participantRoleName)
                    {
                        break;
                    }
                }

                string trusteePropertyName = LookupTrustee.GetTrusteePropertyName(index);
                // The binding targets the bound activity's trustee property chosen by index, not
                // the property named by the binding.
                publisher.AddBinding(proxy, property, typeof(LookupTrustee), binding.BoundActivityProxy.SafeName, trusteePropertyName);
            }
            else
            {
                // Just some normal property
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }
        #endregion

        #region IActivityValidation
        /// <summary>
        /// Validate the specified activity.
        /// </summary>
        /// <param name="collection">The validation collection to use during the validation.</param>
        protected override void Validate(IValidationErrorCollection collection)
        {
            base.Validate(collection);
            ISupportBusinessProcessOptions businessProcessParent = this.RootActivity as ISupportBusinessProcessOptions;

            if (businessProcessParent != null)
            {
                // Reported as an error although the message comes from ActivityWarnings, so a
                // disabled business process blocks this activity.
                if (!businessProcessParent.Options.Enabled)
                {
                    collection.AddError(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                }
            }
        }

        /// <summary>
        /// Validate the specified property on the activity.
        /// </summary>
        /// <param name="collection">The validation collection to use during the validation.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == UpdatesToParticipantsPropertyName)
            {
                ActivityBindingProxy step = GetBinding(StepReferencePropertyName);
                // Role checks run only when the step binds to an entity step; with any other
                // binding, or none, no participant errors are reported, including the binding
                // check.
                if (step != null && step.BoundActivityProxy is EntityStepActivityProxy)
                {
                    EntityStepActivityProxy entityStepProxy = (EntityStepActivityProxy)step.BoundActivityProxy;
                    BusinessProcessParticipantProxyCollection businessProcessParticipants = entityStepProxy.Participants;
                    
                    foreach (BusinessProcessParticipantProxy participant in UpdatesToParticipants)
                    {
                        bool match = false;
                        foreach (BusinessProcessParticipantProxy entityParticipant in businessProcessParticipants)
                        {
                            // Roles are matched by InternalRoleId, not by name, so renaming a role
                            // does not break the match.
                            if (entityParticipant.InternalRoleId == participant.InternalRoleId)
                            {
                                match = true;
                                break;
                            }
                        }
                        if (!match)
                        {
                            // An entry with an empty role id also lands here unless the step has
                            // an empty id, so it can be reported twice, once here and again as "no
                            // role specified".
                            collection.AddError(ActivityWarnings.UpdateParticipants_RoleIsNotDefinedByStep, participant.RoleName, step.BoundActivityProxy.DisplayName);
                        }
                    }

                    if (Options.UpdatesToParticipants.Count > 0)
                    {
                        // Case-insensitive, so role ids that differ only in letter case count as
                        // duplicates.
                        HashSet<string> currentParticipantsToUpdate = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                        foreach (BusinessProcessParticipantProxy participant in Options.UpdatesToParticipants)
                        {
                            // Validation on empty inputs that are shown as an error in the designer
                            if (string.IsNullOrWhiteSpace(participant.InternalRoleId))
                            {
                                collection.AddError(ActivityWarnings.Validation_NoRoleSpecified);
                            }
                            else if (!currentParticipantsToUpdate.Add(participant.InternalRoleId))
                            {
                                collection.AddError(ActivityWarnings.Validation_RoleAlreadySpecified, participant.RoleName);
                            }
                        }
                    } 
                    else
                    {
                        // With no updates, the error tells whether the step itself has no
                        // participants or whether this activity just names none.
                        if (businessProcessParticipants.Count == 0)
                        {
                            collection.AddError(ActivityWarnings.Validation_StepMustSpecifyAtLeastOneParticipant);
                        }
                        else
                        {
                            collection.AddError(ActivityWarnings.Validation_MustUpdateAtLeastOneParticipant);
                        }
                    }

                    IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Unknown);
                    collection.AddErrors(errors);
                }
            }
        }
        #endregion
        #region IReassignAttachedProperties<WorkflowProcessRole>
        /// <summary>
        /// Indicates that a linked property id has changed due to that linked property being dropped and re-added into the current workflow/step.
        /// </summary>
        /// <param name="oldPropertyId">The old property id.</param>
        /// <param name="newPropertyId">The new property id.</param>
        /// <returns>Indicates whether the proxy should call <see cref="IActivityProxy.OnPropertyRefresh" />.</returns>
        bool IReassignAttachedProperties<WorkflowProcessRole>.ReassignProperty(string oldPropertyId, string newPropertyId)
        {
            bool shouldRefresh = false;
            IAttachedPropertyContainer root = this.RootActivity as IAttachedPropertyContainer;
            if (root != null)
            {
                WorkflowProcessRoleCollection linkedProperties = AttachedPropertyUtils.GetProcessRoles(root, false);
                if (linkedProperties != null)
                {
                    // If the new id is not among the process roles, nothing is reassigned and
                    // false is returned.
                    WorkflowProcessRole newIdProperty = linkedProperties.GetProperty(newPropertyId);
                    if (newIdProperty != null)
                    {
                        string newName = newIdProperty.Name;
                        foreach (BusinessProcessParticipantProxy updatesTo in Options.UpdatesToParticipants)
                        {
                            // An ordinal comparison; every entry holding the old id is changed,
                            // duplicates included.
                            if (string.Equals(updatesTo.InternalRoleId, oldPropertyId))
                            {
                                updatesTo.InternalRoleId = newPropertyId;
                                updatesTo.RoleName = newName;
                                shouldRefresh = true;
                            }
                        }
                    }
                }
            }

            return shouldRefresh;
        }
        #endregion

        #region OnAnyActivity______ handlers
        /// <summary>
        /// Called when the DisplayName property of an activity in the workflow is changed.
        /// </summary>
        /// <param name="activity">The activity whose display name changed</param>
        /// <param name="e">The change event args</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);

            foreach (BusinessProcessParticipantProxy participant in UpdatesToParticipants)
            {
                // A FromActivity entry with no binding chosen yet is skipped, as in GetBindings.
                if (participant.Method == ParticipantLookupMethod.FromActivity && participant.ParticipantProxy != null && object.ReferenceEquals(participant.ParticipantProxy.BoundActivityProxy, activity))
                {
                    NotifyPropertyRefresh(UpdatesToParticipantsPropertyName, true, false, false);
                    this.Description.RefreshSummary();
                    // A single refresh covers all entries, so the loop stops at the first match.
                    break;
                }
            }
        }

        /// <summary>
        /// Called when a property is changed on an activity in the workflow.
        /// </summary>
        /// <param name="activity">The activity whose property changed</param>
        /// <param name="e">The change event args</param>
        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);
            ActivityBindingProxy stepBinding = GetBinding(StepReferencePropertyName);
            // Reacts only to the Participants property of the activity the step is bound to,
            // because only those roles can make UpdatesToParticipants invalid.
            if (stepBinding != null && object.ReferenceEquals(stepBinding.BoundActivityProxy, activity) && e.PropertyName == "Participants")
            {
                //Target step has changed, so the User properties might refer to unknown roles.
                RefreshPropertyValidationErrors(UpdatesToParticipantsPropertyName);
                // Validation errors are recomputed before the refresh, so the refreshed view shows
                // the current errors.
                NotifyPropertyRefresh(UpdatesToParticipantsPropertyName, false, true, false);
            }
        }
        #endregion

    }
}
