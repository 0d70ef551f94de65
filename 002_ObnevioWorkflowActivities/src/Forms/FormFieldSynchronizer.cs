/*
 * Reconciles the form fields saved in an activity's options with the attributes a forms server
 * reports for the chosen business process. TrySynchronizeFormFields first resolves the process by
 * name, using the id only to break ties. It then loads the process attributes through
 * FormsCacheUtility, using the cache dictionary given to the constructor. Each server attribute
 * becomes a FormAttributeInfo, is linked to its parent and children, and is indexed both by id and
 * by name. Each requested field is matched against those indexes, replaced by a clone of the
 * server version and checked for differences. Problems are gathered as warnings on the result
 * instead of propagating.
 */
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.Objects.Forms;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>
    /// Instances carry only the cache; the static helpers work purely on the dictionaries passed to
    /// them.
    /// </summary>
    internal class FormFieldSynchronizer
    {
        /// <summary>
        /// Shared lookup store handed to FormsCacheUtility, so repeated synchronizations for the
        /// same connection registration and process reuse earlier server results.
        /// </summary>
        private IDictionary<string, object> cache;

        public FormFieldSynchronizer(IDictionary<string, object> cache)
        {
            this.cache = cache;
        }

        /// <summary>
        /// The parent label, name and path start as empty strings and are filled later by
        /// LinkFormAttributeParents, and only for attributes that have a ParentField. The parent
        /// collection properties are left unset here. FormName is taken from AssociatedFormName,
        /// which is what makes the two KeyById overloads produce matching keys.
        /// </summary>
        public static FormAttributeInfo CreateFormAttributeInfo(ObnevioFormProcessAttribute actualField)
        {
            FormAttributeInfo field = new FormAttributeInfo();
            field.AttributeId = actualField.AttributeId;
            field.FieldType = actualField.FieldType;
            field.Label = actualField.Label;
            field.IsRepeatable = actualField.IsRepeatable;
            field.IsComplex = actualField.IsComplex;
            field.IsComplexField = actualField.IsComplexField;
            field.AttributeName = actualField.AttributeName;
            field.MemberPath = actualField.MemberPath;
            field.AreChoiceValuesUsed = actualField.AreChoiceValuesUsed;
            field.IsOtherChoiceAllowed = actualField.IsOtherChoiceAllowed;
            field.ParentAttributeLabel = string.Empty;
            field.ParentAttributeName = string.Empty;
            field.HasPrimaryOptionSet = actualField.HasPrimaryOptionSet;
            field.ParentMemberPath = string.Empty;
            field.FormName = actualField.AssociatedFormName;

            if (actualField.Choices != null)
            {
                // Pairs labels with values by position and stops at the shorter array. For
                // example, 3 labels and 2 values yield 2 choices, and the third label is dropped.
                for (int i = 0; i < actualField.Choices.Length && i < actualField.ChoiceValues.Length; ++i)
                {
                    FormAttributeFieldChoice choice = new FormAttributeFieldChoice();
                    choice.ChoiceLabel = actualField.Choices[i];
                    choice.ChoiceValue = actualField.ChoiceValues[i];
                    field.Choices.Add(choice);
                }
            }

            return field;
        }

        /// <summary>
        /// Visits every entry once. Collection or complex fields get their child list rebuilt, and
        /// any field whose server attribute has a ParentField copies that parent's label, name and
        /// path. Child lists hold the same FormAttributeInfo instances as the map, so parent
        /// details written later in the loop also appear through those lists.
        /// </summary>
        public static void LinkFormAttributeParents(IDictionary<string, KeyValuePair<FormAttributeInfo, ObnevioFormProcessAttribute>> attributeIdMap)
        {
            FormAttributeInfo workflowFormField;
            ObnevioFormProcessAttribute actualFormField;
            foreach (var map in attributeIdMap.Values)
            {
                workflowFormField = map.Key;
                actualFormField = map.Value;
                if (workflowFormField.FieldType.IsCollectionAttribute() || workflowFormField.IsComplex)
                {
                    PopulateChildFields(workflowFormField, attributeIdMap);
                }
                if (actualFormField.ParentField != null)
                {
                    workflowFormField.ParentAttributeLabel = actualFormField.ParentField.Label;
                    workflowFormField.ParentAttributeName = actualFormField.ParentField.AttributeName;
                    workflowFormField.ParentMemberPath = actualFormField.ParentField.MemberPath;
                    if (actualFormField.ParentCollectionField != null)
                    {
                        workflowFormField.ParentCollectionAttributeLabel = actualFormField.ParentCollectionField.Label;
                        workflowFormField.ParentCollectionAttributeName = actualFormField.ParentCollectionField.AttributeName;
                    }
                }
            }
        }

        /// <summary>
        /// Complex parents collect into MemberAttributes and all others into ChildAttributes. The
        /// list is cleared first, so calling this again rebuilds it instead of appending. A child
        /// is any entry whose ParentAttributeId equals the parent's AttributeId. It is added under
        /// its id and form-name key, and addedIds stops the same key from being added twice.
        /// </summary>
        public static void PopulateChildFields(FormAttributeInfo parentField, IDictionary<string, KeyValuePair<FormAttributeInfo, ObnevioFormProcessAttribute>> attributeIdMap)
        {
            List<FormAttributeInfo> memberFields = parentField.IsComplex ? parentField.MemberAttributes : parentField.ChildAttributes;
            memberFields.Clear();
            var addedIds =  new HashSet<string>();
            ObnevioFormProcessAttribute childField;
            foreach (var map in attributeIdMap.Values)
            {
                childField = map.Value;
                if (string.Equals(childField.ParentAttributeId, parentField.AttributeId) && addedIds.Add(KeyById(childField)))
                {
                    // Fetches the FormAttributeInfo for the child from the map, so the child list
                    // holds the same instances that SynchronizeAttributes indexes.
                    FormAttributeInfo workflowField = attributeIdMap[KeyById(childField)].Key;
                    memberFields.Add(workflowField);
                }
            }
        }

        /// <summary>
        /// Builds the key "id$form", writing "$" when the form name is null or empty. For example,
        /// id "7" in form "Main" gives "7$Main", and id "7" with no form gives "7$$".
        /// </summary>
        private static string KeyById(ObnevioFormProcessAttribute attr)
        {
            return string.Format("{0}${1}", attr.AttributeId, string.IsNullOrEmpty(attr.AssociatedFormName) ? "$" : attr.AssociatedFormName);
        }

        /// <summary>
        /// Same format as the overload above, but built from FormName, so keys from server
        /// attributes and from requested fields line up.
        /// </summary>
        private static string KeyById(FormAttributeInfo attr)
        {
            return string.Format("{0}${1}", attr.AttributeId, string.IsNullOrEmpty(attr.FormName) ? "$" : attr.FormName);
        }

        /// <summary>
        /// Same layout, but uses FormattedAttributeName in place of the id; it drives the
        /// name-based lookup in SynchronizeAttributes.
        /// </summary>
        private static string KeyByName(FormAttributeInfo attr)
        {
            return string.Format("{0}${1}", attr.FormattedAttributeName, string.IsNullOrEmpty(attr.FormName) ? "$" : attr.FormName);
        }

        /// <summary>
        /// SynchronizedOptions starts as a clone, and it is the clone whose Form and field list get
        /// replaced. OptionsUpdated is true only when the clone ends up differing from the input.
        /// Any exception, including a missing or ambiguous process or a server failure, is logged
        /// and added to Warnings. In that case OptionsUpdated keeps its default of false, even if
        /// the clone's Form was already rewritten.
        /// </summary>
        public SynchronizeFormFieldOptionResults TrySynchronizeFormFields(WorkflowWebService formsService, ObnevioFormFieldOptions options, WorkflowConnection connection)
        {
            SynchronizeFormFieldOptionResults results = new SynchronizeFormFieldOptionResults();
            results.SynchronizedOptions = options.Clone();
            try
            {
                var actualForm = SynchronizeBusinessProcess(formsService, options, connection, results);
                var actualFields = FormsCacheUtility.GetProcessAttributes(cache, connection, actualForm);
                SynchronizeAttributes(results, options, actualFields);
                results.OptionsUpdated = results.SynchronizedOptions != null && !options.Equals(results.SynchronizedOptions);
            }
            catch (Exception ex)
            {
                // The failure is logged through DiagnosticException and kept only as a warning;
                // Error is not set here.
                Obnevio.ExceptionHandler.DiagnosticException(ex);
                results.Warnings.Add(ex);
            }

            return results;
        }

        /// <summary>
        /// Matches process names without regard to case. If several match, the one whose Id equals
        /// the requested ProcessId wins. A lone name match is used even when its id differs. If
        /// nothing remains, or several remain, an InvalidOperationException is thrown. On success,
        /// the server's name and id are written into SynchronizedOptions.Form, so a difference in
        /// name casing or in id makes OptionsUpdated true.
        /// </summary>
        private ObnevioFormBusinessProcess SynchronizeBusinessProcess(WorkflowWebService formsService, ObnevioFormFieldOptions options, WorkflowConnection connection, SynchronizeFormFieldOptionResults results)
        {
            // The process list is cached per connection registration and service name.
            var allForms = FormsCacheUtility.GetBusinessProcesses(cache, connection, formsService.Name);

            // Ensure existence of requested form, and capture actual form ID in options
            var workflowForms = new List<ObnevioFormBusinessProcess>();
            foreach (var processEngine in allForms)
            {
                if (string.Equals(processEngine.Name, options.Form.ProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    workflowForms.Add(processEngine);
                }
            }
            if (workflowForms.Count > 1)
            {
                // For example, a request for "Intake" with id 5 against server processes "intake"
                // (id 5) and "INTAKE" (id 9) keeps only the id 5 process, and Form becomes
                // ("intake", 5).
                foreach (var form in workflowForms)
                {
                    // A matching ID takes precedence
                    if (form.Id == options.Form.ProcessId)
                    {
                        // The list is modified inside its own foreach, so the break that follows
                        // is required. Continuing to enumerate after Clear would throw.
                        workflowForms.Clear();
                        workflowForms.Add(form);
                        break;
                    }
                }
            }

            ObnevioFormBusinessProcess actualBusinessProcess = null;
            if (workflowForms.Count == 0)
            {
                throw new InvalidOperationException(string.Format(Resources.Validation_FormProcessNotFound, formsService.ServiceURL, options.Form.ProcessName));
            }
            else if (workflowForms.Count > 1)
            {
                throw new InvalidOperationException(string.Format(Resources.Validation_MultipleFormProcessesFound, formsService.ServiceURL, options.Form.ProcessName));
            }
            else
            {
                actualBusinessProcess = workflowForms[0];
                results.SynchronizedOptions.Form = new ObnevioFormBusinessProcessReferenceOptions(
                    actualBusinessProcess.Name, actualBusinessProcess.Id);
            }
            return actualBusinessProcess;
        }

        /// <summary>
        /// The output list follows the order of the requested fields. Each entry is a clone of the
        /// matching server field, and unmatched fields are dropped with a warning. Matched fields
        /// that differ in structure are kept but also produce a warning.
        /// </summary>
        private void SynchronizeAttributes(SynchronizeFormFieldOptionResults results, ObnevioFormFieldOptions options, IEnumerable<ObnevioFormProcessAttribute> actualAttributes)
        {
            List<FormAttributeInfo> synchronizedArgumentList = new List<FormAttributeInfo>();
            Dictionary<FormAttributeInfo, FormAttributeInfo> synchronizedToRequestedFieldMap = new Dictionary<FormAttributeInfo, FormAttributeInfo>();
            Dictionary<string, FormAttributeInfo> synchronizedArgumentIdToNameMap = new Dictionary<string, FormAttributeInfo>();
            Dictionary<string, KeyValuePair<FormAttributeInfo, ObnevioFormProcessAttribute>> actualAttributesMap = new Dictionary<string, KeyValuePair<FormAttributeInfo, ObnevioFormProcessAttribute>>();
            Dictionary<string, FormAttributeInfo> actualLegacyAttributes = new Dictionary<string, FormAttributeInfo>();

            FormAttributeInfo workflowFormField;
            foreach (var actualField in actualAttributes)
            {
                workflowFormField = CreateFormAttributeInfo(actualField);
                var map = new KeyValuePair<FormAttributeInfo, ObnevioFormProcessAttribute>(workflowFormField, actualField);
                // Assigning through the indexer means a later attribute with the same id and form
                // key overwrites an earlier one.
                actualAttributesMap[KeyById(workflowFormField)] = map;
            }

            // Link child fields to their parents
            LinkFormAttributeParents(actualAttributesMap);

            // Keep legacy attributeName lookups
            foreach (var map in actualAttributesMap.Values)
            {
                actualLegacyAttributes[KeyByName(map.Key)] = map.Key;
            }

            foreach (FormAttributeInfo requestedField in options)
            {
                FormAttributeInfo actualField = null;
                KeyValuePair<FormAttributeInfo, ObnevioFormProcessAttribute> actualForm;
                FormAttributeInfo legacyActualField;
                bool hasAttributeId = actualAttributesMap.TryGetValue(KeyById(requestedField), out actualForm);
                bool hasLegacyAttributeName = actualLegacyAttributes.TryGetValue(KeyByName(requestedField), out legacyActualField);
                // For backwards compatibility, retry the legacy name lookup with the parent label as parent name.
                if (hasAttributeId && !hasLegacyAttributeName && !string.IsNullOrEmpty(requestedField.ParentAttributeLabel) && string.IsNullOrEmpty(requestedField.ParentAttributeName))
                {
                    // This writes into the requested field itself, which belongs to the caller's
                    // options object and not to the clone.
                    requestedField.ParentAttributeName = requestedField.ParentAttributeLabel;
                    hasLegacyAttributeName = actualLegacyAttributes.TryGetValue(KeyByName(requestedField), out legacyActualField);
                }

                // Here, "missing" means the id and name lookups did not agree on one field. If
                // only the name matches, the name match is used. If only the id matches, the id
                // match is used. If neither does, the field gets a warning and is dropped. The id
                // comparison runs only when both lookups matched, because then legacyActualField is set.
                bool isMissing = !hasAttributeId || (hasLegacyAttributeName && !string.Equals(requestedField.AttributeId, legacyActualField.AttributeId));

                if (isMissing)
                {
                    if (hasLegacyAttributeName)
                    {
                        actualField = legacyActualField;
                    }
                    else
                    {
                        string displayName = FormAttributeInfo.GetDisplayName(requestedField.Label, requestedField.AttributeName, requestedField.FieldType, requestedField.ParentAttributeLabel, null, null);
                        string warning = string.Format(Resources.Validation_RetrieveFormFields_FieldMissing, displayName, options.Form.ProcessName);
                        results.Warnings.Add(new InvalidOperationException(warning));
                        continue; //FormField missing - ignore
                    }
                }
                else
                {
                    actualField = actualForm.Key;
                }

                // A clone, not the indexed instance, goes into the result, so each synchronized
                // field is a separate object from the one in actualAttributesMap.
                FormAttributeInfo synchronizedField = actualField.Clone();
                synchronizedArgumentList.Add(synchronizedField);
                synchronizedArgumentIdToNameMap[KeyById(synchronizedField)] = synchronizedField;
                // Pairs each clone with the field that requested it, for the mismatch check below.
                synchronizedToRequestedFieldMap[synchronizedField] = requestedField;
            }

            // Validate synchronized fields against requested fields
            foreach (KeyValuePair<FormAttributeInfo, FormAttributeInfo> synchronizedToRequestedMap in synchronizedToRequestedFieldMap)
            {
                var syncField = synchronizedToRequestedMap.Key;
                var requestedField = synchronizedToRequestedMap.Value;
                // Fields that compare equal are skipped. Otherwise, only the listed properties
                // count as a mismatch, so a difference in, say, Label alone produces no warning.
                // IsOtherChoiceAllowed counts only when the request allows other choices and the
                // server does not.
                if (!syncField.Equals(requestedField))
                {
                    if (syncField.FieldType != requestedField.FieldType ||
                        syncField.IsRepeatable != requestedField.IsRepeatable ||
                        syncField.IsComplex != requestedField.IsComplex ||
                        (syncField.IsOtherChoiceAllowed != requestedField.IsOtherChoiceAllowed && requestedField.IsOtherChoiceAllowed) ||
                        syncField.ParentAttributeName != requestedField.ParentAttributeName ||
                        syncField.ParentMemberPath != requestedField.ParentMemberPath ||
                        syncField.AreChoiceValuesUsed != requestedField.AreChoiceValuesUsed ||
                        syncField.ParentAttributeName != requestedField.ParentAttributeName ||
                        syncField.ParentCollectionAttributeLabel != requestedField.ParentCollectionAttributeLabel ||
                        syncField.ParentCollectionAttributeName != requestedField.ParentCollectionAttributeName ||
                        !ChoicesAreEqual(syncField.Choices, requestedField.Choices, syncField.AreChoiceValuesUsed) ||
                        !ChildFieldsAreEqual(syncField.ChildAttributes, requestedField.ChildAttributes) ||
                        !ChildFieldsAreEqual(syncField.MemberAttributes, requestedField.MemberAttributes))
                    {
                        // The mismatch is only a warning: the server version stays in the output.
                        // The exception also carries the requested AttributeName in Data.
                        string displayName = FormAttributeInfo.GetDisplayName(requestedField.Label, requestedField.AttributeName, requestedField.FieldType, requestedField.ParentAttributeLabel, null, null);
                        string warning = string.Format(Resources.Validation_RetrieveFormFields_FieldMismatch, displayName);
                        var ex = new InvalidOperationException(warning);
                        ex.Data["AttributeName"] = requestedField.AttributeName;
                        results.Warnings.Add(ex);
                    }
                }
            }

            // Replaces the whole field list. Dropped fields therefore disappear, and any change
            // makes the clone differ from the input, which sets OptionsUpdated.
            results.SynchronizedOptions.Clear();
            results.SynchronizedOptions.AddRange(synchronizedArgumentList);
        }

        /// <summary>
        /// A null list equals an empty one. Otherwise the lists must match in count and item by
        /// item in the same order, using FormAttributeInfo.Equals.
        /// </summary>
        private bool ChildFieldsAreEqual(List<FormAttributeInfo> x, List<FormAttributeInfo> y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null)
            {
                return y.Count == 0;
            }
            else if (y == null)
            {
                return x.Count == 0;
            }
            else if (x.Count != y.Count)
            {
                return false;
            }

            for (int i = 0; i < x.Count; ++i)
            {
                FormAttributeInfo xC = x[i];
                FormAttributeInfo yC = y[i];
                if (!xC.Equals(yC))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Null equals empty, and counts must match. The choices are then compared as
        /// case-insensitive sets of values, or of labels when values are not used, so order does
        /// not matter. For example, labels ["A","b"] and ["B","a"] are equal. The first entry of y
        /// that is not already in the set returns false.
        /// </summary>
        private static bool ChoicesAreEqual(List<FormAttributeFieldChoice> x, List<FormAttributeFieldChoice> y, bool areValuesUsed)
        {
            if (x == null && y == null)
            {
                return true;
            }
            else if (x == null)
            {
                return y.Count == 0;
            }
            else if (y == null)
            {
                return x.Count == 0;
            }
            else if (x.Count != y.Count)
            {
                return false;
            }
            var choices = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (FormAttributeFieldChoice xC in x)
            {
                choices.Add(areValuesUsed ? xC.ChoiceValue: xC.ChoiceLabel);
            }
            foreach (FormAttributeFieldChoice yC in y)
            {
                if (choices.Add(areValuesUsed ? yC.ChoiceValue : yC.ChoiceLabel))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Like PopulateChildFields, but it matches and looks up children by bare AttributeId
        /// without the form name. It also appends to the existing list without clearing it first.
        /// </summary>
        private void PopulateChildOrMemberFields(FormAttributeInfo parentField, IEnumerable<ObnevioFormProcessAttribute> actualFormAttributes, Dictionary<string, FormAttributeInfo> workflowFormAttributes, bool isComplex)
        {
            List<FormAttributeInfo> memberFields = isComplex ? parentField.MemberAttributes : parentField.ChildAttributes;
            var addedIds = new HashSet<string>();
            FormAttributeInfo workflowField;
            foreach(ObnevioFormProcessAttribute childField in actualFormAttributes)
            {
                if (string.Equals(childField.ParentAttributeId, parentField.AttributeId))
                {
                    if (addedIds.Add(childField.AttributeId))
                    {
                        workflowField = workflowFormAttributes[childField.AttributeId];
                        memberFields.Add(workflowField);
                    }
                }
            }
        }

        /// <summary>
        /// Outcome of one synchronization: the rewritten options, a flag for whether they changed,
        /// and collected problems.
        /// </summary>
        internal class SynchronizeFormFieldOptionResults
        {
            public SynchronizeFormFieldOptionResults()
            {
                Warnings = new List<Exception>();
            }

            /// <summary>
            /// Contains synchronized form field options.
            /// </summary>
            public ObnevioFormFieldOptions SynchronizedOptions { get; set; }

            /// <summary>
            /// Represents exceptions during synchronization.
            /// </summary>
            public Exception Error { get; set; }

            /// <summary>
            /// Represents exceptions during synchronization that do not prevent execution of the activity.
            /// </summary>
            public List<Exception> Warnings { get; set; }

            /// <summary>
            /// True when the synchronized options differ from the options passed in; false whenever
            /// synchronization threw.
            /// </summary>
            public bool OptionsUpdated { get; set; }
        }
    }
}
