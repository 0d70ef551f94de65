namespace Obnevio.Workflow.Activities.AssignTemplate
{
    using Obnevio.ComponentModel;
    using Obnevio.Connection;
    using Obnevio.Connection.Lfso;
    using Obnevio.Workflow.ComponentModel;
    using Obnevio.Workflow;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Globalization;

    /// <summary>
    /// The Class with code relating to assigning fields and templates.
    /// </summary>
    internal class FieldsHelper
    {
        /// <summary>
        /// Assign fields and template on an entry.
        /// </summary>
        /// <param name="connection">The Obnevio connection.</param>
        /// <param name="entry">The entry on which to assign fields and template.</param>
        /// <param name="fieldData">The field data to assign.</param>
        /// <param name="templateOptions">The template to assign.</param>
        /// <param name="badFieldValues">A list to populate with the fields that could not be set.</param>
        /// <param name="overrideDefaultForBlank">Whether blank values override field defaults.</param>
        /// <returns>The assigned template and whether the operation completed.</returns>
        public static Result SetFieldsAndTemplate(LFConnection connection, ILFEntry entry, List<AssignFieldActivityData> fieldData, TemplateOptions templateOptions, List<BadFieldValue> badFieldValues, bool overrideDefaultForBlank)
        {
            Result result = new Result();

            // Handle shortcuts
            if (entry.IsShortcut)
            {
                // A shortcut is replaced by the entry it references, so both the lock and the
                // fields apply to the target, not to the shortcut itself.
                entry = ((ILFShortcut)entry).EntryReferenced;
            }

            // Initial state
            bool locked = false;
            LFFieldData fields = null;
            Dictionary<string, object> oldFieldValues = null;
            LFDatabase repository = connection.Repository;
            LFTemplate formerTemplate = null;
            LFTemplate template = null;

            // Create a new error handler class to pass around.
            BadFieldHandling errorHandler = new BadFieldHandling(repository);

            //Intentionally setting this to false in case the SetFields() methods ends up not being called and this property is not initialized.
            errorHandler.UseSafeMethod = false;

            try
            {
                // Get the LFAttributes, and if it fails, don't bother continuing
                ILFHasTemplate entryHasFields = entry as ILFHasTemplate;

                if (entryHasFields == null)
                {
                    // Entries that cannot carry a template return a result whose Success is false
                    // and whose TemplateId is 0.
                    return result;
                }

                // Only lock if necessary
                if (!entry.IsLocked)
                {
                    entry.LockObject(LFLockType.Write);
                    // locked is true only when this call took the lock, so the finally block never
                    // releases a lock held by someone else.
                    locked = true;
                }

                // Field definitions - Warning: fields is unavailable (throws error) when
                // setting multiple off of a directory that contains no files...
                fields = entryHasFields.FieldData;
                formerTemplate = fields.Template;
                string formerTemplateName = (formerTemplate != null) ? formerTemplate.Name : null;
                bool isTemplateChanged = false;

                // Figure out the template that must be set
                if (templateOptions.Action == AssignTemplateAction.AssignByName)
                {
                    // TemplateName is not worked into the check for templates below because we
                    // would like to maintain the same exceptional behavior.
                    if (!string.IsNullOrEmpty(templateOptions.TemplateName) && !string.Equals(templateOptions.TemplateName, formerTemplateName))
                    {
                        // Only a name that differs from the current template, with an exact,
                        // case-sensitive comparison, loads a template; a null or empty name leaves
                        // template null.
                        template = repository.GetTemplateByName(templateOptions.TemplateName);
                        isTemplateChanged = true;
                        
                    }
                }
                else if (templateOptions.Action == AssignTemplateAction.Remove)
                {
                    // With any action other than AssignByName or Remove, template stays null and
                    // the block below is skipped.
                    template = null;
                }

                // Set the template first (if qualifies)
                if (template != null || templateOptions.Action == AssignTemplateAction.Remove)
                {
                    if (fields.SupportsKeepOldValues)
                    {
                        // KeepOldValues is set to the inverse of RemoveTemplateFields, so the old
                        // field values survive the template switch unless removal was requested.
                        fields.KeepOldValues = !templateOptions.RemoveTemplateFields;
                    }

                    // The template is applied before any field values are set, so that the new
                    // template's fields can be found by name.
                    fields.Template = template;

                    // Remove fields that are supposed to go away when this
                    // template is changed. This is done by count, starting from
                    // the highest index to the lowest, as we are removing fields.
                    if (isTemplateChanged && formerTemplate != null && templateOptions.RemoveTemplateFields)
                    {
                        // The loop goes from FieldCount down to 1, so removing a field never
                        // shifts the index of a field that is still to be visited; the field
                        // indexes are 1-based.
                        for (int i = fields.FieldCount; i > 0; i--)
                        {
                            string curFieldName = fields.GetFieldName(i);
                            if (fields.IsTemplateField(curFieldName))
                            {
                                fields.RemoveField(curFieldName);
                            }
                        }
                    }
                }

                // Set the ID and name immediately after setting the template
                if (template != null)
                {
                    result.TemplateId = template.ID;
                    result.TemplateName = template.Name;
                }
                else if (templateOptions.Action != AssignTemplateAction.Remove && formerTemplate != null)
                {
                    // No new template was applied, so the entry keeps its current template.
                    result.TemplateId = formerTemplate.ID;
                    result.TemplateName = formerTemplate.Name;
                }
                else
                {
                    // The resolved template was empty, which is valid if they
                    // specified an empty string for the template name. Indicate
                    // to them that we cleared the metadata.
                    result.TemplateId = -1;
                    // TemplateId -1 with an empty name tells callers that no template is assigned
                    // after the call, for example when a Remove action succeeds.
                    result.TemplateName = string.Empty;
                }

                // Set field data if it was specified.
                if (fieldData != null && fieldData.Count > 0)
                {
                    // Field group handling runs only if at least one target field belongs to a
                    // group, on the current fields or, when the template is changing, on the new
                    // template.
                    bool isFieldGroupOperation = IsFieldGroupOperation(fieldData, fields, isTemplateChanged);
                    if (isFieldGroupOperation)
                    {
                        // Duplicate the pre-existing multivalued group field and add the new entries with no value
                        var existingFields = fields.BuildExpandedFieldNameMap(); // This returns only the expanded values (not the entire field group as specified by Number Of Repeated Fields).
                        foreach (AssignFieldActivityData item in fieldData)
                        {
                            if (item.IsMultiValuedField && item.Append)
                            {
                                List<object> fieldValues;
                                if (!existingFields.TryGetValue(item.Field, out fieldValues))
                                {
                                    fieldValues = new List<object>();
                                    // A group field that has no values yet under a newly assigned
                                    // template is padded first, so appended values line up after
                                    // the existing rows of its group.
                                    if (isTemplateChanged && formerTemplate != null && template != null)
                                    {
                                        int fieldGroupId;
                                        if ((fieldGroupId = template.GetFieldGroupId(item.Field)) > 0)
                                        {
                                            int maxLength = 0;
                                            foreach (KeyValuePair<string, List<object>> kvp in existingFields)
                                            {
                                                int x = template.GetFieldGroupId(kvp.Key);
                                                if (x == fieldGroupId && kvp.Value.Count > maxLength)
                                                {
                                                    // For example, if other fields in the same group
                                                    // hold 3 and 2 values, 3 empty strings are added
                                                    // before the new values.
                                                    maxLength = kvp.Value.Count;
                                                }
                                            }

                                            for (int i = 0; i < maxLength; i++)
                                            {
                                                fieldValues.Add(string.Empty);
                                            }
                                        }
                                    }
                                }

                                List<object> newFieldValues = ConvertFieldValue(item.Data, item.FieldType, connection.Version);
                                fieldValues.AddRange(newFieldValues);

                                // These fields will be set below not appended.
                                item.Append = false;
                                item.RuntimeData = fieldValues;
                            }
                        }
                    }

                    // Try to set all fields. If it fails, retry either
                    // with forced commits only, or by retrying for each field
                    if (!SetFields(fieldData, null, fields, errorHandler, overrideDefaultForBlank))
                    {
                        // Go straight to the "safe" method if it was flagged.
                        bool hasMoreAttempts = errorHandler.UseSafeMethod;
                        if (!hasMoreAttempts)
                        {
                            // Reload the fields and retry.
                            fields = entryHasFields.PreloadFields();

                            // Reapply the template on the reloaded fields.
                            if (template != null || templateOptions.Action == AssignTemplateAction.Remove)
                            {
                                fields.Template = template;
                            }

                            // The retry passes oldFieldValues, which is never assigned in this
                            // method and so stays null.
                            errorHandler.RetryAttempt = true;

                            // If the fields were set after preloading fields, we successfully finished.
                            hasMoreAttempts = !SetFields(fieldData, oldFieldValues, fields, errorHandler, overrideDefaultForBlank);
                        }

                        if (hasMoreAttempts)
                        {
                            // StraightToSafeMethod is set when the first update failed with an
                            // unknown error, which can leave the cached entry state out of step
                            // with the stored fields.
                            if (errorHandler.StraightToSafeMethod && entry is IEntryInfo)
                            {
                                // The entry is not in sync with the fields; sync it.
                                ((IEntryInfo)entry).Reset();
                            }

                            // Setting the fields in "Safe" mode, one by one.
                            SetFieldsSafe(fieldData, oldFieldValues, entryHasFields, errorHandler, overrideDefaultForBlank);

                            // Success. Update the template if we have one.
                            // First, make sure the template was actually changed prior to doing this
                            if (template != null || templateOptions.Action == AssignTemplateAction.Remove)
                            {
                                fields = entryHasFields.PreloadFields();
                                if (fields.SupportsKeepOldValues)
                                {
                                    // KeepOldValues is forced to true so that reapplying the
                                    // template does not drop the values just saved one at a time.
                                    fields.KeepOldValues = true;
                                }
                                
                                fields.Template = template;
                                fields.Update();
                            }
                        }
                    }
                }
                else
                {
                    // Save the template - in particular, this is
                    // the case for when we are removing the template.
                    fields.Update();
                }
            }
            finally
            {
                // The lock is released only if this method took it and the entry still reports it
                // as locked.
                if (locked && entry.IsLocked)
                {
                    entry.UnlockObject();
                }

                if (template != null)
                {
                    template.Dispose();
                }

                if (fields != null)
                {
                    fields.Dispose();
                }

                // Bad values are copied out in finally, so the caller gets them even when an
                // exception escapes.
                badFieldValues.AddRange(errorHandler.BadFieldValues);
            }

            // Success is reached only when no exception escaped; fields that were skipped or
            // rejected appear as bad values, not as a failure.
            result.Success = true;

            return result;
        }

        /// <summary>
        /// Determing if the Assign Fields activity is operating on multi-value (field group) fields.
        /// </summary>
        /// <param name="fieldData">The field data to assign.</param>
        /// <param name="fields">The expanded template's fields.</param>
        /// <param name="isChangingTemplate">No field group modification if changing templates.</param>
        /// <returns>Returns true if the Assign Fields activity is operating on multi-value (field group) fields.</returns>
        private static bool IsFieldGroupOperation(List<AssignFieldActivityData> fieldData, LFFieldData fields, bool isChangingTemplate)
        {
            foreach (AssignFieldActivityData item in fieldData)
            {
                // A field group ID greater than 0 marks a field as part of a group; 0 or less
                // means it is standalone.
                int fieldGroup = fields.GetFieldGroup(item.Field);
                if (fieldGroup > 0)
                {
                    return true;
                }
                else if (isChangingTemplate && fields.Template != null)
                {
                    fieldGroup = fields.Template.GetFieldGroupId(item.Field);
                    if (fieldGroup > 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Assign field values, but "safely", which is to say, catching all the errors for multiple fields.
        /// </summary>
        /// <param name="fieldData">The field data to assign.</param>
        /// <param name="oldFieldValues">A dictionary of template field values. Key is field and value is value.</param>
        /// <param name="templatedEntry">The entry containing the template and fields.</param>
        /// <param name="errorHandler">An errorHanlder object containing metadata about bad fields and errors.</param>
        private static void SetFieldsSafe(List<AssignFieldActivityData> fieldData, Dictionary<string, object> oldFieldValues, ILFHasTemplate templatedEntry, BadFieldHandling errorHandler, bool overrideDefaultForBlank)
        {
            // Each save happens on its own, and after a failure the field set is reloaded before
            // the next field.
            LFFieldData fields = templatedEntry.PreloadFields();
            
            foreach (AssignFieldActivityData dataItem in fieldData)
            {
                string name = dataItem.Field;
                string[] data = dataItem.Data;
                bool isMultiValued = dataItem.HasFlag(AssignFieldActivityFlags.MultiValued);
                bool append = dataItem.HasFlag(AssignFieldActivityFlags.Append);
                bool hasData = data != null && data.Length > 0;

                // Fields already reported as bad are skipped, so each field is reported at most
                // once.
                BadFieldValue badValue = GetBadValueField(errorHandler.BadFieldValues, name);
                try
                {
                    if (badValue == null)
                    {
                        if (fields == null)
                        {
                            fields = templatedEntry.PreloadFields();
                        }

                        // Unlike SetFields, an append is decided here by whether there is new
                        // data, not by whether the field already holds a value.
                        if (hasData && isMultiValued && append)
                        {
                            AppendFieldValue(fields, name, isMultiValued, dataItem.FieldType, data);
                        }
                        else
                        {
                            SetFieldValue(fields, name, isMultiValued, dataItem.FieldType, data, dataItem.RuntimeData, overrideDefaultForBlank);
                        }
                        fields.Update();
                    }
                }
                catch (Exception ex)
                {
                    Exception exceptionCaught = ex;
                    badValue = new BadFieldValue();
                    if (ex is ExternalException)
                    {
                        // This COM error code is replaced with a fixed code, so that it is
                        // reported through the LFSO path below.
                        if (((ExternalException)ex).ErrorCode == -2147352571)
                        {
                            exceptionCaught = new COMException(ex.Message, unchecked((int)0xC0042339));
                        }
                    }

                    if (LFSOException.IsLFSOException(exceptionCaught))
                    {
                        LFSOException lfsoEx = new LFSOException(exceptionCaught);
                        exceptionCaught = lfsoEx;
                        badValue.ErrorCode = lfsoEx.ErrorCode;
                    }

                    badValue.FieldName = name;
                    badValue.ErrorMessage = String.Format("{0} [{1}]", exceptionCaught.Message, name);
                    
                    if (exceptionCaught is ExternalException)
                    {
                        // A code already taken from LFSOException takes precedence over the raw
                        // COM code.
                        if (badValue.ErrorCode == 0)
                        {
                            badValue.ErrorCode = ((ExternalException)exceptionCaught).ErrorCode;
                        }
                    }

                    // As a result, we need to reload our field pointer so we keep things in sync
                    errorHandler.BadFieldValues.Add(badValue);
                    // Setting fields to null makes the next field reload a fresh set, because the
                    // failed set may be out of step with what is stored.
                    fields = null;
                }
            }
        }

        /// <summary>
        /// Set field values
        /// </summary>
        /// <param name="fieldData">The field data to assign.</param>
        /// <param name="oldFieldValues">A dictionary of template field values. Key is field and value is value.</param>
        /// <param name="fields">The field definitions being used.</param>
        /// <param name="errorHandler">An errorHanlder object containing metadata about bad fields and errors.</param>
        /// <returns>True if successful, false if unsuccessful</returns>
        private static bool SetFields(List<AssignFieldActivityData> fieldData, Dictionary<string, object> oldFieldValues, LFFieldData fields, BadFieldHandling errorHandler, bool overrideDefaultForBlank)
        {
            try
            {
                foreach (AssignFieldActivityData dataItem in fieldData)
                {
                    string name = dataItem.Field;
                    string[] data = dataItem.Data;

                    bool isMultiValued = dataItem.HasFlag(AssignFieldActivityFlags.MultiValued);
                    bool append = dataItem.HasFlag(AssignFieldActivityFlags.Append);
                    // This reads the current value of every field before any of them is set, so an
                    // unknown field name fails here, in the outer catch.
                    bool hasPreexistingFieldValue = fields.GetFieldValue(name) != null;

                    BadFieldValue badValue = GetBadValueField(errorHandler.BadFieldValues, name);
                    try
                    {
                        if (badValue == null)
                        {
                            // An append is used only when the field already holds a value;
                            // otherwise the values are set directly.
                            if (hasPreexistingFieldValue && isMultiValued && append)
                            {
                                AppendFieldValue(fields, name, isMultiValued, dataItem.FieldType, data);
                            }
                            else
                            {
                                SetFieldValue(fields, name, isMultiValued, dataItem.FieldType, data, dataItem.RuntimeData, overrideDefaultForBlank);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WfLog.Trace(ex);

                        // If setting a single field causes an error, flip over to the safe
                        // method right away
                        errorHandler.UseSafeMethod = true;
                        // A failure while setting a single value, before anything is saved, always
                        // goes straight to the safe path and skips the preload retry.
                        return false;
                    }
                }

                // Now write it into the database.
                fields.Update();
                return true;
            }
            catch (Exception ex)
            {
                bool foundErr = false;
                if (LFSOException.IsLFSOException(ex))
                {
                    LFSOException lfsoEx = new LFSOException(ex);

                    switch (lfsoEx.ErrorCode)
                    {
                        // These codes report that field values were rejected; the bad fields are
                        // read from the field set and reported, and no safe path is forced.
                        case 9054:
                        // Field value is not valid - occurs on field group operations
                        case 9016:
                        // Fields supplied for this template could not be committed to the database because
                        //one or more of these values do not fall within the validation definition for their
                        //corresponding fields            
                        case 9020:
                        // Fields supplied for this template could not be committed to the database because
                        //one or more of these values do not fall within the validation definition for their
                        //corresponding fields            
                        case 9017:
                        // One or more fields supplied for this template could not be committed to the database
                        //because these field values were not optional  
                        case 9013:
                        // One or more fields supplied for this template could not be found in the repository
                        case 9903:
                        // "Failed to update fields in table \"{0}\" (row {1})\nfield \"{2}\" value has invalid format ({3})."
                            foundErr = ProcessBadFieldValues(fields, errorHandler, lfsoEx.ErrorCode);
                            if (lfsoEx.ErrorCode == 9903)
                            {
                                // Log field anyway since ProcessBadFieldValues depends on the OM to satisfy getting bad fields.

                                // Original message from LFSO:
                                // Failed to update fields in table "{0}" (row {1})
                                // field "{2}" value has invalid format ({3}).

                                // Only looking for the middle part
                                int start = lfsoEx.Message.IndexOf("field \"") + "field \"".Length;
                                // For example, with the message Failed to update fields in table
                                // "T" (row 1) field "F" value…, start points just after the quote
                                // following "field" and end points before the quote-space-"value".
                                // IndexOf returns -1 when the text is missing, so start is never
                                // -1 and that check can never fail.
                                int end = lfsoEx.Message.LastIndexOf("\" value") - 1;

                                if (start != -1 && end != -1 && start <= end)
                                {
                                    BadFieldValue badFieldValue = new BadFieldValue();
                                    badFieldValue.FieldName = lfsoEx.Message.Substring(start, (end - start) + 1);

                                    bool trackAsWarning = true;

                                    foreach (BadFieldValue preExistingBadFieldValue in errorHandler.BadFieldValues)
                                    {
                                        // A field that is already reported is not added again.
                                        if (preExistingBadFieldValue.FieldName == badFieldValue.FieldName)
                                        {
                                            trackAsWarning = false;
                                        }
                                    }

                                    if (trackAsWarning)
                                    {
                                        badFieldValue.ErrorCode = lfsoEx.ErrorCode;
                                        badFieldValue.ErrorMessage = lfsoEx.Message;
                                        errorHandler.BadFieldValues.Add(badFieldValue);
                                        foundErr = true;
                                    }
                                }
                            }

                            break;

                        default:
                            // If the error we got was non of this knowledge base, we're about
                            // to "use the safe method".
                            errorHandler.StraightToSafeMethod = !errorHandler.UseSafeMethod;
                            break;
                    }
                }

                // if the error that we got was not something we knew about, we need to
                // use the safe method next time!
                if (!foundErr)
                {
                    // If no bad field was identified, the retry with preloaded fields could not
                    // isolate the failure, so the next attempt goes field by field.
                    errorHandler.UseSafeMethod = true;
                }

                return false;
            }
        }

        /// <summary>
        /// Populate BadFieldValues with fields that could not be set.
        /// </summary>
        /// <param name="fields">The field definitions being used.</param>
        /// <param name="errorHandler">An errorHanlder object containing metadata about bad fields and errors.</param>
        /// <param name="errorCode">An optional parameter used in situations where the BadFieldValues collection does not properly report the related error code(s) for the value(s) in question.</param>
        private static bool ProcessBadFieldValues(LFFieldData fields, BadFieldHandling errorHandler, int errorCode)
        {
            bool foundErr = false;
            LFCollection<LFErrorObject> collection = fields.BadFieldValues;
            foreach (LFErrorObject err in collection)
            {
                BadFieldValue badValue = new BadFieldValue();
                badValue.FieldName = err.ObjectName;
                // A zero code from the error object is replaced with the code of the exception
                // that triggered this call.
                badValue.ErrorCode = err.ErrorCode != 0 ? err.ErrorCode : errorCode;
                badValue.ErrorMessage = err.ErrorString;

                // Each error object and the collection itself are disposed here, so none of them
                // can be used after this method returns.
                err.Dispose();

                // Errors with code 9054 are not reported.
                const int kFieldValueNotValid = 9054;
                // Code 9054 errors are dropped and do not count as found, so if only 9054 errors
                // occur the caller moves on to the safe method.
                if (badValue.ErrorCode != kFieldValueNotValid)
                {
                    errorHandler.BadFieldValues.Add(badValue);
                    foundErr = true;
                }
            }

            collection.Dispose();
            return foundErr;
        }

        /// <summary>
        /// Return a badFieldValue instance for the name if it exists in the list
        /// </summary>
        /// <param name="badValues">The full list of badValues.</param>
        /// <param name="fieldName">The field name.</param>
        /// <returns>A badFieldValue object.</returns>
        private static BadFieldValue GetBadValueField(List<BadFieldValue> badValues, string fieldName)
        {
            if (badValues == null)
            {
                return null;
            }

            foreach (BadFieldValue value in badValues)
            {
                // Names are compared ignoring case, which matches how SetFieldValue corrects the
                // casing of field names.
                if (string.Equals(fieldName, value.FieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }

            return null;
        }

        /// <summary>
        /// Given the LFAttributes, the fieldName and the value, call the proper LFSO1_0
        /// function to set the template attribute with that particular value.
        /// </summary>
        /// <param name="fields">The fields to set values on.</param>
        /// <param name="fieldName">The fields name.</param>
        /// <param name="fieldValue">The value of the field.</param>
        private static void SetFieldValue(LFFieldData fields, string fieldName, object fieldValue)
        {
            fields.SetFieldValue(fieldName, fieldValue);
        }

        /// <summary>
        /// Set the field. If it is multi-valued, set expanded field value. If it is single-valued, set the field.
        /// </summary>
        /// <param name="fields">fields instance to set value on</param>
        /// <param name="fieldName">field name</param>
        /// <param name="isMultiValued">whether or not it's multivalued</param>
        /// <param name="fieldType">field type of field to be set</param>
        /// <param name="fieldValue">field value to be set, if valueToSet is null</param>
        /// <param name="valueToSet">value to be set</param>
        /// <param name="overrideDefaultForBlank">override default for blank</param>
        private static void SetFieldValue(LFFieldData fields, string fieldName, bool isMultiValued, FieldType fieldType, string[] fieldValue, List<object> valueToSet, bool overrideDefaultForBlank)
        {
            if (valueToSet == null)
            {
                valueToSet = ConvertFieldValue(fieldValue, fieldType, fields.Connection.Version);
            }

            // ConvertFieldValue returns null only when the input is null; an empty array gives an
            // empty list, and both count as clearing the field.
            bool isClearingField = valueToSet == null || valueToSet.Count == 0;

            if (valueToSet != null && valueToSet.Count == 1)
            {
                if (fields.SupportsOverrideDefaultForBlank)
                {
                    fields.OverrideDefaultForBlank = overrideDefaultForBlank;
                }

                // A single value is always set as a plain value, even when the field is
                // multi-valued.
                fields.SetFieldValue(fieldName, valueToSet[0]);
                return;
            }
            else if (isClearingField)
            {
                // casing correction?
                for (int i = 1; i <= fields.FieldCount; i++)
                {
                    string candidateFieldName = fields.GetFieldName(i);
                    if (string.Equals(fieldName, candidateFieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        fieldName = candidateFieldName;
                        break;
                    }
                }

                if (fields.SupportsOverrideDefaultForBlank)
                {
                    fields.OverrideDefaultForBlank = overrideDefaultForBlank;
                }
                fields.SetFieldValue(fieldName, null);
                return;
            }
            else
            {
                // Two or more values are written to the field as its expanded values.
                fields.SetExpandedFieldValues(fieldName, valueToSet);
                return;
            }
        }

        /// <summary>
        /// Given the LFAttributes, the fieldName and the value, call the proper LFSO1_0 function to Append to the template attribute with that particular value.
        /// </summary>
        /// <param name="fields">The fields to add values to.</param>
        /// <param name="fieldName">The field name.</param>
        /// <param name="fieldValue">The value of the field.</param>
        private static void AppendFieldValue(LFFieldData fields, string fieldName, bool isMultiValued, FieldType fieldType, string[] fieldValue)
        {
            // An empty or null input appends nothing and does not throw.
            List<object> valuesToSet = ConvertFieldValue(fieldValue, fieldType, fields.Connection.Version);
            if (valuesToSet != null && valuesToSet.Count == 1)
            {
                fields.AppendValue(fieldName, valuesToSet[0]);
                return;
            }

            if (valuesToSet != null && valuesToSet.Count > 0)
            {
                fields.AppendValue(fieldName, valuesToSet.ToArray());
            }
        }

        /// <summary>
        /// Converts value string to object based on field type.
        /// </summary>
        /// <param name="fieldValue">The data type of the field value is string.</param>
        /// <param name="fieldType">The type of the field.</param>
        /// <param name="version">LFSO version.</param>
        /// <returns>Returns an object array of the converted values.</returns>
        private static List<object> ConvertFieldValue(string[] fieldValue, FieldType fieldType, LfsoVersion version)
        {
            if (fieldValue != null)
            {
                object[] values = new object[fieldValue.Length];

                // The values start as copies of the strings; only Blob, Date, DateTime and Time
                // values are then replaced with converted values.
                fieldValue.CopyTo(values, 0);

                if (fieldType == FieldType.Blob)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        if (fieldValue[i] == null)
                        {
                            values[i] = null;
                        }
                        else
                        {
                            // An invalid base64 string throws FormatException, and that field's
                            // set fails.
                            values[i] = Convert.FromBase64String(fieldValue[i]);
                        }
                    }
                }

                // 10.4 processing.
                if ((int)version >= 1040)
                {
                    // Do nothing for: FieldType.Number (ACTOBJ-1572) and FieldType.String
                    // Anything that's not Time/Date we aren't going to format
                    for (int i = 0; i < values.Length; i++)
                    {
                        switch (fieldType)
                        {
                            case FieldType.Date:
                            case FieldType.DateTime:
                            {
                                DateTime dateTime;
                                // DateTime.TryParse uses the current culture; a string that cannot
                                // be parsed is passed through unchanged.
                                if (DateTime.TryParse(fieldValue[i], out dateTime))
                                {
                                    // The parsed value is marked as local time without being
                                    // converted.
                                    dateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Local);
                                    values[i] = dateTime;
                                }
                            }
                                break;
                            case FieldType.Time:
                            {
                                DateTime dateTime;

                                if (DateTime.TryParse(fieldValue[i], out dateTime))
                                {
                                    TimeSpan ts = dateTime.TimeOfDay;

                                    // For example, 14:05:09 with no milliseconds becomes
                                    // "14:05:09"; with 250 milliseconds it becomes "14:05:09.250".
                                    if (ts.Milliseconds == 0)
                                    {
                                        values[i] = string.Format(
                                            CultureInfo.InvariantCulture,
                                            "{0:00}:{1:00}:{2:00}",
                                            ts.Hours,
                                            ts.Minutes,
                                            ts.Seconds);
                                    }
                                    else
                                    {
                                        values[i] = string.Format(
                                            CultureInfo.InvariantCulture,
                                            "{0:00}:{1:00}:{2:00}.{3:000}",
                                            ts.Hours,
                                            ts.Minutes,
                                            ts.Seconds,
                                            ts.Milliseconds);
                                    }
                                }
                            }
                                break;
                        }
                    }
                }

                return new List<object>(values);
            }

            // A null input returns null, which callers treat as clearing the field.
            return null;
        }

        /// <summary>
        /// A result to return
        /// </summary>
        public class Result
        {
            /// <summary>
            /// Gets or sets the Template Id
            /// </summary>
            public int TemplateId { get; set; }

            /// <summary>
            /// Gets or sets the Template name
            /// </summary>
            public string TemplateName { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether the fields and template were
            /// set successfully or not.
            /// </summary>
            public bool Success { get; set; }
        }
    }

    /// <summary>
    /// A class meant to handle errors encountered when setting fields/templates.
    /// </summary>
    public class BadFieldHandling
    {
        /// <summary>
        /// Constructor for a BadFieldHandling object.
        /// </summary>
        /// <param name="repository">The current repository.</param>
        public BadFieldHandling(LFDatabase repository)
        {
            this.Repository = repository;
            // The bad value list starts out empty and grows across all the attempts of one call,
            // so later attempts skip fields that are already known to be bad.
            this.BadFieldValues = new List<BadFieldValue>();
        }

        /// <summary>
        /// Gets or sets a value indicating whether the script/activity should straight to using safe method.
        /// </summary>
        public bool StraightToSafeMethod { get; set; }

        /// <summary>
        /// Gets or sets the current repository.
        /// </summary>
        public LFDatabase Repository { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the script/activity should use safe method.
        /// </summary>
        public bool UseSafeMethod { get; set; }

        /// <summary>
        /// Gets or sets a list of fields that could not be set.
        /// </summary>
        public List<BadFieldValue> BadFieldValues { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether on retry
        /// </summary>
        public bool RetryAttempt { get; set; }
    }
}
