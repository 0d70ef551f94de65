using System;
using System.Workflow.ComponentModel;
using Obnevio.Connection;

namespace Obnevio.Security
{
    /// <summary>
    /// Gives an activity the credentials of one of its workflow's connection profiles.
    /// </summary>
    public interface IProfileService
    {
        ConnectionProfile GetConnectionProfile(Activity contextActivity, Guid profileId);
    }
}
