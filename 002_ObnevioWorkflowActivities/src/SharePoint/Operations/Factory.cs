/*
 * Creates the SharePoint-specific operations and downloads and passes every other request type to
 * the base factory. Callers first ask CanCreateOperation or CanCreateDownload, then call the
 * matching Create method with the same type. A SharePoint download starts from a stored
 * web-service definition looked up by the numeric Id parameter. It loads that definition into
 * WebServiceProperties and opens a Lists web-service client. The client's list-collection XML or
 * list-schema XML is then turned into SharePointListData or SharePointFieldData items. Field rows
 * go through a filter, a copy of their attributes and a type parse before they are packaged for
 * transfer.
 */
namespace Obnevio.Workflow.Activities.SharePoint.Operations
{
    using System.Collections.Generic;
    using System.Xml;

    using Obnevio.Serialization;
    using Obnevio.Workflow.Activities.SharePoint.Server;
    using Obnevio.Workflow.ComponentModel.DataContracts;
    using Obnevio.Workflow.ComponentModel.Objects;
    using Obnevio.Workflow.Connection;

    /// <summary>
    /// Factory used to create networking operations for SharePoint integration.
    /// </summary>
    public class Factory : CommunicationServiceFactory
    {
        /// <summary>
        /// Determines whether this factory can create a download for a given type.
        /// </summary>
        /// <param name="transferType">Type of the operation.</param>
        /// <returns>
        ///   <c>true</c> if a download can be created; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanCreateDownload(KnownTransfer transferType)
        {
            // Only the list and field transfers are claimed here; every other transfer type is
            // answered by the base factory, so both kinds of request go through one chain.
            switch (transferType)
            {
                case KnownTransfer.SharePointTransferListData:
                case KnownTransfer.SharePointTransferFieldData:
                    return true;

                default:
                    return base.CanCreateDownload(transferType);
            }
        }

        /// <summary>
        /// Determines whether this factory can create the specified operation.
        /// </summary>
        /// <param name="operation">Type of the operation.</param>
        /// <returns>
        ///   <c>true</c> if the operation can be created; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanCreateOperation(KnownOperation operation)
        {
            // The server test is the only operation this factory adds; CreateOperation below must
            // stay in step with this switch.
            switch (operation)
            {
                case KnownOperation.SharePointTestServer:
                    return true;

                default:
                    return base.CanCreateOperation(operation);
            }
        }

        /// <summary>
        /// Creates an operation for the specified data.
        /// </summary>
        /// <param name="data">Operation arguments.</param>
        /// <returns>The newly created operation.</returns>
        public override WcfOperationBase CreateOperation(OperationCommand data)
        {
            // Each call returns a fresh TestSharePointServerOperation, because that operation
            // keeps the parsed connection properties in an instance field.
            switch (data.Operation)
            {
                case KnownOperation.SharePointTestServer:
                    return new TestSharePointServerOperation();

                default:
                    return base.CreateOperation(data);
            }
        }

