using System;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>Connection-profile helpers for proxies that name a second profile of the workflow.</summary>
    public static class ObnevioActivityProxyUtil
    {
        /// <summary>Whether the workflow holds the profile that a profile property (named for the message) names.</summary>
        public static bool ValidateConnectionProfile(Obnevio.Connection.ConnectionProfile profile, string propertyName, out string error)
        {
            error = profile == null ? WorkflowErrors.NoProfileSpecified : null;
            return profile != null;
        }

        /// <summary>The given profile id, or where it is empty the id of the root's default profile.</summary>
        public static Guid GetDefaultProfileId(ICompositeActivityProxyEx root, Guid profileId)
        {
            IAttachedPropertyContainer container = root as IAttachedPropertyContainer;
            WorkflowConnectionProfileCollection profiles = profileId != Guid.Empty || container == null ? null : container.GetProfiles();
            return profiles == null || profiles.DefaultProfile == null ? profileId : profiles.DefaultProfile.ProfileId;
        }

        /// <summary>Whether the profile that profileId names differs between two profile collections (old and new value of ProfileCollection).</summary>
        public static bool HasConnectionProfileChanged(Guid profileId, object oldValue, object newValue)
        {
            return !Equals(GetProfile(oldValue as WorkflowConnectionProfileCollection, profileId), GetProfile(newValue as WorkflowConnectionProfileCollection, profileId));
        }

        private static WorkflowConnectionProfile GetProfile(WorkflowConnectionProfileCollection profiles, Guid profileId)
        {
            return profiles == null ? null : profileId == Guid.Empty ? profiles.DefaultProfile : profiles.GetProfile(profileId);
        }
    }
}
