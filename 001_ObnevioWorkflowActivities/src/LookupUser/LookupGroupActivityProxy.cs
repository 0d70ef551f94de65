using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using System.Xml;
using Obnevio.ComponentModel;
using Obnevio.RepositoryAccess;
using Obnevio.Serialization;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.Activities.LookupUser.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// A compiler activity that finds groups based on the specified critiera.
    /// </summary>
    [ProxyFor(typeof(LookupTrusteeActivity))]
    [SRDisplayName("LookupGroup_DisplayName")]
    [SRDescription("LookupGroup_Description")]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRBitmap("LookupGroup")]
    [HelpTopic("Find Group")]
    [SRPropertyToken("LookupGroup_ResultCount", typeof(int), "ResultCount", MetaTypes = TokenMetaTypes.Int32 | TokenMetaTypes.String)]
    [SRPropertyToken("LookupGroup_GroupEmail", typeof(string), "FoundTrustee.GroupEmail", MetaTypes = TokenMetaTypes.String | TokenMetaTypes.EmailAddress)]
    [CombinedPropertiesSummary(new string[] { ProxyOptionsPropertyName, FolderOptionsPropertyName, RetrieveGroupMembersProperty })]
    public class LookupGroupActivityProxy : LookupTrusteeActivityProxyBase
    {
        public const string RetrieveGroupMembersProperty = "RetrieveGroupMembers";

        /// <summary>
        /// Creates a new instance of the <see cref="LookupGroupActivityProxy"/>.
        /// </summary>
        public LookupGroupActivityProxy()
        {
        }           
   
        // Defaults to true, so new activities and saved files without the element retrieve group
        // members.
        private bool retrieveGroupMembers = true;

        /// <summary>
        /// If true, retrieves group members for the trustee.
        /// </summary>
        [SRDisplayName("LookupGroup_RetrieveGroupMembers"), 
         SRInstructions("LookupGroup_RetrieveGroupMembers_Instructions"),
         EditControl(typeof(Obnevio.UI.EditPanel.EditCheckboxControl), ShowInstructions=false), Sortable(30),
         SRBooleanSummary("LookupGroup_RetrieveMembers_Summary", "")]
        public virtual bool RetrieveGroupMembers
        {
            get
            {
                return retrieveGroupMembers;
            }
            set
            {
                if (retrieveGroupMembers != value)
                {
                    Boolean oldValue = retrieveGroupMembers;
                    retrieveGroupMembers = value;
                    OnPropertyChanged(RetrieveGroupMembersProperty, oldValue, value);
                }
            }
        }

        #region OutputProperties
        /// <summary>
        /// The member variable for <see cref="FoundTrustee"/>.
        /// </summary>
        [Browsable(false), BindingSource(true)]
        [SRDisplayName("LookupGroup_Group"), 
        SRPropertyToken(null, MetaTypes = TokenMetaTypes.String | TokenMetaTypes.DateTime | TokenMetaTypes.Boolean | TokenMetaTypes.Double | TokenMetaTypes.Int16 | TokenMetaTypes.Int32 | TokenMetaTypes.LookupTrustee, UseParentTokenName=false, IsParentToken=true)]
        [DynamicActivityToken(typeof(DynamicTrusteeTokenProvider))]
        public LookupTrustee FoundTrustee
        {
            get
            {
                return null;
            }
        }
        /// <summary>
        /// This member variable is filled in by the LookupTrusteeActivity and is used to
        /// map the activity properties to the member variables.
        /// </summary>
        [Browsable(false), BindingSource(true)]
        [SRDisplayName("LookupGroup_GroupMembers")]
        public TrusteeListing ResultsFile
        {
            get
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Indicates that this activity proxy is used to lookup groups only.
        /// </summary>
        protected internal override ProxyTrusteeStyle TrusteeStyle
        {
            get { return ProxyTrusteeStyle.Group; }
        }

        /// <summary>
        /// Gets the value at the given property name.
        /// </summary>
        /// <param name="propertyName">The property name of the value to get.</param>
        /// <returns>The value at the given property name.</returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == RetrieveGroupMembersProperty)
            {
                return retrieveGroupMembers;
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
            if (propertyName == RetrieveGroupMembersProperty)
            {
                // Throws InvalidCastException unless the value is a boxed Boolean. The base call
                // still runs.
                this.RetrieveGroupMembers = (Boolean)value;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Gets the property names for this proxy.
        /// </summary>
        /// <returns></returns>
        public override ReadOnlyCollection<String> GetPropertyNames()
        {
            List<String> output = new List<String>(base.GetPropertyNames());
            output.Add(RetrieveGroupMembersProperty);
            return output.AsReadOnly();
        }

        protected override void WriteProperties(System.Xml.XmlWriter writer)
        {
            base.WriteProperties(writer);
            // Written after the base elements. ReadProperties checks this element only
            // after the base reader has run.
            XmlUtility.WriteElementString(writer, RetrieveGroupMembersProperty, retrieveGroupMembers);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            if (reader.Name == RetrieveGroupMembersProperty)
            {
                // The current value serves as the fallback when the content cannot be read.
                this.retrieveGroupMembers = XmlUtility.ReadElementContentAsBoolean(reader, retrieveGroupMembers);
            }
        }

        protected override void ModifyOptionsForPublish(LookupTrusteeOptions options)
        {
            base.ModifyOptionsForPublish(options);

            // Fixes the search to groups only, whatever the base options say. Only member
            // retrieval follows the user's setting.
            options.SetOption(LookupTrusteeOptionFlags.CreateGroupEmailToken, true);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveUser, false);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveGroup, true);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveManagers, false);
            options.SetOption(LookupTrusteeOptionFlags.GetGroupMembers, retrieveGroupMembers);
        }

    }
}
