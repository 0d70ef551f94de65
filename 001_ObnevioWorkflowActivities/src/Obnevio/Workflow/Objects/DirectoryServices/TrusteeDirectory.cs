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
        }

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
}
