/*
 * Builds the trustee summary text for a routing activity by reading the proxy's routing options
 * and picking a line by routing type and selection option. User and group routing get one summary
 * line naming the trustee and directory. Token-based selection adds a lookup-format hint bullet.
 * Folder routing and any other context yield an empty string.
 */
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Routing
{
  /// <summary>
  /// Attribute for generating a Trustee summary
  /// </summary>
  public class RoutingTrusteeSummaryAttribute : SummaryGenerationAttribute
  {
    /// <summary>
    /// Overrides the default ToString summary by providing a custom summary based on the Activity, provided Value and provided SummaryContext.
    /// </summary>
    /// <returns>Assignment summary.</returns>
    public override string GetSummary(ActivitySummaryContext context)
    {
      // Both checks are required because the casts below assume these exact types; anything else
      // falls through to the empty result at the end.
      if (context.Activity is RoutingActivityProxy && context.Value is RoutingActivityType)
      {
        RoutingActivityOptions routingActivityOptions = ((RoutingActivityProxy)context.Activity).RoutingOptions;
        RoutingActivityType type = (RoutingActivityType)context.Value;

        // The stored directory name counts only when a directory id is set; with an empty id the
        // line shows an empty directory even if a name is stored.
        string directoryName = (!string.IsNullOrEmpty(routingActivityOptions.RoutingDirectoryId)) ? routingActivityOptions.RoutingDirectoryName : string.Empty;

        var sb = new System.Text.StringBuilder();

        // Folder routing returns before the hint below, so no lookup hint appears even when the selection
        // option is FromToken.
        if (type == RoutingActivityType.Folder)
        {
          return string.Empty;
        }
        else if (type == RoutingActivityType.User)
        {
          // FromToken shows the token data, Initiator shows the fixed initiator label, and every
          // other option shows the stored user name.
          if (routingActivityOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
            sb.AppendSummaryLine(Obnevio.Workflow.Summaries.RoutingUser, routingActivityOptions.RoutingUserData, directoryName);
          else if (routingActivityOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.Initiator)
            sb.AppendPropertySummary(CommonWorkflowStrings.User, Obnevio.Workflow.CommonWorkflowStrings.Initiator); 
          else
            sb.AppendSummaryLine(Obnevio.Workflow.Summaries.RoutingUser, routingActivityOptions.RoutingUserName, directoryName);
        }
        else if (type == RoutingActivityType.Group)
        {
          // Groups have no Initiator branch, so an Initiator option here falls to the stored name.
          if (routingActivityOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
            sb.AppendSummaryLine(Obnevio.Workflow.Summaries.RoutingGroup, routingActivityOptions.RoutingUserData, directoryName);
          else
            sb.AppendSummaryLine(Obnevio.Workflow.Summaries.RoutingGroup, routingActivityOptions.RoutingUserName, directoryName); 
        }

        // determine user or group hints string
        if (routingActivityOptions.RoutingSelectionOption == RoutingActivityUserSelectionOption.FromToken)
        {
          // The check is on the format name but the display text is shown; with no name the hint
          // reads Unknown.
          string lookupFormatDisplay = (!string.IsNullOrEmpty(routingActivityOptions.RoutingLookupFormatName)) ? routingActivityOptions.RoutingLookupFormatDisplay : CommonWorkflowStrings.Unknown;

          // Any type other than User, including one that wrote no line above, gets the group hint
          // text.
          sb.AppendBulletLine(
            (type == RoutingActivityType.User)
              ? Obnevio.Workflow.Summaries.RoutingTrusteeHint_User
              : Obnevio.Workflow.Summaries.RoutingTrusteeHint_Group, lookupFormatDisplay);
        }

        return sb.ToString();
      }
      return string.Empty;
    }
  }
}
