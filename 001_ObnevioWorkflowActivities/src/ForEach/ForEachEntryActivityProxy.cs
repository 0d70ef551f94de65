using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using Obnevio.Serialization;
using Obnevio.ComponentModel;
using Obnevio.Connection;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow.Activities.ForEach.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;

using SR = Obnevio.Workflow.Resources;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Design;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// A proxy class to represent a ForEachEntryActivity on the client side
    /// </summary>
    [Browsable(true)]
    [SRDisplayName("ForEachEntryActivity_Name")]
    [SRDescription("ForEachEntryActivity_Desc")]
    [CommonWorkflowCategory("CategoryRepeating")]
    [SRBitmap("ForEachEntryIcon")]
    [Obnevio.ComponentModel.HelpTopic("For Each Entry")]
    [CombinedPropertiesSummary(new[] { "Collection", "TrackEntries" })]
    public class ForEachEntryActivityProxy : ForEachActivityProxyBase, ISupportBindingValidation, IWorkflowProfile, IConnectionProfile, IConnectionProfileId,
        IAttachedPropertyActivity<WorkflowConnectionProfile>, IDynamicTokenProvider, IProxyEntryIterator
    {
        /// <summary>
        /// The name of the CurrentEntry property, as it exists globally.
        /// </summary>
        public const string CurrentEntryPropertyName = "CurrentEntry";
        /// <summary>
        /// The name of the TrackEntries property, as it exists globally.
        /// </summary>
        public const string TrackEntriesPropertyName = "TrackEntries";

        /// <summary>
        /// The options associated with the ForEachEntryActivity
        /// </summary>
        ForEachEntryOptions options = new ForEachEntryOptions();

        /// <summary>
        /// Creates a ForEachEntryActivityProxy object.
        /// </summary>
        public ForEachEntryActivityProxy()
        {
            // Lets this activity see property changes on every other activity, which
            // OnAnyActivityPropertyChanged needs to pick up ProfileId changes on the activity
            // bound to Collection.
            SubscribeToAnyActivityPropertyChanged = true;
        }

        // Always false, so standard entry tokens are not added for this iterator; only the tokens
        // from GetTokens are offered.
        [Browsable(false)]
        bool IProxyEntryIterator.IncludeStandardEntryTokens { get { return false; } }

        // Returns null at design time; the token value comes from the bound entry when bindings
        // are resolved at runtime.
        [SRDisplayName("ForEachEntryActivity_CurrentEntry_Name")]
        [Sortable(2)]
        [Browsable(false)]
        [BindingSource(true, VisibleToChildrenOnly = true)]
        [SRPropertyToken("ForEachEntry_CurrentEntry", IsParentToken = true, VisibleToChildren = true)]
        public Obnevio.Workflow.ComponentModel.EntryInformation82 CurrentEntry
        {
            // This token will be generated using reflection when the bindings are resolved
            get { return null; }
        }

        /// <summary>
        /// Gets or sets whether or not the iterator should track the entries that it processes.
        /// </summary>
        [SRDisplayName("ForEachEntryActivity_TrackEntries_Name")]
        [SRInstructions("ForEachEntryActivity_TrackEntries_Inst")]
        [Sortable(3)]
        [Browsable(true)]
        [EditControl(typeof(EditCheckboxControl), ShowInstructions = false)]
        [SRBooleanSummary("ForEachEntry_Summary_TrackEntries", "")]
        public Boolean TrackEntries
        {
            get { return options.TrackEntries; }
            // Raises PropertyChanged only on a real change, so setting the same value again fires
            // nothing.
            set
            {
                // Fire the property changed event if the value was really changed.
                if (options.TrackEntries != value)
                {
                    bool oldValue = options.TrackEntries;
                    options.TrackEntries = value;
                    OnPropertyChanged(TrackEntriesPropertyName, oldValue, value);
                }
            }
        }

        /// <summary>
        /// Gets the type of controller that runs this for each entry activity.
        /// </summary>
        [Browsable(false)]
        public override Type ControllerType
        {
            get { return typeof(Controllers.ForEachEntryController); }
        }

        /// <summary>
        /// The list of entries that this activity will iterate.
        /// </summary>
        [SRDisplayName("ForEachEntryActivity_EntryCollection_Name")]
        [Sortable(2)]
        [BindingTarget(true)]
        [EditControl(typeof(ForEachEntryEditControl), new object[] { typeof(EntryInformationCollection), typeof(Obnevio.Workflow.ComponentModel.EntryListing) }, false)]
        [SREntryInformationSummary("ForEachEntryActivity_Summary", false, true)]
        public override object Collection
        {
            // Collection is never stored here; the entries come only through the binding on
            // CollectionPropertyName, so reads are always null and writes are ignored.
            get { return null; }
            set { }
        }

        /// <summary>
        /// Gets the value of the specified property
        /// </summary>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == TrackEntriesPropertyName)
                return TrackEntries;
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the value of the specified property
        /// </summary>
        public override bool SetProperty(string propertyName, object value)
        {
            // TrackEntries is set here and the base still gets the call, so the base SetProperty
            // result is what is returned; a non-bool value throws on the cast.
            if (propertyName == TrackEntriesPropertyName)
                TrackEntries = (bool)value;
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the property names for the ForEachEntryActivity
        /// </summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            List<string> ret = new List<string>(base.GetPropertyNames());
            ret.Add(TrackEntriesPropertyName);
            return ret.AsReadOnly();
        }

        /// <summary>
        /// Publishes the entry options along with the base properties.
        /// </summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The options object goes to the runtime as a dependency property after the base
            // properties are published.
            publisher.SetDependencyProperty(this, ForEachEntryOptions.ForEachEntryOptionsProperty, options);
        }

        // The connection profile is borrowed from whichever activity the Collection binding points
        // at; null when unbound or when that activity is not an IWorkflowProfile.
        ConnectionProfile IConnectionProfile.ConnectionProfile
        {
            get
            {
                IWorkflowProfile profileActivity = GetProfileActivity();
                if (profileActivity != null)
                    return profileActivity.ConnectionProfile;
                return null;
            }
        }

        // Guid.Empty means no profile activity could be found through the Collection binding.
        Guid IConnectionProfileId.ProfileId
        {
            get
            {
                // Gets the ProfileId that is used by the Collection property's Activity
                IWorkflowProfile profileActivity = GetProfileActivity();
                if (profileActivity != null)
                    return profileActivity.ProfileId;
                return Guid.Empty;
            }
            // Read-only in effect: the id always follows the bound activity, so an assigned value
            // is discarded.
            set
            {
                // There is nothing to do when setting the profile id
            }
        }

        // The attached-property id is the bound activity's ProfileId in string form, or null when
        // none is found.
        string IAttachedPropertyActivity<Obnevio.Workflow.ComponentModel.AttachedProperties.WorkflowConnectionProfile>.AttachedPropertyId
        {
            get
            {
                IWorkflowProfile profileActivity = GetProfileActivity();
                if (profileActivity != null)
                    return profileActivity.ProfileId.ToString();
                return null;
            }
            set
            {
                // There is nothing to do when setting the property
            }
        }

        #region ISupportBindingValidation

        // collect the bindings that need to be validated
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Collection is the only property whose binding is checked.
            return new string[] { CollectionPropertyName };
        }

        // get the bindings for a given property
        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            if (property == CollectionPropertyName)
            {
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }
            // Null for any property other than Collection.
            return null;
        }

        // get the type of bindings that are allowed for a given binding
        Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            if (property == CollectionPropertyName)
                return new Type[] { typeof(EntryInformationCollection), typeof(Obnevio.Workflow.ComponentModel.EntryListing) };
            return null;
        }

        // An unbound Collection is one error and nothing else is checked; otherwise every binding
        // error from ActivityBindingUtil is added.
        protected override void ValidateCollectionProperty(IValidationErrorCollection collection)
        {
            if (GetBinding(CollectionPropertyName) == null)
            {
                // collection not bounded, sending collection error
                collection.AddError(ActivityWarnings.Validation_NoEntriesHaveBeenSpecified, ValidationErrorLevel.Error);
                return;
            }
            // validate bindings
            IEnumerable<string> bindingErrors = ActivityBindingUtil.ValidateBindings(this, CollectionPropertyName, ActivityBindingUtil.BindingTypeForValidationMessage.EntryIterator);
            collection.AddErrors(bindingErrors);
        }
        #endregion

        protected override string CollectionDisplayName
        {
            get { return Resources.ForEachEntryActivity_EntryCollection_Name; }
        }
        protected override string CurrentItemPropertyName
        {
            get { return CurrentEntryPropertyName; }
        }

        /// <summary>
        /// Writes properties to the xml provided.
        /// </summary>
        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Options are written after the base properties; ReadProperties must read them in the
            // same order.
            options.WriteXml(writer, null);
        }

        /// <summary>
        /// Reads properties from the xml provided. 
        /// </summary>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads in the same order as WriteProperties: base first, then options.
            options.ReadXml(reader, null, null);
        }

        #region Notify Changes

        /// <summary>
        /// Called whenever an ActivityProxy's display name is changed.  
        /// Subscribe to this to reflect changes in an Activity's display name in another Activity.
        /// </summary>
        /// <param name="e">The event data</param>
        /// <param name="activity">The ActivityProxy whose name was changed</param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            base.OnAnyActivityDisplayNameChanged(activity, e);
            ActivityBindingProxy bindingProxy = GetBinding(CollectionPropertyName);
            // The Collection summary shows the bound activity's name, so it is refreshed only when
            // that activity is renamed.
            if (activity != null && bindingProxy != null && activity == bindingProxy.BoundActivityProxy)
            {
                NotifyPropertyRefresh(CollectionPropertyName, true, false, false);
                Description.RefreshSummary();
            }
        }

        /// <summary>
        /// Reacts to changes in ProfileId of the activity bounded to the collection.
        /// </summary>
        /// <param name="e">The event data</param>
        /// <param name="activity">The ActivityProxy whose property changed</param>
        protected override void OnAnyActivityPropertyChanged(IActivityProxyEx activity, Obnevio.Workflow.ComponentModel.PropertyChangedEventArgs e)
        {
            // determines if the activity that raised the event is the activity bounded to the collection
            // if so then raises the property changed event for this activity.
            base.OnAnyActivityPropertyChanged(activity, e);

            // Only ProfileId changes on the activity bound to Collection are passed on, so the
            // connection-profile members above report the new profile.
            if (e.PropertyName == "ProfileId")
            {
                IActivityProxyEx profileActivity = GetProfileActivity() as IActivityProxyEx;
                if (activity == profileActivity)
                {
                    RaisePropertyChangedEvent(e);
                }
            }
        }

        // Returns null when Collection is unbound, the binding has no activity, or that activity
        // is not an IWorkflowProfile.
        IWorkflowProfile GetProfileActivity()
        {
            ActivityBindingProxy bindingProxy = GetBinding(CollectionPropertyName);
            if (bindingProxy != null && bindingProxy.BoundActivityProxy != null)
            {
                return bindingProxy.BoundActivityProxy as IWorkflowProfile;
            }
            return null;
        }
        #endregion


        #region IDynamicTokenProvider Members

        // Builds one CurrentEntry token per data token of the activity bound to Collection.
        // Example: SafeName "ForEach1" with column "Title" and display name "Title" gives property
        // "ForEach1.CurrentEntry[Title]" and display name "CurrentEntry_Title". Empty list when
        // unbound or the bound activity gives no data tokens.
        public List<Token> GetTokens(IActivityProxyEx activity, CultureInfo cultureInfo)
        {
            List<Token> allTokens = new List<Token>();
            ActivityBindingProxy collectionBinding = GetBinding(CollectionPropertyName);
            if (collectionBinding != null)
            {
                ISupportDataTokens supportDataTokens = collectionBinding.BoundActivityProxy as ISupportDataTokens;
                if (supportDataTokens != null)
                {
                    foreach (DataToken dynamicToken in supportDataTokens.GetTokens(this, collectionBinding, cultureInfo))
                    {
                        string propertyName = string.Format("{0}.{1}[{2}]", SafeName, CurrentEntryPropertyName, dynamicToken.ColumnName);
                        string displayName = string.Format("{0}_{1}", CurrentEntryPropertyName, dynamicToken.DisplayName);

                        Token token = new Token(
                            SafeName,
                            displayName,
                            dynamicToken.Type,
                            propertyName);

                        // Data tokens with no meta types get them from their CLR type, so every
                        // token has type flags.
                        if (dynamicToken.MetaTypes == TokenMetaTypes.None)
                        {
                            token.TypeFlags = Token.ConvertToStandardMetaType(dynamicToken.Type);
                        }
                        else
                        {
                            token.TypeFlags = dynamicToken.MetaTypes;
                        }

                        allTokens.Add(token);
                    }
                }

            }
            return allTokens;
        }
        #endregion
    }
}
