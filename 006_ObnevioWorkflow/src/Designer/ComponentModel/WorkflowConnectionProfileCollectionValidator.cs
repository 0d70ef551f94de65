/*
 * Handles workflow change notifications, but only a root-activity update with the reason
 * "ProfileCollection" does any work; every other handler is empty. That update fetches the trustee
 * directories and gathers, for each Active Directory entry with a display name, its repository and
 * its lower-cased display name into a local list.
 */
using System;
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Designer.ComponentModel
{
    public class WorkflowConnectionProfileCollectionValidator : IWorkflowNotifyTarget
    {
        public void OnActivityAdded(IWorkflow workflow, IActivityProxyEx activity)
        {

        }

        public void OnActivityMoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {

        }

        public void OnActivityRemoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {

        }

        public void OnActivityCopied(IWorkflow workflow, IActivityProxyEx source, IActivityProxyEx copy)
        {

        }


        public void OnActivityUpdated(IWorkflow workflow, IActivityProxyEx activity, string reason)
        {
            if (workflow.RootActivity == activity && reason == "ProfileCollection")
            {
                try
                {
                    IEnumerable<Objects.DirectoryServices.TrusteeDirectory> collection = Obnevio.Workflow.Actions.ActivityActions.GetTrusteeDirectories();

                    // Created on the first directory seen, so it stays null when no directories
                    // come back. Entries without a display name, or of another directory type, add
                    // nothing.
                    List<string> domains = null;
                    foreach (Objects.DirectoryServices.TrusteeDirectory td in collection)
                    {
                        if (domains == null)
                            domains = new List<string>();

                        if (!string.IsNullOrEmpty(td.DisplayName) && td.Settings.DirectoryType == Objects.DirectoryServices.TrusteeDirectoryType.ActiveDirectory)
                        {
                            domains.Add(td.Settings.Repository);
                            domains.Add(td.DisplayName.ToLower());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure while fetching directories is reported silently and not rethrown,
                    // so the update notification itself does not fail.
                    Obnevio.ExceptionHandler.ReportSilentUIError(ex);
                }
            }
        }
    }
}
