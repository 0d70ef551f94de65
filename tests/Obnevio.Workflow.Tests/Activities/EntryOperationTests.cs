/*
 * Exercises the entry-changing steps in two ways. Whole workflows are designed and completed
 * through DesignedRun inside an isolated application domain. Task modules are also executed
 * directly against a repository opened over a connection profile. The isolated scenarios seed
 * entries, fields, templates, tags and volumes, run several steps in sequence on one starting
 * entry, and return flattened strings that the facts compare. The direct tests build a fresh,
 * uniquely named repository with Repository, then call Move, Version or the create module to check
 * outputs, created-new flags and warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Connection;
using Obnevio.ComponentModel;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities;
using Obnevio.Workflow.Activities.AssignTag;
using Obnevio.Workflow.Activities.CreateEntry;
using Obnevio.Workflow.Activities.DeleteEntry;
using Obnevio.Workflow.Activities.RenameEntry;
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
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's entry operations against the repository stand-in: version control in a published workflow, move,
    // shortcut and copy into folders made on the way (or required to exist), through their task modules.
    public class EntryOperationTests
    {
        /// <summary>
        /// Runs in a separate domain via InServerDomain; every result is flattened to strings
        /// before crossing back.
        /// </summary>
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>
            /// A new document made under a folder made on the way; the starting entry copied, moved and renamed; an entry
            /// chosen in the designer deleted. The paths of the repository's entries after the run, the new one's kind.
            /// </summary>
            public string[] CreateCopyMoveRenameAndDelete()
            {
                using (DesignedRun run = new DesignedRun(19200))
                {
                    Obnevio.RepositoryServer.Repository repository = run.Repository;
                    Entry inbox = repository.Create(null, repository.Root, "Inbox", EntryKind.Folder, false);
                    Entry invoice = repository.Create(null, inbox, "Invoice 7", EntryKind.Document, false);
                    Entry draft = repository.Create(null, repository.Root, "Old draft", EntryKind.Document, false);
                    Guid profile = run.Profile.ProfileId;
                    var delete = new DeleteEntryActivityProxy { DisplayName = "Delete", ProfileId = profile };
                    // The entry to delete is fixed at design time by path, id, repository name,
                    // server and guid, so the step removes the draft rather than the starting
                    // entry.
                    delete.EntryInformation = new EntryInformation82(repository.PathOf(draft), draft.Id, run.Name, "localhost", draft.Guid);
                    // With PurgeEntry set, the expected listing holds no "Old draft" entry.
                    delete.Options.PurgeEntry = true;
                    // The steps run in order on the starting entry. Create makes Letter under a
                    // new Letters folder, Copy puts a copy of the invoice in Archive, Move then
                    // relocates the invoice itself into Cases, Rename acts on it there, and Delete
                    // removes the draft. Hence Cases holds "Invoice 8" while Archive keeps
                    // "Invoice 7".
                    run.Complete(run.Design(
                        new CreateEntryActivityProxy { DisplayName = "Create", ProfileId = profile, EntryType = EntryCreateType.Document, EntryName = "Letter", ParentPath = new EntryPath("\\Letters", EntryPathValidation.CreateIt) },
                        new MoveEntryTaskActivityProxy { DisplayName = "Copy", ProfileId = profile, Action = MoveEntryAction.Copy, NewPath = new EntryPath("\\Archive", EntryPathValidation.CreateIt) },
                        new MoveEntryTaskActivityProxy { DisplayName = "Move", ProfileId = profile, Action = MoveEntryAction.Move, NewPath = new EntryPath("\\Cases", EntryPathValidation.CreateIt) },
                        new RenameEntryActivityProxy { DisplayName = "Rename", ProfileId = profile, NewName = "Invoice 8" },
                        delete), invoice);
                    Entry letter = repository.GetEntry(null, "\\Letters\\Letter");
                    Func<Entry, IEnumerable<Entry>> all = null;
                    // all is declared null first so the lambda can call itself; it yields each
                    // child before that child's descendants and only descends into folders.
                    all = folder => repository.Children(folder).SelectMany(e => new[] { e }.Concat(e.IsFolder ? all(e) : new Entry[0]));
                    // Paths are sorted ordinally so the order does not depend on culture; the new
                    // entry's kind and the invoice's final path are appended after the listing.
                    return all(repository.Root).Select(repository.PathOf).OrderBy(p => p, StringComparer.Ordinal).Concat(new[] { letter.Kind.ToString(), repository.PathOf(invoice) }).ToArray();
                }
            }

            /// <summary>The text token, the shortcut, the place, volume and point, the history's comment, the list's choices,
            /// the history's summary, the repository's name and the entry's id.</summary>
            public string[] FieldVersionShortcutAndPlace()
            {
                using (DesignedRun run = new DesignedRun(19201))
                {
                    Obnevio.RepositoryServer.Repository repository = run.Repository;
                    repository.AddField("Customer", 1);
                    // Region starts with the choice North, so the list step that adds South and
                    // North must leave North only once.
                    repository.AddField("Region", 2).Choices.Add("North");
                    repository.AddTemplate("Invoice", "Customer");
                    repository.AddVolume("AcmeArchive");
                    Entry invoice = repository.Create(null, repository.Create(null, repository.Root, "Inbox", EntryKind.Folder, false), "Invoice 7", EntryKind.Document, false);
                    // Two pages are added so the text step's page range of 2 picks the second one,
                    // "Total 99".
                    invoice.Pages.AddRange(new[] { new Page { Text = "Net 30" }, new Page { Text = "Total 99" } });
                    repository.SetTemplate(null, invoice, repository.GetTemplate("Invoice").Id);
                    repository.SetField(null, invoice, "Customer", new object[] { "Acme" });
                    Guid profile = run.Profile.ProfileId;
                    var fields = new RetrieveFieldValueActivityProxy { DisplayName = "Fields", ProfileId = profile };
                    fields.FieldNames.Add(new FieldNameInformation("Customer", null, FieldType.String));
                    var links = new WebAccessUrlActivityProxy { DisplayName = "Links", ProfileId = profile };
                    // The link token is named Page, so the version comment refers to it as
                    // Links_Page.
                    links.WebUrls.Add(new EntryWebUrlProxy { TokenName = "Page", BaseUrl = "http://localhost/WebAccess", LinkType = WebAccessLinkType.ViewEntry });
                    var place = new GeolocationActivityProxy { DisplayName = "Place", ProfileId = profile };
                    place.GeoOptions = new GeographyOptions { Action = ActivityAction.Assign, InputMode = InputMode.Point, PointLongitude = "13.5", PointLatitude = "52.25", GeoText = "Berlin" };
                    // Order matters here. Fields and Links must run before Version, whose comment
                    // uses their tokens. They must also run before Archive, whose volume name
                    // resolves to AcmeArchive through %(Fields_Customer).
                    System.Workflow.ComponentModel.Activity root = run.Complete(run.Design(
                        fields,
                        links,
                        new AddListFieldValueTaskActivityProxy { DisplayName = "Regions", ProfileId = profile, Options = new AddListFieldValueOptions { FieldName = "Region", NewValues = { "South", "North" } } },
                        new VersionControlActivityProxy { DisplayName = "Version", ProfileId = profile, Options = new VersionControlOptions { Comment = "approved for %(Fields_Customer) at %(Links_Page)", Labels = "final;;Q3" } },
                        new MoveEntryTaskActivityProxy { DisplayName = "Shortcut", ProfileId = profile, Action = MoveEntryAction.CreateShortcut, NewPath = new EntryPath("\\Cases", EntryPathValidation.CreateIt) },
                        new MigrateEntryActivityProxy { DisplayName = "Archive", ProfileId = profile, TargetVolume = new VolumeLookup(VolumeLookupType.FindByName, "%(Fields_Customer)Archive") },
                        new RetrieveTextActivityProxy { DisplayName = "Text", ProfileId = profile, PageRange = "2" },
                        place), invoice).WorkflowDefinition;

                    // This profile names this run's repository and is used only to drive the
                    // history module directly after the workflow has completed.
                    var connection = new ConnectionProfile(run.Name, "localhost", run.Name, "admin", "secret");
                    // Only the comments and labels columns are requested, and Single fails unless
                    // exactly one result comes back. If the module warned, the joined warnings are
                    // returned in place of the comment so the failing assertion shows them.
                    RetrieveVersionHistoryTaskResult history = (RetrieveVersionHistoryTaskResult)Version<RetrieveVersionHistoryTaskModule>(connection, invoice.Id, (p, e) => new RetrieveVersionHistoryTaskOptions
                    {
                        Profile = p, Entry = e, Options = new RetrieveVersionHistoryOptions { WhichColumnsToShow = (int)(DocumentVersionColumns.Comments | DocumentVersionColumns.Labels) },
                    }, out List<object> warnings).Single();
                    // The point is stored as extended well-known binary: little-endian point with SRID 4326, longitude, latitude.
                    return new[]
                    {
                        WorkflowTokenManager.ForActivity(root).ResolveTokens(root, "%(Text_Text)").TrimEnd(),
                        repository.FindPath("\\Cases\\Invoice 7").IsShortcut.ToString(), invoice.GeoText, repository.GetVolume(invoice.VolumeId).Name,
                        BitConverter.ToString(invoice.GeoObject.Take(9).ToArray()), BitConverter.ToDouble(invoice.GeoObject, 9) + " " + BitConverter.ToDouble(invoice.GeoObject, 17),
                        warnings.Count == 0 ? history.ResultsByColumn.Values.First().Single() : string.Join("; ", warnings),
                        string.Join(" ", repository.GetField("Region").Choices.OrderBy(c => c)), history.Summary.Plaintext, run.Name, invoice.Id.ToString(),
                    };
                }
            }

            /// <summary>The starting entry's tags and their comments after the run.</summary>
            public string[] AssignAndRemoveTags()
            {
                using (DesignedRun run = new DesignedRun(19204))
                {
                    Tag draft = run.Repository.AddTag("Draft", false);
                    run.Repository.AddTag("Approved", false);
                    Entry invoice = run.Repository.Create(null, run.Repository.Root, "Invoice 7", EntryKind.Document, false);
                    // Draft is put on the entry directly with an empty comment, so the step has a
                    // tag to remove.
                    invoice.Tags[draft.Id] = "";
                    var tags = new AssignTagActivityProxy { DisplayName = "Tags", ProfileId = run.Profile.ProfileId };
                    tags.SetTagData.Add(new TagValue("Approved", "checked"));
                    tags.RemoveTagData.Add(new TagValue("Draft", null));
                    run.Complete(run.Design(tags), invoice);
                    // Each remaining tag is reported as its name, a colon and its comment.
                    return invoice.Tags.Select(t => run.Repository.GetTag(t.Key).Name + ": " + t.Value).ToArray();
                }
            }
        }

        // The entry steps as the designer makes them, published and run on a starting entry of a fresh repository.
        [Fact]
        public void EntriesAreCreatedCopiedMovedRenamedAndDeleted()
        {
            // The sorted paths come first, then the new entry's kind, then the invoice's final
            // path.
            Assert.Equal(new[] { "\\Archive", "\\Archive\\Invoice 7", "\\Cases", "\\Cases\\Invoice 8", "\\Inbox", "\\Letters", "\\Letters\\Letter", "Document", "\\Cases\\Invoice 8" },
                ManagementHost.InServerDomain<IsolatedRun>("Entries").CreateCopyMoveRenameAndDelete());
        }

        // A tag assigned with its comment and another removed on the starting entry.
        [Fact]
        public void TagsAreAssignedAndRemoved()
        {
            Assert.Equal(new[] { "Approved: checked" }, ManagementHost.InServerDomain<IsolatedRun>("Tags").AssignAndRemoveTags());
        }

        // A field and a page's text read into tokens, a web access link, a list field's new choices, version control, a shortcut,
        // migration to a volume and a location, as the designer makes them, published and run on the starting entry; the
        // history is read back by its module.
        [Fact]
        public void FieldVersionShortcutAndPlaceRunInAWorkflowOnTheStartingEntry()
        {
            // Indexes follow the returned array: 0 is the text, 1 to 5 are the shortcut, place,
            // volume, point header and coordinates, 6 is the comment, 7 the choices, 8 the
            // summary, 9 the repository name and 10 the entry id.
            string[] run = ManagementHost.InServerDomain<IsolatedRun>("Version").FieldVersionShortcutAndPlace();
            Assert.Equal("Total 99", run[0]);
            Assert.Equal(new[] { "True", "Berlin", "AcmeArchive", "01-01-00-00-20-E6-10-00-00", "13.5 52.25" }, run.Skip(1).Take(5));
            // The comment's tokens resolve to the customer value and to a link built from the base
            // URL, the repository name and the entry id, so the expected string is assembled from
            // run[9] and run[10].
            Assert.Equal("approved for Acme at http://localhost/WebAccess/index.aspx?db=" + run[9] + "#id=" + run[10] + ";view=pages", run[6]);
            // The list field gains the new choice once; the one it had stays.
            Assert.Equal("North South", run[7]);
            // The labels were given as "final;;Q3"; the summary only has to mention both non-empty
            // parts.
            Assert.Contains("final", run[8]);
            Assert.Contains("Q3", run[8]);
        }

        // Create Entry makes a folder under a parent made on the way; asked again with ReturnExistingEntry it gives the same folder back.
        [Fact]
        public void CreateEntryMakesAFolderOnceAndThenReturnsIt()
        {
            ConnectionProfile profile = Repository(out int documentId, out int folderId);
            // The folder name has a trailing space and the parent path does not exist yet; the
            // check by path at the end shows the stored name is "Acme" and that the missing parent
            // was made.
            Func<CreateEntryTaskResult> create = () => (CreateEntryTaskResult)new CreateEntryTaskModule().Execute(new CreateEntryTaskOptions
            {
                Profile = new ObnevioTaskProfile { Profile = profile },
                Options = new CreateEntryOptions { EntryType = EntryCreateType.Folder, EntryName = "Acme ", ParentPath = new EntryPath("\\Inbox\\2026", EntryPathValidation.CreateIt), CreationOptions = AdvancedCreationOptions.ReturnExistingEntry },
            }).Single();
            // The same options run twice: the first call creates the folder, and the second, with
            // ReturnExistingEntry, finds it and reports CreatedNew false with the same id.
            CreateEntryTaskResult first = create(), again = create();
            Assert.True(first.CreatedNew);
            Assert.False(again.CreatedNew);
            Assert.Equal(first.OutputEntry.Id, again.OutputEntry.Id);
            // A separate connection confirms the folder stands at the trimmed path.
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo(), LfsoVersion.Lfso90))
                Assert.Equal(first.OutputEntry.Id, connection.Repository.GetEntryByPath("\\Inbox\\2026\\Acme").ID);
        }

        /// <summary>
        /// Makes a repository with a unique name so tests never share state, and seeds it with the
        /// same field, list, template and volume as the isolated scenario. A connection then
        /// creates Inbox and Invoice 7 with two pages and Customer set, and the out parameters
        /// return the document and folder ids.
        /// </summary>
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
                // The pages are attached on the server-side entry, found by the id the connection
                // just returned.
                repository.FindEntry(documentId).Pages.AddRange(new[] { new Page { Text = "Net 30" }, new Page { Text = "Total 99" } });
                LFFieldData fields = doc.FieldData;
                // The template is set before the field value because Customer is the template's
                // field.
                fields.Template = db.GetTemplateByName("Invoice");
                fields.SetFieldValue("Customer", "Acme");
                fields.Update();
            }
            return profile;
        }

        /// <summary>
        /// Runs the move module once for one entry id with the given action and destination check,
        /// and returns its single result; Single throws if the module returns none or several.
        /// </summary>
        private static MoveEntryTaskResult Move(ConnectionProfile profile, int id, MoveEntryAction action, string path, EntryPathValidation validation)
        {
            MoveEntryTaskOptions options = new MoveEntryTaskOptions { Profile = new ObnevioTaskProfile { Profile = profile }, Entry = new ObnevioTaskEntry { Id = id } };
            options.Options.Action = action;
            options.Options.Destination = new EntryPath(path, validation);
            return (MoveEntryTaskResult)new MoveEntryTaskModule().Execute(options).Single();
        }

        /// <summary>
        /// Runs any task module with options built from the profile and the entry. The entry's
        /// FullPath is "entry " plus the id so warnings can be matched. The module's warnings are
        /// read before it is disposed and handed back through warnings.
        /// </summary>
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
            // With Abort, a missing destination folder throws instead of being created.
            Assert.Throws<FailedToValidateFolderStructureException>(() => Move(profile, documentId, MoveEntryAction.Copy, "\\Missing", EntryPathValidation.Abort));
            // A document standing at the path is no folder either.
            Assert.Throws<FailedToValidateFolderStructureException>(() => Move(profile, folderId, MoveEntryAction.Copy, "\\Inbox\\Invoice 7", EntryPathValidation.Abort));
            // Copying into the root, which exists, makes no folder, so CreatedNew is false while
            // the copy still gets a new id.
            MoveEntryTaskResult copied = Move(profile, documentId, MoveEntryAction.Copy, "\\", EntryPathValidation.Abort);
            Assert.False(copied.CreatedNew);
            Assert.NotEqual(documentId, copied.OutputEntry.Id);
            Assert.Equal("\\Invoice 7", copied.OutputEntry.FullPath);

            // With CreateIt, both missing levels are made, so CreatedNew is true and ParentEntry
            // is the new innermost folder.
            MoveEntryTaskResult moved = Move(profile, documentId, MoveEntryAction.Move, "\\Cases\\2026", EntryPathValidation.CreateIt);
            Assert.True(moved.CreatedNew);
            Assert.Equal("\\Cases\\2026\\Invoice 7", moved.OutputEntry.FullPath);
            Assert.Equal("\\Cases\\2026", moved.ParentEntry.FullPath);

            // A folder is not versioned: the task warns and does nothing.
            Version<VersionControlTaskModule>(profile, folderId, (p, e) => new VersionControlTaskOptions { Profile = p, Entry = e }, out List<object> warnings);
            // Assert.Single fails unless exactly one warning came back; that warning names the
            // folder by the FullPath Version set.
            Assert.Contains("entry " + folderId, Assert.Single(warnings).ToString());
        }
    }
}
