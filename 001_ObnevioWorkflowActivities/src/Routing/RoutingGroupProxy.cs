using System;
using System.ComponentModel;
using System.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// A workflow activity that routes the entry to a user as a part of a group. This is used as a proxy to the <see cref="RoutingSequence"/>.
    /// </summary>
    [ProxyFor(typeof(RoutingSequence))]
    [SRDisplayName("RoutingActivityGroup_Name")]
    [SRDescription("RoutingActivityGroup_Desc")]
    [CommonWorkflowCategory("CategoryRouting")]
    [SRBitmap("routeToGroup")]
    [DefaultProperty("RoutingOptions")]
    [HelpTopic("Route Entry to Group")]
    public class RoutingGroupProxy : RoutingActivityProxy, ITokenFilter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RoutingGroupProxy"/> class.
        /// </summary>
        public RoutingGroupProxy()
        {
        }

        /// <summary>
        /// The dialog group routing option that is only used to hide the User Token.
        /// </summary>
        internal RouteToGroupMembersStyle dialogRoutingOption;

        /// <summary>
        /// Creates the options for the <see cref="RoutingGroupProxy"/>.
        /// </summary>
        /// <returns>The <see cref="RoutingActivityOptions"/> for the <see cref="RoutingGroupProxy"/>.</returns>
        protected override RoutingActivityOptions CreateOptions()
        {
            // A group route always starts as a single group chosen from the group folder, with no
            // specified folder.
            RoutingActivityOptions options = base.CreateOptions();
            options.RoutingSelectionOption = RoutingActivityUserSelectionOption.SingleUser;
            options.RouteToGroup = true;
            options.RouteToGroupFolder = true;
            options.RouteToSpecifiedFolder = false;
            return options;
        }

        /// <summary>
        /// The token for the routed user. This is hidden because the activity acts like a Sequence and the RoutedUser token would only refer to the parent.
        /// </summary>
        /// <value>The lookup trustee.</value>
        [BrowsableAttribute(false)]
        [BindingSource(true)]
        [SRDisplayName("RoutingActivity_User")]
        [SRPropertyToken("RoutedUser", MetaTypes = TokenMetaTypes.TypeParent, IsParentToken = true, VisibleToSelf = true)]
        [DynamicActivityToken(typeof(RouteToUserTrusteeTokenProvider), VisibleToSelf = true)]
        public LookupTrustee User
        {
            // Always null; the property exists only to carry the attributes that define and hide
            // the RoutedUser token.
            get
            {
                // defined to hide this property
                return null;
            }
        }

        /// <summary>
        /// The token for the routed group. This is hidden because the activity acts like a Sequence and the RoutedGroup token would only refer to the parent.
        /// </summary>
        /// <value>The lookup trustee.</value>
        [BrowsableAttribute(false)]
        [BindingSource(true)]
        [SRDisplayName("RoutingActivity_Group")]
        [SRPropertyToken("RoutedGroup", MetaTypes = TokenMetaTypes.TypeModeled, IsParentToken = true, VisibleToSelf= true)]
        [DynamicActivityToken(typeof(RouteToGroupTrusteeTokenProvider), VisibleToSelf = true)]
        public LookupTrustee Group
        {
            // Always null; the property exists only to carry the attributes that define the
            // RoutedGroup token.
            get
            {
                // defined to hide this property
                return null;
            }
        }

        #region ITokenFilter Members

        /// <summary>
        /// Determines whether a token should be filtered.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <returns><c>true</c> if the token should be filtereds out.</returns>
        bool ITokenFilter.FilterToken(Token token)
        {
            // While the routing dialog is open, the unsaved choice in dialogRoutingOption decides
            // the filter instead of the saved options.
            RouteToGroupMembersStyle routingOption = this.IsRoutingDialogIsBeingShown ? this.dialogRoutingOption : this.RoutingOptions.GroupRoutingOption;
            // Only round robin yields a single routed member, so any other style hides
            // parent-typed tokens.
            if (routingOption != RouteToGroupMembersStyle.RoundRobin && token.HasMetaType(TokenMetaTypes.TypeParent))
                return true;

            return false;
        }

        #endregion

        /// <summary>
        /// Determines whether this binding is allowed.
        /// </summary>
        /// <param name="propertyName">The name of the property to be bound.</param>
        /// <returns><c>true</c> if the binding is allowed.</returns>
        public override bool IsBindingAllowed(string propertyName)
        {
            // With routing to all members no single user exists, so the User property cannot be
            // bound.
            if (propertyName == "User")
            {
                RouteToGroupMembersStyle routingOption = this.IsRoutingDialogIsBeingShown ? this.dialogRoutingOption : this.RoutingOptions.GroupRoutingOption;
                if (routingOption == RouteToGroupMembersStyle.All)
                    return false;
            }
            return base.IsBindingAllowed(propertyName);
        }

        /// <summary>
        /// Sets up the selected routing options so that we can filter the tokens based off that.
        /// </summary>
        /// <param name="groupRoutingOption">The selected routing option.</param>
        internal void SetDialogGroupRoutingOption(RouteToGroupMembersStyle groupRoutingOption)
        {
            this.dialogRoutingOption = groupRoutingOption;
        }

        /// <summary>
        /// Called when a routing token is published to the publisher
        /// </summary>
        /// <param name="publisher">The publisher that the routing token is being published to</param>
        /// <param name="token">The Token that will be published</param>
        /// <param name="binding">The TokenBindingPath that is being published</param>
        /// <returns>true if the token was published, false otherwise</returns>
        protected override bool OnPublishRoutingToken(IWorkflowProxyPublisher publisher, Token token, TokenBindingPath binding)
        {
            // Redirects the User token to the child activity that produces the member: the found
            // trustee for All, the round-robin trustee for RoundRobin, and the loop's current user
            // for any other style.
            if (binding.PropertyName == "User")
            {
                if (this.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.All)
                {
                    binding.ActivityName = LookupUserActivityName;
                    binding.PropertyName = "FoundTrustee";
                    publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
                }
                else if (this.RoutingOptions.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
                {
                    binding.ActivityName = LookupUserActivityName;
                    binding.PropertyName = "RoundRobinTrustee";
                    publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
                }
                else
                {
                    binding.ActivityName = ForEachUserActivityName;
                    binding.PropertyName = "CurrentUser";
                    publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
                }
                return true;
            }
            // The group token always comes from the lookup activity's found trustee, whatever the
            // routing style.
            if (binding.PropertyName == "Group")
            {
                binding.ActivityName = LookupUserActivityName;
                binding.PropertyName = "FoundTrustee";
                publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
                return true;
            }

            return base.OnPublishRoutingToken(publisher, token, binding);
        }

        /// <summary>
        /// Validates that specified property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="collection">The collection.</param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            base.ValidateProperty(propertyName, collection);
            if (propertyName == RoutingActivityProxy.RoutingOptionsPropertyName)
            {
                if (this.RoutingOptions == null)
                {
                    collection.AddError(ActivityWarnings.Validation_MustBeSpecified, Resources.RoutingActivity_RoutingOptions_Name.ToLowerInvariant());
                }

                // A group route with no group data is reported as a missing group; a null
                // RoutingOptions is already reported above, so this check is skipped then.
                if (this.RoutingOptions != null && string.IsNullOrEmpty(this.RoutingOptions.RoutingUserData))
                {
                    collection.AddError( ActivityWarnings.Validation_MustBeSpecified, Resources.RoutingActivity_Group.ToLowerInvariant() );
                }
            }
        }
    }
}
