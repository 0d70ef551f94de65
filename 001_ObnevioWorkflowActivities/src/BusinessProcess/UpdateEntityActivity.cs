/*
 * Defines a workflow activity that updates a business process entity, together with its
 * design-time proxy. The proxy holds UpdateEntityProxyOptions, reads and writes them as XML,
 * rewrites token names inside the status and process name, and validates them. Publish turns them
 * into an UpdateEntityActivityOptions on the runtime activity. At run time GetTaskOptions resolves
 * tokens and builds the UpdateEntityTaskOptions for the task, returning null when business process
 * support is off. ProcessResults then stores the returned entity reference and sets the TimeStamp
 * token that GetManagedTokens declares.
 */
using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.BusinessProcess.Runtime;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.BusinessProcess;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Workflow.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.Activities.BusinessProcess
{
    public class UpdateEntityActivity : ProfileTaskObnevioActivityBase
    {
        static UpdateEntityActivity()
        {
            // Registers the Entity dependency property, which holds the entity reference and is
            // overwritten with the task's result in ProcessResults.
            EntityProperty = DependencyProperty.Register("Entity", typeof(BusinessProcessEntityReference), typeof(UpdateEntityActivity));
        }

        public UpdateEntityActivityOptions Options
        {
            get
            {
                return (UpdateEntityActivityOptions)GetValue(OptionsProperty);
            }
            set
            {
                SetValue(OptionsProperty, value);
            }
        }

        public BusinessProcessEntityReference Entity
        {
            get { return (BusinessProcessEntityReference)GetValue(EntityProperty); }
            set { SetValue(EntityProperty, value); }
        }

        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            // The root activity supplies the workflow id, the fallback entity reference and the
            // business process options read below.
            Activity root = ActivityUtils.GetRootActivity(context.Activity);

            UpdateEntityActivityOptions proxyOptions = this.Options;
            UpdateEntityTaskOptions options = new UpdateEntityTaskOptions();
            options.ActivityName = this.QualifiedName;
            options.WorkflowId = ActivityUtils.GetWorkflowId(root);
            
            // OnlySetAssociatedEntries is true whenever an associated-entry target collection is
            // configured, even an empty one.
            options.OnlySetAssociatedEntries = this.Options.AssociatedEntries != null;
            options.WarnOnEmpty = this.Options.WarnOnAssociateEntriesEmpty;
            options.AssociateEntryMethod = this.Options.AssociateEntriesMethod;
            options.Profile = this.GetProfile(context);
	    
            ITokenService tokenService = ActivityUtils.GetTokenService(context);

            if(proxyOptions.SetStatus)
            {
                options.SetStatus = true;
                // The status and process name are token-resolved only when their flag is set;
                // otherwise the task options keep their defaults.
                options.Status = tokenService.ResolveTokens(context.Activity, proxyOptions.Status);
            }

            if(proxyOptions.UpdateProcessName)
            {
                options.UpdateProcessName = true;
                options.ProcessName = tokenService.ResolveTokens(context.Activity, proxyOptions.ProcessName);

                // entity name converts / to - when saved.  do so here to avoid confusion for the user because of differences
                if(options.ProcessName != null)
                {
                    // Example: a resolved name "North/South" becomes "North-South".
                    options.ProcessName = options.ProcessName.Replace("/", "-");
                }
            }

           
            BusinessProcessEntityReference entity = this.Entity;
            if(entity == null)
            {
                // With nothing set on Entity, the reference stored on the root activity is used;
                // if that is null too, EntityId and DatabaseId stay unset.
                entity = (BusinessProcessEntityReference)root.GetValue(BusinessProcessEntityReference.EntityReferenceProperty);
            }
            WorkflowBusinessProcessOptions wfOptions = root.GetValue(WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty) as WorkflowBusinessProcessOptions;

            if (wfOptions == null || !wfOptions.Enabled)
            {
                // updating the business process requires business process support. if not enabled output warning
                TrackWarning(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                // The warning is tracked and null is returned instead of task options.
                return null;
            }
            
            if (wfOptions != null)
            {
                options.Flags = wfOptions.Flags;
            }

            if (entity != null)
            {
                options.EntityId = entity.EntityId;
                options.DatabaseId = entity.DatabaseId;
            }

            options.CloseEntity = proxyOptions.CloseProcess;

            if (this.Options.AssociatedEntries != null)
            {
                if (options.AssociatedEntries == null)
                {
                    // The collection is created on demand so ProcessTargets can fill it along with
                    // AssociatedEntryFiles.
                    options.AssociatedEntries = new EntryInformationCollection();
                }
                MultipleEntryTargetUtils.ProcessTargets(proxyOptions.AssociatedEntries, context, options.AssociatedEntries, options.AssociatedEntryFiles, options.Profile);
            }

            // Trimming comes after token resolution, so the limits apply to the final text: at
            // most 255 characters for the name and 64 for the status.
            options.ProcessName = CommonWorkflowSR.TrimStringToLength(options.ProcessName, 255);
            options.Status = CommonWorkflowSR.TrimStringToLength(options.Status, 64);

            if (proxyOptions.SetStatus)
            {
                // The status token is set from the trimmed value, so later activities see the
                // status as it will be stored.
                tokenService.SetTokenValue(CommonWorkflowTokens.ResourceManager,"CurrentStatusToken", options.Status);
            }
            
            return options;
        }

        protected override void ProcessResults(System.Workflow.ComponentModel.ActivityExecutionContext executionContext, TaskResults results)
        {
            base.ProcessResults(executionContext, results);

            // Only a successful task with results updates Entity and the TimeStamp token;
            // otherwise only the base processing runs.
            if(results.SuccessWithResults)
            {
                UpdateEntityTaskResult result = results.GetFirstResult<UpdateEntityTaskResult>();
                this.Entity = result.Reference;

                ITokenService tokenService = ActivityUtils.GetTokenService(executionContext);
                if(tokenService != null)
                {
                    // Sets the TimeStamp token that the proxy's GetManagedTokens declares.
                    tokenService.SetTokenValue(Workflow.Resources.ResourceManager, executionContext.Activity, "TimeStamp", result.TimeStamp);
                }
            }
        }

        public static DependencyProperty EntityProperty;
    }

    [ProxyFor(typeof(UpdateEntityActivity))]
    [SRDisplayName("UpdateEntityActivity_Name")]
    [SRDescription("UpdateEntityActivity_Desc")]
    [CommonWorkflowCategory("CategoryBusinessProcess")]
    [SRBitmap("UpdateEntityActivity")]
    [DesignerVisible(true)]
    [DefaultProperty("Options")]
    [HelpTopic("Update Business Process")]
    [CombinedPropertiesSummary("Options")]
    [Designer(typeof(UpdateEntityActivityValidator), typeof(LFValidatorBase))]
    public class UpdateEntityActivityProxy : ActivityProxyEx, ITokenRenamedTarget, IManageTokens
    {
        internal const string EntityPropertyName = "Entity";
        internal const string OptionsPropertyName = "Options";

        /// <summary>
        /// Design-time settings; they start as a new instance and are replaced through the Options
        /// setter or filled from XML by ReadProperties.
        /// </summary>
        UpdateEntityProxyOptions options = new UpdateEntityProxyOptions();

        public UpdateEntityActivityProxy()
        {
            // Needed so OnAnyActivityPropertyChanged is called for property changes on other
            // activities, including the root.
            this.SubscribeToAnyActivityPropertyChanged = true;
        }

        [SRDisplayName("UpdateEntityActivity_Options_Name")]
        [Sortable(10)]
        [EditControl(typeof(UI.UpdateBusinessProcessEditControl2))]
        [UpdateEntityOptionsSummary]
        public UpdateEntityProxyOptions Options
        {
            get { return this.options; }
            set
            {
                // Compares references, so assigning the same instance raises no change, while a
                // different instance always does.
                if (this.options != value)
                {
                    UpdateEntityProxyOptions originalValue = this.options;
                    this.options = value;
                    OnPropertyChanged(OptionsPropertyName, originalValue, value);
                }
            }
        }

        [SRPropertyToken("BusinessProcessEntityReferenceToken", IsParentToken = true, UseParentTokenName = false)]
        [BindingTarget(true)]
        [SRDisplayName("BusinessProcessEntityReferenceToken")]
        [Sortable(20)]
        [Browsable(false)]
        public BusinessProcessEntityReference Entity
        {
            // The getter returns null; the property carries the token and binding-target
            // attributes.
            get { return null; }
        }

        public override object GetProperty(string propertyName)
        {
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }
            return base.GetProperty(propertyName);
        }

        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == OptionsPropertyName)
            {
                // The cast expects an UpdateEntityProxyOptions or null; the setter then raises the
                // change.
                this.Options = (UpdateEntityProxyOptions)value;
                return true;
            }
            return base.SetProperty(propertyName, value);
        }

        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> properties = new List<string>(base.GetPropertyNames());

            // Adds Options to the base names so it is listed with the other properties that
            // GetProperty and SetProperty handle.
            properties.Add(OptionsPropertyName);

            return properties.AsReadOnly();
        }

        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // The status and the process name can both hold tokens; the refresh runs once if
            // either changed.
            bool refresh = false;
            string value;

            if (ActivityTokenUtil.UpdateNameOfTokens(options.Status, oldName, newName, part, data, out value))
            {
                options.Status = value;
                refresh = true;
            }

            if (ActivityTokenUtil.UpdateNameOfTokens(options.ProcessName, oldName, newName, part, data, out value))
            {
                options.ProcessName = value;
                refresh = true;
            }

            if (refresh)
            {
                // Refreshes the Options display and the summary so the renamed tokens show without
                // editing the options again.
                NotifyPropertyRefresh(OptionsPropertyName, false, true, true);
                this.Description.RefreshSummary();
            }
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);

            // these are deprecated
            if (reader.IsStartElement("ProfileId"))
            {
                // XML may carry a ProfileId element before the options; it is read only to move
                // past it, and its value is discarded.
                XmlUtility.ReadElementContentAsGuid(reader, Guid.Empty);
            }

            // Must follow base.ReadProperties and the optional ProfileId, matching the order
            // WriteProperties uses, which writes no ProfileId.
            options.ReadXml(reader);
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);

            options.WriteXml(writer);
        }

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            
            // The published options are a new object built from the design-time ones plus the
            // display name, assigned to the runtime activity's Options.
            UpdateEntityActivityOptions proxyOptions = new UpdateEntityActivityOptions(this.options);
            proxyOptions.ActivityDisplayName = this.DisplayName;

            publisher.AssignToProperty(this, OptionsPropertyName, proxyOptions);
        }

        public IEnumerable<Token> GetManagedTokens(CultureInfo cultureInfo)
        {
            List<Token> list = new List<Token>();
            // One token, TimeStamp of type DateTime, named with the resource text for the given
            // culture; ProcessResults sets its value at run time.
            list.Add(new Workflow.ComponentModel.Token(SafeName, Obnevio.Workflow.Resources.ResourceManager.GetString("TimeStamp", cultureInfo), typeof(DateTime), null));
            return list;
        }

        protected override void Validate(IValidationErrorCollection collection)
        {
            base.Validate(collection);

            ISupportBusinessProcessOptions Activity = this.RootActivity as ISupportBusinessProcessOptions;
            if (Activity != null)
            {
                if (!Activity.Options.Enabled)
                {
                    // Design-time counterpart of the check in GetTaskOptions, reported here as an
                    // error rather than a runtime warning.
                    collection.AddError(ActivityWarnings.BusinessProcessActivity_Warning_NotEnabled);
                }
            }
        }

        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);

            if (propertyName == OptionsPropertyName)
            {
                // With neither the status nor the process name selected, the activity would change
                // nothing.
                if (!options.SetStatus && !options.UpdateProcessName)
                {
                    collection.AddWarning(ActivityWarnings.BusinessProcessActivity_Warning_NothingBeingUpdated);
                }

                if (options.UpdateProcessName && String.IsNullOrEmpty(options.ProcessName))
                {
                    collection.AddWarning(ActivityWarnings.UpdateEntityActivity_InstanceNameIsBlank);
                }
            }
        }

        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnAnyActivityPropertyChanged(activity, e);

            if (activity == this.RootActivity && activity is ISupportBusinessProcessOptions)
            {
                ISupportBusinessProcessOptions sbpo = (ISupportBusinessProcessOptions)activity;
                // if the activity that changed is the root activity, we want to refresh the options of THIS activity
                //  AS IF they had just been set through the UI. This causes this.Options.OptionsChanged to be fired,
                //  which updates validity messages and performs any other UI updates.
                //
                // we can't just revalidate because property validations are not cached and get unset every turn
                if (sbpo.OptionsPropertyName == e.PropertyName)
                {
                    RefreshOtherValidationErrors();
                }
            }
        }
    }
}
