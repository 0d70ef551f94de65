// Stands in for the SharePoint Lists web service (Lists.asmx) and its client proxy
// (Obnevio.Workflow.Activities.SharePoint.Server.Lists): lists made, items added, updated and deleted in
// batches of CAML methods, and items found by a CAML query, over the site folder of SiteStore.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;

namespace Obnevio.Workflow.Activities.SharePoint.Server
{
    internal static class SoapFaults
    {
        private const string SoapNamespace = "http://schemas.microsoft.com/sharepoint/soap/";

        public static SoapException ListNotFound(string listName)
        {
            return Fault("List does not exist. The page you selected contains a list that does not exist. (" + listName + ")", "0x82000006");
        }

        public static SoapException Fault(string message, string code)
        {
            XmlDocument document = new XmlDocument();
            XmlElement detail = document.CreateElement(SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
            XmlElement text = document.CreateElement("errorstring", SoapNamespace);
            text.InnerText = message;
            XmlElement errorCode = document.CreateElement("errorcode", SoapNamespace);
            errorCode.InnerText = code;
            detail.AppendChild(text);
            detail.AppendChild(errorCode);
            return new SoapException("Exception of type 'Microsoft.SharePoint.SoapServer.SoapServerException' was thrown.", SoapException.ServerFaultCode, string.Empty, detail);
        }
    }

    /// <summary>What the client proxies share: where the service is and whom it runs as.</summary>
    public abstract class SharePointServiceClient : IDisposable
    {
        public string Url { get; set; }

        /// <summary>
        /// Credentials, UseDefaultCredentials and Timeout are only stored and never affect a call.
        /// A SOAP client proxy uses them to authenticate each web request and to limit how long it
        /// waits.
        /// </summary>
        public ICredentials Credentials { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public int Timeout { get; set; } = 100000;

        internal SiteStore Store
        {
            get { string site; return SiteStore.Open(Url, out site); }
        }

        internal string SiteUrl
        {
            get { string site; SiteStore.Open(Url, out site); return site; }
        }

        public void Dispose()
        {
        }
    }

    public class Lists : SharePointServiceClient
    {
        private const string RowsetNamespace = "urn:schemas-microsoft-com:rowset";
        private const string RowNamespace = "#RowsetSchema";

        /// <summary>Makes a list (a document library with template 101) of the site; an existing list is kept.</summary>
        public XmlNode AddList(string listName, string description, int templateID)
        {
            // The description is ignored, and the template number only fills ServerTemplate; the
            // returned List element has just Title and ServerTemplate. SharePoint makes a list of
            // the given template, returns its full schema and raises a fault when the title is
            // already taken.
            Store.CreateList(listName);
            XmlDocument document = new XmlDocument();
            XmlElement list = document.CreateElement("List");
            list.SetAttribute("Title", listName);
            list.SetAttribute("ServerTemplate", templateID.ToString());
            return list;
        }

        /// <summary>The lists of the site, each a List element with its Title.</summary>
        public XmlNode GetListCollection()
        {
            return ToXmlNode(new XElement(XName.Get("Lists", "http://schemas.microsoft.com/sharepoint/soap/"),
                Store.ListNames().Select(name => new XElement(XName.Get("List", "http://schemas.microsoft.com/sharepoint/soap/"), new XAttribute("Title", name)))));
        }

        /// <summary>The list's schema: a List element with its Fields; every list has the required Title text field.</summary>
        public XmlNode GetList(string listName)
        {
            Store.LoadItems(listName);
            XNamespace soap = "http://schemas.microsoft.com/sharepoint/soap/";
            // The schema here is fixed. SharePoint's GetList reports every field of the list,
            // including columns added to it, but here only Title is ever listed.
            return ToXmlNode(new XElement(soap + "List", new XAttribute("Title", listName),
                new XElement(soap + "Fields", new XElement(soap + "Field", new XAttribute("Type", "Text"), new XAttribute("Name", "Title"),
                    new XAttribute("DisplayName", "Title"), new XAttribute("Required", "TRUE"), new XAttribute("MaxLength", "255")))));
        }

