using System;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's look up user step, published from its designer proxy, finds a user of the repository's own trustee
    // directory (the server reaches the repository through the system profile a subscriber links) by account name.
    public class LookupUserTests
    {
        [Fact]
        public void UserIsFoundByAccountNameInTheRepositoryDirectory()
        {
            string name = "Lookup" + Guid.NewGuid().ToString("N"), subscriber = "Subscriber-" + name;
            var repository = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(name, "admin", "secret");
            repository.AddUser("jdoe", "pw");
            ObnevioManagementSystem management = new ObnevioManagementSystem();
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            int profileId = 0;
            try
            {
                using (Runtime.Server server = new Runtime.Server(tasks, management, new DirectoryServicesSystem()))
                {
                    profileId = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile,
                        Value = new ConnectionProfile(name, "localhost", name, "admin", "secret").ToXML() });
                    management.AddRegisteredSubscriber(subscriber);
                    management.LinkSubscriberToRepository(subscriber, profileId);
                    WorkflowUserProvider provider = ServerApplication.GetSystem<DirectoryServicesSystem>().AddProvider(new UserProviderOptionsData
                        { Name = name, Type = UserProviderType.ObnevioUsers, Server = "localhost", Repository = name, DistinguishedName = repository.Guid.ToString() });

                    LfSequentialWorkflowProxyBase designed = new LfSequentialWorkflowProxyBase { DisplayName = "Users" };
                    WorkflowTrusteeDirectory directory = new WorkflowTrusteeDirectory { Name = name, QualifiedName = provider.ProviderQualifiedName };
                    string account = provider.Properties.AccountNameProperty.Name;
                    directory.Properties.Add(new WorkflowTrusteePropertyReference { PropertyName = account, PropertyDisplayName = account });
                    designed.GetTrusteeDirectories(true).Add(directory);
                    LookupUserActivityProxy lookup = new LookupUserActivityProxy { DisplayName = "Find user" };
                    designed.AddChild(lookup);
                    LookupTrusteeProxyOptions options = lookup.ProxyOptions.Clone();
                    options.ProviderInternalId = directory.InternalId;
                    options.LookupFormat = account;
                    options.LookupValue = "jdoe";
                    lookup.ProxyOptions = options;
                    Activity workflow = new ProxyPublisher().Publish(designed);

                    WorkflowEventArgs finished = server.Run(server.Publish(name, workflow));
                    Assert.True(finished is WorkflowCompletedEventArgs, (finished as WorkflowTerminatedEventArgs)?.Exception?.ToString());
                    WorkflowCompletedEventArgs completed = (WorkflowCompletedEventArgs)finished;
                    LookupTrustee found = ((CompositeActivity)completed.WorkflowDefinition).EnabledActivities.OfType<LookupTrusteeActivity>().Single().FoundTrustee;
                    Assert.Equal("jdoe", found.AccountName);
                }
            }
            finally
            {
                management.DeleteRegisteredSubscriber(subscriber);
                new OptionsSystem().DeleteExternalObject(profileId);
            }
        }
    }
}
