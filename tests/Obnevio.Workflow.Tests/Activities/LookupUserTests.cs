using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.LookupUser.Runtime;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.Activities.Routing;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Operations;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's look up user and route steps, designed and published through the server, find a user of the repository's own
    // trustee directory, added to the server through its management service and taken from there into the workflow as the
    // designer does (the server reaches the repository through the system profile a subscriber links); without its
    // directory the step does not publish, and the server says why and keeps nothing.
    public class LookupUserTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            private readonly ObnevioManagementSystem management = new ObnevioManagementSystem();

            /// <summary>The path the entry has after a step renamed it after the tokens of the user the look up found.</summary>
            public string FindUser()
            {
                return Run(19106, (run, directory) =>
                {
                    LookupUserActivityProxy lookup = new LookupUserActivityProxy { DisplayName = "Find user" };
                    LookupTrusteeProxyOptions options = lookup.ProxyOptions.Clone();
                    options.ProviderInternalId = directory.InternalId;
                    options.LookupFormat = directory.Properties.Single(p => p.PropertyName == "account").PropertyName;
                    options.LookupValue = "jdoe";
                    lookup.ProxyOptions = options;
                    return new IActivityProxyEx[] { lookup, new RenameEntryActivityProxy { DisplayName = "Rename", ProfileId = run.Profile.ProfileId, NewName = "%(Find_user_Account) found %(Find_user_Results Found)" } };
                }, (run, root) => run.Repository.PathOf(run.Repository.FindEntry(this.entryId)));
            }

            /// <summary>The path the entry has after the route to user.</summary>
            public string RouteToUser()
            {
                return Run(19107, (run, directory) =>
                {
                    RoutingUserProxy route = new RoutingUserProxy { DisplayName = "Route", ProfileId = run.Profile.ProfileId };
                    RoutingActivityOptions options = route.RoutingOptions.Clone();
                    options.RoutingSelectionOption = RoutingActivityUserSelectionOption.FromToken;
                    options.RoutingDirectoryId = directory.InternalId;
                    options.RoutingLookupFormatName = directory.Properties.Single(p => p.PropertyName == "account").PropertyName;
                    options.RoutingUserData = "jdoe";
                    options.RouteToSpecifiedFolder = true;
                    options.SpecifiedFolder = "\\Routed";
                    route.RoutingOptions = options;
                    return new IActivityProxyEx[] { route };
                }, (run, root) => run.Repository.PathOf(run.Repository.FindEntry(this.entryId)));
            }

            /// <summary>The path the entry has after a route to all members of a group, to the folder given rather than to the members' folders, and the move steps published.</summary>
            public string RouteToGroupWithoutMemberFolders()
            {
                return Run(19102, (run, directory) =>
                {
                    run.Repository.AddGroup("Claims team").Members.Add("jdoe");
                    RoutingGroupProxy route = new RoutingGroupProxy { DisplayName = "Route", ProfileId = run.Profile.ProfileId };
                    RoutingActivityOptions options = route.RoutingOptions.Clone();
                    options.RoutingSelectionOption = RoutingActivityUserSelectionOption.FromToken;
                    options.RoutingDirectoryId = directory.InternalId;
                    options.RoutingLookupFormatName = directory.Properties.Single(p => p.PropertyName == "account").PropertyName;
                    options.RoutingUserData = "Claims team";
                    options.GroupRoutingOption = RouteToGroupMembersStyle.All;
                    options.RouteToGroupMemberFolders = false;
                    options.RouteToGroupFolder = false;
                    options.RouteToSpecifiedFolder = true;
                    options.SpecifiedFolder = "\\Routed";
                    route.RoutingOptions = options;
                    return new IActivityProxyEx[] { route };
                }, (run, root) => run.Repository.PathOf(run.Repository.FindEntry(this.entryId)) + ", moves: " + Moves(root));
            }

            static int Moves(Activity activity) =>
                (activity is Obnevio.Workflow.Activities.MoveEntry.MoveEntryTaskActivity ? 1 : 0) + (activity is CompositeActivity composite ? composite.Activities.Sum(Moves) : 0);

            /// <summary>What the publish of a look up whose directory the workflow lacks answered, and whether the server kept the workflow.</summary>
            public string[] PublishWithoutTheDirectory()
            {
                using (DesignedRun run = new DesignedRun(19108))
                {
                    LookupUserActivityProxy lookup = new LookupUserActivityProxy { DisplayName = "Find user" };
                    LookupTrusteeProxyOptions options = lookup.ProxyOptions.Clone();
                    options.ProviderInternalId = Guid.NewGuid().ToString();
                    options.LookupValue = "jdoe";
                    lookup.ProxyOptions = options;
                    string answer;
                    try
                    {
                        answer = "published as " + run.Publish(run.Design(lookup));
                    }
                    catch (InvalidOperationException error)
                    {
                        answer = error.Message;
                    }
                    using (var connection = new WorkflowConnection(WorkflowApplication.Default, run.Registration, "Kept?"))
                    {
                        connection.Connect();
                        return new[] { answer, connection.Database.GetPublishedWorkflow(run.Name, false) == null ? "not kept" : "kept" };
                    }
                }
            }

            private int entryId;

            // Publishes the designed workflow and runs it on a document as starting entry; what the check reads after. The
            // repository's directory is added to the server through its management service (AddUserProvider), and the workflow
            // takes it from the server as the steps' edit controls do, through a designer connected to the server.
            private protected string Run(int port, Func<DesignedRun, WorkflowTrusteeDirectory, IActivityProxyEx[]> steps, Func<DesignedRun, Activity, string> check)
            {
                using (DesignedRun run = new DesignedRun(port, management, new DirectoryServicesSystem()))
                {
                    run.Repository.AddUser("jdoe", "pw");
                    management.AddRegisteredSubscriber("Subscriber-" + run.Name);
                    try
                    {
                        management.LinkSubscriberToRepository("Subscriber-" + run.Name, run.Profile.Id);
                        WorkflowApplication.Default.Registration = run.Registration;
                        using (var designer = new WorkflowConnection(WorkflowApplication.Default, run.Registration, "Designer"))
                        {
                            designer.Connect();
                            var add = new OperationCommand(KnownOperation.CreateUserProvider);
                            add.SetParameter("Value", new UserProviderOptionsData { Name = run.Name, Type = UserProviderType.ObnevioUsers, Server = "localhost", Repository = run.Name, DistinguishedName = run.Repository.Guid.ToString() });
                            designer.ExecuteCommand(add);
                            LfSequentialWorkflowProxy designed = run.Design();
                            WorkflowTrusteeDirectory directory = designed.SynchronizeTrusteeDirectories(null, true).Single(d => d.Name == run.Name);
                            foreach (IActivityProxyEx step in steps(run, directory))
                                designed.AddChild(step);
                            Obnevio.RepositoryServer.Entry entry = run.Repository.Create(null, run.Repository.Root, "Claim 9", Obnevio.RepositoryServer.EntryKind.Document, false);
                            this.entryId = entry.Id;
                            return check(run, run.Complete(designed, entry).WorkflowDefinition);
                        }
                    }
                    finally
                    {
                        management.DeleteRegisteredSubscriber("Subscriber-" + run.Name);
                    }
                }
            }
        }

        // The user is found by account name, and the step's tokens (the found user's account, whether any was found) reach the next step.
        [Fact]
        public void UserFoundByAccountNameGivesItsTokensToTheNextStep()
        {
            Assert.Equal("\\jdoe found True", ManagementHost.InServerDomain<IsolatedRun>("Lookup").FindUser());
        }

        // Route to user: the user named is looked up in the directory, and the entry moved to the folder given.
        [Fact]
        public void RouteToUserMovesTheEntryForTheUserFound()
        {
            Assert.Equal("\\Routed\\Claim 9", ManagementHost.InServerDomain<IsolatedRun>("Route").RouteToUser());
        }

        // Route to all members of a group with the members' folders off: one move, to the folder given.
        [Fact]
        public void RouteToGroupWithoutMemberFoldersMovesTheEntryOnce()
        {
            Assert.Equal("\\Routed\\Claim 9, moves: 1", ManagementHost.InServerDomain<IsolatedRun>("RouteGroup").RouteToGroupWithoutMemberFolders());
        }

        // A look up whose directory the workflow does not hold: the publish answers the compiler's error and the server keeps nothing.
        [Fact]
        public void WithoutItsDirectoryTheStepIsNotPublished()
        {
            string[] result = ManagementHost.InServerDomain<IsolatedRun>("NoDirectory").PublishWithoutTheDirectory();
            Assert.Contains("Unable to find directory", result[0]);
            Assert.Equal("not kept", result[1]);
        }

        // Renaming the step whose token the custom folder names rewrites the folder and keeps the step's folder choices.
        [Fact]
        public void RenamingATokenOfTheCustomFolderKeepsTheFolderChoices()
        {
            var root = new LfSequentialWorkflowProxy { DisplayName = "Claims" };
            var workflow = new SequentialWorkflowCanvas(root);
            var manager = new LookupManagerActivityProxy { DisplayName = "Find manager" };
            var lookup = new LookupUserActivityProxy { DisplayName = "Find user" };
            root.AddChild(manager);
            root.AddChild(lookup);
            lookup.FolderOptions = new LookupTrusteeProxyFolderOptions { CustomFolderValueChecked = true, CustomFolderValue = "\\Staff\\%(Find_manager_Account)" };

            manager.DisplayName = "Boss";

            Assert.Equal("\\Staff\\%(Boss_Account)", lookup.FolderOptions.CustomFolderValue);
            Assert.True(lookup.FolderOptions.CustomFolderValueChecked);
        }

        // A look up's result with a warning, read back from inside the element that carries it, leaves the reader after its end.
        [Fact]
        public void AResultWithAWarningReadsBackToItsEnd()
        {
            LookupTrusteeTaskResult written = new LookupTrusteeTaskResult { ResultCount = 1 };
            written.Warnings.Add("No folder for jdoe");
            StringWriter text = new StringWriter();
            using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Results");
                written.WriteXml(writer, null);
                writer.WriteElementString("Next", "after");
                writer.WriteEndElement();
            }
            using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.MoveToContent();
                reader.ReadStartElement("Results");
                LookupTrusteeTaskResult read = new LookupTrusteeTaskResult();
                read.ReadXml(reader, null, null);
                Assert.Equal(new[] { "No folder for jdoe" }, read.Warnings);
                Assert.Equal("after", reader.ReadElementContentAsString("Next", ""));
            }
        }
    }
}
