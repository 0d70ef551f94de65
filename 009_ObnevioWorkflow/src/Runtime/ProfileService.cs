/*
 * Looks up a connection profile by id in the profile collection attached to the root activity of
 * the given activity's workflow, and returns the resolved ConnectionProfile. The result is null
 * when the root has no collection or the collection has no profile with that id.
 */
using System;
using System.Security.Principal;
using System.Workflow.Activities;
using System.Workflow.Runtime;
using System.Linq;

using Obnevio.Connection;
using Obnevio.Security;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Runtime
{
    /// <summary>
    /// Implements the profile service interface which allows the activity developer 
    /// programmatically determine connection profile credentials from the workflow's connection profiles.
    /// </summary>
    public sealed class ProfileService : IProfileService
    {
        #region IProfileService Members

        public ConnectionProfile GetConnectionProfile(System.Workflow.ComponentModel.Activity contextActivity, Guid profileId)
        {
            WorkflowConnectionProfileCollection profiles;

            profiles = (WorkflowConnectionProfileCollection)ActivityUtils.GetRootActivity(contextActivity).GetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty);

            if(profiles != null)
            {
                WorkflowConnectionProfile profile;

                profile = profiles.GetProfile(profileId);
                if(profile != null)
                {
                    // The stored profile is resolved with null for both arguments, and whatever
                    // that call returns, null included, is passed straight back.
                    return profile.GetProfile(null, null);
                }
            }

            return null;
        }
        #endregion
    }
}
