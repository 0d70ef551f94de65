using Obnevio.Connection;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Runtime;

namespace Obnevio.Workflow.Operations.Subscriber
{
    /// <summary>
    /// Keeps a repository profile (a system profile: server, repository, user and password) as a connection profile
    /// of the server, for subscribers to be linked to (or a profile given whole, which workflows name); answers its id.
    /// A profile of the same name is replaced.
    /// </summary>
    sealed class RegisterProfileOperation : WcfOperationBase
    {
        private ConnectionProfile profile;

        protected override KnownOperation Operation
        {
            get { return KnownOperation.RegisterProfile; }
        }

        public override void Initialize(WcfOperationContext context)
        {
            string server = context.Parameters.GetParameter<string>("Server");
            string repository = context.Parameters.GetParameter<string>("Repository");
            if (string.IsNullOrEmpty(server))
            {
                throw WER.NewArgumentNullException("Server");
            }

            if (string.IsNullOrEmpty(repository))
            {
                throw WER.NewArgumentNullException("Repository");
            }

            profile = new ConnectionProfile(repository + " (" + server + ")", server, repository, context.Parameters.GetParameter<string>("User"), context.Parameters.GetParameter<string>("Password"));
            // A profile the designer gives whole (a user's profile that a workflow takes) keeps its name and password as they are.
            if (context.Parameters.GetParameter<string>("Profile") != null)
                profile.FromXML(context.Parameters.GetParameter<string>("Profile"));
            PermissionChecker.CheckPermission(WorkflowServerActionTypes.ManageSubscribers);
            base.Initialize(context);
        }

        public override WcfOperationResult Execute(WcfOperationContext context)
        {
            OptionsSystem options = ServerApplication.GetOptions();
            ExternalObjectData existing = options.GetExternalObject(profile.ProfileName, WorkflowExternalObjectType.ConnectionProfile, false);
            ExternalObjectData data = new ExternalObjectData { Id = existing == null ? 0 : existing.Id, Name = profile.ProfileName, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() };
            return WcfOperationResult.Create(options.SetExternalObject(data));
        }
    }
}
