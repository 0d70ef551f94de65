/*
 * Deletes the repository entries that the root activity has recorded as shortcuts for the
 * workflow's first subscription. OnExecuteTask opens a repository connection from the activity's
 * profile and reads the EntryShortcutCollection stored as a property on the root activity. It
 * looks up each shortcut's entry by id, deletes any entry it finds and disposes it. Finally it
 * releases the connection in a finally block and hands control to the base task execution.
 */
using System;
using System.Workflow.ComponentModel;
using System.ServiceModel;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;



namespace Obnevio.Workflow.Activities
{
    /// <summary>
    /// Deletes the shortcuts recorded on the root activity for the workflow's first subscription.
    /// </summary>
    public class DeleteShortcutsActivity : SingleEntryTaskObnevioActivityBase
    {
        /// <summary>
        /// Deletes the shortcuts recorded on the root activity for the workflow's first subscription.
        /// </summary>
        public DeleteShortcutsActivity() : base() { }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        /// <param name="executionContext"></param>
        /// <returns></returns>
        protected override ActivityExecutionStatus OnExecuteTask(ActivityExecutionContext executionContext)
        {
            Activity root = ActivityUtils.GetRootActivity(this);
            ConnectionInfo connectionInfo = this.GetProfile(executionContext).Profile.ToConnectionInfo();
            // The connection is opened before the try block, so the finally below only runs once
            // it exists.
            var connection = LFConnection.OpenConnection(connectionInfo, connectionInfo.Version);
            LFDatabase database = connection.Repository;

            try
            {
                Guid subscription = ActivityUtils.GetFirstSubscription(this);

                if (root != null)
                {
                    EntryShortcutCollection shortcuts = (EntryShortcutCollection)
                        root.GetValue(EntryShortcutCollection.EntryShortcutCollectionProperty);

                    if (shortcuts != null)
                    {
                        foreach (EntryShortcut shortcut in shortcuts.GetShortucts(subscription))
                        {
                            ILFEntry linkedEntry = null;
                            // Ids that no longer resolve to an entry are skipped rather than
                            // failing the activity.
                            if (database.TryGetEntryById(shortcut.EntryShortcutId, out linkedEntry))
                            {
                                linkedEntry.Delete();
                                linkedEntry.Dispose();
                            }
                        }
                    }
                }
            }
            finally
            {
                // The connection is cast through object and disposed only if it implements
                // IDisposable.
                IDisposable disposableConnection = (object)connection as IDisposable;
                if (disposableConnection != null)
                {
                    disposableConnection.Dispose();
                }
            }

            // Base task execution runs only after the deletions are done and the connection is
            // released.
            return base.OnExecuteTask(executionContext);
        }

        protected override IObnevioTaskOptions GetTaskOptions(System.Workflow.ComponentModel.ActivityExecutionContext context)
        {
            // No task options object is supplied for this activity.
            return null;
        }
    }
}
