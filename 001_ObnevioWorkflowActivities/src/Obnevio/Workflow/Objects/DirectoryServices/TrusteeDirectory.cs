using System.Collections.Generic;
using System.Linq;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.ComponentModel.DirectoryServices;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Objects.DirectoryServices
{
    /// <summary>
    /// A trustee directory (user provider) of the workflow server as a client uses it: its name,
    /// its key properties and a search of its users and groups on the server.
    /// </summary>
    public class TrusteeDirectory
    {
        private readonly WorkflowConnection connection;

        public TrusteeDirectory(WorkflowConnection connection, TrusteeDirectoryData data)
        {
            this.connection = connection;
            this.Properties = new TrusteeDirectoryProperties(data);
        }

        public string DisplayName
        {
            get
            {
                TrusteeDirectoryData data = this.Properties.BackingObject;
                return data.Options != null && !string.IsNullOrEmpty(data.Options.Name) ? data.Options.Name : data.QualifiedName;
            }
        }

        public TrusteeDirectoryProperties Properties { get; private set; }

        /// <summary>The directory's settings (its kind); the same view of the server's data as <see cref="Properties"/>.</summary>
        public TrusteeDirectoryProperties Settings
        {
            get { return this.Properties; }
        }

        /// <summary>
        /// The users and groups whose property (the display name when none is given) matches the
        /// value, "*" standing for any text, each with the values of the required properties.
        /// </summary>
        public IEnumerable<TrusteeSearchResult> Search(TrusteeProperty property, string value, TrusteeProperty[] requiredProperties)
        {
            WorkflowUserDomainQuery query = new WorkflowUserDomainQuery
            {
                ProviderName = this.Properties.BackingObject.QualifiedName,
                ReturnProxiesOnly = true,
                Property = (property ?? this.Properties.DisplayNameProperty).CreateProxy(),
                QueryValue = value,
                AdditionalProxyProperties = requiredProperties == null ? null : requiredProperties.Select(p => p.CreateProxy()).ToArray(),
            };
            OperationCommand command = new OperationCommand(KnownOperation.SearchForWorkflowUsers);
            command.SetParameter("Value", query);
            OperationResult result = this.connection.ExecuteCommand(command);
            if (result == null || !result.PendingDownload.HasValue)
            {
                return new TrusteeSearchResult[0];
            }
            return this.connection.TransferItems<TrusteeSearchResultData>(new ItemData { TransferId = result.PendingDownload.Value })
                .Select(found => new TrusteeSearchResult(found, this.Properties)).ToList();
        }

        /// <summary>The user or group of the qualified name, with its id, account, e-mail and folder; null (or, asked, an error) when the directory has none.</summary>
        public Trustee GetTrusteeByQualifiedName(string qualifiedName, bool throwIfNotFound = false)
        {
            TrusteeProperty[] required = new[] { this.Properties.IdProperty, this.Properties.AccountNameProperty, this.Properties.EmailProperty, this.Properties.FolderProperty }.Where(p => p != null).ToArray();
            Trustee found = this.Search(null, "*", required).Where(t => string.Equals(t.QualifiedName, qualifiedName, System.StringComparison.OrdinalIgnoreCase)).Select(t => t.GetTrustee()).FirstOrDefault();
            if (found == null && throwIfNotFound)
                throw WER.NewInvalidOperationException(WFErr.Migration_CouldNotFindTrustee, qualifiedName);
            return found;
        }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }

    /// <summary>The key properties of a trustee directory and the server's data they come from.</summary>
    public class TrusteeDirectoryProperties
    {
        public TrusteeDirectoryProperties(TrusteeDirectoryData data)
        {
            this.BackingObject = data;
            this.DisplayNameProperty = TrusteeProperty.From(data.DisplayNameProperty);
            this.AccountNameProperty = TrusteeProperty.From(data.AccountNameProperty);
            this.EmailProperty = TrusteeProperty.From(data.EmailProperty);
            this.IdProperty = TrusteeProperty.From(data.IdProperty);
            this.FolderProperty = TrusteeProperty.From(data.FolderProperty);
        }

        /// <summary>The kind of directory, from the server's provider type.</summary>
        public TrusteeDirectoryType DirectoryType
        {
            get
            {
                switch (this.BackingObject.Options == null ? UserProviderType.Unknown : this.BackingObject.Options.Type)
                {
                    case UserProviderType.ActiveDirectory: return TrusteeDirectoryType.ActiveDirectory;
                    case UserProviderType.EDirectory: return TrusteeDirectoryType.EDirectory;
                    case UserProviderType.ObnevioUsers: return TrusteeDirectoryType.Repository;
                    case UserProviderType.Custom: return TrusteeDirectoryType.Custom;
                    default: return TrusteeDirectoryType.Unknown;
                }
            }
        }

        /// <summary>The repository the directory's settings name, or null.</summary>
        public string Repository
        {
            get { return this.BackingObject.Options == null ? null : this.BackingObject.Options.Repository; }
        }

        public TrusteeProperty IdProperty { get; private set; }

        /// <summary>The property that holds a trustee's working folder.</summary>
        public TrusteeProperty FolderProperty { get; private set; }

        public TrusteeDirectoryData BackingObject { get; private set; }

        public TrusteeProperty DisplayNameProperty { get; private set; }

        public TrusteeProperty AccountNameProperty { get; private set; }

        public TrusteeProperty EmailProperty { get; private set; }
    }

    /// <summary>A property of the trustees of a directory.</summary>
    public class TrusteeProperty
    {
        public string Name { get; set; }

        public string Display { get; set; }

        internal static TrusteeProperty From(TrusteePropertyData data)
        {
            return data == null ? null : new TrusteeProperty { Name = data.Name, Display = data.Display };
        }

        internal WorkflowUserPropertyProxy CreateProxy()
        {
            return new WorkflowUserPropertyProxy(this.Name, this.Display);
        }
    }

    /// <summary>A user or group a directory search found.</summary>
    public class TrusteeSearchResult
    {
        private readonly TrusteeSearchResultData data;
        private readonly TrusteeDirectoryProperties properties;

        public TrusteeSearchResult(TrusteeSearchResultData data, TrusteeDirectoryProperties properties)
        {
            this.data = data;
            this.properties = properties;
        }

        public string QualifiedName
        {
            get { return this.data.QualifiedName; }
        }

        public string AccountName
        {
            get { return this.properties.AccountNameProperty == null ? null : this.GetProperty(this.properties.AccountNameProperty.Name); }
        }

        public string DisplayName
        {
            get { return this.data.DisplayName; }
        }

        /// <summary>The user or group found, with the values the search brought.</summary>
        public Trustee GetTrustee()
        {
            return new Trustee
            {
                Id = this.properties.IdProperty == null ? null : this.GetProperty(this.properties.IdProperty.Name),
                AccountName = this.AccountName,
                DisplayName = this.DisplayName,
                QualifiedName = this.QualifiedName,
                Email = this.properties.EmailProperty == null ? null : this.GetProperty(this.properties.EmailProperty.Name),
                IsGroup = this.data.IsGroup,
                WorkingFolder = this.properties.FolderProperty == null ? null : this.GetProperty(this.properties.FolderProperty.Name),
            };
        }

        /// <summary>The value of the property, or null when the search did not bring it.</summary>
        public string GetProperty(string name)
        {
            string value;
            return name != null && this.data.Properties != null && this.data.Properties.TryGetValue(name, out value) ? value : null;
        }

        public override string ToString()
        {
            return this.data.DisplayName;
        }
    }

    /// <summary>The kinds of trustee directories as clients tell them apart.</summary>
    public enum TrusteeDirectoryType
    {
        Unknown,
        ActiveDirectory,
        EDirectory,
        Repository,
        Custom,
        ImpersonatedUserInfo,
    }

    /// <summary>A user or group of a trustee directory.</summary>
    public class Trustee
    {
        public string Id { get; set; }

        public string AccountName { get; set; }

        public string DisplayName { get; set; }

        public string QualifiedName { get; set; }

        public string Email { get; set; }

        public bool IsGroup { get; set; }

        public string WorkingFolder { get; set; }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
