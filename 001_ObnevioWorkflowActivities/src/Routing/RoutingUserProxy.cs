using System.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Activities.LookupUser.Runtime;

namespace Obnevio.Workflow.Activities.Routing
{
    /// <summary>
    /// A workflow activity that routes the entry to a user. This is used as a proxy to the <see cref="RoutingSequence"/>.
    /// </summary>
    [ProxyFor(typeof(RoutingSequence))]
    [SRDisplayName("RoutingActivityUser_Name")]
    [SRDescription("RoutingActivityUser_Desc")]
    [CommonWorkflowCategory("CategoryRouting")]
    [SRBitmap("routeToUser")]
    [DefaultProperty("RoutingOptions")]
    public class RoutingUserProxy : RoutingActivityProxy
    {
        /// <summary>A user route starts as a single user, routed to the user's default folder.</summary>
        protected override RoutingActivityOptions CreateOptions()
        {
            RoutingActivityOptions options = base.CreateOptions();
            options.RoutingSelectionOption = RoutingActivityUserSelectionOption.SingleUser;
            options.RouteToUser = true;
            options.RouteToSpecifiedFolder = false;
            return options;
        }

        /// <summary>The token for the routed user: the user the lookup step found.</summary>
        [Browsable(false)]
        [BindingSource(true)]
        [SRDisplayName("RoutingActivity_User")]
        [SRPropertyToken("RoutedUser", MetaTypes = TokenMetaTypes.TypeParent, IsParentToken = true, VisibleToSelf = true)]
        [DynamicActivityToken(typeof(RouteToUserTrusteeTokenProvider), VisibleToSelf = true)]
        public LookupTrustee User
        {
            get { return null; }
        }

        protected override bool OnPublishRoutingToken(IWorkflowProxyPublisher publisher, Token token, TokenBindingPath binding)
        {
            if (binding.PropertyName == "User")
            {
                binding.ActivityName = LookupUserActivityName;
                binding.PropertyName = "FoundTrustee";
                publisher.AddToken(token.Name, token.ActivityName, token.TokenType, binding.BindingPath);
                return true;
            }
            return base.OnPublishRoutingToken(publisher, token, binding);
        }
    }
}
