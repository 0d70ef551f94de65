/*
 * A volume lookup editor that resolves volumes against the connection named by the activity's
 * DestinationProfileId. It finds that profile among those attached to the root activity.
 */
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.UI;
using System;

namespace Obnevio.Workflow.Activities.Briefcases.UI
{
    public class DestinationVolumeEditControl : VolumeLookupEditControl
    {
        /// <summary>
        /// Returns null when there is no current activity or no matching profile. Otherwise it
        /// returns the profile built by GetProfile(null, null).
        /// </summary>
        protected override ConnectionProfile GetConnectionProfile()
        {
            var activity = CurrentActivity;
            if (activity == null)
                return null;

            var connId = (Guid)activity.GetProperty("DestinationProfileId");

            var container = activity.RootActivity as IAttachedPropertyContainer;
            var profiles = AttachedPropertyUtils.GetProfiles(container, true);
            var rpcProfile = profiles.GetProfile(connId);

            if (rpcProfile != null)
                return rpcProfile.GetProfile(null, null);

            return null;
        }
    }
}
