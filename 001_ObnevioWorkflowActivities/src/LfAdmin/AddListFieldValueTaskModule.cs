using System;
using System.Collections.Generic;
using System.Linq;
using Obnevio.Connection.Lfso;
using Obnevio.ComponentModel;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.LfAdmin
{
    /// <summary>
    /// Appends new entries to a list field and keeps the existing entries and their order.
    /// </summary>
    public class AddListFieldValueTaskModule : ObnevioTaskModuleImpl<AddListFieldValueTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            // Cache the local variables
            LFDatabase database = this.Database;
            string fieldName = this.Options.Options.FieldName;
            List<string> newListValues = this.Options.Options.NewValues;

            // Get the LFTemplateField by name
            LFTemplateField list = database.GetTemplateFieldByName(fieldName);

            // Warn if the specified field cannot be retrieved
            if (list == null)
            {
                // A missing or non-list field is reported as a warning and the step ends without
                // changing anything.
                this.AddWarning(WER.GetValidationError(WFErr.FieldNotFound, fieldName));
                return;
            }

            // Ensure value field refers to a List field
            if (list.GetFieldType() != FieldType.LtList)
            {
                this.AddWarning(WER.GetValidationError(WFErr.NotAListField, fieldName));
                return;
            }

            // Ensure the new list values are added without changing existing
            // entries
            HashSet<string> existingValues = new HashSet<string>();
            // The loop starts at 1 and runs through Count inclusive, so the list indexer is
            // one-based here.
            for (int i = 1; i <= list.Count; i++)
            {
                string existingValue = list[i];
                existingValues.Add(existingValue);
            }

            foreach (string newValue in newListValues)
            {
                // The set also takes each appended value, so a value repeated within NewValues is
                // appended only once.
                if (!existingValues.Contains(newValue))
                {
                    list.Append(newValue);
                    existingValues.Add(newValue);
                }
            }

            // Update the list
            list.Update();
            return;
        }
    }
}