        public XmlNode UpdateListItems(string listName, XmlNode updates)
        {
            SiteStore store = Store;
            XElement items = store.LoadItems(listName);
            XElement batch = XElement.Parse(updates.OuterXml);
            string rootFolder = ListPath(listName, (string)batch.Attribute("RootFolder"));
            XElement results = new XElement(XName.Get("Results", "http://schemas.microsoft.com/sharepoint/soap/"), new XAttribute(XNamespace.Xmlns + "z", RowNamespace));
            foreach (XElement method in batch.Elements("Method"))
            {
                string command = (string)method.Attribute("Cmd");
                Dictionary<string, string> fields = method.Elements("Field").ToDictionary(f => (string)f.Attribute("Name"), f => f.Value);
                XElement result = new XElement(results.Name.Namespace + "Result", new XAttribute("ID", method.Attribute("ID").Value + "," + command));
                results.Add(result);
                XElement item = null;
                string error = null, code = "0x00000000";
                if (command == "New")
                {
                    if (fields.ContainsKey("FSObjType") && fields["FSObjType"] == "1")
                    {
                        string path = fields["BaseName"].Trim('/');
                        string fileRef = listName + "/" + path;
                        if (SiteStore.FindItem(items, "FileRef", fileRef) != null)
                        {
                            code = "0x8107090d";
                            error = "A list, survey, discussion board, or document library with the specified title already exists in this Web site.";
                        }
                        else
                        {
                            item = SiteStore.AddItem(items);
                            item.SetAttributeValue("ows_FSObjType", "1");
                            item.SetAttributeValue("ows_BaseName", path.Split('/').Last());
                            item.SetAttributeValue("ows_FileRef", fileRef);
                            item.SetAttributeValue("ows_FileDirRef", fileRef.Substring(0, fileRef.LastIndexOf('/')));
                        }
                    }
                    else
                    {
                        item = SiteStore.AddItem(items);
                        item.SetAttributeValue("ows_FileDirRef", rootFolder);
                        SetFields(item, fields);
                    }
                }
                else if (command == "Update" || command == "Delete")
                {
                    string id;
                    fields.TryGetValue("ID", out id);
                    string fileRef;
                    item = fields.TryGetValue("FileRef", out fileRef) ? SiteStore.FindItem(items, "FileRef", ListPath(listName, fileRef)) : SiteStore.FindItem(items, "ID", id);
                    if (item == null)
                    {
                        code = "0x81020016";
                        error = "Item does not exist. It may have been deleted by another user.";
                    }
                    else if (command == "Delete")
                    {
                        item.Remove();
                        item = null;
                    }
                    else
                    {
                        SetFields(item, fields.Where(f => f.Key != "ID" && f.Key != "FileRef").ToDictionary(f => f.Key, f => f.Value));
                    }
                }
                else
                {
                    code = "0x81020014";
                    error = "Invalid command: " + command;
                }
                result.Add(new XElement(results.Name.Namespace + "ErrorCode", code));
                if (error != null)
                    result.Add(new XElement(results.Name.Namespace + "ErrorText", error));
                else if (item != null)
                    result.Add(Row(item));
            }
            store.SaveItems(listName, items);
            return ToXmlNode(results);
        }

