// Stands in for a SharePoint site as its web services (Lists.asmx, Copy.asmx, UserGroup.asmx) show it to the
// SharePoint activities. There is no SharePoint server here: the site is a folder, named by the environment
// variable SHAREPOINT_STORE, else one per site host under the temporary folder (a file: URL names the folder
// itself). A list is a folder holding items.xml (one Item element per list item or folder, its fields as ows_
// attributes) and the documents of a library under their folder path; the site's users and groups are site.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Obnevio.Workflow.Activities.SharePoint.Server
{
    internal sealed class SiteStore
    {
        private readonly string root;

        private SiteStore(string root)
        {
            this.root = root;
        }

        /// <summary>The site of a service URL (the part before /_vti_bin/) and the folder that holds it.</summary>
        public static SiteStore Open(string serviceUrl, out string siteUrl)
        {
            if (string.IsNullOrEmpty(serviceUrl))
                throw new InvalidOperationException("The Url property of the web service client is not set.");
            int vti = serviceUrl.IndexOf("/_vti_bin/", StringComparison.OrdinalIgnoreCase);
            siteUrl = (vti < 0 ? serviceUrl : serviceUrl.Substring(0, vti)).TrimEnd('/');
            Uri site = new Uri(siteUrl);
            string folder = Environment.GetEnvironmentVariable("SHAREPOINT_STORE");
            if (string.IsNullOrEmpty(folder))
                folder = site.IsFile ? site.LocalPath : Path.Combine(Path.GetTempPath(), "sharepoint-store", site.Host + "_" + site.Port);
            Directory.CreateDirectory(folder);
            return new SiteStore(folder);
        }

        public string ListFolder(string listName)
        {
            return Path.Combine(root, listName ?? string.Empty);
        }

        public bool ListExists(string listName)
        {
            return !string.IsNullOrEmpty(listName) && File.Exists(Path.Combine(ListFolder(listName), "items.xml"));
        }

        public IEnumerable<string> ListNames()
        {
            return Directory.GetDirectories(root).Where(folder => File.Exists(Path.Combine(folder, "items.xml"))).Select(Path.GetFileName);
        }

        public void CreateList(string listName)
        {
            Directory.CreateDirectory(ListFolder(listName));
            string items = Path.Combine(ListFolder(listName), "items.xml");
            if (!File.Exists(items))
                new XElement("Items", new XAttribute("NextId", 1)).Save(items);
        }

        public XElement LoadItems(string listName)
        {
            if (!ListExists(listName))
                throw SoapFaults.ListNotFound(listName);
            return XElement.Load(Path.Combine(ListFolder(listName), "items.xml"));
        }

        public void SaveItems(string listName, XElement items)
        {
            items.Save(Path.Combine(ListFolder(listName), "items.xml"));
        }

        public XElement LoadSite()
        {
            string file = Path.Combine(root, "site.xml");
            return File.Exists(file) ? XElement.Load(file) : new XElement("Site");
        }

        /// <summary>Adds a new item with the given fields; its ID is the list's next one.</summary>
        public static XElement AddItem(XElement items)
        {
            int id = (int)items.Attribute("NextId");
            items.SetAttributeValue("NextId", id + 1);
            XElement item = new XElement("Item", new XAttribute("ows_ID", id), new XAttribute("ows_Modified", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")));
            items.Add(item);
            return item;
        }

        public static XElement FindItem(XElement items, string field, string value)
        {
            return items.Elements("Item").FirstOrDefault(i => string.Equals((string)i.Attribute("ows_" + field), value, StringComparison.OrdinalIgnoreCase));
        }
    }
}
