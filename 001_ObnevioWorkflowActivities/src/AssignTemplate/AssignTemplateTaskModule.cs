/*
 * Runs the assign-template task: it opens the target entry and hands the field data and template
 * choice to FieldsHelper. Once the entry opens, it adds one AssignFieldDataTaskResult to the
 * results list, carrying any field values that failed plus the resulting template ID and name.
 */
namespace Obnevio.Workflow.Activities.AssignTemplate
{
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow;

    using System.Collections.Generic;
    using Obnevio.Connection.Lfso;

    using Obnevio.ComponentModel;
    using Obnevio.Serialization;

    /// <summary>
    /// Task module that will assign template/field values
    /// </summary>
    public sealed class AssignTemplateTaskModule : ObnevioTaskModuleImpl<AssignTemplateTaskOptions>
    {
        /// <summary>
        /// Executes the task
        /// </summary>
        protected override void OnExecute(List<object> results)
        {
            List<BadFieldValue> badFieldValues = new List<BadFieldValue>();
            using (ILFEntry entry = this.GetEntryById(this.Options.Entry.Id, true))
            {
                FieldsHelper.Result indexingResult = null;
                // The finally adds the result even when SetFieldsAndTemplate throws. The exception
                // still propagates, and the result then holds the bad field values gathered so far
                // but no template ID or name.
                try
                {
                    indexingResult = FieldsHelper.SetFieldsAndTemplate(this.Connection, entry, Options.Options.FieldData, Options.Options.Template, badFieldValues, this.Options.Options.OverrideDefaultForBlank);
                }
                finally
                {
                    AssignFieldDataTaskResult fieldResult = new AssignFieldDataTaskResult();
                    fieldResult.BadFieldValues.AddRange(badFieldValues);
                    if (indexingResult != null)
                    {
                        fieldResult.TemplateId = indexingResult.TemplateId;
                        fieldResult.TemplateName = indexingResult.TemplateName;
                    }

                    results.Add(fieldResult);
                }
            }
        }
    }
}
