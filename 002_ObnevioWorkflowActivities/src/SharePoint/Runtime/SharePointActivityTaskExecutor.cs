/*
 * Runs SharePoint tasks for the workflow runtime: creating an item in a list, uploading a file or
 * internet shortcut into a document library and then setting its metadata, and deleting list or
 * library items, all through the SharePoint Lists, Copy and UserGroup SOAP web services. Execute
 * picks the operation from the options type and turns SOAP faults into custom exceptions where it
 * can. Every operation shares one static in-memory cache holding web service clients, resolved
 * user and group IDs, and recently created folder URLs. The library upload hands off to the
 * list-item method, which then runs an Update against the item the upload just created. A
 * WebException drops the cached Lists client entry so the next call builds a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Caching;
using System.Security;
using System.Text;
using System.Web.Services.Protocols;
using System.Workflow.Runtime;
using System.Xml;

using Obnevio.Workflow.Activities.SharePoint.Server;
using Obnevio.Workflow.Activities.SharePoint.Server.CopyService;
using Obnevio.Workflow.Activities.SharePoint.Server.User;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Objects;
using Obnevio.Workflow.Runtime;
using Obnevio.Workflow.Runtime.Systems.Tasks;
using Obnevio.Serialization;

namespace Obnevio.Workflow.Activities.SharePoint.Runtime
{
    /// <summary>
    /// Task executor for SharePoint options; the runtime calls Execute with serialized task options
    /// and gets back a TaskResult holding a result object and any warnings.
    /// </summary>
    public class SharePointActivityTaskExecutor : TaskExecutorBase<ITaskOptionsSerialize>
    {
        /// <summary>
        /// The one Copy service error message treated as least informative: a real error from a
        /// later attempt replaces it, and if it is still the only message after the last attempt it
        /// becomes a generic unknown-error warning.
        /// </summary>
        private const string ErrorMessageSPGivesWhenItHasNoIdeaWhatItIsDoing = "Object reference not set to an instance of an object.";

        /// <summary>
        /// Static, so it is shared by every executor instance and every operation in the process.
        /// Keys in use: the Lists client key from SharePointConnector.GetListsKey, lowercased
        /// "user:"/"group:" entries mapping to SharePoint IDs, and lowercased "folder:list:path"
        /// entries mapping to folder URLs.
        /// </summary>
        private static MemoryCache dataCache;

        /// <summary>
        /// Builds the shared cache once per process, before any instance member runs.
        /// </summary>
        static SharePointActivityTaskExecutor()
        {
            NameValueCollection settings = new NameValueCollection
            {

                // Percentage of physical memory allocated to the cache.
                {"PhysicalMemoryLimitPercentage", "1"}
            };

            // The memory limit setting caps the cache at 1 percent of physical memory, so entries
            // can be evicted early under pressure; every lookup in this class falls back to a
            // service call on a miss.
            dataCache = new MemoryCache("APActivityCache", settings);
        }

        /// <summary>
        /// Registers the SharePoint task service when a workflow runtime is attached, passing this
        /// executor's Runtime and TaskType.
        /// </summary>
        public override void NotifyWorkflowRuntimeAdded(WorkflowRuntime runtime)
        {
            runtime.AddService(new SharePointActivityTaskService(Runtime, TaskType));
        }

        /// <summary>
        /// Lets the runtime recover when a workflow asks for a task service that was never
        /// registered; the return value tells the caller whether this executor supplied it.
        /// </summary>
        public override bool HandleMissingTaskService(WorkflowRuntime runtime, Type taskServiceType)
        {
            // True when the requested type is ISharePointActivityTaskService itself or a type
            // implementing it; any other type is left to other handlers.
            if (typeof(ISharePointActivityTaskService).IsAssignableFrom(taskServiceType))
            {
                runtime.AddService(new SharePointActivityTaskService(Runtime, TaskType));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the runtime type of the options. Create options go to the library upload
        /// when ProxyOptions.IsDocumentLibrary is set, otherwise to the plain list create; delete
        /// options go to the delete method.
        /// </summary>
        protected override ITaskResult Execute(ITaskOptionsSerialize options, TaskExecutorContext status)
        {
            try
            {
                TaskResult result = new TaskResult();

                if (options is CreateSharePointListItemTaskOptions)
                {
                    if (((CreateSharePointListItemTaskOptions)options).ProxyOptions.IsDocumentLibrary)
                    {
                        CreateSharePointDocumentLibraryItem((CreateSharePointListItemTaskOptions)options, result);
                    }
                    else
                    {
                        CreateSharePointListItem((CreateSharePointListItemTaskOptions)options, result);
                    }
                }
                else if (options is DeleteSharePointListItemTaskOptions)
                {
                    DeleteSharePointListItem((DeleteSharePointListItemTaskOptions)options, result);
                }

                // Option types matching neither branch fall through and return an empty TaskResult
                // without error.
                return result;
            }
            catch (SoapException soapEx)
            {
                XmlNode details = soapEx.Detail;
                // Tries to turn the SOAP fault detail into a more specific exception; a null
                // return means the detail was not recognised.
                Exception customException = SharePointConnector.RetrieveSoapError(details, soapEx);

                if (customException != null)
                {
                    throw customException;
                }
                else
                {
                    // Bare rethrow keeps the original SOAP exception and its stack trace.
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes one item using a single-method Batch sent to UpdateListItems. On success the
        /// result holds a DeleteSharePointListItemTaskResult with DeletedItem set; if the response
        /// yields no element, the result stays empty.
        /// </summary>
        private void DeleteSharePointListItem(DeleteSharePointListItemTaskOptions options, TaskResult result)
        {
            var webServiceProperties = options.WebService;

            // Without explicit web service settings, they are loaded from the external object
            // registered under the item's ServerName; a blank definition raises an error naming
            // that server.
            if (options.WebService == null)
            {
                webServiceProperties = new WebServiceProperties();
                string webServicePropertiesXml = ServerApplication.GetOptions().GetExternalObjectXml(options.ListItem.ServerName, WorkflowExternalObjectType.ServiceReference, true);

                if (string.IsNullOrWhiteSpace(webServicePropertiesXml))
                {
                    throw WER.NewInvalidOperationException((int)WER.ErrorCode.UnableToRetrieveWebServiceForExternalObject, options.ListItem.ServerName);
                }

                webServiceProperties.LoadXml(webServicePropertiesXml, "WebService", null, null, true);
            }

            // The Lists client comes from SharePointConnector with the shared cache passed in, so
            // clients may be reused between calls.
            var serviceClient = SharePointConnector.CreateListsWebService(webServiceProperties, dataCache);

            // A using statement accepts null, so the certificate registration exists, and is
            // released on exit, only when invalid certificates are accepted for this service URL.
            using (webServiceProperties.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(serviceClient.Url) : null)
            {
                try
                {
                    StringBuilder deleteXml = new StringBuilder();

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.OmitXmlDeclaration = true;

                    using (XmlWriter writer = XmlWriter.Create(deleteXml, settings))
                    {
                        writer.WriteStartElement("Method");
                        writer.WriteAttributeString("ID", "1");
                        writer.WriteAttributeString("Cmd", "Delete");

                        // List items are addressed by their ID. Library items are addressed by
                        // FileRef, with a fixed ID of "1" alongside it.
                        if (!options.ListItem.IsDocLibrary)
                        {
                            WriteField(writer, "ID", options.ListItem.ListItemId);
                        }
                        else
                        {
                            // Backslashes in the stored path become forward slashes, e.g.
                            // "Docs\\Sub\\a.pdf" becomes "Docs/Sub/a.pdf".
                            string filePath = options.ListItem.FullFolderPath.Replace('\\', '/');
                            WriteField(writer, "ID", "1");
                            WriteField(writer, "FileRef", filePath);
                        }

                        writer.WriteEndElement();
                    }

                    XmlDocument batchDoc = new XmlDocument();
                    XmlElement batchElement = batchDoc.CreateElement("Batch");
                    // OnError="Continue" lets the batch run even if a method fails; errors are
                    // read back from the Result element instead of a SOAP fault.
                    batchElement.SetAttribute("OnError", "Continue");
                    batchElement.SetAttribute("DatesInUtc", "TRUE");
                    batchElement.InnerXml = deleteXml.ToString();
                    XmlNode resultResponse = serviceClient.UpdateListItems(options.ListItem.List, batchElement);
                    XmlNode resultNode = resultResponse["Result"];

                    // ProcessSharepointResponse examines the Result's ErrorCode and maps failures
                    // to the delete error or the command-translation error; a non-null element is
                    // treated as success.
                    XmlElement operationResult = SharePointConnector.ProcessSharepointResponse(
                        resultNode,
                        (int)WER.ErrorCode.SharePointListItemCouldNotBeDeleted,
                        "ErrorCode",
                        (int)WER.ErrorCode.DatabaseCommandTextCouldNotBeTranslatedToSP);

                    if (operationResult != null)
                    {
                        DeleteSharePointListItemTaskResult deleteItemResult = new DeleteSharePointListItemTaskResult();
                        deleteItemResult.DeletedItem = true;
                        result.SetResult(deleteItemResult);
                    }

                }
                catch (WebException)
                {
                    // Drops the cached Lists client so the next call builds a fresh one instead of
                    // reusing one that just failed at the network level.
                    dataCache.Remove(SharePointConnector.GetListsKey(webServiceProperties));
                    throw;
                }
            }
        }

        /// <summary>
        /// Uploads a local file, or an internet shortcut to a URL, into a document library with the
        /// Copy service, then calls CreateSharePointListItem in update mode to set the remaining
        /// metadata on the new document. Missing files and failed uploads become warnings, not
        /// exceptions.
        /// </summary>
        private void CreateSharePointDocumentLibraryItem(CreateSharePointListItemTaskOptions options, TaskResult result)
        {
            WebServiceProperties webServiceProperties = GetWebServiceProperties(options);

            try
            {
                Obnevio.Workflow.Activities.SharePoint.Server.CopyService.Copy copyService = SharePointConnector.CreateCopyWebService(webServiceProperties, dataCache);
                string filePath = options.ProxyOptions.Url;
                string destinationUrl = webServiceProperties.ServiceURL;
                string fullDestinationUrl = null;
                string libraryName = options.ProxyOptions.ListName;
                bool isLocalFile = false;

                Uri destinationFilePath;

                // ProxyOptions.Url is treated as a local file only when it parses as an absolute
                // file URI, e.g. "C:\\in\\q.pdf"; http URLs and relative strings are uploaded as
                // shortcuts instead.
                if (Uri.TryCreate(filePath, UriKind.RelativeOrAbsolute, out destinationFilePath))
                {
                    try
                    {
                        // IsAbsoluteUri is checked first because IsFile cannot be read on a
                        // relative Uri; the empty catch keeps any such failure as "not local".
                        if (destinationFilePath.IsAbsoluteUri && destinationFilePath.IsFile)
                        {
                            isLocalFile = true;
                        }
                    }
                    catch
                    {
                        // Intentionally left blank.
                    }
                }

                // A local path that no longer exists ends the task with a warning and no result.
                if (isLocalFile && !File.Exists(filePath))
                {
                    result.AddWarning(new Exception(string.Format(Resources.CreateListItemWarning_FileDoesNotExist, filePath)));
                    return;
                }

                using (webServiceProperties.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(copyService.Url) : null)
                {
                    destinationUrl = ConcatenateAsPath(destinationUrl, libraryName);

                    // Folder creation is best effort: a failure is kept as a warning and the
                    // upload goes to the library root.
                    if (!string.IsNullOrWhiteSpace(options.ProxyOptions.Folder))
                    {
                        try
                        {
                            // Leading backslashes are trimmed so ConcatenateAsPath does not
                            // produce a path starting with a backslash; the URL returned by
                            // CreateFolder is not used here, the folder text is appended directly.
                            string destinationFolder = options.ProxyOptions.Folder.TrimStart('\\');
                            Obnevio.Workflow.Activities.SharePoint.Server.Lists listsService = SharePointConnector.CreateListsWebService(webServiceProperties, dataCache);
                            CreateFolder(webServiceProperties, options.ProxyOptions.ListName, destinationFolder, listsService);
                            destinationUrl = ConcatenateAsPath(destinationUrl, destinationFolder);
                        }
                        catch (Exception exFolder)
                        {
                            result.AddWarning(exFolder);
                        }
                    }

                    List<FieldInformation> fields = new List<FieldInformation>();
                    string fileName = null;

                    // Only File-typed fields become Copy metadata; they also supply the target
                    // file name. With several File fields, the last one decides fileName and
                    // fullDestinationUrl.
                    foreach (SharePointFieldActivityData fieldData in options.ProxyOptions.FieldData)
                    {
                        FieldInformation fieldInformation = new FieldInformation();
                        fieldInformation.Id = Guid.NewGuid();
                        fieldInformation.Type = GetFieldTypeFromColumnType(fieldData.FieldType);

                        // Copy field IDs are fresh GUIDs each run; the display name is the
                        // XML-decoded form of the field name.
                        if (fieldInformation.Type == FieldType.File)
                        {
                            fieldInformation.DisplayName = System.Xml.XmlConvert.DecodeName(fieldData.Name);
                            fieldInformation.InternalName = fieldData.Name;
                            // Multiple values are joined with ";#;#", the same separator
                            // WriteField uses.
                            fieldInformation.Value = string.Join(";#;#", fieldData.Data);

                            // Shortcuts must end in ".url", so "Link" becomes "Link.url". A local
                            // file name without an extension borrows the source's, so "Report"
                            // with "C:\\in\\q.pdf" becomes "Report.pdf".
                            if (!isLocalFile && !fieldInformation.Value.EndsWith(".url"))
                            {
                                fieldInformation.Value = fieldInformation.Value + ".url";
                            }
                            else if (isLocalFile && !Path.HasExtension(fieldInformation.Value))
                            {
                                fieldInformation.Value = fieldInformation.Value + Path.GetExtension(filePath);
                            }

                            // fileName is kept for building the default view URL candidate below.
                            fileName = fieldInformation.Value;

                            fullDestinationUrl = ConcatenateAsPath(destinationUrl, fieldInformation.Value);
                            fields.Add(fieldInformation);
                        }
                    }

                    // If the default view URLs are defined, let's just try one at a time until we find a correct one and use it.
                    Stack<string[]> destinationUrls = new Stack<string[]>();
                    // Stack order makes the default view candidate, pushed second, the first one
                    // tried; the constructed library path is the fallback.
                    destinationUrls.Push(new[] { fullDestinationUrl });

                    if (!string.IsNullOrWhiteSpace(options.ProxyOptions.DefaultViewUrl))
                    {
                        string defaultUrl = GenerateDefaultViewUrlForList(options, webServiceProperties.ServiceURL, fileName);

                        if (!string.IsNullOrWhiteSpace(defaultUrl))
                        {
                            destinationUrls.Push(new[] { defaultUrl });
                        }
                    }

                    string itemCreationFailureMessage = null;

                    // Each pass tries one candidate. Success breaks out; a result with neither an
                    // error message nor Success moves on to the next candidate without a warning.
                    while (destinationUrls.Count > 0)
                    {
                        string[] currentDestinationUrl = destinationUrls.Pop();
                        // The same field metadata is sent for every attempt.
                        FieldInformation[] fieldInformationFromReference = fields.ToArray();
                        CopyResult[] copyResults;

                        // A local file is uploaded whole; otherwise an internet shortcut pointing at the URL is uploaded.
                        if (isLocalFile)
                        {
                            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                            {
                                byte[] byteArray = new byte[fs.Length];
                                fs.Read(byteArray, 0, Convert.ToInt32(fs.Length));
                                fs.Close();

                                // The whole file is read into memory and sent in one Copy call,
                                // with the local path given as the source URL.
                                copyService.CopyIntoItems(filePath, currentDestinationUrl, fieldInformationFromReference, byteArray, out copyResults);
                            }
                        }
                        else
                        {
                            // A shortcut is a small INI-style text file with an [InternetShortcut]
                            // section and a URL= line pointing at the original address.
                            var urlStream = new MemoryStream();
                            var urlStreamWriter = new StreamWriter(urlStream);

                            urlStreamWriter.WriteLine("[InternetShortcut]");
                            urlStreamWriter.WriteLine("");
                            urlStreamWriter.WriteLine("URL=" + filePath);
                            urlStreamWriter.Flush();
                            urlStreamWriter.Close();

                            // "NULL" is passed as the source URL because the bytes are generated
                            // here rather than copied from an existing location.
                            copyService.CopyIntoItems("NULL", currentDestinationUrl, fieldInformationFromReference, urlStream.GetBuffer(), out copyResults);
                        }

                        // Only the first CopyResult is checked, since exactly one destination is
                        // sent per attempt.
                        if (copyResults.Length > 0 && copyResults[0].ErrorMessage != null)
                        {
                            // Keeps the first real message; the constant is replaced by any later
                            // message so the most useful text survives across attempts.
                            if (itemCreationFailureMessage == null || itemCreationFailureMessage == SharePointActivityTaskExecutor.ErrorMessageSPGivesWhenItHasNoIdeaWhatItIsDoing)
                            {
                                itemCreationFailureMessage = copyResults[0].ErrorMessage;
                            }

                            // Only when no candidates remain does the failure surface, as a single
                            // warning rather than an exception.
                            if (destinationUrls.Count == 0)
                            {
                                if (itemCreationFailureMessage == SharePointActivityTaskExecutor.ErrorMessageSPGivesWhenItHasNoIdeaWhatItIsDoing)
                                {
                                    itemCreationFailureMessage = Resources.SharePoint_UnknownError;
                                }

                                result.AddWarning(itemCreationFailureMessage);
                            }
                        }
                        else if (copyResults.Length > 0 && copyResults[0].ErrorCode == CopyErrorCode.Success)
                        {
                            SharePointListItemReference reference = new SharePointListItemReference();
                            reference.List = options.ProxyOptions.ListName;

                            string copiedDestinationUrl = currentDestinationUrl[0];
                            reference.FullFolderPath = copiedDestinationUrl;
                            reference.Folder = copiedDestinationUrl.Substring(0, copiedDestinationUrl.LastIndexOf(Path.GetFileName(currentDestinationUrl[0])) - 1);
                            reference.ServerName = options.ServerName;
                            reference.IsDocLibrary = true;
                            reference.Root = webServiceProperties.ServiceURL;

                            CreateSharePointListItemTaskResult createResult = new CreateSharePointListItemTaskResult(reference);
                            result.SetResult(createResult);

                            // Now create the SP list item.
                            CreateSharePointListItem(options, result, true);

                            // The first successful destination wins; remaining candidates are
                            // never tried.
                            break;
                        }
                    }
                }
            }
            catch (WebException)
            {
                // As in the other operations, a network failure evicts the cached Lists client
                // before rethrowing.
                dataCache.Remove(SharePointConnector.GetListsKey(webServiceProperties));
                throw;
            }
        }

        /// <summary>
        /// Turns the list's DefaultViewUrl into an absolute URL for a file in the library by
        /// replacing the view page and its folder with the optional folder and the file name. Any
        /// failure or unusable input returns null so callers can fall back.
        /// </summary>
        private string GenerateDefaultViewUrlForList(CreateSharePointListItemTaskOptions options, string serviceUrl, string fileName, bool includeListsOnPath = false)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fileName) || string.IsNullOrWhiteSpace(serviceUrl))
                {
                    return null;
                }

                Uri serviceUri;
                // Scheme, host and port come from options.WebService.ServiceURL; the serviceUrl
                // argument is only checked for blankness, and a null WebService ends up in the
                // catch and returns null.
                if (!Uri.TryCreate(options.WebService.ServiceURL.Trim('/'), UriKind.Absolute, out serviceUri))
                {
                    return null;
                }

                string defaultViewUrl = options.ProxyOptions.DefaultViewUrl;

                // Sometimes, the default view url don't contain the Lists bit in the middle, but let's make sure.
                string path = serviceUri.PathAndQuery.TrimEnd('/');

                // With includeListsOnPath, "/Lists" is inserted after the site path, e.g.
                // "/sites/a/Tasks/AllItems.aspx" becomes "/sites/a/Lists/Tasks/AllItems.aspx".
                if (includeListsOnPath && defaultViewUrl.StartsWith(path))
                {
                    defaultViewUrl = defaultViewUrl.Insert(path.Length, "/Lists");
                }

                if (serviceUri.IsDefaultPort)
                {
                    defaultViewUrl = string.Format("{0}://{1}/{2}", serviceUri.Scheme, serviceUri.Host, defaultViewUrl.Trim('/'));
                }
                else
                {
                    defaultViewUrl = string.Format("{0}://{1}:{2}/{3}", serviceUri.Scheme, serviceUri.Host, serviceUri.Port, defaultViewUrl.Trim('/'));
                }

                Uri resultUri;
                if (!Uri.TryCreate(defaultViewUrl, UriKind.Absolute, out resultUri))
                {
                    return null;
                }

                defaultViewUrl = defaultViewUrl.Substring(0, defaultViewUrl.LastIndexOf(resultUri.Segments[resultUri.Segments.Length - 2]) - 1);

                if (!string.IsNullOrWhiteSpace(options.ProxyOptions.Folder))
                {
                    defaultViewUrl = string.Format("{0}/{1}", defaultViewUrl, options.ProxyOptions.Folder);
                }

                defaultViewUrl = string.Format("{0}/{1}", defaultViewUrl, fileName);

                return defaultViewUrl;
            }
            catch
            {
                // Any exception, including an index or substring failure on an unusual URL, is
                // swallowed and reported as no candidate.
                return null;
            }
        }

        /// <summary>
        /// Maps a SharePoint column type to the Copy service FieldType by matching enum names
        /// case-insensitively; UserMulti, which has no matching name, maps to User, and any other
        /// unmatched type maps to Invalid.
        /// </summary>
        private FieldType GetFieldTypeFromColumnType(SharePointColumnType sharePointColumnType)
        {
            FieldType result;

            if (Enum.TryParse(sharePointColumnType.ToString(), true, out result))
            {
                return result;
            }
            else if (sharePointColumnType == SharePointColumnType.UserMulti)
            {
                return FieldType.User;
            }

            return FieldType.Invalid;
        }

        /// <summary>
        /// Looks up a document's list item ID by file name through GetListItems and returns the
        /// first row's ows_ID, or an empty string when nothing matches.
        /// </summary>
        public string GetItemID(Obnevio.Workflow.Activities.SharePoint.Server.Lists lists, string listName, string destinationFolderPath, string fileName)
        {
            // CAML filter matching FileLeafRef exactly and restricting to the Document content
            // type, so folders with the same name are excluded; the name is escaped because it is
            // spliced into XML text.
            string queryString = "<Where>"
                + "<And>"
                    + "<Eq>"
                        + "<FieldRef Name=\"FileLeafRef\" />"
                        + "<Value Type=\"File\">" + SecurityElement.Escape(fileName) + "</Value>"
                    + "</Eq>"
                    + "<Eq>"
                        + "<FieldRef Name=\"ContentType\" />"
                        + "<Value Type=\"Text\">Document</Value>"
                    + "</Eq>"
                + "</And>"
                + "</Where>";

            string result = string.Empty;
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement query = xmlDoc.CreateElement("Query");
            XmlElement viewFields = xmlDoc.CreateElement("ViewFields");
            XmlElement queryOptions = xmlDoc.CreateElement("QueryOptions");

            query.InnerXml = queryString;
            viewFields.InnerXml = "<FieldRef Name=\"ID\" />";
            // Folder is escaped the same way; it is sent only when a folder path is given,
            // otherwise the query runs against the list root.
            queryOptions.InnerXml = "<Folder>" + SecurityElement.Escape(destinationFolderPath) + "</Folder>";

            XmlNode ndQuery;

            // An empty folder path passes null query options, leaving the scope to the service
            // default.
            if (string.IsNullOrEmpty(destinationFolderPath))
            {
                ndQuery = lists.GetListItems(listName, string.Empty, query, viewFields, string.Empty, null, null);
            }
            else
            {
                ndQuery = lists.GetListItems(listName, string.Empty, query, viewFields, string.Empty, queryOptions, null);
            }

            // Scans the rs:data children for the first z:row; the break leaves only the inner
            // loop, so with several rs:data nodes the last one with a row wins.
            foreach (XmlNode node in ndQuery)
            {
                if (node.Name == "rs:data")
                {
                    for (int i = 0; i < node.ChildNodes.Count; i++)
                    {
                        if (node.ChildNodes[i].Name == "z:row")
                        {
                            result = node.ChildNodes[i].Attributes["ows_ID"].Value;
                            break;
                        }
                    }
                }
            }

            // Empty string on no match, which WriteField turns into an empty ID field.
            return result;
        }

        /// <summary>
        /// Joins two path parts with exactly one slash only when the base lacks a trailing one:
        /// "a/" with "b" gives "a/b", "a" with "b" gives "a/b". A leading slash on the second part
        /// is not removed.
        /// </summary>
        private string ConcatenateAsPath(string basePath, string thingToAdd)
        {
            if (basePath.EndsWith("/"))
            {
                return basePath + thingToAdd;
            }
            else
            {
                return basePath + "/" + thingToAdd;
            }
        }

        /// <summary>
        /// Creates a list item, or with updateRecentlyCreatedItem updates the document just
        /// uploaded by CreateSharePointDocumentLibraryItem, through one UpdateListItems batch. It
        /// resolves a destination folder, normalizes field values, writes the Method XML, and
        /// stores a reference to the item in the result.
        /// </summary>
        private void CreateSharePointListItem(CreateSharePointListItemTaskOptions options, TaskResult result, bool updateRecentlyCreatedItem = false)
        {
            WebServiceProperties webServiceProperties = GetWebServiceProperties(options);
            Obnevio.Workflow.Activities.SharePoint.Server.Lists listsWebService = SharePointConnector.CreateListsWebService(webServiceProperties, dataCache);

            using (webServiceProperties.AcceptInvalidCertificates ? InvalidCertificateManager.AddRegistration(listsWebService.Url) : null)
            {
                try
                {
                    string destinationFolder = string.Empty;
                    CreateSharePointListItemTaskResult recentlyCreatedItemResult = null;

                    // Update mode relies on the library path having already stored a
                    // CreateSharePointListItemTaskResult as the first entry of result.Results.
                    if (updateRecentlyCreatedItem)
                    {
                        // The cast throws if the first result has another type; only the library
                        // path sets the flag, after storing the expected result.
                        recentlyCreatedItemResult = (CreateSharePointListItemTaskResult)result.Results[0];

                        if (!string.IsNullOrWhiteSpace(options.ProxyOptions.DefaultViewUrl))
                        {
                            // Rebuilds the folder from the default view URL with "/Lists"
                            // inserted, using the uploaded file's name.
                            destinationFolder =
                                GenerateDefaultViewUrlForList(
                                    options,
                                    webServiceProperties.ServiceURL,
                                    Path.GetFileName(recentlyCreatedItemResult.Reference.FullFolderPath),
                                    includeListsOnPath: true);

                            if (!string.IsNullOrWhiteSpace(destinationFolder))
                            {
                                destinationFolder = destinationFolder.Replace('\\', '/');
                                // Removes the file name and its preceding slash, e.g.
                                // ".../Docs/Sub/q.pdf" becomes ".../Docs/Sub".
                                destinationFolder = destinationFolder.Substring(0, destinationFolder.LastIndexOf(Path.GetFileName(destinationFolder)) - 1);
                            }
                        }
                    }

                    // If there's no way we could give a folder, we might be having issues with Default View URLs... let's just
                    // not give Sharepoint the destination then, and use the default one.
                    if (string.IsNullOrWhiteSpace(destinationFolder) && !string.IsNullOrWhiteSpace(options.ProxyOptions.Folder))
                    {
                        // Folder creation failure is downgraded to a warning and the item is
                        // created at the list root.
                        try
                        {
                            destinationFolder = CreateFolder(webServiceProperties, options.ProxyOptions.ListName, options.ProxyOptions.Folder, listsWebService);
                        }
                        catch (Exception exFolder)
                        {
                            result.AddWarning(exFolder);
                        }
                    }

                    // Must run before the XML is written: it fills InvariantData, rewrites
                    // percentage Data and resolves users, and it changes the options' field
                    // objects in place.
                    ProcessFieldData(webServiceProperties, options, result);

                    StringBuilder updateXml = new StringBuilder();

                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.OmitXmlDeclaration = true;

                    using (XmlWriter writer = XmlWriter.Create(updateXml, settings))
                    {
                        writer.WriteStartElement("Method");
                        writer.WriteAttributeString("ID", "1");
                        // "Update" targets an existing item and needs an ID field; "New" lets
                        // SharePoint assign one.
                        writer.WriteAttributeString("Cmd", updateRecentlyCreatedItem ? "Update" : "New");

                        // Update mode identifies the item: by stored ID for a list, by an ID
                        // looked up from the file name plus FileRef for a library.
                        if (updateRecentlyCreatedItem)
                        {
                            if (!options.ProxyOptions.IsDocumentLibrary)
                            {
                                WriteField(writer, "ID", recentlyCreatedItemResult.Reference.ListItemId);
                            }
                            else
                            {
                                // The library reference carries no ListItemId from the upload, so
                                // the ID is queried by file name in the stored folder.
                                string fileName = Path.GetFileName(recentlyCreatedItemResult.Reference.FullFolderPath);
                                string itemID = this.GetItemID(listsWebService, options.ProxyOptions.ListName, recentlyCreatedItemResult.Reference.Folder, fileName);
                                WriteField(writer, "ID", itemID);
                                WriteField(writer, "FileRef", recentlyCreatedItemResult.Reference.FullFolderPath);
                            }
                        }

                        foreach (SharePointFieldActivityData field in options.ProxyOptions.FieldData)
                        {
                            // Documents Library requires you to use FileRef instead of FileLeafRef on New.
                            if (!options.ProxyOptions.IsDocumentLibrary || field.FieldType != SharePointColumnType.File || field.Name != "FileLeafRef")
                            {
                                // Every other field, including unsupported types skipped by
                                // ProcessFieldData, is written with its current values.
                                WriteField(writer, field);
                            }
                        }

                        writer.WriteEndElement();
                    }

                    XmlDocument batchDoc = new XmlDocument();
                    XmlElement batchElement = batchDoc.CreateElement("Batch");
                    batchElement.SetAttribute("OnError", "Continue");
                    batchElement.SetAttribute("DatesInUtc", "TRUE");
                    // RootFolder is set here, before the fallback below, so a missing folder sends
                    // an empty RootFolder and SharePoint uses the list root.
                    batchElement.SetAttribute("RootFolder", destinationFolder);

                    batchElement.InnerXml = updateXml.ToString();

                    if (string.IsNullOrWhiteSpace(destinationFolder))
                    {
                        destinationFolder = webServiceProperties.ServiceURL;
                        string listResource = string.Format("Lists/{0}", options.ProxyOptions.ListName);

                        if (destinationFolder.EndsWith("/"))
                        {
                            destinationFolder += listResource;
                        }
                        else
                        {
                            destinationFolder = destinationFolder + "/" + listResource;
                        }
                    }

                    XmlNode resultResponse = listsWebService.UpdateListItems(options.ProxyOptions.ListName, batchElement);
                    XmlNode resultNode = resultResponse["Result"];

                    // Failures map to the create error or the unknown error; success yields the
                    // new or updated z:row element.
                    XmlElement operationResult = SharePointConnector.ProcessSharepointResponse(
                        resultNode,
                        (int)WER.ErrorCode.SharePointListItemCouldNotBeCreated,
                        "z:row",
                        (int)WER.ErrorCode.SharePointUnknownError);

                    SharePointListItemReference reference = new SharePointListItemReference();

                    // "-1" marks an item whose row could not be read from the response.
                    reference.ListItemId = operationResult == null ? "-1" : operationResult.GetAttribute("ows_ID");

                    CreateSharePointListItemTaskResult currentResult = null;
                    // Looks for a result already stored, which in update mode is the upload's
                    // reference.
                    if (result != null && result.HasResult && result.Results.Length > 0 && result.Results[0] is CreateSharePointListItemTaskResult)
                    {
                        currentResult = (CreateSharePointListItemTaskResult)result.Results[0];
                    }

                    reference.List = options.ProxyOptions.ListName;
                    reference.ServerName = options.ServerName;
                    reference.Folder = destinationFolder;
                    reference.Root = webServiceProperties.ServiceURL;
                    reference.IsDocLibrary = options.ProxyOptions.IsDocumentLibrary;

                    CreateSharePointListItemTaskResult createResult = new CreateSharePointListItemTaskResult(reference);

                    if (currentResult != null)
                    {
                        // Keeps the uploaded file URL, which the new reference would otherwise
                        // lack, so later deletes by FileRef still work.
                        createResult.Reference.FullFolderPath = currentResult.Reference.FullFolderPath;
                    }

                    result.SetResult(createResult);
                }
                catch (WebException)
                {
                    dataCache.Remove(SharePointConnector.GetListsKey(webServiceProperties));
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the task's own web service settings, or loads them from the external object
        /// registered under ServerName; a blank definition raises an error naming that server.
        /// </summary>
        private WebServiceProperties GetWebServiceProperties(CreateSharePointListItemTaskOptions options)
        {
            var webServiceProperties = options.WebService;

            if (options.WebService == null)
            {
                webServiceProperties = new WebServiceProperties();
                string webServicePropertiesXml = ServerApplication.GetOptions().GetExternalObjectXml(options.ServerName, WorkflowExternalObjectType.ServiceReference, true);

                if (string.IsNullOrWhiteSpace(webServicePropertiesXml))
                {
                    throw WER.NewInvalidOperationException((int)WER.ErrorCode.UnableToRetrieveWebServiceForExternalObject, options.ServerName);
                }

                webServiceProperties.LoadXml(webServicePropertiesXml, "WebService", null, null, true);
            }

            return webServiceProperties;
        }

        /// <summary>
        /// Normalizes each supported field's values in place before they are written. A UserGroup
        /// client is created on first use by a User field, shared by later ones and disposed in the
        /// finally block.
        /// </summary>
        private void ProcessFieldData(WebServiceProperties serverProperties, CreateSharePointListItemTaskOptions options, TaskResult result)
        {
            string fieldName = null;
            UserGroup userGroupService = null;

            try
            {
                foreach (SharePointFieldActivityData field in options.ProxyOptions.FieldData)
                {
                    fieldName = field.Name;

                    // Unsupported types are skipped here but are still written unchanged by
                    // CreateSharePointListItem.
                    if (!field.IsSupportedType)
                    {
                        continue;
                    }

                    // Types with no case, such as Text, keep their values as given.
                    switch (field.FieldType)
                    {
                        case SharePointColumnType.Number:
                            if (field.HasFlag(SharePointFieldValueFlags.Percentage))
                            {
                                ProcessPercentage(field, result);
                            }
                            break;

                        case SharePointColumnType.DateTime:
                            ProcessDateTimeField(field);
                            break;

                        case SharePointColumnType.Boolean:
                        case SharePointColumnType.AllDayEvent:
                        case SharePointColumnType.CrossProjectLink:
                            ProcessBooleanField(field);
                            break;

                        case SharePointColumnType.User:
                        case SharePointColumnType.UserMulti:
                            // Lazy creation means lists without user columns never contact the
                            // UserGroup service.
                            if (userGroupService == null)
                            {
                                userGroupService = SharePointConnector.CreateUserGroupService(serverProperties);
                            }
                            ProcessUserField(userGroupService, field, result);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // Tags the exception with the name of the field being handled when it failed; the
                // rethrow keeps the stack trace.
                e.Data["FieldName"] = fieldName;
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the client is disposed exactly once when
                // it was created.
                if (userGroupService != null)
                {
                    userGroupService.Dispose();
                }
            }
        }

        /// <summary>
        /// Rewrites percentage values into fractions and retypes the field as Text so WriteField
        /// writes the new Data values unchanged.
        /// </summary>
        private void ProcessPercentage(SharePointFieldActivityData field, TaskResult result)
        {
            List<string> sharePointData = new List<string>();
            decimal value;

            foreach (string componentValue in field.Data)
            {
                // Parsing uses the current culture while output uses the invariant culture, so
                // "12,5" in a comma-decimal culture becomes "0.125".
                if (decimal.TryParse(componentValue, out value))
                {
                    // Values above 1 are read as whole percents: "45" becomes "0.45". Values of 1
                    // or less are kept, so "0.3" stays 0.3 and "1" means 100 percent; unparsable
                    // text passes through untouched.
                    if (value > 1)
                    {
                        value = value / 100;
                        sharePointData.Add(value.ToString(CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        sharePointData.Add(value.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else
                {
                    sharePointData.Add(componentValue);
                }
            }

            // Changing the type on the shared field object also keeps later code from treating it
            // as a number.
            field.FieldType = SharePointColumnType.Text;
            field.Data = sharePointData.ToArray();
        }

        /// <summary>
        /// Writes one Field element. DateTime fields use the normalized InvariantData; every other
        /// type writes Data. Multiple values are joined with ";#;#".
        /// </summary>
        private void WriteField(XmlWriter writer, SharePointFieldActivityData field)
        {
            writer.WriteStartElement("Field");

            writer.WriteAttributeString("Name", field.Name);

            string fieldAsString;
            if (field.FieldType == SharePointColumnType.DateTime)
            {
                fieldAsString = string.Join(";#;#", field.InvariantData);
            }
            else
            {
                fieldAsString = string.Join(";#;#", field.Data);
            }

            // WriteValue escapes XML special characters, so values need no manual escaping.
            writer.WriteValue(fieldAsString.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a named Field element; a null or empty value produces an empty element rather
        /// than a missing one.
        /// </summary>
        private void WriteField(XmlWriter writer, string name, string value)
        {
            writer.WriteStartElement("Field");

            writer.WriteAttributeString("Name", name);

            if (!string.IsNullOrEmpty(value))
            {
                writer.WriteValue(value);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Resolves "User:login" and "Group:name" entries to SharePoint IDs and stores them in
        /// InvariantData: cached IDs first, then users, then groups.
        /// </summary>
        private static void ProcessUserField(UserGroup userGroupService, SharePointFieldActivityData field, TaskResult result)
        {
            List<string> groups = new List<string>();
            List<string> users = new List<string>();
            List<string> processedFields = new List<string>();

            foreach (string user in field.Data)
            {
                // Blank entries are skipped and contribute nothing.
                if (string.IsNullOrWhiteSpace(user))
                {
                    continue;
                }

                // Cache keys are the whole entry, prefix included, lowercased, matching what
                // ProcessTrustees stores, e.g. "User:DOMAIN\\Ann" looks up "user:domain\\ann".
                string cachedValue = dataCache.Get(user.ToLowerInvariant()) as string;

                if (!string.IsNullOrWhiteSpace(cachedValue))
                {
                    processedFields.Add(cachedValue);
                    continue;
                }

                // The prefix check ignores case and the prefix is removed before lookup, so
                // "user:ann" queries login "ann".
                if (user.StartsWith("User:", StringComparison.OrdinalIgnoreCase))
                {
                    users.Add(user.Substring("User:".Length));
                }
                else
                {
                    // Entries with neither prefix are dropped without a warning.
                    if (user.StartsWith("Group:", StringComparison.OrdinalIgnoreCase))
                    {
                        groups.Add(user.Substring("Group:".Length));
                    }
                }
            }

            // Users and groups go to the service in separate calls; an empty list returns at once
            // without a call.
            processedFields.AddRange(ProcessTrustees(userGroupService, field, users, result, false));
            processedFields.AddRange(ProcessTrustees(userGroupService, field, groups, result, true));

            field.InvariantData = processedFields.ToArray();
        }

        /// <summary>
        /// Looks up users by login name or groups by name in one UserGroup call, returns the IDs
        /// found, caches each mapping, and adds a warning listing names that did not map.
        /// </summary>
        private static IEnumerable<string> ProcessTrustees(UserGroup userGroupService, SharePointFieldActivityData field, List<string> lookupValues, TaskResult result, bool isGroup)
        {
            List<string> sharePointResults = new List<string>();

            // No names means no service call and no warning.
            if (lookupValues.Count == 0)
            {
                return sharePointResults;
            }

            StringBuilder updateXml = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            // Tracks which requested names are still unmatched; removals ignore case because the
            // returned name may differ in case.
            HashSet<string> unmappedLookupValues = new HashSet<string>(lookupValues, StringComparer.OrdinalIgnoreCase);

            using (XmlWriter writer = XmlWriter.Create(updateXml, settings))
            {
                // Request is a Users list of LoginName attributes or a Groups list of GroupName
                // attributes.
                if (isGroup)
                {
                    writer.WriteStartElement("Groups");

                    foreach (string groupName in lookupValues)
                    {
                        writer.WriteStartElement("Group");
                        writer.WriteAttributeString("GroupName", groupName);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
                else
                {
                    writer.WriteStartElement("Users");

                    foreach (string groupName in lookupValues)
                    {
                        writer.WriteStartElement("User");
                        writer.WriteAttributeString("LoginName", groupName);
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
            }

            XmlDocument batchDoc = new XmlDocument();
            batchDoc.LoadXml(updateXml.ToString());
            XmlNode batchElement = batchDoc.FirstChild;
            // The response is cast to XmlElement; a null or non-element response returns the empty
            // list without a warning.
            XmlElement resultResponse = isGroup ? userGroupService.GetGroupCollection(batchElement) as XmlElement : userGroupService.GetUserCollection(batchElement) as XmlElement;

            if (resultResponse != null)
            {
                // GetUserCollection uses 'User' attribute instead of 'Users'.
                // Likewise for 'Group' instead of 'Groups'.
                string elementName = isGroup ? "Groups" : "Users";
                string itemName = isGroup ? "Group" : "User";
                XmlElement resultNode = resultResponse[elementName];

                if (resultNode != null)
                {
                    // Entries expire after this many minutes without use; the value is read from
                    // the server option as whole minutes.
                    TimeSpan cacheTime = TimeSpan.FromMinutes((int)ServerApplication.GetOptions().GetServerOption(WorkflowServerOptionType.WorkflowDbConnectTimeout));
                    CacheItemPolicy policy = new CacheItemPolicy();
                    policy.SlidingExpiration = cacheTime;

                    bool itemsWereFound = false;

                    // Each returned element yields its ID, even if it cannot be matched back to a
                    // requested name.
                    foreach (XmlElement groupResult in resultNode.GetElementsByTagName(itemName))
                    {
                        itemsWereFound = true;
                        string id = groupResult.GetAttribute("ID");
                        sharePointResults.Add(id);

                        string userOrGroupName = groupResult.GetAttribute("LoginName");

                        if (!string.IsNullOrWhiteSpace(userOrGroupName))
                        {
                            // The returned login name clears the pending request and becomes the
                            // cache key with its prefix, so later tasks skip the service call.
                            unmappedLookupValues.Remove(userOrGroupName);

                            /**
                             * When the Active Directory user doesn't exist but is an e-mail name, the 'Name=' contains the property.
                             * Also, this entry will be the correct case, while the lookup may not. We'll use the returned value as our
                             * cache key.
                             */
                            userOrGroupName = isGroup ? ("Group:" + userOrGroupName) : ("User:" + userOrGroupName);
                            dataCache.Set(userOrGroupName.ToLowerInvariant(), id, policy);
                        }
                        else if (isGroup)
                        {
                            // Groups returned without LoginName are matched and cached by their
                            // Name attribute instead.
                            userOrGroupName = groupResult.GetAttribute("Name");

                            if (!string.IsNullOrWhiteSpace(userOrGroupName))
                            {
                                unmappedLookupValues.Remove(userOrGroupName);
                                userOrGroupName = "Group:" + userOrGroupName;
                                dataCache.Set(userOrGroupName.ToLowerInvariant(), id, policy);
                            }
                        }
                    }

                    // Warns with the names still unmatched; e.g. a request for "ann" and "bob"
                    // answered only for ann warns about "bob".
                    if (!itemsWereFound || unmappedLookupValues.Count > 0)
                    {
                        string warning = string.Format(Resources.TrusteesDidNotMap, string.Join(", ", unmappedLookupValues));
                        result.AddWarning(warning);
                    }
                }
            }

            return sharePointResults;
        }

        /// <summary>
        /// Maps each value to SharePoint's "TRUE" or "FALSE" text in InvariantData: "1", "yes" and
        /// "true" in any case mean TRUE, anything else, including blank, means FALSE.
        /// </summary>
        private void ProcessBooleanField(SharePointFieldActivityData field)
        {
            List<string> sharePointData = new List<string>();

            foreach (string computedValue in field.Data)
            {
                if (string.Equals(computedValue, "1", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(computedValue, "Yes", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(computedValue, "True", StringComparison.OrdinalIgnoreCase))
                {
                    sharePointData.Add("TRUE");
                }
                else
                {
                    sharePointData.Add("FALSE");
                }
            }

            field.InvariantData = sharePointData.ToArray();
        }

        /// <summary>
        /// Reformats each parseable date into "yyyy-MM-dd HH:mm:ss" in InvariantData, the form
        /// WriteField sends for DateTime fields.
        /// </summary>
        private void ProcessDateTimeField(SharePointFieldActivityData field)
        {
            List<string> sharePointData = new List<string>();
            DateTime result;

            foreach (string fieldValue in field.Data)
            {
                // Parsing follows the current culture; values that do not parse are dropped, so
                // InvariantData can hold fewer entries than Data.
                if (DateTime.TryParse(fieldValue, out result))
                {
                    sharePointData.Add(result.ToString("yyyy-MM-dd HH:mm:ss"));
                }
            }

            field.InvariantData = sharePointData.ToArray();
        }

        /// <summary>
        /// Creates each level of a folder path in the list and returns the full folder URL. Results
        /// are cached briefly so tasks running close together reuse the folders just made.
        /// </summary>
        private string CreateFolder(WebServiceProperties properties, string listName, string destinationFolder, Obnevio.Workflow.Activities.SharePoint.Server.Lists webService)
        {
            // Key combines list and path, lowercased, e.g. "folder:docs:a/b".
            string key = string.Format("folder:{0}:{1}", listName, destinationFolder).ToLowerInvariant();
            string cachedFolder = dataCache.Get(key) as string;

            // A cached empty string is not a hit, so a path that produced no URL is always
            // retried.
            if (!string.IsNullOrWhiteSpace(cachedFolder))
            {
                return cachedFolder;
            }

            string parentFolder = null;
            string result = string.Empty;

            if (!string.IsNullOrWhiteSpace(destinationFolder))
            {
                destinationFolder = destinationFolder.Replace('\\', '/');
                // Backslashes count as separators and empty parts are dropped, so "\\A\\\\B\\"
                // becomes ["A", "B"].
                string[] folderArray = destinationFolder.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

                if (folderArray.Length > 0)
                {
                    // result is still empty here, so the first level is created at the list root.
                    parentFolder = result;

                    for (int i = 0; i < folderArray.Length; i++)
                    {
                        // Levels are created parent first; each returned name extends
                        // parentFolder, e.g. "A" gives "/A", then "B" gives "/A/B".
                        string createdFolderPath = CreateFolder(properties, listName, parentFolder, folderArray[i], webService);

                        parentFolder = parentFolder + "/" + createdFolderPath;
                    }

                    string sharepointUrl = properties.ServiceURL;

                    if (!sharepointUrl.EndsWith("/"))
                    {
                        sharepointUrl = string.Format("{0}/Lists/{1}", sharepointUrl, listName);
                    }
                    else
                    {
                        sharepointUrl = string.Format("{0}Lists/{1}", sharepointUrl, listName);
                    }

                    result = sharepointUrl + parentFolder;
                }
            }

            // in case someone else is looking for this folder
            CacheItemPolicy policy = new CacheItemPolicy();
            // The sliding expiry is five seconds, so the entry lives only while lookups keep
            // arriving.
            policy.SlidingExpiration = TimeSpan.FromSeconds(5);
            dataCache.Set(key, result, policy);

            return result;
        }

        /// <summary>
        /// Creates one folder under rootFolder with a "New" method whose FSObjType is "1", and
        /// returns the folder name. An accepted error code other than zero also counts as success;
        /// any other response throws.
        /// </summary>
        private string CreateFolder(WebServiceProperties properties, string listName, string rootFolder, string newFolderName, Obnevio.Workflow.Activities.SharePoint.Server.Lists webService)
        {
            // Each character SharePoint forbids in names becomes an underscore, e.g. "Q1:Plan"
            // becomes "Q1_Plan" if ':' is in SharePointConstants.InvalidNameCharacters.
            foreach (char c in SharePointConstants.InvalidNameCharacters)
            {
                newFolderName = newFolderName.Replace(c, '_');
            }

            string creationPath = newFolderName;

            // BaseName takes the path relative to the list root, e.g. root "/A" and name "B" give
            // "A/B".
            if (!string.IsNullOrWhiteSpace(rootFolder))
            {
                string root = rootFolder.Trim('/');
                creationPath = root + "/" + newFolderName.Trim('/');
            }

            StringBuilder updateXml = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.OmitXmlDeclaration = true;

            using (XmlWriter writer = XmlWriter.Create(updateXml, settings))
            {
                writer.WriteStartElement("Method");
                XmlUtility.WriteAttributeString(writer, "ID", 1);
                writer.WriteAttributeString("Cmd", "New");

                // "New" in the ID field, matching the New command, leaves the ID to SharePoint.
                WriteField(writer, "ID", "New");
                WriteField(writer, "FSObjType", "1");
                WriteField(writer, "BaseName", creationPath);

                writer.WriteEndElement();
            }

            XmlDocument batchDoc = new XmlDocument();
            XmlElement batchElement = batchDoc.CreateElement("Batch");
            // Errors come back in the Result's ErrorCode rather than as a SOAP fault.
            batchElement.SetAttribute("OnError", "Continue");
            batchElement.InnerXml = updateXml.ToString();

            XmlNode resultResponse = webService.UpdateListItems(listName, batchElement);
            XmlNode resultNode = resultResponse["Result"];
            if (resultNode != null && resultNode != null)
            {
                XmlNode errorCode = resultNode["ErrorCode"];

                if (errorCode != null)
                {
                    // Only these two codes are accepted; any other code, or a missing ErrorCode,
                    // leads to the exception below.
                    if (errorCode.InnerText == "0x00000000" || errorCode.InnerText == "0x8107090d")
                    {
                        if (errorCode.InnerText == "0x00000000")
                        {
                            XmlElement rowElement = resultNode["z:row"];

                            if (rowElement != null)
                            {
                                // For code zero the name SharePoint stored is returned when the
                                // row is present; otherwise the sanitized requested name is
                                // returned.
                                newFolderName = rowElement.GetAttribute("ows_BaseName");
                            }
                        }

                        return newFolderName;
                    }
                }
            }

            // The inner exception carries the raw Result XML for diagnosis.
            throw new SharePointActivityException(
                WER.FormatErrorMessage((int)WER.ErrorCode.SharePointListItemCouldNotBeCreated, newFolderName),
                new Exception(resultNode.InnerXml));
        }

        /// <summary>
        /// Turns a SharePoint error code and the Result's ErrorText into a
        /// SharePointActivityException; it always throws.
        /// </summary>
        private static void ProcessSharepointError(XmlNode resultNode, string errorCodeText)
        {
            XmlNode errorText = resultNode["ErrorText"];
            long errorCode = 0;

            // A "0x" prefix is stripped only when digits follow, so "0x1A" becomes "1A" while "0x"
            // alone stays as is.
            if (errorCodeText != null && errorCodeText.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && errorCodeText.Length > 2)
            {
                errorCodeText = errorCodeText.Substring(2);
            }

            // Hex is tried before general parsing, so "1A" gives 26 and a plain "10" also parses
            // as hex, giving 16.
            if (errorCodeText == null ||
                !long.TryParse(errorCodeText, NumberStyles.HexNumber, CultureInfo.CurrentCulture, out errorCode) &&
                !long.TryParse(errorCodeText, NumberStyles.Any, CultureInfo.CurrentCulture, out errorCode))
            {
                // Codes that are null or unparseable both ways become 1.
                errorCode = 1;
            }

            // SharePoint's own ErrorText is preferred; otherwise the message is the generic create
            // error with the code in brackets.
            if (errorText != null)
            {
                throw new SharePointActivityException(errorText.InnerText, (int)errorCode);
            }
            else
            {
                string defaultMessage = string.Format("{0} [{1}]", WorkflowErrors.SharePointListItemCouldNotBeCreated, errorCode);
                throw new SharePointActivityException(defaultMessage, (int)errorCode);
            }
        }
    }
}
