/*
 * Puts one repository document under version control, using the comment and labels from the task
 * options. Before the connection opens, it switches one specific connection version to another. It
 * rejects folders with a warning, and it takes a write lock on the document around the version
 * control call.
 */
using System;
using System.Collections.Generic;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.Versioning.Runtime
{
    class VersionControlTaskModule : ObnevioTaskModuleImpl<VersionControlTaskOptions>
    {
        protected override void BeforeOpenConnection(ConnectionInfo connectionInformation)
        {
            // A connection requested at Lfso90 is switched to RepositoryAccess104 before the base
            // class opens it. Other versions pass through unchanged.
            if (connectionInformation.Version == LfsoVersion.Lfso90)
            {
                connectionInformation.Version = LfsoVersion.RepositoryAccess104;
            }
            base.BeforeOpenConnection(connectionInformation);
        }

        protected override void OnExecute(List<object> results)
        {
            using (var entry = GetEntryById(Options.Entry.Id, true))
            {
                if (entry.EntryType != LFEntryType.Document)
                {
                    // A folder id ends the task with a warning and no change.
                    Warnings.Add(WER.NewInvalidOperationException(WER.TaskMsg.ObjectIdRepresentsAFolder,
                        Options.Entry.FullPath));
                    return;
                }

                ILFDocument doc = (ILFDocument) entry;
                string comment = Options.ActivityOptions.Comment;
                string labels = Options.ActivityOptions.Labels;
                string[] splitLabels = null;

                if (!string.IsNullOrEmpty(labels))
                {
                    // Labels arrive as one ";"-separated string, and empty pieces are dropped, so
                    // "a;;b;" gives ["a", "b"]. Null or empty text passes null labels.
                    splitLabels = labels.Split(new []{';'}, StringSplitOptions.RemoveEmptyEntries);
                }

                // A write lock is taken before PutUnderVersionControl and released right after it.
                doc.LockObject(LFLockType.Write);
                doc.PutUnderVersionControl(comment, splitLabels);
                doc.UnlockObject();
            }
        }
    }
}
