// Stands in for the SharePoint UserGroup web service (UserGroup.asmx) and its client proxy
// (Obnevio.Workflow.Activities.SharePoint.Server.User): the site's users and groups by login name or group name,
// as site.xml of the site folder of SiteStore lists them (<Site><User ID LoginName Name/><Group ID Name/></Site>).
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Obnevio.Workflow.Activities.SharePoint.Server;

namespace Obnevio.Workflow.Activities.SharePoint.Server.User
{
    public class UserGroup : SharePointServiceClient
    {
        private const string Namespace = "http://schemas.microsoft.com/sharepoint/soap/directory/";

        /// <summary>The site's users whose login names the Users element lists; unknown names are left out.</summary>
        public XmlNode GetUserCollection(XmlNode userLoginNamesXml)
        {
            return Collection("GetUserCollection", "Users", "User", "LoginName", userLoginNamesXml);
        }

        /// <summary>The site's groups whose names the Groups element lists; unknown names are left out.</summary>
        public XmlNode GetGroupCollection(XmlNode groupNamesXml)
        {
            return Collection("GetGroupCollection", "Groups", "Group", "Name", groupNamesXml);
        }

        private XmlNode Collection(string root, string listName, string itemName, string key, XmlNode names)
        {
            XElement site = Store.LoadSite();
            XNamespace ns = Namespace;
            string attribute = itemName == "Group" ? "GroupName" : "LoginName";
            XElement found = new XElement(ns + listName, XElement.Parse(names.OuterXml).Elements(itemName)
                .Select(n => site.Elements(itemName).FirstOrDefault(s => string.Equals((string)s.Attribute(key), (string)n.Attribute(attribute), StringComparison.OrdinalIgnoreCase)))
                .Where(s => s != null)
                .Select(s => new XElement(ns + itemName, s.Attributes())));
            return Lists.ToXmlNode(new XElement(ns + root, found));
        }
    }
}
