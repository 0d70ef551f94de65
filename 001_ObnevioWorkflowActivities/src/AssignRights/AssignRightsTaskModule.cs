/*
 * Runs an assign-rights task. It opens the task's entry from the database and grants or removes
 * the trustee's rights with one of two rights modules. During removal it turns a missing-entry COM
 * error into a warning. Both modules get the same arguments, with the stored integer scope cast
 * straight to LFEntryAceScope.
 */
using Obnevio.Connection.Lfso;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.AssignRights
{
    public sealed class AssignRightsTaskModule : ObnevioTaskModuleImpl<AssignRightsTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            // The entry is disposed when the task finishes, including when an exception is
            // rethrown.
            using (ILFEntry entry = Database.GetEntryById(Options.Entry.Id))
            {
                try
                {
                    // Servers at version 1040 and above and the repository access library's entries use
                    // AccessRightsModuleRA; older ones use AccessRightsModule with the database.
                    if ((int)Connection.Version >= 1040 || entry is IEntryInfo)
                    {
                        using (var accessRightsModule = new AccessRightsModuleRA())
                        {
                            accessRightsModule.SetRights(entry, Options.Options.AccessRights, Options.Options.Trustee, Options.Options.AddRights, (LFEntryAceScope)(Options.Options.AceScope), Options.Options.InheritRights);
                        }
                    }
                    else
                    {
                        using (var accessRightsModule = new AccessRightsModule(Database))
                        {
                            accessRightsModule.SetRights(entry, Options.Options.AccessRights, Options.Options.Trustee, Options.Options.AddRights, (LFEntryAceScope)(Options.Options.AceScope), Options.Options.InheritRights);
                        }
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    //
                    // This is the interop error given when the access control entry to remove does not exist.
                    //
                    const int ErrAceNotFound = -2147220358;
                    // Only removal tolerates the missing-entry error: it is recorded with
                    // AddWarning and the task finishes normally. The same error while adding, or
                    // any other COM error, is rethrown, and exceptions that are not COM exceptions
                    // are not caught here.
                    if (e.ErrorCode == ErrAceNotFound && Options.Options.AddRights == false)
                    {
                        AddWarning(e);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
    }
}
