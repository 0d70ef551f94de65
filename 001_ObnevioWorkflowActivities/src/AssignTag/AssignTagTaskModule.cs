/*
 * Carries out one tag-assignment task. It opens the entry named in the task options, hands both
 * tag lists to SetTagsModule, and passes each warning that module collected on as a task warning.
 */
using System.Collections.Generic;
using Obnevio.Connection.Lfso;
using Obnevio.Serialization;
using Obnevio.Workflow.Conditions;
using Obnevio.Connection;

namespace Obnevio.Workflow.Activities.AssignTag
{
    public sealed class AssignTagTaskModule : ObnevioTaskModuleImpl<AssignTagTaskOptions>
    {
        #region ObnevioTaskModuleImpl<TaskOptionsClass> overrides

        protected override void OnExecute(List<object> results)
        {

            using (ILFEntry entry = GetEntryById(
              this.Options.Entry.Id,
              true))
            {
                List<TagValue> tagsToApply = Options.Options.SetTagData;
                List<TagValue> tagsToRemove = Options.Options.RemoveTagData;

                // The entry and the module are both disposed when their using blocks end, and the
                // warnings are read before the module is disposed.
                using (SetTagsModule module = new SetTagsModule(this.Database))
                {
                    module.SetTags(entry, tagsToApply, tagsToRemove);

                    foreach (string warning in module.Warnings)
                    {
                        AddWarning(warning);
                    }
                }
            }
        }

        #endregion ObnevioTaskModuleImpl<TaskOptionsClass> overrides
    }
}