        /// <summary>
        /// Creates a download object for the specified data.
        /// </summary>
        /// <param name="data">Download data.</param>
        /// <returns>The newly created download instance.</returns>
        public override ItemDownloadBase CreateDownload(ItemData data)
        {
            // Non-SharePoint transfer types leave before any Id check or service lookup, so the
            // base factory sees them unchanged.
            if (data.ItemType != KnownTransfer.SharePointTransferListData && data.ItemType != KnownTransfer.SharePointTransferFieldData)
            {
                return base.CreateDownload(data);
            }

            // The Id parameter selects the stored web-service definition; without it the download
            // cannot be built, so a missing value throws instead of falling through.
            int? node = data.GetIdParameter<int>();
            if (node.HasValue == false)
            {
                throw WER.NewArgumentNullException("Id");
            }

            // Get information about the web service.
            var serverApp = ServerApplication.GetOptions();
            // The numeric Id is exchanged for the XML of the stored external object, which holds
            // the connection settings.
            string xml = serverApp.GetExternalObjectXml(node.Value, false);
            WebServiceProperties properties = new WebServiceProperties();
            // The settings are read from the "WebService" element of that XML, the same way
            // TestSharePointServerOperation.Initialize reads them.
            properties.LoadXml(xml, "WebService", null, null, true);

            // The Lists client is disposed when the using block ends, so both branches read all
            // the data they need before they return from inside it.
            using (Lists listService = SharePointConnector.CreateListsWebService(properties, null))
            {
                switch (data.ItemType)
                {
                    case KnownTransfer.SharePointTransferListData:
                        {
                            // GetListCollection returns an XML node whose "List" descendants each
                            // describe one list on the site.
                            XmlElement entries = listService.GetListCollection() as XmlElement;
                            List<SharePointListData> lists = new List<SharePointListData>();
                            // GetElementsByTagName searches all descendants, not only direct
                            // children, so nested "List" elements are read too.
                            foreach (XmlElement entry in entries.GetElementsByTagName("List"))
                            {
                                SharePointListData listData = new SharePointListData();
                                listData.Title = entry.GetAttribute("Title");
                                listData.Id = entry.GetAttribute("ID");
                                listData.DefaultViewUrl = entry.GetAttribute("DefaultViewUrl");
                                // Flags starts at 0 and is built up with bitwise OR below, so each
                                // bit is set independently of the others.
                                listData.Flags = 0;
                                bool hidden = false;
                                string hiddenAttribute = entry.GetAttribute("Hidden");
                                // bool.TryParse accepts "True" or "true" in any case; a missing or
                                // unparsable Hidden attribute fails the parse, so the list is
                                // kept.
                                if (bool.TryParse(hiddenAttribute, out hidden) && hidden)
                                {
                                    continue;
                                }

                                bool readOnly = false;
                                string readOnlyAttribute = entry.GetAttribute("ReadOnly");
                                // Read-only lists are dropped by the same rule: only a parsable
                                // true value skips the entry.
                                if (bool.TryParse(readOnlyAttribute, out readOnly) && readOnly)
                                {
                                    continue;
                                }

                                string baseType = entry.GetAttribute("BaseType");
                                // BaseType is compared as text. For example, BaseType "1" with
                                // EnableFolderCreation "True" gives Flags 2 | 1 = 3, and BaseType
                                // "0" with no folder attribute leaves Flags at 0.
                                if (baseType == "1")
                                {
                                    // This is a document library; supports folders
                                    listData.Flags |= 2;
                                }

                                // Determine whether the list supports folder creation
                                string folderCreationAttribute = entry.GetAttribute("EnableFolderCreation");
                                bool support;
                                // A missing or unparsable EnableFolderCreation attribute leaves
                                // bit 1 clear, which is the same result as an explicit false.
                                if (bool.TryParse(folderCreationAttribute, out support))
                                {
                                    if (support)
                                    {
                                        listData.Flags |= 1;
                                    }
                                }

                                lists.Add(listData);
                            }

                            // The visible lists are returned as an in-memory download in the order
                            // the service listed them.
                            return new MemoryDownload<SharePointListData>(lists);
                        }

                    case KnownTransfer.SharePointTransferFieldData:
                        {
                            // The field branch needs the open client, so it runs inside the using
                            // block before the client is disposed.
                            return RetrieveFieldValues(data, listService);
                        }
                }
            }

            return base.CreateDownload(data);
        }

        /// <summary>
        /// Builds the field list for one SharePoint list: it fetches the list schema, turns each
        /// Field element into a SharePointFieldData and filters the result. The filtered set is
        /// then wrapped in a download.
        /// </summary>
        private static ItemDownloadBase RetrieveFieldValues(ItemData data, Lists webService)
        {
            string listGuid = data.GetNameParameter();
            // The list is named by the Name parameter. The optional "Flag" parameter defaults to
            // false, and only when it is false do the visibility and read-only filters below run.
            bool sharepoint2007SchemaOnly = data.GetNullableParameter<bool>("Flag") ?? false;

            var entries = webService.GetList(listGuid) as XmlElement;
            var listOfFieldDatas = new List<SharePointFieldData>();
            // The indexer returns the first child element named "Fields", and every Field element
            // beneath it becomes a candidate row.
            foreach (XmlElement entry in entries["Fields"].GetElementsByTagName("Field"))
            {
                var fieldData = new SharePointFieldData();
                // The type is parsed first because the visibility check below depends on it.
                var fieldType = SetFieldType(entry, fieldData);
                // These comparisons ignore case, so "TRUE" and "true" both count; any other value,
                // including a missing attribute, counts as false.
                bool required = string.Equals(entry.GetAttribute("Required"), bool.TrueString, System.StringComparison.OrdinalIgnoreCase);
                fieldData.SetAttribute(SharePointFieldData.FieldAttributes.Required, required);
                bool hidden = string.Equals(entry.GetAttribute("Hidden"), bool.TrueString, System.StringComparison.OrdinalIgnoreCase);
                bool readOnly = string.Equals(entry.GetAttribute("ReadOnly"), bool.TrueString, System.StringComparison.OrdinalIgnoreCase);
                bool reallyReadOnly = string.Equals(entry.GetAttribute("ReadOnlyEnforced"), bool.TrueString, System.StringComparison.OrdinalIgnoreCase);

                if (!sharepoint2007SchemaOnly)
                {
                    var visibleAttribute = fieldType.GetEnumValueAttribute<Obnevio.ComponentModel.DesignerVisibleAttribute>();
                    // WorkflowStatus and Attachments fields skip the designer-visibility check but
                    // are still filtered by the hidden and read-only rules below.
                    if ((fieldType != SharePointColumnType.WorkflowStatus) && (fieldType != SharePointColumnType.Attachments))
                    {
                        // A type whose enum value has no DesignerVisible attribute, or one marked
                        // not visible, cannot be shown. A required field of such a type makes the
                        // whole list unusable, so all fields gathered so far are discarded.
                        if (visibleAttribute == null || !visibleAttribute.Visible)
                        {
                            // Field can't be supported
                            if (required)
                            {
                                // break out; this is not a valid list for use
                                listOfFieldDatas.Clear();
                                break;
                            }
                            else
                            {
                                // No need to do anything more with this element
                                continue;
                            }
                        }
                    }

                    // When all three flags are false the field is kept. For example, a
                    // non-required field with ReadOnly "TRUE" is skipped, while a required one
                    // empties the result and stops the loop.
                    if ((hidden == true) || (readOnly == true) || (reallyReadOnly == true))
                    {
                        // Field can't be supported
                        if (required)
                        {
                            // break out; this is not a valid list for use
                            listOfFieldDatas.Clear();
                            break;
                        }
                        else
                        {
                            // No need to do anything more with this element
                            continue;
                        }
                    }
                }

                // The remaining attributes are copied only for fields that passed the filters, so
                // skipped fields never reach ProcessFieldData.
                ProcessFieldData(entry, fieldData, hidden, readOnly, reallyReadOnly);

                listOfFieldDatas.Add(fieldData);
            }

            // An empty result, whether the schema had no usable fields or a required field was
            // rejected, goes out as an in-memory download. Any non-empty result is serialized into
            // a binary file download.
            if (listOfFieldDatas.Count == 0)
            {
                return new MemoryDownload<SharePointFieldData>(listOfFieldDatas);
            }
            else
            {
                var result = new BinaryFileDownload();
                result.SerializeItems(listOfFieldDatas);
                return result;
            }
        }

