using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.RepositoryAccess;
using Obnevio.RepositoryAccess.Records;
using Obnevio.Workflow;

namespace Obnevio.Connection.Lfso
{
    /// <summary>What taking an entry off a hold did.</summary>
    public enum DeleteHoldResult
    {
        Deleted,
        NullOrEmptyReason,
        EntryHasInheritedHold,
        EntryDoesNotHaveHold,
        HoldDoesNotExist,
    }

    /// <summary>
    /// The holds (records management) of an entry, over the repository client's holds of the entry's
    /// repository; the entry must come from a Repository Access connection (the COM libraries have no holds).
    /// </summary>
    public static class LFEntryHolds
    {
        /// <summary>
        /// Puts the entry on the hold of that reason, made with the due date when the repository has none yet; true
        /// when the due date had to be corrected (not a date: the hold is made without one).
        /// </summary>
        public static bool AddHold(this ILFEntry entry, string reason, string dueDate)
        {
            EntryInfo info = Info(entry);
            FreezeInfo hold = Find(info, reason);
            bool corrected = false;
            if (hold == null)
            {
                DateTime due = DateTime.MaxValue;
                if (!string.IsNullOrEmpty(dueDate) && !DateTime.TryParse(dueDate, out due))
                {
                    due = DateTime.MaxValue;
                    corrected = true;
                }
                hold = Freeze.Create(info.Session, reason, due == DateTime.MaxValue ? due : due.Date);
            }
            hold.AddEntry(info);
            return corrected;
        }

        /// <summary>Takes the entry off the hold of that reason.</summary>
        public static DeleteHoldResult DeleteAHold(this ILFEntry entry, string reason)
        {
            if (string.IsNullOrEmpty(reason))
                return DeleteHoldResult.NullOrEmptyReason;
            EntryInfo info = Info(entry);
            FreezeInfo hold = Find(info, reason);
            if (hold == null)
                return DeleteHoldResult.HoldDoesNotExist;
            if (hold.RemoveEntry(info))
                return DeleteHoldResult.Deleted;
            return hold.HoldsParentOf(info) ? DeleteHoldResult.EntryHasInheritedHold : DeleteHoldResult.EntryDoesNotHaveHold;
        }

        /// <summary>Takes the entry off every hold that holds it itself; returns the reasons of the holds it keeps through a folder above it.</summary>
        public static List<string> DeleteAllHolds(this ILFEntry entry)
        {
            EntryInfo info = Info(entry);
            List<string> inherited = new List<string>();
            using (FreezeInfoReader holds = Freeze.EnumAll(info.Session))
            {
                foreach (FreezeInfo hold in holds)
                {
                    hold.RemoveEntry(info);
                    if (hold.HoldsParentOf(info))
                        inherited.Add(hold.Reason);
                }
            }
            return inherited;
        }

        private static FreezeInfo Find(EntryInfo info, string reason)
        {
            using (FreezeInfoReader holds = Freeze.EnumAll(info.Session))
                return holds.FirstOrDefault(h => string.Equals(h.Reason, reason, StringComparison.OrdinalIgnoreCase));
        }

        private static EntryInfo Info(ILFEntry entry)
        {
            EntryInfo info = entry.BackingObject as EntryInfo;
            if (info == null)
                throw WER.NewNotSupportedException(WorkflowMessages.RecordsManagementMethodsAreNotSupported);
            return info;
        }
    }
}
