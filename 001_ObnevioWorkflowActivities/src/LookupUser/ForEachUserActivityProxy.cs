using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Workflow.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Configuration;
using Obnevio.Serialization;
using Obnevio.UI.EditPanel;
using Obnevio.Workflow;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// Repeats the activities in its child delegate for each user.
    /// </summary>
    [SRDisplayName("ForEachUserActivity_Name")]
    [SRDescription("ForEachUserActivity_Desc")]
    [CommonWorkflowCategory("CategoryRepeating")]
    [SRBitmap("ForEachGroupUser")]
    [HelpTopic("For Each User")]
    [CombinedPropertiesSummary(new string[] { CollectionPropertyName, "SkipUsersWithNoFolder" })]
    public class ForEachUserActivityProxy : ForEachActivityProxyBase, ISupportBindingValidation
    {
        #region Constants

        /// <summary>
        /// The property path used to access the <see cref="CurrentUser"/>
        /// </summary>
        public const string CurrentUserPropertyName = "CurrentUser";
        // This name is the attribute name in saved XML and the key used by GetProperty and
        // SetProperty. Renaming it stops older workflows from loading the setting.
        public const string SkipUsersWithNoFolderPropertyName = "SkipUsersWithNoFolder";

        #endregion

        #region Fields

        // All loop settings live in one options object, so Publish can hand them to the runtime
        // activity as a single attached property.
        private ForEachUserOptions options = new ForEachUserOptions();

        #endregion

        #region Methods

        /// <summary>
        /// Generates a new <see cref="ForEachUserActivityProxy"/>.
        /// </summary>
        public ForEachUserActivityProxy()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Whether to skip over users that don't have a name that will match
        /// a folder in the designated folder for accessing user folders.
        /// </summary>
        [Sortable(30)]
        [SRDisplayName("ForEachUserActivity_SkipUsersWithNoFolder_Name")]
        [SRInstructions("ForEachUserActivity_SkipUsersWithNoFolder_Inst")]
        [EditControl(typeof(EditCheckboxControl), ShowInstructions = false)]
        [SRBooleanSummary("ForEachUserActivity_Summary_OnlyValid", "")]
        public bool SkipUsersWithNoFolder
        {
            get
            {
                return options.SkipUsersWithNoWorkflowFolder;
            }
            set
            {
                // The change event is raised only on an actual change, which avoids needless
                // designer refreshes and undo entries.
                if (options.SkipUsersWithNoWorkflowFolder != value)
                {
                    Boolean oldValue = options.SkipUsersWithNoWorkflowFolder;
                    options.SkipUsersWithNoWorkflowFolder = value;
                    this.OnPropertyChanged(SkipUsersWithNoFolderPropertyName, oldValue, value);
                }
            }
        }



        /// <summary>
        /// The current user that is being looped over in this activity.
        /// </summary>
        [SRDisplayName("ForEachUserActivity_CurrentUser_Name")]
        [Sortable(2)]
        [Browsable(false)]
        [BindingSource(true, VisibleToChildrenOnly = true)]
        [SRPropertyToken("ForEachUserActivity_CurrentUser", VisibleToSelf = false, VisibleToChildren = true, MetaTypes = TokenMetaTypes.LookupTrustee, IsParentToken = true)]
        public LookupTrustee CurrentUser
        {
            get
            {
                // Design-time placeholder. Its attributes expose CurrentUser as a token visible
                // only to child activities; the runtime value comes from the controller.
                return null;
            }
        }

        /// <remarks/>
        [Browsable(false)]
        public override Type ControllerType
        {
            get { return typeof(ForEachUserController); }
        }

        /// <summary>
        /// The users to loop over.
        /// </summary>
        [SRDisplayName("ForEachUserActivity_UserCollection_Name")]
        [Sortable(20)]
        [BindingTarget(true)]
        [EditControl(typeof(BindingEditControl), new object[] { typeof(TrusteeListing) }, false)]
        [SRBindingProperties("Users", "NoUsersSelected", "SelectATrusteeCollection", true, TextFormat="({0})", HelpTopic="Selecting Users for Activities")]
        [SREntryInformationSummary("ForEachUserActivity_Summary", false, true)]
        public override object Collection
        {
            // The user list is supplied only through a binding and validated by
            // ValidateCollectionProperty, so this property keeps no value.
            get { return null; }
            set
            {
                // does nothing, but required
            }
        }

        /// <summary>
        /// Gets the name of the paramater shown in possible vaidation errors.
        /// </summary>
        protected override string CollectionDisplayName
        {
            get { return Resources.ForEachUserActivity_UserCollection_Name; }
        }

        /// <summary>
        /// Gets the property name of the current item.
        /// </summary>
        protected override string CurrentItemPropertyName
        {
            get { return CurrentUserPropertyName; }
        }

        #endregion


        #region IActivityProxy Members

        /// <summary>
        /// Gets the value at the given property name.
        /// </summary>
        /// <param name="propertyName">The property name of the value to get.</param>
        /// <returns>The value at the given property name.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == SkipUsersWithNoFolderPropertyName)
            {
                return this.SkipUsersWithNoFolder;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets the property at the given property name.
        /// </summary>
        /// <param name="propertyName">The property name of the value to set.</param>
        /// <param name="value">The value to set to.</param>
        public override Boolean SetProperty(string propertyName, object value)
        {
            if (propertyName == SkipUsersWithNoFolderPropertyName)
            {
                // Throws InvalidCastException unless the value is a boxed Boolean. The base call
                // still runs for every property name.
                this.SkipUsersWithNoFolder = (Boolean)value;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the propert names of the available settings on this activity.
        /// </summary>
        public override ReadOnlyCollection<String> GetPropertyNames()
        {
            List<String> output = new List<String>(base.GetPropertyNames());
            // Added after the base names so that generic property access and copy operations
            // include this setting.
            output.Add(SkipUsersWithNoFolderPropertyName);
            return output.AsReadOnly();
        }

        #endregion



        #region IWorkflowProxy Members

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // Publishes the proxy's own options instance. Later edits in the designer change that
            // same object.
            publisher.SetDependencyProperty(this, ForEachUserOptions.ForEachUserOptionsProperty, options);
        }

        #endregion


        #region ISupportBindingValidation Members

        string[] ISupportBindingValidation.GetPropertiesWithBindingsToValidate()
        {
            // Only the user collection binding is checked. Its accepted type is TrusteeListing.
            return new string[] { CollectionPropertyName };
        }

        ActivityBindingProxy[] ISupportBindingValidation.GetBindings(String property)
        {
            if (property == CollectionPropertyName)
            {
                ActivityBindingProxy binding = GetBinding(property);
                return new ActivityBindingProxy[] { binding };
            }
            return null;
        }

        Type[] ISupportBindingValidation.GetBindingTypes(String property)
        {
            if (property == CollectionPropertyName)
            {
                return new Type[] { typeof(TrusteeListing) };
            }
            return null;
        }

        /// <summary>
        /// Checks for binding problems with the collection parameter and adds an error to
        /// the collection if there is an issue.
        /// </summary>
        /// <param name="collection">The collection of errors to add to.</param>
        protected override void ValidateCollectionProperty(IValidationErrorCollection collection)
        {
            ActivityBindingProxy collectionBinding = GetBinding(CollectionPropertyName);
            if (collectionBinding == null)
            {
                // A missing binding is reported as an error, which means the loop needs an
                // explicit source of users.
                collection.AddError(ActivityWarnings.Validation_NoUsersHaveBeenSpecified);
            }
            else
            {
                IEnumerable<String> errors = ActivityBindingUtil.ValidateBindings(this, CollectionPropertyName, ActivityBindingUtil.BindingTypeForValidationMessage.Properties);
                collection.AddErrors(errors);
            }
        }
        #endregion

        #region XML Helpers

        /// <summary>
        /// Reads an attribute from an XmlReader that is stored with the 
        /// WFDElement.
        /// </summary>
        /// <param name="reader">The reader to use.</param>
        protected override void ReadCustomXmlAttributes(System.Xml.XmlReader reader)
        {
            base.ReadCustomXmlAttributes(reader);
            // The base attributes are read first, then this one. Writing keeps the same order.
            this.SkipUsersWithNoFolder = XmlUtility.GetAttributeAsBoolean(reader, SkipUsersWithNoFolderPropertyName);
        }

        /// <summary>
        /// Writes any custom attributes that are needed to be written.
        /// </summary>
        /// <param name="writer">The writer to use.</param>
        protected override void WriteCustomXmlAttributes(System.Xml.XmlWriter writer)
        {
            base.WriteCustomXmlAttributes(writer);
            XmlUtility.WriteAttributeString(writer, SkipUsersWithNoFolderPropertyName, SkipUsersWithNoFolder);
        }

        #endregion

        #region Event Handling

        protected override void OnAnyActivityDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<String> e)
        {
            // Rule 1: Update the summary for the Users to loop over property.
            base.OnAnyActivityDisplayNameChanged(activity, e);
            ActivityBindingProxy boundUsers = GetBinding(CollectionPropertyName);
            // The summary shows the display name of the activity that supplies the users. It is
            // refreshed only when that bound activity is renamed.
            if (activity != null && boundUsers != null && activity == boundUsers.BoundActivityProxy)
            {
                NotifyPropertyRefresh(CollectionPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        #endregion
    }
}