        /// <summary>
        /// Copies one Field element's identity, boolean attributes, string properties, default
        /// value and choices into fieldData. Two sources feed it: the caller's computed flags and
        /// the enum member names, which are used directly as XML attribute names.
        /// </summary>
        private static void ProcessFieldData(XmlElement fieldElement, SharePointFieldData fieldData, bool hidden, bool readOnly, bool reallyReadOnly)
        {
            fieldData.DisplayName = fieldElement.GetAttribute("DisplayName");
            fieldData.Id = fieldElement.GetAttribute("ID");
            fieldData.Name = fieldElement.GetAttribute("Name");

            // Each FieldAttributes member name is read as an XML attribute of the same name.
            // Attributes that are missing or not "true" are set to false, which also overwrites
            // the Required value the caller set earlier with the same test.
            foreach (SharePointFieldData.FieldAttributes attr in System.Enum.GetValues(typeof(SharePointFieldData.FieldAttributes)))
            {
                bool isSet = string.Equals(fieldElement.GetAttribute(attr.ToString()), bool.TrueString, System.StringComparison.OrdinalIgnoreCase);
                fieldData.SetAttribute(attr, isSet);
            }

            // These two calls must come after the loop, otherwise the loop would overwrite them.
            // DisplayNameHidden is true when either read-only flag is set; for example, ReadOnly
            // "False" with ReadOnlyEnforced "TRUE" gives true.
            fieldData.SetAttribute(SharePointFieldData.FieldAttributes.DisplayNameHidden, readOnly || reallyReadOnly);
            fieldData.SetAttribute(SharePointFieldData.FieldAttributes.NameHidden, hidden);

            string userSelectionMode = fieldElement.GetAttribute("UserSelectionMode");
            // Only "PeopleOnly", compared without regard to case, turns this attribute on; any
            // other mode or a missing attribute turns it off.
            fieldData.SetAttribute(SharePointFieldData.FieldAttributes.UserSelectionPeopleEnabled, string.Equals(userSelectionMode, "PeopleOnly", System.StringComparison.OrdinalIgnoreCase));

            // Every PropertyType member gets an entry, and an attribute that is missing is stored
            // as the empty string that GetAttribute returns.
            foreach (SharePointFieldData.PropertyType attr in System.Enum.GetValues(typeof(SharePointFieldData.PropertyType)))
            {
                string value = fieldElement.GetAttribute(attr.ToString());
                fieldData.Properties[attr] = value;
            }

            // The indexer returns the first child element with this name, or null when there is
            // none, so DefaultValue stays untouched when no Default child exists.
            XmlElement defaultElement = fieldElement["Default"];
            if (defaultElement != null)
            {
                fieldData.DefaultValue = defaultElement.InnerText;
            }

            // Choice texts are appended in document order from every CHOICE descendant of the
            // CHOICES element.
            XmlElement choicesElement = fieldElement["CHOICES"];
            if (choicesElement != null)
            {
                foreach (XmlElement element in choicesElement.GetElementsByTagName("CHOICE"))
                {
                    fieldData.Choices.Add(element.InnerText);
                }
            }
        }

        /// <summary>
        /// Parses the Type attribute into SharePointColumnType, stores it on fieldData and returns
        /// it, so the caller does not have to read the field back.
        /// </summary>
        private static SharePointColumnType SetFieldType(XmlElement fieldElement, SharePointFieldData fieldData)
        {
            SharePointColumnType fieldType;
            // The parse ignores case, so "text" and "Text" give the same member. Enum.TryParse
            // also accepts numeric strings; an empty or unmatched value makes the type Unknown.
            bool valid = System.Enum.TryParse<SharePointColumnType>(fieldElement.GetAttribute("Type"), true, out fieldType);
            if (!valid)
            {
                fieldType = SharePointColumnType.Unknown;
            }

            fieldData.Type = fieldType;
            return fieldType;
        }
    }
}
