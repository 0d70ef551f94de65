/*
 * Designer-side proxy for AssignRightsTaskActivity that holds an AssignRightsOptions instance and
 * exposes it as the "Options" property next to the inherited entry properties. The name-based
 * GetProperty, SetProperty and GetPropertyNames handle "Options" here and pass every other name to
 * the base class. The options are written after the base properties and read back in the same
 * order. Renamed tokens are rewritten inside the trustee string, and validation reports a missing
 * options object or an empty trustee.
 */
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.UI.Properties;
using Obnevio.Workflow.Activities.AssignRights;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.AssignRights
{
    [ComponentModel.ProxyFor(typeof(AssignRightsTaskActivity))]
    [SRDisplayName("AssignRightsActivity_Name")]
    [SRDescription("AssignRightsActivity_Desc")]
    [CommonWorkflowCategory("CategoryObnevio")]
    [SRBitmap("UserManagement")]
    [Obnevio.ComponentModel.DesignerVisible(true)]
    [DefaultProperty("Options")]
    [Obnevio.ComponentModel.HelpTopic(@"Assign Rights")]
    [System.ComponentModel.Designer(typeof(AssignRightsValidator), typeof(LFValidatorBase))]
    [ComponentModel.CombinedPropertiesSummary(new string[] { "ProfileId", "Options" })]
    public class AssignRightsActivityProxy : SingleEntryActivityProxy, ITokenRenamedTarget
    {
        #region Constants

        protected const string OptionsPropertyName = "Options";

        #endregion

        /// <summary>Constructs a default AssignRightsActivityProxy.  </summary>
        public AssignRightsActivityProxy()
        {
        }


        /// <summary>
        /// Gets or sets This activity's options.
        /// </summary>
        [Sortable(11)]
        [PropertyDependency("ProfileId", PropertyDependencyRequirement.ActivitySaved)]
        [EditControl(typeof(RightsOptionsEditControl), false)]
        [AssignRightsSummary]
        [SRDisplayName("AssignRightsActivity_RightsOptions_Name")]
        public AssignRightsOptions Options
        {
            get { return options; }
            set
            {
                // This compares by reference, because AssignRightsOptions defines no equality
                // operator. Editing the current instance in place therefore raises no change
                // event, so OnTokenRenamed has to refresh the property itself.
                if (options != value)
                {
                    AssignRightsOptions oldValue = options;
                    options = value;
                    OnPropertyChanged(OptionsPropertyName, oldValue, value);
                }
            }
        }
        private AssignRightsOptions options = new AssignRightsOptions();


        [SRDisplayName("AssignRights_Entry_Name")]
        [Sortable(80)]
        [EditControl(typeof(EntryInformationEditControl), UseDefaultEditControl = false)]
        [EntryInformationSummary(false)]
        [BindingTarget(true)]
        public override EntryInformation82 EntryInformation
        {
            get
            {
                // Forwards to the base property unchanged; only the attributes on this override
                // differ from the base.
                return base.EntryInformation;
            }
            set
            {
                base.EntryInformation = value;
            }
        }

        #region ActivityProxyBase Members

        /// <summary>Returns the value for the specified property.</summary>
        public override object GetProperty(string propertyName)
        {
            #region propertyName Options
            if (propertyName == OptionsPropertyName)
            {
                return Options;
            }
            #endregion //propertyName Options
            return base.GetProperty(propertyName);
        }

        /// <summary>Sets the value for the specified property.</summary>
        public override bool SetProperty(string propertyName, object value)
        {
            #region propertyName Options
            if (propertyName == OptionsPropertyName)
            {
                // A value that is not an AssignRightsOptions throws InvalidCastException, while
                // null passes the cast and is stored.
                Options = (AssignRightsOptions)value;
                return true;
            }
            #endregion //propertyName Options
            return base.SetProperty(propertyName, value);
        }

        /// <summary>Gets the names of the properties supported by this object.</summary>
        public override System.Collections.ObjectModel.ReadOnlyCollection<string> GetPropertyNames()
        {
            // Copies the base names and appends "Options", so it comes last in the list.
            List<string> propertyNames = new List<string>(base.GetPropertyNames());
            propertyNames.Add(OptionsPropertyName);
            return propertyNames.AsReadOnly();
        }

        #endregion // ActivityProxyBase

        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            // The options are published after the base properties, under the same name that
            // GetProperty answers to.
            publisher.AssignToProperty(this, OptionsPropertyName, Options);
        }


        void ITokenRenamedTarget.OnTokenRenamed(string oldName, string newName, IActivityProxyEx source, TokenRenamedPart part, object data)
        {
            // Rewrites the old token name in the trustee string. When the string changes, the
            // options object is changed in place, so the setter's change event never fires; the
            // property refresh and summary refresh below update the designer instead.
            if (ActivityTokenUtil.UpdateNameOfTokens(options.Trustee, oldName, newName, part, data, out string newStr))
            {
                options.Trustee = newStr;
                NotifyPropertyRefresh(OptionsPropertyName, true, false, false);
                this.Description.RefreshSummary();
            }
        }

        #region Serialization

        /// <summary>Reads this object's properties from the specified XmlReader.</summary>
        protected override void ReadProperties(System.Xml.XmlReader reader)
        {
            base.ReadProperties(reader);
            // Reads into the existing options instance without going through the setter, so no
            // change event is raised. This call must follow base.ReadProperties because
            // WriteProperties writes the options after the base properties. If the reader is not
            // on an Options element, nothing is consumed.
            options.ReadXml(reader, null, null);
        }

        /// <summary>Writes this object's properties to the specified XmlWriter.</summary>
        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            options.WriteXml(writer, null);
        }

        #endregion

        /// <summary>Validates a property.</summary>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            #region propertyName Options
            if (propertyName == OptionsPropertyName)
            {
                if (Options == null)
                {
                    // A null Options gets the must-be-specified error with the lower-cased display
                    // name; only a non-null value has its trustee checked.
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.AssignRightsActivity_RightsOptions_Name.ToLowerInvariant());
                }
                else
                {
                    if (string.IsNullOrEmpty(Options.Trustee))
                    {
                        collection.AddError(ActivityWarnings.Validation_RightsOptionsInvalid);
                    }
                }
            }
            #endregion //propertyName Options
        }

    }
}
