using Obnevio.ComponentModel;
using Obnevio.Serialization;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;
using Obnevio.Workflow.Activities.SharePoint;
using Obnevio.Workflow.Activities;

namespace Obnevio.Workflow.Activities.SharePoint
{
    /// <summary>
    /// Designer proxy for the delete-list-item step. It holds the designer-only options and a
    /// binding to the list item to delete, and it publishes the DeletedItemToken output token.
    /// </summary>
    [SRCategory("CategorySharePoint")]
    [SRBitmap("DeleteSharePointListItemActivity")]
    [SRDescription("DeleteSharePointListItemActivity_Desc")]
    [SRDisplayName("DeleteSharePointListItemActivity_Name")]
    [SRManagedToken("DeletedItemToken", typeof(String), true, MetaTypes = TokenMetaTypes.Output | TokenMetaTypes.ConditionalRouteCriteria)]
    [DefaultProperty("ListItem")]
    [Designer(typeof(DeleteSharePointListItemActivityValidator), typeof(LFValidatorBase))]
    [CombinedPropertiesSummary("ListItemTarget")]
    [HelpTopic("Delete List Item")]
    [ProxyFor(typeof(DeleteSharePointListItemActivity))]
    [DesignerVisible(true)]
    public class DeleteSharePointListItemActivityProxy : ActivityProxyEx, ISupportBindingValidation
    {

        #region Constructors
        public DeleteSharePointListItemActivityProxy()
        {
            // Needed so that OnAnyActivityDisplayNameChanged runs when another activity is
            // renamed. That keeps the ListItemTarget summary in step with the bound activity's
            // name.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
        }
        #endregion Constructors

        #region Constants

        /// <summary>
        /// The name of the <see cref="DeleteSharePointListItemActivityProxy.Options"/> property.
        /// </summary>
        /// <remarks>
        /// This field is constant.
        /// </remarks>
        public const string OptionsPropertyName = "Options";

        /// <summary>
        /// The name of the <see cref="DeleteSharePointListItemActivityProxy.ListItem"/> property.
        /// </summary>
        /// <remarks>
        /// This field is constant.
        /// </remarks>
        public const string ListItemPropertyName = "ListItem";

        /// <summary>
        /// The name of the <see cref="DeleteSharePointListItemActivityProxy.ListItemTarget"/> property.
        /// </summary>
        /// <remarks>
        /// This field is constant.
        /// </remarks>
        public const string ListItemTargetPropertyName = "ListItemTarget";

        #endregion Constants

        #region Members

        /// <summary>
        /// Never null at construction. The Options setter does not reject null, but WriteProperties
        /// dereferences this field, so assigning null would make saving throw.
        /// </summary>
        private DeleteSharePointListItemOptions options = new DeleteSharePointListItemOptions();

        #endregion Members

        #region Public Properties

