using System;
using System.Workflow.ComponentModel;
using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    public partial class WorkflowConnectionProfile
    {
        /// <summary>The name of the server's connection profile the workflow links to.</summary>
        public string ProfileName => this.Name;

        public ConnectionProfile GetProfile(OptionsSystem options = null)
        {
            return this.GetProfile(options, null);
        }

        /// <summary>
        /// The connection profile the workflow server keeps under this name (through the server's
        /// options when none are given), with the user of the token when one is given; null when
        /// the server has none. Outside the server (the designer) the user's connection profile of
        /// this name on this machine, which the server was given when the workflow took it.
        /// </summary>
        public ConnectionProfile GetProfile(OptionsSystem options, string userTokenXml)
        {
            options = options ?? ServerApplication.GetOptions();
            if (options == null)
                using (ConnectionProfileManager manager = new ConnectionProfileManager())
                    return manager.FindProfile(this.Name);
            string xml = options.GetExternalObjectXml(this.Name, WorkflowExternalObjectType.ConnectionProfile, true);
            if (string.IsNullOrEmpty(xml))
                return null;
            ConnectionProfile profile = new ConnectionProfile();
            profile.FromXML(xml);
            return userTokenXml == null ? profile : ConnectionProfile.FromProfileAndUserToken(profile, userTokenXml);
        }
    }
}

namespace Obnevio.Workflow.Activities
{
    public static partial class ActivityUtils
    {
        /// <summary>The workflow's connection profile of the id (its default profile for an empty id, as the designer shows it), or null.</summary>
        public static ConnectionProfile GetConnectionProfile(this ActivityExecutionContext context, Guid profileId)
        {
            WorkflowConnectionProfileCollection profiles = (WorkflowConnectionProfileCollection)GetAttachedPropertyContainer(context, WorkflowConnectionProfileCollection.ProfileCollectionProperty);
            WorkflowConnectionProfile profile = profiles == null ? null : profileId == Guid.Empty ? profiles.DefaultProfile : profiles.GetProfile(profileId);
            return profile == null ? null : profile.GetProfile(null);
        }
    }
}
