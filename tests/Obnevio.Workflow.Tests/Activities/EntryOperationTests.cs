using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Workflow.Runtime;
using Obnevio.Connection;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.CreateEntry;
using Obnevio.Workflow.Activities.Geolocation;
using Obnevio.Workflow.Activities.LfAdmin;
using Obnevio.Workflow.Activities.MigrateEntry;
using Obnevio.Workflow.Activities.MoveEntry;
using Obnevio.Workflow.Activities.RetrieveFieldValue;
using Obnevio.Workflow.Activities.RetrieveText;
using Obnevio.Workflow.Activities.Versioning;
using Obnevio.Workflow.Activities.Versioning.Runtime;
using Obnevio.Workflow.Activities.WebUrl;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Runtime;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's entry operations against the repository stand-in: version control in a published workflow, move,
    // shortcut and copy into folders made on the way (or required to exist), through their task modules.
    public class EntryOperationTests
    {
        // A field and a page's text read into tokens, version control, a shortcut, migration to a volume and a location in a published workflow, run by the task runtime on the workflow's
        // starting entry with the connection profile the server keeps; the history is read back by its module.
        [Fact]
        public void FieldVersionShortcutAndPlaceRunInAWorkflowOnTheStartingEntry()
        {
            ConnectionProfile profile = Repository(out int documentId, out int folderId);
            TaskDatabaseSubsystem tasks = new TaskDatabaseSubsystem();
            tasks.Create("workflowTasks");
            using (Runtime.Server server = new Runtime.Server(tasks))
            {
                string name = "Entries" + DateTime.UtcNow.Ticks;
                ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.ConnectionProfile, Value = profile.ToXML() }, true);
                WorkflowConnectionProfile link = new WorkflowConnectionProfile { Id = 1, Name = name };
                SequentialWorkflow workflow = new SequentialWorkflow { Name = "Workflow" };
                workflow.SetValue(WorkflowConnectionProfileCollection.ProfileCollectionProperty, new WorkflowConnectionProfileCollection { link });
                RetrieveFieldValueOptions customer = new RetrieveFieldValueOptions();
                customer.FieldNames.Add(new FieldNameInformation("Customer", null, FieldType.String));
                workflow.Activities.Add(new RetrieveFieldValueTaskActivity { Name = "Fields", ProfileId = link.ProfileId, Options = customer });
                WebUrlActivity links = new WebUrlActivity { Name = "Links", ProfileId = link.ProfileId, Options = new WebUrlActivityOptions() };
                links.Options.Urls.Add(new UrlOptions { TokenName = "Page", PropertyName = EntryInformation82.GetEntryPropertyName(0), ProfileId = link.ProfileId, BaseUrl = "http://localhost/WebAccess", LinkType = WebAccessLinkType.ViewEntry });
                workflow.Activities.Add(links);
                workflow.Activities.Add(new AddListFieldValueTaskActivity { Name = "Regions", ProfileId = link.ProfileId, Options = new AddListFieldValueOptions { FieldName = "Region", NewValues = { "South", "North" } } });
                workflow.Activities.Add(new VersionControlActivity { Name = "Version", ProfileId = link.ProfileId, Options = new VersionControlOptions { Comment = "approved for %(Fields_Customer) at %(Links_Page)", Labels = "final;;Q3" } });
                MoveEntryOptions shortcut = new MoveEntryOptions { Action = MoveEntryAction.CreateShortcut, Destination = new EntryPath("\\Cases", EntryPathValidation.CreateIt) };
                workflow.Activities.Add(new MoveEntryTaskActivity { Name = "Shortcut", ProfileId = link.ProfileId, Options = shortcut });
                workflow.Activities.Add(new MigrateEntryActivity { Name = "Archive", ProfileId = link.ProfileId, Options = new MigrateEntryOptions { VolumeInfo = new VolumeLookup(VolumeLookupType.FindByName, "%(Fields_Customer)Archive") } });
                workflow.Activities.Add(new RetrieveTextActivity { Name = "Text", ProfileId = link.ProfileId, Options = new RetrieveTextOptions { PageRange = "2" } });
                GeographyOptions place = new GeographyOptions { Action = ActivityAction.Assign, InputMode = InputMode.Point, PointLongitude = "13.5", PointLatitude = "52.25", GeoText = "Berlin" };
                workflow.Activities.Add(new GeolocationActivity { Name = "Place", ProfileId = link.ProfileId, Options = new GeolocationOptions(place) });
                int workflowId = server.Publish(name, workflow);

                WorkflowEventArgs finished = null;
                using (ManualResetEvent done = new ManualResetEvent(false))
                {
                    WorkflowRuntime runtime = server.GetWorkflowRuntime(workflowId);
                    runtime.WorkflowCompleted += (s, e) => { finished = e; done.Set(); };
                    runtime.WorkflowTerminated += (s, e) => { finished = e; done.Set(); };
                    server.CreateWorkflow(new WorkflowCreationDetails(workflowId, "Test rule", new Dictionary<string, object>
                    {
                        { "LfEntryId", documentId.ToString() }, { "LfEntryPath", "\\Inbox\\Invoice 7" }, { "LfRepository", profile.Repository }, { "LfServer", "localhost" },
                    }));
                    Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
                }
                System.Workflow.ComponentModel.Activity root = Assert.IsType<WorkflowCompletedEventArgs>(finished).WorkflowDefinition;
                Assert.Equal("Total 99", WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Text_Text)").TrimEnd());
            }

            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                Assert.True(connection.Repository.GetEntryByPath("\\Cases\\Invoice 7").IsShortcut);
            // The point is stored as extended well-known binary: little-endian point with SRID 4326, longitude, latitude.
            var stored = Server.Open("localhost").Repositories.Single(r => r.Name == profile.Repository).FindEntry(documentId);
            Assert.Equal("Berlin", stored.GeoText);
            Assert.Equal("AcmeArchive", Server.Open("localhost").Repositories.Single(r => r.Name == profile.Repository).GetVolume(stored.VolumeId).Name);
            Assert.Equal(new byte[] { 1, 1, 0, 0, 0x20, 0xE6, 0x10, 0, 0 }, stored.GeoObject.Take(9));
            Assert.Equal(new[] { 13.5, 52.25 }, new[] { BitConverter.ToDouble(stored.GeoObject, 9), BitConverter.ToDouble(stored.GeoObject, 17) });
            RetrieveVersionHistoryTaskResult history = (RetrieveVersionHistoryTaskResult)Version<RetrieveVersionHistoryTaskModule>(profile, documentId, (p, e) => new RetrieveVersionHistoryTaskOptions
            {
                Profile = p, Entry = e, Options = new RetrieveVersionHistoryOptions { WhichColumnsToShow = (int)(DocumentVersionColumns.Comments | DocumentVersionColumns.Labels) },
            }, out List<object> warnings).Single();
            Assert.Empty(warnings);
            Assert.Equal(new[] { "approved for Acme at http://localhost/WebAccess/index.aspx?db=" + profile.Repository + "#id=" + documentId + ";view=pages" }, history.ResultsByColumn.Values.First());
            // The list field gains the new choice once; the one it had stays.
            Assert.Equal(new[] { "North", "South" }, Server.Open("localhost").Repositories.Single(r => r.Name == profile.Repository).Fields.Single(f => f.Name == "Region").Choices);
            Assert.Contains("final", history.Summary.Plaintext);
            Assert.Contains("Q3", history.Summary.Plaintext);
        }

        // Create Entry makes a folder under a parent made on the way; asked again with ReturnExistingEntry it gives the same folder back.
        [Fact]
        public void CreateEntryMakesAFolderOnceAndThenReturnsIt()
        {
            ConnectionProfile profile = Repository(out int documentId, out int folderId);
            Func<CreateEntryTaskResult> create = () => (CreateEntryTaskResult)new CreateEntryTaskModule().Execute(new CreateEntryTaskOptions
            {
                Profile = new ObnevioTaskProfile { Profile = profile },
                Options = new CreateEntryOptions { EntryType = EntryCreateType.Folder, EntryName = "Acme ", ParentPath = new EntryPath("\\Inbox\\2026", EntryPathValidation.CreateIt), CreationOptions = AdvancedCreationOptions.ReturnExistingEntry },
            }).Single();
            CreateEntryTaskResult first = create(), again = create();
            Assert.True(first.CreatedNew);
            Assert.False(again.CreatedNew);
            Assert.Equal(first.OutputEntry.Id, again.OutputEntry.Id);
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                Assert.Equal(first.OutputEntry.Id, connection.Repository.GetEntryByPath("\\Inbox\\2026\\Acme").ID);
        }

        private static ConnectionProfile Repository(out int documentId, out int folderId)
        {
            string name = "Entries" + Guid.NewGuid().ToString("N");
            var repository = Server.Open("localhost").CreateRepository(name, "admin", "secret");
            repository.AddField("Customer", 1);
            repository.AddField("Region", 2).Choices.Add("North");
            repository.AddTemplate("Invoice", "Customer");
            repository.AddVolume("AcmeArchive");
            ConnectionProfile profile = new ConnectionProfile("entries", "localhost", name, "admin", "secret");
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
            {
                LFDatabase db = connection.Repository;
                folderId = LFEntryHelper.CreateFolder(db, db.RootFolder, "Inbox", false, true, null).ID;
                ILFDocument doc = (ILFDocument)db.CreateNewEntry(LFEntryType.Document);
                doc.Create("Invoice 7", db.GetEntryById(folderId) as ILFFolder, null, false);
                documentId = doc.ID;
                repository.FindEntry(documentId).Pages.AddRange(new[] { new Page { Text = "Net 30" }, new Page { Text = "Total 99" } });
                LFFieldData fields = doc.FieldData;
                fields.Template = db.GetTemplateByName("Invoice");
                fields.SetFieldValue("Customer", "Acme");
                fields.Update();
            }
            return profile;
        }

        private static MoveEntryTaskResult Move(ConnectionProfile profile, int id, MoveEntryAction action, string path, EntryPathValidation validation)
        {
            MoveEntryTaskOptions options = new MoveEntryTaskOptions { Profile = new ObnevioTaskProfile { Profile = profile }, Entry = new ObnevioTaskEntry { Id = id } };
            options.Options.Action = action;
            options.Options.Destination = new EntryPath(path, validation);
            return (MoveEntryTaskResult)new MoveEntryTaskModule().Execute(options).Single();
        }

        private static List<object> Version<TModule>(ConnectionProfile profile, int id, Func<ObnevioTaskProfile, ObnevioTaskEntry, IObnevioTaskOptions> options, out List<object> warnings)
            where TModule : ObnevioTaskModuleBase, new()
        {
            using (TModule module = new TModule())
            {
                List<object> results = module.Execute(options(new ObnevioTaskProfile { Profile = profile }, new ObnevioTaskEntry { Id = id, FullPath = "entry " + id }));
                warnings = module.Warnings;
                return results;
            }
        }

        [Fact]
        public void DestinationFoldersAreMadeOnTheWayOrMustExist()
        {
            ConnectionProfile profile = Repository(out int documentId, out int folderId);
            Assert.Throws<FailedToValidateFolderStructureException>(() => Move(profile, documentId, MoveEntryAction.Copy, "\\Missing", EntryPathValidation.Abort));
            // A document standing at the path is no folder either.
            Assert.Throws<FailedToValidateFolderStructureException>(() => Move(profile, folderId, MoveEntryAction.Copy, "\\Inbox\\Invoice 7", EntryPathValidation.Abort));
            MoveEntryTaskResult copied = Move(profile, documentId, MoveEntryAction.Copy, "\\", EntryPathValidation.Abort);
            Assert.False(copied.CreatedNew);
            Assert.NotEqual(documentId, copied.OutputEntry.Id);
            Assert.Equal("\\Invoice 7", copied.OutputEntry.FullPath);

            MoveEntryTaskResult moved = Move(profile, documentId, MoveEntryAction.Move, "\\Cases\\2026", EntryPathValidation.CreateIt);
            Assert.True(moved.CreatedNew);
            Assert.Equal("\\Cases\\2026\\Invoice 7", moved.OutputEntry.FullPath);
            Assert.Equal("\\Cases\\2026", moved.ParentEntry.FullPath);

            // A folder is not versioned: the task warns and does nothing.
            Version<VersionControlTaskModule>(profile, folderId, (p, e) => new VersionControlTaskOptions { Profile = p, Entry = e }, out List<object> warnings);
            Assert.Contains("entry " + folderId, Assert.Single(warnings).ToString());
        }
    }
}