        /// <summary>
        /// The items of the list (in a folder when the query options name one) that the CAML query's Where
        /// selects: Eq, Neq, Contains, IsNull joined by And and Or; rowLimit caps their count.
        /// </summary>
        public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions, string webID)
        {
            // viewName, viewFields, webID and any OrderBy in the query are ignored, and each row
            // carries every stored ows_ attribute. SharePoint returns only the fields of the view
            // or of viewFields, sorted as the query asks.
            IEnumerable<XElement> items = Store.LoadItems(listName).Elements("Item");
            XElement folder = queryOptions == null ? null : XElement.Parse(queryOptions.OuterXml).Element("Folder");
            if (folder != null && !string.IsNullOrEmpty(folder.Value))
            {
                string path = ListPath(listName, folder.Value);
                items = items.Where(i => string.Equals((string)i.Attribute("ows_FileDirRef"), path, StringComparison.OrdinalIgnoreCase));
            }
            XElement where = query == null ? null : XElement.Parse(query.OuterXml).Element("Where");
            if (where != null && where.HasElements)
                items = items.Where(i => Matches(i, where.Elements().First()));
            int limit;
            // An empty or non-numeric rowLimit returns every match here, whereas SharePoint falls
            // back to the view's own row limit.
            if (int.TryParse(rowLimit, out limit) && limit > 0)
                items = items.Take(limit);
            XNamespace rs = RowsetNamespace;
            XElement data = new XElement(rs + "data", items.Select(Row));
            data.SetAttributeValue("ItemCount", data.Elements().Count());
            XElement listItems = new XElement("listitems", new XAttribute(XNamespace.Xmlns + "rs", RowsetNamespace), new XAttribute(XNamespace.Xmlns + "z", RowNamespace), data);
            return ToXmlNode(listItems);
        }

        private static bool Matches(XElement item, XElement condition)
        {
            switch (condition.Name.LocalName)
            {
                case "And":
                    return condition.Elements().All(c => Matches(item, c));
                case "Or":
                    return condition.Elements().Any(c => Matches(item, c));
            }
            string field = (string)condition.Element("FieldRef").Attribute("Name");
            string actual = field == "ContentType" && (string)item.Attribute("ows_ContentType") == null
                ? ((string)item.Attribute("ows_FSObjType") == "1" ? "Folder" : "Item")
                : (string)item.Attribute("ows_" + field);
            string value = (string)condition.Element("Value");
            // Values are compared as case-insensitive text whatever the field's type. Any operator
            // other than these four, such as Gt, Lt or BeginsWith, ends in a fault. SharePoint's
            // CAML supports those operators and compares number and date fields by value.
            switch (condition.Name.LocalName)
            {
                case "Eq":
                    return string.Equals(actual, value, StringComparison.OrdinalIgnoreCase);
                case "Neq":
                    return !string.Equals(actual, value, StringComparison.OrdinalIgnoreCase);
                case "Contains":
                    return actual != null && actual.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
                case "IsNull":
                    return string.IsNullOrEmpty(actual);
            }
            throw SoapFaults.Fault("One or more field types are not installed properly. (" + condition.Name.LocalName + ")", "0x81020014");
        }

        private static void SetFields(XElement item, Dictionary<string, string> fields)
        {
            foreach (KeyValuePair<string, string> field in fields)
                item.SetAttributeValue("ows_" + field.Key, field.Value);
        }

        private static XElement Row(XElement item)
        {
            XNamespace z = RowNamespace;
            return new XElement(z + "row", item.Attributes().Select(a => new XAttribute(a.Name, a.Value)));
        }

        /// <summary>A folder as the list's items name it (list/sub/folder), from a site URL, a server-relative path or a list-relative one.</summary>
        internal string ListPath(string listName, string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return listName;
            string path = folder.Replace('\\', '/');
            if (path.StartsWith(SiteUrl, StringComparison.OrdinalIgnoreCase))
                path = path.Substring(SiteUrl.Length);
            path = path.Trim('/');
            if (path.StartsWith("Lists/", StringComparison.OrdinalIgnoreCase))
                path = path.Substring("Lists/".Length);
            return path.StartsWith(listName + "/", StringComparison.OrdinalIgnoreCase) || string.Equals(path, listName, StringComparison.OrdinalIgnoreCase)
                ? path : listName + "/" + path;
        }

        internal static XmlNode ToXmlNode(XElement element)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(element.ToString(SaveOptions.DisableFormatting));
            return document.DocumentElement;
        }
    }
}
