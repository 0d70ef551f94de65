using System;
using System.Linq;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.Routing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.Compiler;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's look up user and route steps, published from their designer proxies, find a user of the repository's own
    // trustee directory (the server reaches the repository through the system profile a subscriber links).
    public class LookupUserTests : IDisposable
    {
        private readonly string name = "Lookup" + Guid.NewGuid().ToString("N");
        private readonly Obnevio.RepositoryServer.Repository repository;
        private readonly ObnevioManagementSystem management = new ObnevioManagementSystem();
        private int profileId;

        public LookupUserTests()
        {
            repository = Obnevio.RepositoryServer.Server.Open("localhost").CreateRepository(name, "admin", "secret");
            repository.AddUser("jdoe", "pw");
        }

        public void Dispose()
        {
            management.DeleteRegisteredSubscriber("Subscriber-" + name);
            new OptionsSystem().DeleteExternalObject(profileId);
        }

        // Publishes the designed workflow (its directory the repository's) and runs it on the document as starting entry.
        private Activity Run(Func<WorkflowTrusteeDirectory, Guid, IActivityProxyEx> step)
        {
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks, management, new DirectoryServicesSystem()))
            {
                ConnectionProfile profile = new ConnectionProfile(name, "localhost", name, "admin", "secret");
                profileId = ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() });
                management.AddRegisteredSubscriber("Subscriber-" + name);
                management.LinkSubscriberToRepository("Subscriber-" + name, profileId);
                WorkflowUserProvider provider = ServerApplication.GetSystem<DirectoryServicesSystem>().AddProvider(new UserProviderOptionsData
                    { Name = name, Type = UserProviderType.ObnevioUsers, Server = "localhost", Repository = name, DistinguishedName = repository.Guid.ToString() });

                LfSequentialWorkflowProxyBase designed = new LfSequentialWorkflowProxyBase { DisplayName = "Users" };
                string account = provider.Properties.AccountNameProperty.Name;
                WorkflowTrusteeDirectory directory = new WorkflowTrusteeDirectory { Name = name, QualifiedName = provider.ProviderQualifiedName };
                directory.Properties.Add(new WorkflowTrusteePropertyReference { PropertyName = account, PropertyDisplayName = account });
                designed.GetTrusteeDirectories(true).Add(directory);
                WorkflowConnectionProfile link = new WorkflowConnectionProfile { Name = name, Id = profileId };
                designed.AddChild(step(directory, link.ProfileId));
                Activity workflow = new ProxyPublisher().Publish(designed);
                workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });

                int documentId;
                using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo()))
                {
                    ILFDocument doc = (ILFDocument)connection.Repository.CreateNewEntry(LFEntryType.Document);
                    doc.Create("Claim 9", connection.Repository.RootFolder, null, false);
                    documentId = doc.ID;
                }
                WorkflowEventArgs finished = server.Run(server.Publish(name, workflow), new System.Collections.Generic.Dictionary<string, object> { { "LfEntryId", documentId } });
                Assert.True(finished is WorkflowCompletedEventArgs, (finished as WorkflowTerminatedEventArgs)?.Exception?.ToString());
                return ((WorkflowCompletedEventArgs)finished).WorkflowDefinition;
            }
        }

        [Fact]
        public void UserIsFoundByAccountNameInTheRepositoryDirectory()
        {
            Activity root = Run((directory, profile) =>
            {
                LookupUserActivityProxy lookup = new LookupUserActivityProxy { DisplayName = "Find user" };
                LookupTrusteeProxyOptions options = lookup.ProxyOptions.Clone();
                options.ProviderInternalId = directory.InternalId;
                options.LookupFormat = directory.Properties[0].PropertyName;
                options.LookupValue = "jdoe";
                lookup.ProxyOptions = options;
                return lookup;
            });
            Assert.Equal("jdoe", ((CompositeActivity)root).EnabledActivities.OfType<LookupTrusteeActivity>().Single().FoundTrustee.AccountName);
        }

        // Route to user: the user named is looked up in the directory, and the entry moved to the folder given.
        [Fact]
        public void RouteToUserMovesTheEntryForTheUserFound()
        {
            Run((directory, profile) =>
            {
                RoutingUserProxy route = new RoutingUserProxy { DisplayName = "Route", ProfileId = profile };
                RoutingActivityOptions options = route.RoutingOptions.Clone();
                options.RoutingSelectionOption = RoutingActivityUserSelectionOption.FromToken;
                options.RoutingDirectoryId = directory.InternalId;
                options.RoutingLookupFormatName = directory.Properties[0].PropertyName;
                options.RoutingUserData = "jdoe";
                options.RouteToSpecifiedFolder = true;
                options.SpecifiedFolder = "\\Routed";
                route.RoutingOptions = options;
                return route;
            });
            using (LFConnection connection = LFConnection.OpenConnection(new ConnectionProfile(name, "localhost", name, "admin", "secret").ToConnectionInfo()))
                Assert.NotNull(connection.Repository.GetEntryByPath("\\Routed\\Claim 9"));
        }
    }
}
