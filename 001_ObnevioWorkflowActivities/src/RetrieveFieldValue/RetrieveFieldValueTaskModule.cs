using System;
using System.Collections.Generic;
using System.Globalization;
using Obnevio.Connection.Lfso;
using Obnevio.Workflow.ComponentModel;

namespace Obnevio.Workflow.Activities.RetrieveFieldValue
{
    public sealed class RetrieveFieldValueTaskModule : ObnevioTaskModuleImpl<RetrieveFieldValueTaskOptions>
    {
#pragma warning disable CA1502
        protected override void OnExecute(List<object> results)
        {
            // The cast gives null when the entry does not take a template; such an entry has no
            // template name and no fields.
            using (ILFEntry entry = GetEntryById(Options.Entry.Id, true))
            {
                ILFHasTemplate hasTemplate = entry as ILFHasTemplate;

                // These lowered names are handed to RetrieveFieldData, but that method reads every
                // field in the expanded map.
                HashSet<string> fieldNames = new HashSet<string>();
                foreach (FieldNameInformation fieldInfo in Options.Options.FieldNames)
                {
                    // Add field name
                    fieldNames.Add(fieldInfo.Field.ToLowerInvariant());
                }

                RetrieveFieldValueTaskResult result = new RetrieveFieldValueTaskResult();

                string retrievedTemplateName = string.Empty;
                List<RetrieveFieldValueData> retrievedFieldValueData = new List<RetrieveFieldValueData>();
                if (hasTemplate != null)
                {
                    using (LFFieldData fieldData = hasTemplate.PreloadFields())
                    {
                        retrievedFieldValueData = RetrieveFieldData(fieldData, fieldNames, out retrievedTemplateName);
                    }
                }


                result.TemplateName = retrievedTemplateName;

                // A field named twice, even in different casing, is added to the result only once,
                // and it keeps the casing of its first use.
                HashSet<string> fieldRetrievedBefore = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (FieldNameInformation fieldInfo in Options.Options.FieldNames)
                {
                    if (!fieldRetrievedBefore.Add(fieldInfo.Field))
                    {
                        continue;
                    }

                    RetrieveFieldValueData fieldData = GetFieldData(retrievedFieldValueData, fieldInfo.Field);
                    if (fieldData != null)
                    {
                        // The configured casing overwrites the stored name; lookups in the
                        // activity ignore case either way.
                        fieldData.FieldName = fieldInfo.Field;
                        result.FieldData.Add(fieldData);
                    }
                }

                // Add the task result
                results.Add(result);
            }
        }
#pragma warning restore CA1502


        /// <summary>
        /// Flattens one value into strings and adds them to fieldValuesList. Arrays and enumerables
        /// are walked recursively, and null becomes an empty string.
        /// </summary>
        public static void ConvertFieldValue(object value, LFFieldType type, List<string> fieldValuesList)
        {
            // Handles binary data
            if (type == LFFieldType.Blob)
            {
                return;
            }

            // The return value of LFSO SDK object may be an array of Fields or a signle field
            if ((value is Array) || (value is IEnumerable<object>))
            {
                // Handles multi-line fields here
                var iterators = (System.Collections.IEnumerable)value;
                foreach (var item in iterators)
                {
                    ConvertFieldValue(item, type, fieldValuesList);
                }
                return;
            }

            // to handle date time types
            if (value is DateTime)
            {
                // for these fields, if LFSO SDK object gives returnobjectvalue as an DateTime,
                var field = (DateTime)value;

                // Date fields return date only
                if (type == LFFieldType.Date)
                {
                    // The pattern comes from the current culture, but formatting uses the
                    // invariant culture, so the separators are the ones the pattern itself spells
                    // out.
                    fieldValuesList.Add(field.ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern, CultureInfo.InvariantCulture));
                    return;
                }


                if (type == LFFieldType.Time)
                {
                    fieldValuesList.Add(field.ToString(DateTimeFormatInfo.CurrentInfo.LongTimePattern, CultureInfo.InvariantCulture));
                    return;
                }

                // Otherwise it could be datetime
                fieldValuesList.Add(field.ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern +
                    " " + DateTimeFormatInfo.InvariantInfo.LongTimePattern, CultureInfo.InvariantCulture));
                return;
            }

            // Not supoorted value or unassigned value are intentionally retrieved as NULL, return empty string
            if (value != null)
            {
                string stringValue = Convert.ToString(value);
                fieldValuesList.Add(stringValue);
                return;
            }

            fieldValuesList.Add(string.Empty);
        }


        /// <summary>
        /// Retrieve fields using fieldNames and compose them into RetrieveFieldValueData list.
        /// </summary>
        public static List<RetrieveFieldValueData> RetrieveFieldData(LFFieldData fieldData, HashSet<string> fieldNames, out string templateName)
        {
            var retrievedValueData = new List<RetrieveFieldValueData>();
            // Retrieve template name
            if (fieldData.Template != null)
            {
                // With no template, the name is an empty string, never null.
                templateName = fieldData.Template.Name;
            }
            else
            {
                templateName = string.Empty;
            }

            // expand field name map
            var fieldNameMap = fieldData.BuildExpandedFieldNameMap();

            // retrieve field
            foreach (var fieldNameToValuesPair in fieldNameMap)
            {
                var fieldName = fieldNameToValuesPair.Key;
                var value = fieldNameToValuesPair.Value;

                //get the field type
                LFFieldType type = fieldData.GetFieldType(fieldName);

                // Aggregate the result
                var fieldValuesList = new List<string>();
                ConvertFieldValue(value, type, fieldValuesList);

                // Save the value
                var fieldValueData = new RetrieveFieldValueData();
                fieldValueData.FieldType = Workflow.ComponentModel.FieldTypeConverter.ToWorkflowType(type);
                fieldValueData.FieldName = fieldName;
                fieldValueData.Data = fieldValuesList.ToArray();
                retrievedValueData.Add(fieldValueData);
            }

            return retrievedValueData;
        }

        /// <summary>
        /// Get field value by field name.
        /// </summary>
        public static RetrieveFieldValueData GetFieldData(List<RetrieveFieldValueData> fields, string fieldName)
        {
            foreach (RetrieveFieldValueData field in fields)
            {
                if (string.Equals(field.FieldName, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return field;
                }
            }
            return null;
        }
    }
}
