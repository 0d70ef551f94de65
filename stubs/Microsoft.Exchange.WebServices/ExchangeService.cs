// Stands in for the Exchange Web Services Managed API (Microsoft.Exchange.WebServices.Data): the service, folder
// and item ids, folders and their search, out-of-office settings and the service errors, as the Exchange
// activities call them. There is no Exchange server here: the service keeps a mail store in a folder, one folder
// per mailbox and one per mail folder in it, an item a small XML file. The store is the folder named by the
// environment variable EWS_STORE, else one per service URL host under the temporary folder (a file: URL names the
// folder itself). The mailbox is the impersonated user's, else the credentials' user name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }

    public enum WellKnownFolderName { Calendar, Contacts, DeletedItems, Inbox, SentItems, Tasks, RecoverableItemsDeletions }

    public enum ConnectingIdType { PrincipalName, SID, SmtpAddress }

    public enum ServiceError { NoError, ErrorItemNotFound, ErrorFolderNotFound, ErrorInvalidOperation }

    public enum OofState { Disabled, Enabled, Scheduled }

    public enum OofExternalAudience { None, Known, All }

    public enum FolderTraversal { Shallow, Deep }

    public enum BasePropertySet { IdOnly, FirstClassProperties }

    public class ServiceResponseException : Exception
    {
        internal ServiceResponseException(ServiceError errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ServiceError ErrorCode { get; }
    }

    public class ServiceLocalException : Exception
    {
        internal ServiceLocalException(string message) : base(message) { }
    }

    public abstract class ExchangeCredentials { }

    public class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password, string domain = null)
        {
            UserName = username;
            Password = password;
            Domain = domain;
        }

        public string UserName { get; }

        public string Password { get; }

        public string Domain { get; }
    }

    public class ImpersonatedUserId
    {
        public ImpersonatedUserId(ConnectingIdType idType, string id)
        {
            IdType = idType;
            Id = id;
        }

        public ConnectingIdType IdType { get; }

        public string Id { get; }
    }

    public class Mailbox
    {
        public Mailbox(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }

    public class EmailAddress
    {
        public EmailAddress(string address)
        {
            Address = address;
        }

        public string Address { get; }

        public static implicit operator EmailAddress(string address) => new EmailAddress(address);
    }

    public class ItemId
    {
        public ItemId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public string UniqueId { get; }
    }

    /// <summary>A well-known folder of a mailbox (the service's own unless named), or a folder by its id.</summary>
    public class FolderId
    {
        public FolderId(WellKnownFolderName folderName, Mailbox mailbox = null)
        {
            FolderName = folderName;
            Mailbox = mailbox;
        }

        public FolderId(string uniqueId)
        {
            UniqueId = uniqueId;
        }

        public WellKnownFolderName? FolderName { get; }

        public Mailbox Mailbox { get; }

        public string UniqueId { get; }

        public static implicit operator FolderId(WellKnownFolderName folderName) => new FolderId(folderName);

        public static implicit operator FolderId(string uniqueId) => new FolderId(uniqueId);

        /// <summary>The folder's path in the store, relative to its root.</summary>
        internal string Path(ExchangeService service)
        {
            return UniqueId ?? System.IO.Path.Combine(ExchangeService.Safe(Mailbox?.Address ?? service.CurrentMailbox), FolderName.ToString());
        }
    }

    public class PropertyDefinition
    {
        internal PropertyDefinition(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public static class FolderSchema
    {
        public static readonly PropertyDefinition DisplayName = new PropertyDefinition("DisplayName");
    }

    public class PropertySet : List<PropertyDefinition>
    {
        public PropertySet(BasePropertySet basePropertySet)
        {
            BasePropertySet = basePropertySet;
        }

        public BasePropertySet BasePropertySet { get; }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Folder folder);

        public sealed class IsEqualTo : SearchFilter
        {
            private readonly PropertyDefinition property;
            private readonly object value;

            public IsEqualTo(PropertyDefinition propertyDefinition, object value)
            {
                property = propertyDefinition;
                this.value = value;
            }

            internal override bool Matches(Folder folder)
            {
                // Only FolderSchema.DisplayName is compared here, ignoring case, so a filter on
                // any other property matches no folder. The library instead sends the filter to
                // the server, which can evaluate any property.
                return property == FolderSchema.DisplayName && string.Equals(folder.DisplayName, Convert.ToString(value), StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    public class FolderView
    {
        public FolderView(int pageSize)
        {
            PageSize = pageSize;
        }

        public int PageSize { get; }

        public FolderTraversal Traversal { get; set; }

        /// <summary>
        /// FindFolders never reads this set, so each folder always comes back with its id and
        /// display name. The library loads only the properties the set names.
        /// </summary>
        public PropertySet PropertySet { get; set; }
    }

    public class Folder
    {
        internal Folder(string path)
        {
            Id = new FolderId(path);
            DisplayName = System.IO.Path.GetFileName(path);
        }

        public FolderId Id { get; }

        public string DisplayName { get; }

        public static Folder Bind(ExchangeService service, FolderId id)
        {
            string path = id.Path(service);
            if (id.UniqueId != null && !Directory.Exists(service.Full(path)))
            {
                throw new ServiceResponseException(ServiceError.ErrorFolderNotFound, "The folder '" + path + "' was not found.");
            }
            // A well-known folder is created on its first bind, so binding one never fails here,
            // even in a mailbox never used before. Only a missing folder named by id gives
            // ErrorFolderNotFound. The library asks the server, which rejects a mailbox it does
            // not have.
            Directory.CreateDirectory(service.Full(path));
            return new Folder(path);
        }
    }

    public class FindFoldersResults
    {
        internal FindFoldersResults(List<Folder> folders, int totalCount)
        {
            Folders = folders;
            TotalCount = totalCount;
        }

        public int TotalCount { get; }

        public IList<Folder> Folders { get; }
    }

    public class TimeWindow
    {
        public TimeWindow(DateTime startTime, DateTime endTime)
        {
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }
    }

    public class OofReply
    {
        public OofReply(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    public class OofSettings
    {
        public OofState State { get; set; }

        public OofExternalAudience ExternalAudience { get; set; }

        public TimeWindow Duration { get; set; }

        public OofReply InternalReply { get; set; }

        public OofReply ExternalReply { get; set; }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion = ExchangeVersion.Exchange2010_SP2)
        {
            RequestedServerVersion = requestedServerVersion;
        }

        public ExchangeVersion RequestedServerVersion { get; }

        public Uri Url { get; set; }

        public ExchangeCredentials Credentials { get; set; }

        /// <summary>
        /// Stored but never read in this stub, so nothing is ever authenticated. The library uses
        /// the current Windows credentials when this is true.
        /// </summary>
        public bool UseDefaultCredentials { get; set; }

        public ImpersonatedUserId ImpersonatedUserId { get; set; }

        internal string CurrentMailbox => ImpersonatedUserId?.Id ?? (Credentials as WebCredentials)?.UserName ?? Environment.UserName;

        /// <summary>The folder of the store.</summary>
        internal string Root
        {
            get
            {
                if (Url == null)
                {
                    throw new ServiceLocalException("The Url property on the ExchangeService object must be set.");
                }
                string root = Environment.GetEnvironmentVariable("EWS_STORE");
                if (string.IsNullOrEmpty(root))
                {
                    root = Url.IsFile ? Url.LocalPath : Path.Combine(Path.GetTempPath(), "ews-store", Safe(Url.Host + "_" + Url.Port));
                }
                Directory.CreateDirectory(root);
                return root;
            }
        }

        internal static string Safe(string name)
        {
            return string.Concat((name ?? string.Empty).ToLowerInvariant().Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c)).Replace("..", "_");
        }

        /// <summary>The full path of a store path; one that leads out of the store is refused.</summary>
        internal string Full(string path)
        {
            string root = Path.GetFullPath(Root), full = Path.GetFullPath(Path.Combine(root, path));
            if (!full.StartsWith(root, StringComparison.Ordinal))
            {
                throw new ServiceResponseException(ServiceError.ErrorInvalidOperation, "The id does not name a folder of this store.");
            }
            return full;
        }

        public FindFoldersResults FindFolders(FolderId parentFolderId, SearchFilter searchFilter, FolderView view)
        {
            string parent = Folder.Bind(this, parentFolderId).Id.UniqueId;
            string root = Path.GetFullPath(Root);
            List<Folder> matches = Directory.GetDirectories(Full(parent), "*", view.Traversal == FolderTraversal.Deep ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                .OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new Folder(Path.GetFullPath(d).Substring(root.Length).TrimStart(Path.DirectorySeparatorChar)))
                .Where(f => searchFilter == null || searchFilter.Matches(f)).ToList();
            return new FindFoldersResults(matches.Take(view.PageSize).ToList(), matches.Count);
        }

        /// <summary>The room lists of the organization: the folders of the store's RoomLists folder.</summary>
        public IList<EmailAddress> GetRoomLists()
        {
            string lists = Path.Combine(Root, "RoomLists");
            return Directory.Exists(lists) ? Directory.GetDirectories(lists).Select(d => new EmailAddress(Path.GetFileName(d))).ToList() : new List<EmailAddress>();
        }

        public OofSettings GetUserOofSettings(string smtpAddress)
        {
            string file = OofFile(smtpAddress);
            var settings = new OofSettings();
            if (!File.Exists(file)) return settings;
            XElement oof = XElement.Load(file);
            settings.State = (OofState)Enum.Parse(typeof(OofState), (string)oof.Attribute("State"));
            settings.ExternalAudience = (OofExternalAudience)Enum.Parse(typeof(OofExternalAudience), (string)oof.Attribute("ExternalAudience"));
            if (oof.Attribute("Start") != null)
            {
                settings.Duration = new TimeWindow((DateTime)oof.Attribute("Start"), (DateTime)oof.Attribute("End"));
            }
            settings.InternalReply = new OofReply((string)oof.Element("InternalReply"));
            settings.ExternalReply = new OofReply((string)oof.Element("ExternalReply"));
            return settings;
        }

        public void SetUserOofSettings(string smtpAddress, OofSettings oofSettings)
        {
            var oof = new XElement("Oof", new XAttribute("State", oofSettings.State), new XAttribute("ExternalAudience", oofSettings.ExternalAudience),
                new XElement("InternalReply", oofSettings.InternalReply?.Message ?? string.Empty), new XElement("ExternalReply", oofSettings.ExternalReply?.Message ?? string.Empty));
            if (oofSettings.Duration != null)
            {
                oof.Add(new XAttribute("Start", oofSettings.Duration.StartTime), new XAttribute("End", oofSettings.Duration.EndTime));
            }
            oof.Save(OofFile(smtpAddress));
        }

        private string OofFile(string smtpAddress)
        {
            string mailbox = Full(Safe(smtpAddress));
            Directory.CreateDirectory(mailbox);
            return Path.Combine(mailbox, "oof.xml");
        }
    }
}
