/*
 * Runs a delete-links task in three steps: it gathers the source and target entries, deletes each
 * link on a source entry that matches the configured relationship and target filter, and warns if
 * asked when nothing was deleted. Folder inputs among the source and target entry files are first
 * expanded into the entries they list. Those entries are appended to the Sources and Targets
 * options, so the rest of the method works only with those two lists. Each link object is disposed
 * after it is checked.
 */
namespace Obnevio.Workflow.Activities.CreateLink
{
    using Obnevio.Connection.Lfso;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow.ComponentModel.IO;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class DeleteLinkTaskModule : ObnevioTaskModuleImpl<DeleteLinkTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            // Only files flagged as folders that exist are expanded; any other file in the list is
            // skipped here.
            foreach (var val in this.Options.SourceEntryFiles)
            {
                if (val.HasFlag(WorkflowFileFlags.Folder))
                {
                    var folder = new WFFileInfo(val.WorkflowPath);
                    if (folder.Exists)
                    {
                        // The Windows file reference is disposed as soon as the folder listing has
                        // been read.
                        using (var entryFolder = folder.GetWindowsFileReference())
                        {
                            this.Options.Sources.AddRange(EntryListing.GetEntries(entryFolder.WindowsPath));
                        }
                    }
                }
            }

            foreach (var val in this.Options.TargetEntryFiles)
            {
                if (val.HasFlag(WorkflowFileFlags.Folder))
                {
                    var folder = new WFFileInfo(val.WorkflowPath);
                    if (folder.Exists)
                    {
                        using (var entryFolder = folder.GetWindowsFileReference())
                        {
                            this.Options.Targets.AddRange(EntryListing.GetEntries(entryFolder.WindowsPath));
                        }
                    }
                }
            }

            var sourceIds = new List<ILFEntry>();
            var targetIds = new List<ILFEntry>();

            foreach (var si in this.Options.Sources)
            {
                // Shortcuts are not resolved, so links are read from the shortcut entry itself
                // rather than the entry it points to.
                var sourceEntry = this.GetEntryById(si.Id, resolveShortcut: false);
                sourceIds.Add(sourceEntry);
            }

            foreach (var st in this.Options.Targets)
            {
                var targetEntry = this.GetEntryById(st.Id, resolveShortcut: false);
                targetIds.Add(targetEntry);
            }

            // Target IDs go into a hash set so each link's ends can be tested without scanning the
            // target list.
            var targetIdsHash = new HashSet<Int32>();
            foreach (var target in targetIds)
            {
                targetIdsHash.Add(target.ID);
            }

            // The Any check on SourceName ignores case, like the name comparisons below.
            bool isRelationshipNamesAny = string.Equals(this.Options.SourceName, CommonWorkflowStrings.Any, StringComparison.OrdinalIgnoreCase);
            var deletedAnyLink = false;
            foreach (var id in sourceIds)
            {
                var relationships = id.FindLinks();
                foreach (var relationship in relationships)
                {
                    // A link qualifies if RemoveAll or Any applies, or if its type's source and
                    // target names match the configured pair in either order. In the same order
                    // the link must start at this source entry, and in the swapped order it must
                    // end at it, unless DeleteReverseAlso is set. For example, with SourceName
                    // Parent and TargetName Child, a Parent/Child link whose source is a different
                    // entry qualifies only when DeleteReverseAlso is true.
                    if (this.Options.RemoveAll ||
                        isRelationshipNamesAny ||
                        (string.Equals(this.Options.SourceName, relationship.LinkType.SourceName, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(this.Options.TargetName, relationship.LinkType.TargetName, StringComparison.OrdinalIgnoreCase) &&
                            (id.ID == relationship.Source.ID || this.Options.DeleteReverseAlso)) ||
                        (string.Equals(this.Options.SourceName, relationship.LinkType.TargetName, StringComparison.OrdinalIgnoreCase) &&
                            string.Equals(this.Options.TargetName, relationship.LinkType.SourceName, StringComparison.OrdinalIgnoreCase) &&
                            (id.ID == relationship.Target.ID || this.Options.DeleteReverseAlso)))
                    {
                        // Unless every entry is chosen, a link is deleted only when
                        // one of its ends is among the target entries.
                        if (this.Options.AllEntries
                            || targetIdsHash.Contains(relationship.Target.ID)
                            || targetIdsHash.Contains(relationship.Source.ID))
                        {
                            deletedAnyLink = true;
                            relationship.Delete();
                        }
                    }

                    // Dispose runs for every link found, whether it was deleted or skipped.
                    relationship.Dispose();
                }
            }

            // The warning is added only when no link at all was deleted across every source entry.
            if (!deletedAnyLink && this.Options.WarnIfDoesntExist)
            {
                this.AddWarning(string.Format(ActivityWarnings.DeleteLinks_NoLinksDeletedWarning));
            }
        }
    }
}
