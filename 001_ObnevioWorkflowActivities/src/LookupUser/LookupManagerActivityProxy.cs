/*
 * Design-time proxy that sets up LookupTrusteeActivity to find managers. Its two output properties
 * return nothing themselves. They exist for their attributes, which expose the found manager and
 * the result listing as binding sources and tokens. When the activity is published, the base
 * options are changed so that only manager retrieval is requested.
 */
using System;
using System.ComponentModel;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser.Runtime;

namespace Obnevio.Workflow.Activities.LookupUser
{
    /// <summary>
    /// A compiler activity that finds user managers based on the specified critiera.
    /// </summary>
    [ProxyFor(typeof(LookupTrusteeActivity))]
    [SRDisplayName("LookupManager_DisplayName")]
    [SRDescription("LookupManager_Description")]
    [CommonWorkflowCategory("CategoryInfoGathering")]
    [SRBitmap("LookupManagers")]
    [HelpTopic("Find Manager")]
    [SRPropertyToken("LookupManager_ResultCount", typeof(int), "ResultCount", MetaTypes = TokenMetaTypes.Int32 | TokenMetaTypes.String)]
    [CombinedPropertiesSummary(new string[] { ProxyOptionsPropertyName, FolderOptionsPropertyName })]
    public class LookupManagerActivityProxy : LookupTrusteeActivityProxyBase
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LookupManagerActivityProxy"/> class.
        /// </summary>
        public LookupManagerActivityProxy()
        {
        }

        /// <summary>
        /// The naming user.
        /// </summary>
        [Browsable(false), BindingSource(true)]
        [SRDisplayName("LookupManager_Manager")]
        [SRPropertyToken(null, MetaTypes = TokenMetaTypes.String | TokenMetaTypes.DateTime | TokenMetaTypes.Boolean | TokenMetaTypes.Double | TokenMetaTypes.Int16  | TokenMetaTypes.Int32 | TokenMetaTypes.LookupTrustee, UseParentTokenName=false, IsParentToken=true)]
        [DynamicActivityToken(typeof(DynamicTrusteeTokenProvider))]
        public LookupTrustee FoundTrustee
        {
            get
            {
                // Always null at design time; the attributes publish it as a parent token, and
                // DynamicTrusteeTokenProvider adds one token for each additional property of the
                // selected trustee directory.
                return null;
            }
        }

        [Browsable(false), BindingSource(true)]
        [SRDisplayName("LookupManager_Managers")]
        public TrusteeListing ResultsFile
        {
            get
            {
                // Also null here; the property only offers the managers listing as a binding
                // source for later activities.
                return null;
            }
        }


        /// <summary>
        /// Indicates that this activity proxy is used to lookup users and groups.
        /// </summary>
        protected internal override ProxyTrusteeStyle TrusteeStyle
        {
            get { return ProxyTrusteeStyle.Both; }
        }

        // The base options are applied first so the flags set below override whatever the base set
        // for the same options.
        protected override void ModifyOptionsForPublish(LookupTrusteeOptions options)
        {
            base.ModifyOptionsForPublish(options);

            // User and group retrieval are switched off and manager retrieval is switched on,
            // which makes this proxy a manager lookup.
            options.SetOption(LookupTrusteeOptionFlags.RetrieveUser, false);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveGroup, false);
            options.SetOption(LookupTrusteeOptionFlags.RetrieveManagers, true);
        }
    }
}