        /// <summary>
        /// Gets the list item to be deleted.
        /// </summary>
        [SRBindingProperties("SharePoint_ListItem", "SharePoint_ListItem_NoBinding", "SharePoint_ListItem_Browse", "SharePoint_ListItem_NotSelected", false, HelpTopic = "List Item to Delete")]
        [BindingTarget(true)]
        [SRDisplayName("DeleteSharePointListItem_ListItem_Name")]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(SharePointListItemReference) }, false)]
        [SRPropertyToken(null, UseParentTokenName = false, IsParentToken = true)]
        public SharePointListItemReference ListItem
        {
            // The item is held only as a binding to another activity's output, never as a stored
            // value. GetBinding(ListItemPropertyName) is where the real data lives.
            get
            {
                #region Default Implementation

                // Always null by design. Readers should use the binding, for example through
                // ListItemTarget or GetBinding.
                return null;

                #endregion  //Default Implementation
            }
        }

        /// <summary>
        /// Gets the activity targeted by the <see cref="ListItemPropertyName"/> property.
        /// </summary>
        /// <remarks>
        /// This is intended for inline search and replace actions.
        /// This members participates in design-time serialization and inline search and replace actions.
        /// </remarks>
        [Browsable(false)]
        public string ListItemTarget
        {
            // Returns the bound activity's display name for summaries and search and replace.
            // Returns the empty string when nothing is bound.
            get
            {
                #region Valid Sample

                ActivityBindingProxy binding = this.GetBinding(ListItemPropertyName);
                if (binding != null)
                {
                    // With no proxy resolved for the bound activity, this falls back to the raw
                    // BoundActivity string stored in the binding.
                    if (binding.BoundActivityProxy == null)
                    {
                        return binding.BoundActivity;
                    }
                    else
                    {
                        return binding.BoundActivityProxy.DisplayName;
                    }
                }
                else
                {
                    return String.Empty;
                }

                #endregion  //Valid Sample
            }
        }

        /// <summary>
        /// Gets or sets options that define the behavior of the activity only in the Designer.
        /// </summary>
        [Browsable(false)]
        public DeleteSharePointListItemOptions Options
        {
            #region Default Implementation

            get
            {
                return this.options;
            }
            // The change notification fires only when a different instance is assigned. Mutating
            // the current instance in place raises no event.
            set
            {
                if (!Object.ReferenceEquals(this.options, value))
                {
                    DeleteSharePointListItemOptions oldValue = this.options;
                    this.options = value;

                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }

            #endregion  //Default Implementation
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Gets the value of a property by name.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property; for instance <see cref="DeleteSharePointListItemActivityProxy.OptionsPropertyName"/>.
        /// May not be null.
        /// </param>
        /// <returns>
        /// The value of the property.
        /// </returns>
        public override object GetProperty(string propertyName)
        {
            #region Valid Sample

            // Only the names handled here are served locally. Every other name goes to the base
            // class.
            if (propertyName == OptionsPropertyName)
            {
                return this.Options;
            }

            if (propertyName == ListItemPropertyName)
            {
                return this.ListItem;
            }

            if (propertyName == ListItemTargetPropertyName)
            {
                return this.ListItemTarget;
            }

            return base.GetProperty(propertyName);

            #endregion  //Valid Sample
        }

        /// <summary>
        /// Sets the value of property by name.
        /// </summary>
        /// <param name="propertyName">
        /// The name of the property; for instance <see cref="DeleteSharePointListItemActivityProxy.OptionsPropertyName"/>.
        /// May not be null.
        /// </param>
        /// <param name="value">The value to set the property to.</param>
        /// <returns>
        /// True if the property was set.
        /// False if the property was not recognized.
        /// </returns>
        public override bool SetProperty(string propertyName, object value)
        {
            #region Valid Sample

            // Only Options is settable by name. ListItem and ListItemTarget are read-only, so they
            // fall through to the base class.
            if (propertyName == OptionsPropertyName)
            {
                // A value of the wrong type throws InvalidCastException instead of returning
                // false.
                this.Options = (DeleteSharePointListItemOptions)value;
                return true;
            }

            return base.SetProperty(propertyName, value);

            #endregion  //Valid Sample
        }

        /// <summary>
        /// Gets a list of property names supported by this activity proxy, including design time only properties.
        /// </summary>
        /// <returns>A list of supported property names.</returns>
        /// <returns>
        /// A <see cref="ReadOnlyCollection{T}"/> of strings.
        /// </returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            #region Valid Sample

            // ListItemTarget is not added because it is a derived, non-browsable property, not a
            // stored setting.
            List<string> result = new List<string>(base.GetPropertyNames());

            result.Add(OptionsPropertyName);
            result.Add(ListItemPropertyName);

            return result.AsReadOnly();

            #endregion  //Valid Sample
        }

        #endregion Public Methods

        #region ISupportBindingValidation implementation

        /// <summary>
        /// Only ListItem carries a binding whose type and token must be validated.
        /// </summary>
        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            #region Valid Sample

            List<string> result = new List<string>();
            result.Add(ListItemPropertyName);
            return result.ToArray();

            #endregion  //Valid Sample
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(string property)
        {
            #region Valid Sample

            // The returned array may hold a single null entry when ListItem has no binding. Any
            // other property name yields null.
            if (property == ListItemPropertyName)
            {
                ActivityBindingProxy binding = this.GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }

            return null;

            #endregion  //Valid Sample
        }

        System.Type[] ISupportBindingValidation.GetBindingTypes(string property)
        {
            #region Valid Sample

            if (property == ListItemPropertyName)
            {
                // The bound output must be a SharePointListItemReference, to match the EditControl
                // type on ListItem.
                return new System.Type[] { typeof(SharePointListItemReference) };
            }

            return null;

            #endregion  //Valid Sample
        }

        #endregion ISupportBindingValidation implementation

        #region Protected Methods

        /// <summary>
        /// Publishes the activity's public settings to a publisher such as the workflow script publisher.
        /// </summary>
        /// <param name="publisher">The publisher.</param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            #region Valid Sample

            // Hands the designer options to the runtime activity's Options property under the
            // runtime class's property name.
            base.Publish(publisher);
            publisher.AssignToProperty(this, DeleteSharePointListItemActivity.OptionsPropertyName, this.Options);

            #endregion  //Valid Sample
        }

        /// <summary>
        /// Writes the additional properties that need to be saved to the workflow.
        /// </summary>
        /// <param name="writer">The writer used to write the file.</param>
        protected override void WriteProperties(XmlWriter writer)
        {
            #region Valid Sample

            base.WriteProperties(writer);

            // Options is written after the base properties. ReadProperties must consume them in
            // the same order.
            this.options.WriteXml(writer, null);

            #endregion  //Valid Sample
        }

        /// <summary>
        /// Reads the custom activity data from the workflow file.
        /// </summary>
        /// <param name="reader">The reader used to read the data.</param>
        protected override void ReadProperties(XmlReader reader)
        {
            #region Valid Sample

            base.ReadProperties(reader);

            // This reads through the Options getter into the existing instance instead of
            // replacing it, so no change event fires while loading.
            this.Options.ReadXml(reader, null, null);

            #endregion  //Valid Sample
        }

        /// <summary>
        /// Performs custom validation for the built-in validator, if one exists.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="collection">Collection receiving the validation errors for the property.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {

            #region Valid Sample

            base.ValidateProperty(propertyName, collection);
            if (propertyName == ListItemPropertyName)
            {
                // A missing binding is reported once. The method then returns, skipping token
                // checks that would otherwise report about a missing binding.
                if (null == this.GetBinding(ListItemPropertyName))
                {
                    collection.AddError(Resources.SharePoint_ListItem_NotSelected);
                    return;
                }

                #region TokenValidation
                IEnumerable<string> errors = ActivityBindingUtil.ValidateBindings(this, propertyName, ActivityBindingUtil.BindingTypeForValidationMessage.InputToken);
                collection.AddErrors(errors);
                #endregion

            }

            #endregion  //Valid Sample

        }

        /// <summary>
        /// Called when the display name of an activity in the current workflow document has changed.
        /// </summary>
        /// <param name="activity">
        /// The activity proxy of the parent activity.
        /// </param>
        /// <param name="e">
        /// A <see cref="ChangedEventArgs{String}"/> describing the changed event. If <see cref="ChangedEventArgsBase.IsTrackable"/> is true,
        /// the inline-editing framework tracks this event and updates the summary page to support undo/redo.
        /// </param>
        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            #region Valid Sample

            ActivityBindingProxy binding = this.GetBinding(ListItemPropertyName);
            // Refreshes only when the renamed activity is the one ListItem is bound to, which
            // avoids a summary refresh on every rename in the workflow.
            if (binding != null && binding.BoundActivityProxy == activity)
            {
                this.NotifyPropertyRefresh(ListItemPropertyName);
                this.Description.RefreshSummary();
            }

            base.OnAnyActivityDisplayNameChanged(activity, e);

            #endregion  //Valid Sample
        }

        #endregion Protected Methods
    }
}
