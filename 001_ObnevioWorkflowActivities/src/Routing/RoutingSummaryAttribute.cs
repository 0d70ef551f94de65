/*
 * Produces the designer summary text for a routing activity's move options. GetSummary picks a
 * format string from the action and subject through GetFormat. It fills that string with the entry
 * description from EntryInformationSummaryAttribute and the destination text from GetDestination.
 * It then appends bullet lines for path validation, missing group-member folders and shortcut
 * cleanup. Anything other than a RoutingActivityProxy with a MoveEntryOptions value gives an empty
 * summary.
 */
using System.Text;
using System.Workflow.ComponentModel.Design;

using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Routing
{
  public class RoutingSummaryAttribute : SummaryGenerationAttribute
  {
    public override string GetSummary(ActivitySummaryContext context)
    {
      if ((context.Activity is RoutingActivityProxy) && context.Value is MoveEntryOptions)
      {
        RoutingActivityOptions options = (context.Activity as RoutingActivityProxy).RoutingOptions;
        MoveEntryOptions moveOptions = context.Value as MoveEntryOptions;

        // 1) get the format string.
        string format = GetFormat(moveOptions);

        // 2) get the entry to move.
        EntryInformationSummaryAttribute entryInfoSummary = new EntryInformationSummaryAttribute(true);
        string entry = entryInfoSummary.GetSummary(new ActivitySummaryContext(context.Activity, "EntryInformation", null, null));

        // 3) get the destination.
        string destination = GetDestination(moveOptions, options);

        // 4) build the summary.
        StringBuilder summary = new StringBuilder();
        // Only the ancestor case passes IndirectionLevel as a third format argument; the other
        // cases pass just the entry and the destination.
        if (moveOptions.Subject == MoveActionSubject.IndirectParent)
          summary.AppendFormat(format, entry, destination, moveOptions.IndirectionLevel);
        else
          summary.AppendFormat(format, entry, destination);

        // 5) append information about path validation.
        if (moveOptions.Destination.ValidateFolderStructure == EntryPathValidation.Abort)
          summary.AppendBulletLine(Summaries.RouteToPath_Terminate, false);
        else if (moveOptions.Destination.ValidateFolderStructure == EntryPathValidation.CreateAndReport)
          summary.AppendBulletLine(Summaries.RouteToPath_Warn, false);

        // A bullet about missing member folders is added only when group routing uses custom
        // folders routed to member folders, and only for RoundRobin or All; style None adds
        // nothing.
        if ((options.RoutingType == RoutingActivityType.Group &&
             options.UseCustomFolders == true &&
             options.RouteToGroupMemberFolders == true))
        {
          // group routing
          string rrStr = Summaries.FolderCollection_MissingGroup_RoundRobin;
          string allStr = Summaries.FolderCollection_MissingGroup_All;
          if (options.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
          {
            summary.AppendBulletLine(rrStr, options.FolderMapOptions.CustomMappingName);
          }
          else if (options.GroupRoutingOption == RouteToGroupMembersStyle.All)
          {
            summary.AppendBulletLine(allStr, options.FolderMapOptions.CustomMappingName);
          }

        }
        // 7) append information about cleanup shortcut
        if (options.HasFlag(RoutingActivityOptionFlags.CleanupShortcut))
          summary.AppendBulletLine(Summaries.CleanUpShortcut, false);

        return summary.ToString();
      }

      return string.Empty;
  }

    /// <summary>
    /// Maps action and subject to a format resource; any action or subject outside these cases
    /// breaks out and returns an empty string, which leaves the first part of the summary empty.
    /// </summary>
    private string GetFormat(MoveEntryOptions moveOptions)
    {
      switch (moveOptions.Action)
      {
        case MoveEntryAction.Move:
          switch (moveOptions.Subject)
          {
            case MoveActionSubject.Entry:
              return Summaries.RouteEntry;
            case MoveActionSubject.Parent:
              return Summaries.RouteEntryToParent;
            case MoveActionSubject.IndirectParent:
              return Summaries.RouteEntryToAncestor;
          }
          break;
        case MoveEntryAction.Copy:
          switch (moveOptions.Subject)
          {
            case MoveActionSubject.Entry:
              return (Summaries.RouteCopy);
            case MoveActionSubject.Parent:
              return Summaries.RouteCopyToParent;
            case MoveActionSubject.IndirectParent:
              return Summaries.RouteCopyToAncestor;
          }
          break;
        case MoveEntryAction.CreateShortcut:
          switch (moveOptions.Subject)
          {
            case MoveActionSubject.Entry:
              return Summaries.RouteShortcut;
            case MoveActionSubject.Parent:
              return Summaries.RouteShortcutToParent;
            case MoveActionSubject.IndirectParent:
              return Summaries.RouteShortcutToAncestor;
          }
          break;
      }

      return string.Empty;
    }

    /// <summary>
    /// Describes the destination per routing type, testing options in a fixed priority: custom
    /// folder collection first, then member or group folders, then a specified folder. A routing
    /// type other than Folder, User or Group gives an empty string.
    /// </summary>
    private string GetDestination(MoveEntryOptions moveOptions, RoutingActivityOptions options)
    {
      // Folder routing shows the raw destination path.
      if (options.RoutingType == RoutingActivityType.Folder)
      {
        return moveOptions.Destination.Path;
      }
      else if (options.RoutingType == RoutingActivityType.User)
      {
        if (options.UseCustomFolders)
        {
          return string.Format(Summaries.Destination_UserInCollection, options.FolderMapOptions.CustomMappingName);
        }
        else if (options.RouteToSpecifiedFolder)
        {
          return moveOptions.Destination.Path;
        }
        else
        {
          return Summaries.Destination_UserDefault;
        }
      }
      else if (options.RoutingType == RoutingActivityType.Group)
      {
        // For groups, UseCustomFolders wins even when RouteToGroupMemberFolders is also set; that
        // combination is the one the missing-folder bullet in GetSummary covers.
        if (options.UseCustomFolders)
        {
          return string.Format(Summaries.Destination_GroupInCollection, options.FolderMapOptions.CustomMappingName);
        }
        else if (options.RouteToGroupMemberFolders)
        {
          if (options.GroupRoutingOption == RouteToGroupMembersStyle.RoundRobin)
            return Summaries.Destination_GroupRoundRobin;

          if (options.GroupRoutingOption == RouteToGroupMembersStyle.All)
            return Summaries.Destination_GroupAllUsers;

          // A member-folder route with style None falls back to the default user or group folder
          // text.
          return options.UserOrGroupDefaultFolder;
        }
        else if (options.RouteToGroupFolder)
        {
          return options.UserOrGroupDefaultFolder;
        }
        else
        {
          // With neither member nor group folders selected, the group's SpecifiedFolder is shown,
          // not moveOptions.Destination.Path as in the user branch.
          return options.SpecifiedFolder;
        }
      }

      return string.Empty;
    }
  }
}
