using System;
using System.Data.Common;
using System.Linq;
using Obnevio.Connection;
using Obnevio.Workflow.Activities.FindEntry;
using Obnevio.Workflow.Activities.ForEach;
using Obnevio.Workflow.Activities.Geolocation;
using Obnevio.Workflow.Activities.LookupUser;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.Proxies;
using Obnevio.Workflow.Activities.RenameEntry;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Database;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // Designed steps published and run over the server's two repository connections: the COM library (its option
    // UseLFSOForConnections) and the default, the repository access library.
    public class ConnectionLibraryTests
    {
        public class IsolatedRun : LookupUserTests.IsolatedRun
        {
            /// <summary>Under the COM library: the starting entry's path after a rename by the user looked up, its copy's path and its place's text.</summary>
            public string ComLibrarySteps()
            {
                ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                return Run(19450, (run, directory) =>
                {
                    LookupUserActivityProxy lookup = new LookupUserActivityProxy { DisplayName = "Find user" };
                    LookupTrusteeProxyOptions options = lookup.ProxyOptions.Clone();
                    options.ProviderInternalId = directory.InternalId;
                    options.LookupFormat = "account";
                    options.LookupValue = "jdoe";
                    lookup.ProxyOptions = options;
                    var place = new GeolocationActivityProxy { DisplayName = "Place", ProfileId = run.Profile.ProfileId };
                    place.GeoOptions = new GeographyOptions { Action = ActivityAction.Assign, InputMode = InputMode.Point, PointLongitude = "13.5", PointLatitude = "52.25", GeoText = "Berlin" };
                    return new IActivityProxyEx[]
                    {
                        lookup,
                        new RenameEntryActivityProxy { DisplayName = "Rename", ProfileId = run.Profile.ProfileId, NewName = "%(Find_user_Account) found" },
                        new MoveEntryTaskActivityProxy { DisplayName = "Copy", ProfileId = run.Profile.ProfileId, Action = MoveEntryAction.Copy, NewPath = new EntryPath("\\Archive", EntryPathValidation.CreateIt) },
                        place,
                    };
                }, (run, root) => string.Join("|", run.Repository.Children(run.Repository.Root).Where(e => !e.IsFolder).Select(e => run.Repository.PathOf(e) + " " + e.GeoText))
                    + "|" + string.Join("|", run.Repository.Children(run.Repository.FindPath("\\Archive")).Select(run.Repository.PathOf)));
            }

            /// <summary>Under the default connection: the warnings tracked by a Find Entries step whose loop follows it.</summary>
            public string[] FindEntriesWarnings()
            {
                using (DesignedRun run = new DesignedRun(19451))
                {
                    FindEntriesActivityProxy find = new FindEntriesActivityProxy { DisplayName = "Find", ProfileId = run.Profile.ProfileId };
                    find.EntryPath.FindById = false;
                    find.EntryPath.Path = "\\Outbox";
                    ForEachEntryActivityProxy loop = new ForEachEntryActivityProxy { DisplayName = "Loop" };
                    LfSequentialWorkflowProxy designed = run.Design(find, loop);
                    loop.SetBinding(ForEachActivityProxyBase.CollectionPropertyName, new ActivityBindingProxy(find, "OutputEntries"));
                    Guid instance = run.Complete(designed, null).WorkflowInstance.InstanceId;
                    using (DbHelper helper = new DbHelper())
                    using (DbConnection connection = helper.CreateSqlConnection())
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "select m.message from search_activity_messages a join search_message m using (message_id) join search_instance i using (search_id) where i.instance_id = @instance and a.activity_name = 'Find' and a.activity_message_type = 2";
                        CommandBuilder.AddParameterValue(command, "instance", instance);
                        using (DbDataReader reader = CommandExecutor.ExecuteReader(command, true))
                            return Enumerable.Range(0, int.MaxValue).TakeWhile(i => reader.Read()).Select(i => reader.GetString(0)).ToArray();
                    }
                }
            }
        }

        // The look up of a repository user, a rename, a copy and a place, run over the COM library.
        [Fact]
        public void EntryUserAndPlaceStepsRunOverTheComLibrary()
        {
            Assert.Equal("\\jdoe found Berlin|\\Archive\\jdoe found", ManagementHost.InServerDomain<IsolatedRun>("Com").ComLibrarySteps());
        }

        // Find Entries on a folder that isn't there tracks why it found nothing, and the workflow goes on to its end.
        [Fact]
        public void FindEntriesTracksTheFolderItDidNotFind()
        {
            Assert.Equal(new[] { "Error message of: Can not find a Entry with the name: '\\Outbox'" }, ManagementHost.InServerDomain<IsolatedRun>("Find").FindEntriesWarnings());
        }
    }
}
