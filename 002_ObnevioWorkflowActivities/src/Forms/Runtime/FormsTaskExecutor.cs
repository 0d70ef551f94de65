/*
 * Runs two forms tasks for a workflow: starting a business process instance on a forms server, and
 * reading back the field values of one submission. Execute picks the path from the runtime type of
 * the options. Both paths take web service properties from the options, or else load them from a
 * stored service reference named by ServerName. Retrieval builds a name-keyed map of expected
 * attributes and walks the Response/InstanceData XML, removing each map entry as its value is
 * emitted, so whatever is left at the end is returned with no values. Collection rows are grouped
 * by repeat_id, sorted, written to one XML file per collection and also flattened into multi-value
 * results. Document fields download their attachments once per attribute and return file bookmark
 * XML.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Obnevio.Serialization;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.ComponentModel.IO;
using Obnevio.Workflow.Runtime.Forms;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using System.Workflow.Runtime;
using System.Collections.ObjectModel;
using System.Workflow.ComponentModel;
using System.Xml;
using Newtonsoft.Json;
using System.Linq;

namespace Obnevio.Workflow.Activities.Forms.Runtime
{
    /// <summary>
    /// Executor for the forms task type; options arrive as ITaskOptionsSerialize and are told apart
    /// only by their concrete type in Execute.
    /// </summary>
    public class FormsTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
    {
        /// <summary>
        /// Adds a forms task service built from this executor's Runtime and TaskType to each
        /// workflow runtime it is told about.
        /// </summary>
        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            runtime.AddService(new FormsTaskService(this.Runtime, this.TaskType));
        }

        /// <summary>
        /// Supplies the forms service on demand, returning true only when the requested type is
        /// IFormsTaskService or a type assignable to it; any other type adds nothing and returns
        /// false.
        /// </summary>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            if (typeof(IFormsTaskService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new FormsTaskService(this.Runtime, this.TaskType));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Options of any other type fall through and return a TaskResult with no result set; both
        /// branches hand the same result object to the worker, then store the returned payload on
        /// it.
        /// </summary>
        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {
            TaskResult result = new TaskResult();
            if (options is RetrieveFormFieldsTaskOptions)
            {
                RetrieveFormFieldsTaskResults results = RetrieveFormFields((RetrieveFormFieldsTaskOptions)options, status, result);
                result.SetResult(results);
            }
            else if (options is StartFormsProcessTaskOptions)
            {
                StartFormsProcessTaskResults results = StartFormsProcess((StartFormsProcessTaskOptions)options, status, result);
                result.SetResult(results);
            }
            return result;
        }

        /// <summary>
        /// Sends a start request for the business process named by BusinessProcessId, with
        /// submitter and variable data; the returned results object carries no values set here.
        /// </summary>
        private StartFormsProcessTaskResults StartFormsProcess(StartFormsProcessTaskOptions options, TaskExecutorContext status, TaskResult result)
        {
            StartFormsProcessTaskResults fieldResults = new StartFormsProcessTaskResults();

            // Explicit WebService properties take precedence; the stored service reference lookup
            // runs only when they are null.
            WebServiceProperties serverProperties = options.WebService;
            if (serverProperties == null)
            {
                serverProperties = new WebServiceProperties();
                String serverXml = ServerApplication.GetOptions().GetExternalObjectXml(options.ServerName, WorkflowExternalObjectType.ServiceReference, true);
                // Empty or whitespace reference XML throws before LoadXml, so an unknown
                // ServerName fails here rather than at the web request.
                if (string.IsNullOrWhiteSpace(serverXml))
                {
                    throw WER.NewInvalidOperationException(662, options.ServerName);
                }
                serverProperties.LoadXml(serverXml, "WebService", null, null, true);
            }

            global::Obnevio.Workflow.Runtime.Forms.ProcessSubmissionData data = new global::Obnevio.Workflow.Runtime.Forms.ProcessSubmissionData();
            List<SubmissionAttributeData> attributeData = new List<SubmissionAttributeData>();

            // A blank submitter is set first, so Submitter is never null even when no initiator is
            // given.
            data.Submitter = new ExternalSubmitterData();
            // Email and name are used only when the SID is non-empty; an email or name without a
            // SID is dropped.
            if (!string.IsNullOrEmpty(options.InitiatorSID))
            {
                ExternalSubmitterData submitter = new ExternalSubmitterData()
                {
                    Email = options.InitiatorEmail,
                    FullName = options.InitiatorName,
                    SID = options.InitiatorSID
                };
                data.Submitter = submitter;
            }

            // Each variable appends its own entries, in the order of options.Variables, before the
            // list is frozen into an array.
            AddAdvancedQueryOptions(attributeData, options, result);
            data.SubmissionAttributeData = attributeData.ToArray();

            // The action is disposed as soon as StartInstance returns or throws.
            using (StartBusinessProcessAction action = new StartBusinessProcessAction(serverProperties, data))
            {
                action.StartInstance(options.BusinessProcessId);
                return fieldResults;
            }
        }

        /// <summary>
        /// Reads one submission and returns a result for every expected attribute, plus collection
        /// files and document downloads under options.FileDirectory. SubmissionId is copied into
        /// Submission first because document downloads later read it from fieldResults.Submission.
        /// </summary>
        private RetrieveFormFieldsTaskResults RetrieveFormFields(RetrieveFormFieldsTaskOptions options, TaskExecutorContext status, TaskResult result)
        {
            RetrieveFormFieldsTaskResults fieldResults = new RetrieveFormFieldsTaskResults();
            fieldResults.Submission = options.ProxyOptions.SubmissionOptions.SubmissionId;
            WebServiceProperties serverProperties = options.WebService;

            if (serverProperties == null)
            {
                serverProperties = new WebServiceProperties();
                String serverXml = ServerApplication.GetOptions().GetExternalObjectXml(options.ServerName, WorkflowExternalObjectType.ServiceReference, true);
                if (string.IsNullOrWhiteSpace(serverXml))
                {
                    throw WER.NewInvalidOperationException(662, options.ServerName);
                }
                serverProperties.LoadXml(serverXml, "WebService", null, null, true);
            }

            // The map is keyed by FormattedAttributeName for top-level fields and their direct
            // children; a later field with the same key replaces an earlier one. complexMap is
            // keyed by ParentAttributeName and keeps the last complex field seen for each parent.
            Dictionary<string, FormAttributeInfo> map = new Dictionary<string, FormAttributeInfo>();
            Dictionary<string, FormAttributeInfo> complexMap = new Dictionary<string, FormAttributeInfo>();
            foreach (FormAttributeInfo att in options.ProxyOptions.Fields)
            {
                map[att.FormattedAttributeName] = att;
                if (att.ChildAttributes != null && att.ChildAttributes.Count > 0)
                {
                    foreach (FormAttributeInfo child in att.ChildAttributes)
                    {
                        map[child.FormattedAttributeName] = child;
                    }
                }
                if (att.IsComplexField)
                {
                    complexMap[att.ParentAttributeName] = att;
                }
            }

            // If parent attributes are not provided, then we need to find them
            foreach (KeyValuePair<string, FormAttributeInfo> att in complexMap)
            {
                FormAttributeInfo workflowFieldInfo;
                if (!map.TryGetValue(att.Key, out workflowFieldInfo))
                {
                    FormAttributeInfo complexInfo = att.Value;
                    // The parent entry is made only when no attribute already has that name; it is
                    // built from the child's Parent* properties and typed Complex, so it is still
                    // reported, with no value, if the submission never fills it.
                    map[att.Key] = new FormAttributeInfo()
                    {
                        Label = complexInfo.ParentAttributeLabel,
                        AttributeName = complexInfo.ParentAttributeName,
                        FieldType = FormFieldType.Complex,
                        MemberPath = complexInfo.ParentMemberPath,
                        IsComplex = true
                    };
                }
            }

            // Collection element name to a list of rows, each row being its repeat_id and the
            // member values keyed by member name; ProcessCollectionAttribute fills it while
            // ProcessResponse walks the document.
            Dictionary<string, List<KeyValuePair<int, Dictionary<string, string>>>> collectionResults = new Dictionary<string, List<KeyValuePair<int, Dictionary<string, string>>>>();
            using (GetBusinessProcessSubmissionAction action = new GetBusinessProcessSubmissionAction(serverProperties))
            {
                // The submission XML is fetched by instance and submission ID; ProcessResponse
                // adds single-field results and removes each matched entry from the map.
                XmlDocument document = action.GetData(options.ProxyOptions.SubmissionOptions.InstanceId, options.ProxyOptions.SubmissionOptions.SubmissionId);
                ProcessResponse(options, fieldResults, serverProperties, map, collectionResults, document);
            }

            Dictionary<string, List<string>> workflowCollectionResults = new Dictionary<string, List<string>>();
            foreach (KeyValuePair<string, List<KeyValuePair<int, Dictionary<string, string>>>> collection in collectionResults)
            {
                List<KeyValuePair<int, Dictionary<string, string>>> collectionRows = collection.Value;
                // Sorting by repeat_id fixes row order no matter how rows appear in the XML, e.g.
                // rows 3, 1, 2 become 1, 2, 3 before both the file write and the flattening below.
                collectionRows.Sort(CompareRows);

                // Match the collection with whatever workflow attribute we have with that name.
                // This could differ from the normal name on the form if the user renames a collection to "Address" when writing it via workflow expression.
                FormAttributeInfo workflowFieldInfo;
                if (map.TryGetValue(collection.Key, out workflowFieldInfo))
                {
                    // Removing the entry keeps the collection from being returned again as an
                    // empty field. The file is named from AttributeId, e.g. attribute id A7 gives
                    // A7.xml.
                    map.Remove(collection.Key);
                    FormCollectionDataFileWriter fileWriter = new FormCollectionDataFileWriter(options.FileDirectory, workflowFieldInfo, collectionRows);
                    fileWriter.WriteCollectionFields(string.Format("{0}.xml", workflowFieldInfo.AttributeId));
                }

                // Collection members are also provided as output on Get Form Fields
                foreach (KeyValuePair<int, Dictionary<string, string>> collectionRow in collectionRows)
                {
                    // Values are appended in sorted row order, across every collection that shares
                    // a member key, so index i of a member's list is the i-th row that held that
                    // member; a row missing the member shifts the later values down.
                    foreach (KeyValuePair<string, string> item in collectionRow.Value)
                    {
                        List<string> fieldValues;
                        if (!workflowCollectionResults.TryGetValue(item.Key, out fieldValues))
                        {
                            fieldValues = new List<string>();
                            workflowCollectionResults[item.Key] = fieldValues;
                        }
                        fieldValues.Add(item.Value);
                    }
                }
            }

            foreach (KeyValuePair<string, List<string>> item in workflowCollectionResults)
            {
                FormAttributeInfo workflowFieldInfo;
                // Only members with a map entry become results, e.g. rows with Addr\City of Oslo
                // and Rome give one Addr\City result with two values; the entry is removed so the
                // empty pass below skips it.
                if (map.TryGetValue(item.Key, out workflowFieldInfo))
                {
                    FormAttributeValueResult fieldValueResult = new FormAttributeValueResult(
                        item.Key,
                        item.Value.ToArray(),
                        workflowFieldInfo.FieldType);
                    map.Remove(item.Key);
                    fieldResults.Results.Add(fieldValueResult);
                }
            }

            // Fields that were not returned by the submission are still returned to the workflow, without values.
            foreach (FormAttributeInfo emptyCollectionMemberField in map.Values)
            {
                // Every entry still in the map, including synthesized complex parents that were
                // never matched, is emitted with an empty value array and its declared type.
                FormAttributeValueResult fieldValueResult = new FormAttributeValueResult(
                    emptyCollectionMemberField.AttributeName,
                    new string[0],
                    emptyCollectionMemberField.FieldType);
                fieldResults.Results.Add(fieldValueResult);
            }
            return fieldResults;
        }

        /// <summary>
        /// A document without Response or InstanceData adds nothing, leaving only the empty-value
        /// results in RetrieveFormFields; submission metadata is read before the dataset.
        /// </summary>
        private static void ProcessResponse(RetrieveFormFieldsTaskOptions options, RetrieveFormFieldsTaskResults fieldResults, WebServiceProperties serverProperties, Dictionary<string, FormAttributeInfo> map, Dictionary<string, List<KeyValuePair<int, Dictionary<string, string>>>> collectionResults, XmlDocument document)
        {
            //<Response>
            XmlElement responseElement = document["Response"];
            if (responseElement != null)
            {
                //	<InstanceData>
                XmlElement instanceDataElement = responseElement["InstanceData"];
                if (instanceDataElement != null)
                {
                    ProcessSubmissionData(fieldResults, instanceDataElement);
                    ProcessDataSet(options, fieldResults, serverProperties, map, collectionResults, instanceDataElement);
                }
            }
        }

        /// <summary>
        /// downloadedAttributes is shared by the whole dataset, so a document attribute is
        /// downloaded at most once even when it appears in many collection rows. Each direct child
        /// of dataset with a non-empty repeat_id attribute is a collection row; every other child
        /// is a single field.
        /// </summary>
        private static void ProcessDataSet(RetrieveFormFieldsTaskOptions options, RetrieveFormFieldsTaskResults fieldResults, WebServiceProperties serverProperties, Dictionary<string, FormAttributeInfo> map, Dictionary<string, List<KeyValuePair<int, Dictionary<string, string>>>> collectionResults, XmlElement instanceDataElement)
        {
            HashSet<string> downloadedAttributes = new HashSet<string>();

            // <dataset>
            XmlElement datasetElement = instanceDataElement["dataset"];
            if (datasetElement != null)
            {
                foreach (XmlElement element in datasetElement)
                {
                    string repeatElementAttribute = element.GetAttribute("repeat_id");
                    bool isCollectionElement = !String.IsNullOrEmpty(repeatElementAttribute);

                    if (isCollectionElement)
                    {
                        ProcessCollectionAttribute(options, fieldResults, serverProperties, map, collectionResults, downloadedAttributes, element);
                    }
                    else
                    {
                        ProcessNormalAttribute(options, fieldResults, serverProperties, map, downloadedAttributes, element);
                    }
                }
            }
        }

        /// <summary>
        /// Elements whose type resolves to Unknown are ignored. For addresses the parent yields no
        /// result itself; each child is looked up as element name, underscore, child name, e.g.
        /// Home with a City child gives Home_City.
        /// </summary>
        private static void ProcessNormalAttribute(RetrieveFormFieldsTaskOptions options, RetrieveFormFieldsTaskResults fieldResults, WebServiceProperties serverProperties, Dictionary<string, FormAttributeInfo> map, HashSet<string> downloadedAttributes, XmlElement element)
        {
            string name = element.Name;

            FormFieldType fieldType = FigureOutFieldType(map, element, name);

            if (fieldType != FormFieldType.Unknown)
            {
                FormAttributeInfo workflowFieldInfo;
                // Address has some special member handling cause it has too many parts to one field
                if (fieldType == FormFieldType.Address)
                {
                    string memberName = element.Name;
                    foreach (XmlElement child in element)
                    {
                        string childName = $"{memberName}_{child.Name}";
                        if (map.TryGetValue(childName, out workflowFieldInfo))
                        {
                            FormAttributeValueResult fieldValueResult = new FormAttributeValueResult(
                                workflowFieldInfo.AttributeName,
                                new string[] { child.InnerText },
                                workflowFieldInfo.FieldType);
                            map.Remove(childName);
                            fieldResults.Results.Add(fieldValueResult);
                        }
                    }
                }
                else if (map.TryGetValue(name, out workflowFieldInfo))
                {
                    // The remaining types need the element's own map entry; the value is checkbox
                    // XML, bookmark XML, JSON of the complex children, or plain inner text.
                    string value = string.Empty;
                    if (fieldType == FormFieldType.Checkbox)
                    {
                        value = WriteCheckboxXml(element, workflowFieldInfo);
                    }
                    else if (fieldType == FormFieldType.Document)
                    {
                        // HashSet.Add returns false for an id already seen, so the download runs
                        // once per AttributeId.
                        if (downloadedAttributes.Add(workflowFieldInfo.AttributeId))
                        {
                            DownloadFiles(options.ProxyOptions.SubmissionOptions.InstanceId, workflowFieldInfo.AttributeId, fieldResults.Submission, options.FileDirectory, serverProperties);
                        }
                        value = GenerateFileBookmarksXml(element, workflowFieldInfo, options, null, null, serverProperties);
                    }
                    else if (workflowFieldInfo.IsComplex)
                    {
                        Dictionary<string, string> complexValues = new Dictionary<string, string>();
                        string prefix = element.Name;
                        // This call also emits separate results for mapped child keys and removes
                        // them from the map. The JSON holds every child by name, e.g. Code 7 and
                        // Label Red give {"Code":"7","Label":"Red"}.
                        bool isComplexFieldNonEmpty = ProcessComplexElement(fieldResults, map, element, complexValues, prefix);
                        if (isComplexFieldNonEmpty)
                        {
                            value = JsonConvert.SerializeObject(complexValues);
                        }
                        else
                        {
                            // INITIATOR isn't deserializable from null
                            // so we need to have something here in the case of users selecting "Skip"
                            value = string.Empty;
                        }
                    }
                    else
                    {
                        value = element.InnerText;
                    }
                    FormAttributeValueResult fieldValueResult = new FormAttributeValueResult(
                        workflowFieldInfo.AttributeName,
                        new string[] { value },
                        workflowFieldInfo.FieldType);
                    // Removal is by AttributeName; the final empty pass in RetrieveFormFields
                    // emits only entries still in the map.
                    map.Remove(workflowFieldInfo.AttributeName);
                    fieldResults.Results.Add(fieldValueResult);
                }
            }
        }

        /// <summary>
        /// Copies each child element's text into values, keyed by child name, and returns true if
        /// any child has non-empty text; an element with no children, or only empty ones, returns
        /// false. When fieldResults is not null, every child whose prefixed key is in the map also
        /// becomes its own result and is removed from the map. Collection callers pass null, so no
        /// such results are made for them.
        /// </summary>
        private static bool ProcessComplexElement(RetrieveFormFieldsTaskResults fieldResults, Dictionary<string, FormAttributeInfo> map, XmlElement element, Dictionary<string, string> values, string prefix)
        {
            FormAttributeInfo workflowFieldInfo = null;
            // <INITIATOR>
            bool isComplexFieldNonEmpty = false;
            foreach (XmlElement child in element)
            {
                // Child keys join prefix and child name with a backslash, e.g. INITIATOR and Email
                // give INITIATOR\Email.
                string childName = $"{prefix}\\{child.Name}";
                string value = child.InnerText;
                if (map.TryGetValue(childName, out workflowFieldInfo) && fieldResults != null)
                {
                    FormAttributeValueResult childFieldResult = new FormAttributeValueResult(
                        workflowFieldInfo.FormattedAttributeName,
                        new string[] { value },
                        workflowFieldInfo.FieldType
                    );
                    map.Remove(childName);
                    fieldResults.Results.Add(childFieldResult);
                }
                // The flag only ever turns on; a repeated child name overwrites the earlier value
                // in the dictionary but not the flag.
                isComplexFieldNonEmpty |= !string.IsNullOrEmpty(child.InnerText);
                values[child.Name] = child.InnerText;
            }
            return isComplexFieldNonEmpty;
        }

        /// <summary>
        /// Turns one dataset element with a repeat_id into one row of the collection named by the
        /// element; rows of the same collection accumulate in one list, in document order until
        /// RetrieveFormFields sorts them.
        /// </summary>
        private static void ProcessCollectionAttribute(RetrieveFormFieldsTaskOptions options, RetrieveFormFieldsTaskResults fieldResults, WebServiceProperties serverProperties, Dictionary<string, FormAttributeInfo> map, Dictionary<string, List<KeyValuePair<int, Dictionary<string, string>>>> collectionResults, HashSet<string> downloadedAttributes, XmlElement element)
        {
            string collectionName = element.Name;

            List<KeyValuePair<int, Dictionary<string, string>>> rows;
            if (!collectionResults.TryGetValue(collectionName, out rows))
            {
                rows = new List<KeyValuePair<int, Dictionary<string, string>>>();
                collectionResults[element.Name] = rows;
            }

            // The integer repeat_id becomes the row key that CompareRows sorts by.
            int repeatId = XmlUtility.GetAttributeAsInt32(element, "repeat_id");
            Dictionary<string, string> collectionRowValues = new Dictionary<string, string>();

            KeyValuePair<int, Dictionary<string, string>> row = new KeyValuePair<int, Dictionary<string, string>>(
                repeatId,
                collectionRowValues
            );

            // Some 8.0 forms would not return elements for collections where all all values were set to "Skip"
            // This check is to determine if this field was submitted immediately with the "Skip" option, so that we don't return it as an empty member in a collection
            bool isFirstMemberInCollection = false;
            bool collectionIsEmpty = true;
            FormAttributeInfo workflowFieldInfo;

            foreach (XmlElement collectionMemberElement in element)
            {
                // A child element named repeat_id sets the flag and is never stored as data, which
                // keeps the row even when every value in it is empty.
                if (collectionMemberElement.Name == "repeat_id")
                {
                    isFirstMemberInCollection = true;
                    continue;
                }
                // The key found by the lookup, prefixed or bare, is also the key the value is
                // stored under in the row.
                string collectionMemberName = $"{collectionName}\\{collectionMemberElement.Name}";
                FormFieldType fieldType = FigureOutFieldType(map, collectionMemberElement, collectionMemberName);
                // try once more without the collection prefix, legacy PA forms don't put the collection prefix on the field name in the results
                if (fieldType == FormFieldType.Unknown)
                {
                    collectionMemberName = collectionMemberElement.Name;
                    fieldType = FigureOutFieldType(map, collectionMemberElement, collectionMemberName);
                }

                if (fieldType != FormFieldType.Unknown)
                {
                    if (fieldType == FormFieldType.Address)
                    {
                        string memberName = collectionMemberName;
                        foreach (XmlElement child in collectionMemberElement)
                        {
                            string childName = $"{memberName}_{child.Name}";
                            if (map.TryGetValue(childName, out workflowFieldInfo))
                            {
                                collectionRowValues[childName] = child.InnerText;
                                // collectionIsEmpty stays true only while every stored value is
                                // empty; one non-empty value clears it for the rest of the row.
                                collectionIsEmpty &= string.IsNullOrEmpty(child.InnerText);
                            }
                        }
                    }
                    else if (fieldType == FormFieldType.Complex)
                    {
                        XmlElement complexElement = collectionMemberElement;
                        string prefix = $"{element.Name}\\{complexElement.Name}";
                        Dictionary<string, string> complexValues = new Dictionary<string, string>();
                        // Passing null keeps the children out of the single-field results; they go
                        // into the row twice, once as JSON under the prefix and once per child
                        // below. E.g. prefix Team\Lead with a Code child of 7 stores Team\Lead as
                        // {"Code":"7"} and Team\Lead\Code as 7.
                        bool isComplexFieldNonEmpty = ProcessComplexElement(null, map, collectionMemberElement, complexValues, prefix);
                        if (isComplexFieldNonEmpty)
                        {
                            collectionRowValues[prefix] = JsonConvert.SerializeObject(complexValues);
                            collectionIsEmpty = false;
                        }
                        else
                        {
                            // INITIATOR isn't deserializable from null
                            // so we need to have something here in the case of users selecting "Skip"
                            collectionRowValues[prefix] = string.Empty;
                        }

                        foreach (KeyValuePair<string, string> keyvaluePair in complexValues)
                        {
                            string childName = string.Format("{0}\\{1}", prefix, keyvaluePair.Key);
                            collectionRowValues[childName] = keyvaluePair.Value;
                            collectionIsEmpty &= string.IsNullOrEmpty(collectionRowValues[childName]);
                        }
                        continue;
                    }
                    else if (map.TryGetValue(collectionMemberName, out workflowFieldInfo))
                    {
                        if (fieldType == FormFieldType.Checkbox)
                        {
                            // Checkbox, document and plain members are stored only when the map
                            // holds an entry under the resolved member key.
                            collectionRowValues[collectionMemberName] = WriteCheckboxXml(collectionMemberElement, workflowFieldInfo);
                        }
                        else if (fieldType == FormFieldType.Document)
                        {
                            if (downloadedAttributes.Add(workflowFieldInfo.AttributeId))
                            {
                                DownloadFiles(options.ProxyOptions.SubmissionOptions.InstanceId, workflowFieldInfo.AttributeId, fieldResults.Submission, options.FileDirectory, serverProperties);
                            }

                            // repeatId and the collection name place the bookmarks in a per-row
                            // subfolder and give them a row-specific SourcePath.
                            collectionRowValues[collectionMemberName] = GenerateFileBookmarksXml(collectionMemberElement, workflowFieldInfo, options, repeatId, collectionName, serverProperties);
                        }
                        else
                        {
                            collectionRowValues[collectionMemberName] = collectionMemberElement.InnerText;
                        }
                        collectionIsEmpty &= string.IsNullOrEmpty(collectionRowValues[collectionMemberName]);
                    }
                }
            }

            // The row is appended before the emptiness check, so the check below removes the last
            // item in the list, which is this row.
            rows.Add(row);

            // Handles the scenario where all members of a collection are OOB fields that we don't care about (not considered forms attributes)
            // This allows us to omit those members from being returned as output fields for Workflow
            if (!isFirstMemberInCollection && collectionIsEmpty)
            {
                // Only the current row is dropped; if no rows remain, the empty list still
                // reaches the collection file writer.
                rows.RemoveAt(rows.Count - 1);
            }
        }

        /// <summary>
        /// Copies seven attributes of the Submission element onto the results;
        /// XmlElement.GetAttribute returns an empty string for an absent attribute, so missing ones
        /// become "" rather than null.
        /// </summary>
        private static void ProcessSubmissionData(RetrieveFormFieldsTaskResults fieldResults, System.Xml.XmlElement instanceData)
        {
            // <Submission>
            XmlElement submissionElement = instanceData["Submission"];

            if (submissionElement != null)
            {
                fieldResults.Initiator = submissionElement.GetAttribute("Initiator");
                fieldResults.Action = submissionElement.GetAttribute("Action");
                fieldResults.Comment = submissionElement.GetAttribute("Comment");
                fieldResults.Submitter = submissionElement.GetAttribute("Submitter");
                fieldResults.CreationDate = submissionElement.GetAttribute("CreationDate");
                fieldResults.StartDate = submissionElement.GetAttribute("StartDate");
                fieldResults.BPTimeZone = submissionElement.GetAttribute("BPTimeZone");
            }
        }

        /// <summary>
        /// Resolves a type in order: an element with neither repeat_id nor a_id and an Address1
        /// child is Address; otherwise the map entry for attributeName decides; failing that, an
        /// element with all six address children is Address, and one whose first child node is an
        /// element is Complex; anything else is Unknown.
        /// </summary>
        private static FormFieldType FigureOutFieldType(Dictionary<string, FormAttributeInfo> idmap, XmlElement collectionElement, string attributeName)
        {
            FormFieldType result = FormFieldType.Unknown;
            bool isCollectionMember = !string.IsNullOrEmpty(collectionElement.GetAttribute("repeat_id")) || !string.IsNullOrEmpty(collectionElement.GetAttribute("a_id"));

            // The Member Check is for legacy Person Ad Hoc forms
            // we determine the type by just looking for the member name
            if (!isCollectionMember)
            {
                XmlElement address = collectionElement["Address1"];
                if (address != null)
                {
                    result = FormFieldType.Address;
                }
            }
            // Single Field - We look this up
            FormAttributeInfo fieldInfo;
            // Without a map entry, the two fallback checks below are the only way an element gets
            // a type.
            if (result == FormFieldType.Unknown &&
                idmap.TryGetValue(attributeName, out fieldInfo))
            {
                result = fieldInfo.FieldType;
            }

            // Address Collection - We determine this typically by the member name.
            if (result == FormFieldType.Unknown)
            {
                XmlElement address = collectionElement["Address1"];
                if (address != null &&
                    collectionElement["Address2"] != null &&
                    collectionElement["Country"] != null &&
                    collectionElement["City"] != null &&
                    collectionElement["Postal"] != null &&
                    collectionElement["State"] != null)
                {
                    result = FormFieldType.Address;
                }
                // Anything that has choices will have an element as the first child
                else if (collectionElement.ChildNodes.Count > 0 && collectionElement.ChildNodes[0] is XmlElement)
                {
                    result = FormFieldType.Complex;
                }
            }

            return result;
        }

        /// <summary>
        /// Ascending by repeat_id; List.Sort is unstable, so rows with equal ids keep no guaranteed
        /// order.
        /// </summary>
        private static int CompareRows(KeyValuePair<int, Dictionary<string, string>> x, KeyValuePair<int, Dictionary<string, string>> y)
        {
            return x.Key.CompareTo(y.Key);
        }

        /// <summary>
        /// Builds a Checkbox element with IsOtherChecked and OtherValue attributes and an Items
        /// list with one Item per choice. Children named _other or __other set the other flag,
        /// _other_data or __other_data give the other text, and every other child becomes an Item;
        /// only the exact text checked counts as true, e.g. Red with checked and an empty Blue give
        /// Red true and Blue false.
        /// </summary>
        private static string WriteCheckboxXml(XmlElement element, FormAttributeInfo fieldInfo)
        {
            string otherData = string.Empty;
            bool? otherChecked = null;
            Dictionary<string, bool> values = new Dictionary<string, bool>();

            try
            {
                // A non-element child is logged with the element XML and field info and skipped;
                // an exception is caught and logged too, and the output is built from whatever was
                // collected before it.
                foreach (XmlNode node in element)
                {
                    if (node is XmlElement)
                    {
                        XmlElement child = (XmlElement)node;
                        // The _other checkbox itself
                        if (child.Name == "__other" || child.Name == "_other")
                        {
                            otherChecked = string.Equals(child.InnerText, "checked");
                        }
                        // The _other text box
                        else if (child.Name == "__other_data" || child.Name == "_other_data")
                        {
                            otherData = child.InnerText;
                        }
                        else
                        {
                            values[child.Name] = string.Equals(child.InnerText, "checked");
                        }
                    }
                    else
                    {
                        Exception exception = new Exception("Unexpected checkbox XML");
                        exception.Data["InnerXML"] = element.OuterXml;
                        AddFieldInfoToError(fieldInfo, exception);
                        WfLog.HandleActivityError(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                exception.Data["InnerXML"] = element.OuterXml;
                AddFieldInfoToError(fieldInfo, exception);
                WfLog.HandleActivityError(exception);
            }
            // There's a bug with checkboxes in 8.1 forms where the _other value isn't returned if the other checkbox and _other text box are empty
            // When this happens, otherChecked will be null and value will be ""
            // We want this to be a boolean though, so let's set the boolean value to false
            // Null is only allowed if the "Add other choice" field option is disabled.
            if (!otherChecked.HasValue
                && fieldInfo.IsOtherChoiceAllowed)
            {
                otherChecked = false;
                otherData = string.Empty;
            }

            {
                StringBuilder builder = new StringBuilder();
                // Disposing the writer before reading the builder flushes the output and closes
                // the Checkbox element, which is never ended explicitly.
                using (var writer = XmlUtility.CreateXmlWriter(builder, false))
                {
                    writer.WriteStartElement("Checkbox");
                    XmlUtility.WriteAttributeString(writer, "IsOtherChecked", otherChecked);
                    writer.WriteAttributeString("OtherValue", otherData);
                    writer.WriteStartElement("Items");
                    foreach (KeyValuePair<string, bool> item in values)
                    {
                        writer.WriteStartElement("Item");
                        XmlUtility.WriteAttributeString(writer, "Checked", item.Value);
                        writer.WriteValue(item.Key);
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Adds the variable name, type and saved field XML to the exception's Data; any failure
        /// while doing so is swallowed so the original error is still logged.
        /// </summary>
        private static void AddFieldInfoToError(FormAttributeInfo fieldInfo, Exception ex)
        {
            try
            {
                ex.Data["Variable"] = fieldInfo.AttributeName;
                ex.Data["Type"] = fieldInfo.FieldType.ToString();
                ex.Data["XML"] = fieldInfo.SaveXml();
            }
            catch { }


        }

        /// <summary>
        /// Downloads one attribute's attachments into directory plus attributeId, adding a trailing
        /// backslash first, e.g. C:\Work and A7 give C:\Work\A7, and creates that folder when it
        /// does not exist.
        /// </summary>
        private static void DownloadFiles(string instanceId, string attributeId, string submissionId, string directory, WebServiceProperties serviceProperties)
        {
            if (!directory.EndsWith("\\"))
            {
                directory += "\\";
            }
            string directoryName = directory + attributeId;

            WFDirectoryInfo info = new WFDirectoryInfo(directoryName);
            if (!info.Exists)
            {
                info.Create();
            }

            using (GetFileAttachmentsRequest request = new GetFileAttachmentsRequest(serviceProperties))
            {
                request.DownloadFiles(instanceId, attributeId, submissionId, info);
            }
        }

        /// <summary>
        /// Builds bookmark XML for each child of the files element: a_id is the source id, length
        /// the size, the cleaned inner text gives the name and extension, the extension gives the
        /// MIME type, and the service URL and element name give the source. Files are looked for
        /// under FileDirectory\AttributeId, with an extra repeat_id subfolder for collection rows.
        /// </summary>
        private static string GenerateFileBookmarksXml(XmlElement filesElement, FormAttributeInfo childInfo, RetrieveFormFieldsTaskOptions options, int? repeatId, string collectionName, WebServiceProperties webServiceProperties)
        {
            WFDirectoryInfo dir = new WFDirectoryInfo(options.FileDirectory);
            WFDirectoryInfo childDir = new WFDirectoryInfo(dir.FullName + "\\" + childInfo.AttributeId);

            string name = filesElement.Name;
            string path = childDir.FullName;
            if (repeatId != null)
            {
                path += $"\\{repeatId.Value}\\";
            }

            FileBookmarkCollection bookmarks = new FileBookmarkCollection();
            foreach (XmlElement fileElement in filesElement)
            {
                string filename = fileElement.GetAttribute("a_id");
                long fileLength = XmlUtility.GetAttributeAsInt64(fileElement, "length");
                string cleanFilename = CommonWorkflowSR.Files.CleanFileName(fileElement.InnerText);

                FileBookmark bookmark = new FileBookmark();
                bookmark.Extension = System.IO.Path.GetExtension(cleanFilename);
                bookmark.FileLength = fileLength;
                bookmark.FileName = System.IO.Path.GetFileNameWithoutExtension(cleanFilename);
                bookmark.SourceId = filename;
                bookmark.SourceName = webServiceProperties.ServiceURL;
                bookmark.SourceType = "Attachment";
                bookmark.SourceParent = name;
                bookmark.MimeType = MIMEUtility.GetMimeType(bookmark.Extension);

                if (repeatId != null)
                {
                    // Collection bookmarks get collection, field and row in SourcePath, e.g.
                    // Docs\Scan\2; single fields use only the field name.
                    bookmark.SourcePath = $"{collectionName}\\{name}\\{repeatId.Value}";
                }
                else
                {
                    bookmark.SourcePath = name;
                }

                // The backslash is added once, on the first file of a single field; collection
                // paths already end with one.
                if (!path.EndsWith("\\"))
                {
                    path += "\\";
                }
                // The expected file is a_id plus extension; if only a file named a_id exists, it
                // is renamed to add the extension, e.g. f1 with scan.pdf becomes f1.pdf.
                // WorkflowPath is set even when neither file exists.
                WFFileInfo tempInfo = new WFFileInfo($"{path}{filename}{bookmark.Extension}");
                if (!tempInfo.Exists)
                {
                    WFFileInfo sourceInfo = new WFFileInfo($"{path}{filename}");
                    if (sourceInfo.Exists)
                    {
                        WFFile.Move(sourceInfo.FullName, tempInfo.FullName);
                    }
                }
                bookmark.WorkflowPath = tempInfo.FullName;
                bookmarks.Add(bookmark);
            }

            return bookmarks.SaveXml();
        }

        /// <summary>
        /// Each variable writes its own submission entries, in the order of options.Variables.
        /// </summary>
        private void AddAdvancedQueryOptions(List<SubmissionAttributeData> attributeData, StartFormsProcessTaskOptions options, TaskResult result)
        {
            foreach (StartFormsProcessVariable variable in options.Variables)
            {
                variable.AddSubmissionData(attributeData);
            }
        }
    }
}
