/*
 * Copies metadata from one entry to another. It opens both entries by id and, when they differ,
 * locks the target if needed, optionally copies the template, and merges or replaces field values.
 * It then copies tags and their notes, saving each part with Update. GetSourceValues prepares the
 * field values and decides per field whether the source values replace the target's or are
 * appended to them. If both ids resolve to the same entry, only a message is added and nothing is
 * changed.
 */
using Obnevio.Connection.Lfso;
using System;
using System.Collections.Generic;

namespace Obnevio.Workflow.Activities.CopyMetadata
{
    public sealed class CopyMetadataTaskModule : ObnevioTaskModuleImpl<CopyMetadataTaskOptions>
    {
        protected override void OnExecute(List<object> results)
        {
            CopyMetadataCopyOptions options = Options.Options.CopyOptions;
            using (ILFEntry sourceEntry = GetEntryById(Options.Entry.Id, true))
            {
                using (ILFEntry targetEntry = GetEntryById(Options.TargetEntry.Id, true))
                {
                    // Compared by GUID, so the same entry reached through two ids is still treated
                    // as one.
                    if (sourceEntry.EntryGUID != targetEntry.EntryGUID)
                    {
                        // Tracks whether this method took the lock, so the finally block releases
                        // only a lock acquired here and leaves a pre-existing lock alone.
                        bool entryLocked = false;
                        try
                        {
                            if (!targetEntry.IsLocked)
                            {
                                targetEntry.LockObject(LFLockType.Read);
                                entryLocked = true;
                            }
                            if ((options & CopyMetadataCopyOptions.Template) == CopyMetadataCopyOptions.Template || (options & CopyMetadataCopyOptions.FieldData) == CopyMetadataCopyOptions.FieldData)
                            {
                                ILFHasTemplate sourceHasTemplates = (sourceEntry as ILFHasTemplate);
                                ILFHasTemplate targetHasTemplates = (targetEntry as ILFHasTemplate);
                                // If either entry does not support templates, the template and
                                // field steps are skipped entirely; the tag step below still runs.
                                if (sourceHasTemplates != null && targetHasTemplates != null)
                                {
                                    LFFieldData sourceFieldData = null;
                                    LFFieldData targetFieldData = null;
                                    try
                                    {
                                        sourceFieldData = sourceHasTemplates.PreloadFields();
                                        targetFieldData = targetHasTemplates.PreloadFields();

                                        bool doTemplate = (options & CopyMetadataCopyOptions.Template) == CopyMetadataCopyOptions.Template;
                                        if (doTemplate)
                                        {
                                            // The source template object is assigned to the target
                                            // and then disposed at the end of this block.
                                            using (LFTemplate fieldTemplate = sourceFieldData.Template)
                                            {
                                                targetFieldData.Template = fieldTemplate;
                                            }
                                        }
                                        if ((options & CopyMetadataCopyOptions.FieldData) == CopyMetadataCopyOptions.FieldData)
                                        {
                                            int sourceFieldCount = sourceFieldData.FieldCount;
                                            int targetFieldCount = targetFieldData.FieldCount;
                                            bool targetFieldIsReplacing = (options & CopyMetadataCopyOptions.ReplaceMultivalueFieldData) == CopyMetadataCopyOptions.ReplaceMultivalueFieldData;
                                            bool doNotCopyBlankFields = options.HasFlag(CopyMetadataCopyOptions.DoNotCopyBlankFields);
                                            var sourceValues = GetSourceValues(sourceFieldData, doNotCopyBlankFields, targetFieldIsReplacing);
                                            // In replace mode the target map starts empty, so
                                            // every source field goes through the "create values"
                                            // branch and the target's current values are
                                            // discarded. Otherwise the existing target values are
                                            // the base that source values are appended to.
                                            Dictionary<string, List<object>> targetValues = targetFieldIsReplacing ? new Dictionary<string, List<object>>() : targetFieldData.BuildExpandedFieldNameMap();
                                            foreach (KeyValuePair<string, Tuple<List<object>, bool>> entry in sourceValues)
                                            {
                                                string name = entry.Key;
                                                bool doDefaultOverride = entry.Value.Item2;
                                                List<object> values;
                                                var field = targetFieldData.GetFieldObjectByName(name);
                                                // For a field absent from the target map, values are
                                                // written only if the field allows creating them.
                                                if (!targetValues.TryGetValue(name, out values))
                                                {
                                                    if (!field.CanCreateValues)
                                                    {
                                                        continue;
                                                    }
                                                    values = entry.Value.Item1;
                                                }
                                                else
                                                {
                                                    // For a field that already has target values, the
                                                    // field must allow editing. With the override flag
                                                    // the source values replace them; otherwise they are
                                                    // appended to the target's list in place. Example:
                                                    // target ["a"] and source ["b","c"] on a
                                                    // multi-valued field give ["a","b","c"].
                                                    if (!field.CanEditValues)
                                                    {
                                                        continue;
                                                    }
                                                    if (doDefaultOverride)
                                                    {
                                                        values = entry.Value.Item1;
                                                    }
                                                    else
                                                    {
                                                        values.AddRange(entry.Value.Item1);
                                                    }
                                                }
                                                targetFieldData.SetExpandedFieldValues(name, values);
                                            }
                                        }
                                        // Runs whenever template or field data was requested, so a
                                        // template change is saved even when no field data was
                                        // copied.
                                        targetFieldData.Update();
                                    }
                                    finally
                                    {
                                        // Null-conditional because PreloadFields may have thrown
                                        // before both variables were assigned.
                                        sourceFieldData?.Dispose();
                                        targetFieldData?.Dispose();
                                    }
                                }
                            }
                            if ((options & CopyMetadataCopyOptions.Tags) == CopyMetadataCopyOptions.Tags)
                            {
                                List<int> sourceTagIds = new List<int>();
                                List<LFTag> newTags = new List<LFTag>();
                                List<int> targetAllTagIds = new List<int>();
                                // When DoNotCopySecurityTags is set, secure tags are ignored on
                                // both sides: they are neither copied nor have their notes changed
                                // on the target.
                                bool copyAllTags = !((options & CopyMetadataCopyOptions.DoNotCopySecurityTags) == CopyMetadataCopyOptions.DoNotCopySecurityTags);
                                using (LFTagData sourceTagData = sourceEntry.TagData)
                                {
                                    using (LFTagData targetTagData = targetEntry.TagData)
                                    {
                                        // Collects the ids of the source tags that are eligible to
                                        // copy.
                                        foreach (LFTag tag in sourceTagData)
                                        {
                                            if (copyAllTags || !tag.IsSecure)
                                            {
                                                sourceTagIds.Add(tag.ID);
                                            }
                                        }
                                        // Records which eligible tags the target already carries,
                                        // so the next loop can update notes instead of adding the
                                        // tag again.
                                        foreach (LFTag tag in targetTagData)
                                        {
                                            if (copyAllTags || !tag.IsSecure)
                                            {
                                                if (!sourceTagIds.Contains(tag.ID))
                                                {
                                                    newTags.Add(tag);
                                                }
                                                targetAllTagIds.Add(tag.ID);
                                            }
                                        }
                                        // Each eligible source tag either updates the notes of the
                                        // matching target tag or is added to the target with the
                                        // source notes. Target tags absent from the source are
                                        // left as they are.
                                        foreach (LFTag tag in sourceTagData)
                                        {
                                            string notes = sourceTagData.GetNotes(tag);
                                            if (copyAllTags || !tag.IsSecure)
                                            {
                                                if (targetAllTagIds.Contains(tag.ID))
                                                {
                                                    targetTagData.SetNotes(tag, notes);
                                                }
                                                else
                                                {
                                                    targetTagData.AddTag(tag, notes);
                                                }
                                            }
                                        }
                                        targetTagData.Update();
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Releases only the lock taken above, and only if the entry still
                            // reports being locked.
                            if (entryLocked && targetEntry.IsLocked)
                            {
                                targetEntry.UnlockObject();
                            }
                        }
                    }
                    else
                    {
                        AddMessage(ActivityWarnings.MoveEntryTargetsAreTheSame);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a map from source field name to its values plus an override flag telling
        /// OnExecute whether to replace the target's values rather than append. Fields are walked
        /// by 1-based index from 1 to FieldCount, with values looked up in the expanded name map.
        /// </summary>
        private Dictionary<string, Tuple<List<object>, bool>> GetSourceValues(LFFieldData sourceFields, bool doNotCopyBlankFields, bool fieldIsReplacing)
        {
            Dictionary<string, Tuple<List<object>, bool>> sourceValues = new Dictionary<string, Tuple<List<object>, bool>>();
            int sourceFieldCount = sourceFields.FieldCount;
            Dictionary<string, List<object>> sourceExpandedFields = sourceFields.BuildExpandedFieldNameMap();
            for (int sourceFieldIndex = 1; sourceFieldIndex <= sourceFieldCount; sourceFieldIndex++)
            {
                string name = sourceFields.GetFieldName(sourceFieldIndex);
                List<object> values = sourceExpandedFields[name];
                // Override is forced for every field in replace mode. In append mode it is set
                // only for a field known to be single-valued with at most one value, so such
                // fields replace rather than accumulate; a null from IsMultiValue counts as
                // multi-valued. Example: a single-valued field holding ["X"] in append mode gets
                // override true, and the target ends with ["X"].
                bool doDefaultOverride = fieldIsReplacing;
                if (!doDefaultOverride)
                {
                    try
                    {
                        if (values.Count <= 1 && !(sourceFields.IsMultiValue(sourceFieldIndex) ?? true))
                        {
                            doDefaultOverride = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A field whose multi-value check throws is reported as a warning and left
                        // out of the result.
                        AddWarning(ex);
                        continue;
                    }
                }
                // With DoNotCopyBlankFields, fields that LFFieldData.IsEmpty reports as empty are
                // omitted, so the target keeps what it had for them.
                if (!doNotCopyBlankFields || !LFFieldData.IsEmpty(values))
                {
                    sourceValues[name] = new Tuple<List<object>, bool>(values, doDefaultOverride);
                }
            }
            return sourceValues;
        }
    }
}
