/*
 * Changes the owner of a repository entry as a workflow task and records the old and new owner
 * names in a result. It loads the entry by id and may follow a shortcut to its target. It then
 * clears the owner, stops with a warning when no trustee is given, or looks up the trustee by
 * name, numeric id or SID and sets it. A group trustee raises an exception.
 */
using System.Collections.Generic;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Connection.Lfso;

namespace Obnevio.Workflow.Activities.SetDocOwner
{
    public class SetDocOwnerTaskModule : ObnevioTaskModuleImpl<SetDocOwnerTaskOptions>
    {
        #region ObnevioTaskModuleImpl<SetDocOwnerTaskOptions> Members

        protected override void OnExecute(List<object> results)
        {
            SetDocOwnerTaskResult result = new SetDocOwnerTaskResult();

            ILFEntry entry = GetEntryById(this.Options.Entry.Id, true);

            //set owner
            ILFEntry changeOwner = entry;

            //Check to see if shortcut.
            if (entry is ILFShortcut && this.Options.Options.ResolveShortcuts)
            {
                // With ResolveShortcuts set, the owner of the target entry changes and the
                // shortcut itself is left alone.
                changeOwner = ((ILFShortcut)entry).EntryReferenced;
            }

            ILFSecurableTrustee newTrustee = null;
            // Clearing takes precedence over any name or id. An empty string is recorded as the
            // new owner.
            if (this.Options.Options.ClearOwner)
            {
                result.OldUserName = changeOwner.OwnerName;
                changeOwner.SetOwner(null);
                changeOwner.Update();
                result.NewUserName = string.Empty;
                results.Add(result);
                return;
            }

            // When the owner should be the initiator but no name is given, the task adds a warning
            // and leaves the owner unchanged, so the old and new names are equal.
            if (this.Options.Options.ToInitiator && string.IsNullOrEmpty(this.Options.Options.TrusteeName))
            {
                this.Warnings.Add(ActivityWarnings.SetOwnerActivity_NoInitiator);
                result.OldUserName = changeOwner.OwnerName;
                result.NewUserName = changeOwner.OwnerName;
                results.Add(result);
                return;
            }

            // The name is checked before the id, so it wins when both are set.
            if (!string.IsNullOrEmpty(this.Options.Options.TrusteeName))
            {
                //By name.
                newTrustee = Database.GetTrusteeByName(this.Options.Options.TrusteeName);
            }
            else if (!string.IsNullOrEmpty(this.Options.Options.TrusteeId))
            {
                // For example, "12" parses and is looked up as a numeric trustee id, while any
                // text that does not parse goes to the SID lookup.
                int i;
                //By dominant id|sid.
                if (int.TryParse(this.Options.Options.TrusteeId, out i))
                {
                    newTrustee = Database.GetTrustee(i);
                }
                else
                {
                    newTrustee = Database.GetTrusteeBySID(this.Options.Options.TrusteeId);
                }
            }
            else
            {
                this.Warnings.Add(WER.GetErrorMessage(WFErr.BlankUserName));
                result.OldUserName = changeOwner.OwnerName;
                result.NewUserName = changeOwner.OwnerName;
                results.Add(result);
                return;
            }

            //Check for group.
            if(newTrustee.IsUser == false)
            {
                // Throwing here means the owner is not changed and no result is added.
                throw WER.NewException(WFErr.TrusteeMustBeAUser);
            }

            result.OldUserName = changeOwner.OwnerName;
            changeOwner.SetOwner(newTrustee);
            changeOwner.Update();
            // The new name is read back after Update rather than taken from the input.
            result.NewUserName = changeOwner.OwnerName;

            results.Add(result);
        }

        #endregion
    }

}
