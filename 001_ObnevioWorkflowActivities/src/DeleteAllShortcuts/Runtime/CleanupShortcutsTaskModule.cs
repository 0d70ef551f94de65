using System;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.DeleteAllShortcuts.Runtime
{
    /// <summary>
    /// The backend implementation responsible for managing entries.
    /// </summary>
    internal class CleanupShortcutsTaskModule : ObnevioTaskModuleImpl<CleanupShortcutsTaskOptions>
    {
        #region ObnevioTaskModuleImpl Members
        /// <summary>
        /// Invokes when the <b>ObnevioTask</b> is executed by the ObnevioTask module.
        /// </summary>
        protected override void OnExecute(System.Collections.Generic.List<object> results)
        {
            // Each id is handled alone; a failure adds a warning and the loop goes on with the
            // next id.
            foreach (Int32 shortcutId in this.Options.EntryShortcutIds)
            {
                try
                {
                    ILFEntry lfEntryObj;
                    //For every shortcut id, delete the shortcut entry from the repository...
                    if (this.Connection.Repository.TryGetEntryById(shortcutId, out lfEntryObj) && lfEntryObj.IsShortcut)
                    {
                        lfEntryObj.Delete();
                    }
                    // The entry is disposed whether it was deleted or not.
                    if (lfEntryObj != null)
                        lfEntryObj.Dispose();
                }
                catch (Exception ex)
                {
                    // The id is attached to the exception so the warning can name the entry it
                    // belongs to.
                    ex.Data["EntryId"] = shortcutId;
                    this.AddWarning(ex);
                }
            }
        }


        #endregion
    }
}
