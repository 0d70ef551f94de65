using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    public partial class WorkflowConnectionProfile
    {
        /// <summary>The profile's internal id as the activities keep it.</summary>
        public Guid ProfileId
        {
            get
            {
                Guid id;
                return Guid.TryParse(this.InternalId, out id) ? id : Guid.Empty;
            }
            set { this.InternalId = value.ToString(); }
        }
    }

    public partial class WorkflowConnectionProfileCollection
    {
        /// <summary>The profile that activities naming none use: the first one.</summary>
        public WorkflowConnectionProfile DefaultProfile
        {
            get { return this.FirstOrDefault(); }
        }

        public WorkflowConnectionProfile GetProfile(Guid profileId)
        {
            return this.FirstOrDefault(profile => profile.ProfileId == profileId);
        }
    }

    public partial class WorkflowFolderMapCollection
    {
        public WorkflowFolderMap GetFolderMap(string internalId)
        {
            return this.GetProperty(internalId);
        }
    }

    public partial class EmailServerReferenceCollection
    {
        /// <summary>The references in a list of their own.</summary>
        public static explicit operator List<EmailServerReference>(EmailServerReferenceCollection collection)
        {
            return collection.ToList();
        }
    }

    public partial class EmailServerReference
    {
        /// <summary>Whether email activities that name no server use this one.</summary>
        public bool IsDefault { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("IsDefault", XmlConvert.ToString(this.IsDefault));
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            this.IsDefault = reader.GetAttributeAsBoolean("IsDefault", false);
        }
    }

    public partial class DistributedProcessingServerReference
    {
        /// <summary>Whether the server's options name this server as the default (as the last synchronization found).</summary>
        public bool IsDefault { get; set; }
    }

    public partial class DistributedProcessingServerReferenceCollection
    {
        /// <summary>The server that steps using the default run on; null when none is known.</summary>
        public DistributedProcessingServerReference DefaultItem
        {
            get { return this.FirstOrDefault(server => server.IsDefault); }
        }
    }

    public partial class WorkflowTrusteeReference
    {
        public WorkflowTrusteeReference()
        {
        }

        /// <summary>A trustee the user picked in a directory: named by its display name.</summary>
        public WorkflowTrusteeReference(WorkflowTrusteeDirectory directory, string accountName, string providerId, string displayName, string qualifiedName)
        {
            this.InternalDirectoryId = directory.InternalId;
            this.AccountName = accountName;
            this.ProviderId = providerId;
            this.Name = displayName;
            this.QualifiedName = qualifiedName;
        }

        /// <summary>The internal id of the trustee directory the trustee is in.</summary>
        public string InternalDirectoryId { get; set; }

        /// <summary>The trustee's qualified name in its directory.</summary>
        public string QualifiedName { get; set; }

        /// <summary>The trustee's id in its directory.</summary>
        public string ProviderId { get; set; }

        public string AccountName { get; set; }

        /// <summary>The trustee's display name: the property's name.</summary>
        public string DisplayName
        {
            get { return this.Name; }
            set { this.Name = value; }
        }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("InternalDirectoryId", this.InternalDirectoryId ?? string.Empty);
            writer.WriteAttributeString("QualifiedName", this.QualifiedName ?? string.Empty);
            writer.WriteAttributeString("ProviderId", this.ProviderId ?? string.Empty);
            writer.WriteAttributeString("AccountName", this.AccountName ?? string.Empty);
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            this.InternalDirectoryId = reader.GetAttribute("InternalDirectoryId");
            this.QualifiedName = reader.GetAttribute("QualifiedName");
            this.ProviderId = reader.GetAttribute("ProviderId");
            this.AccountName = reader.GetAttribute("AccountName");
        }
    }

    public partial class WorkflowTrusteeReferenceCollection
    {
        /// <summary>The trustee of the given id in the directory of the given internal id; null when there is none.</summary>
        public WorkflowTrusteeReference FindByProviderId(string providerId, string internalDirectoryId)
        {
            return this.FirstOrDefault(t => t.ProviderId == providerId && t.InternalDirectoryId == internalDirectoryId);
        }

        /// <summary>The trustee of the given internal id in the directory of the given internal id; null when there is none.</summary>
        public WorkflowTrusteeReference Find(string internalId, string internalDirectoryId)
        {
            return this.FirstOrDefault(t => t.InternalId == internalId && t.InternalDirectoryId == internalDirectoryId);
        }
    }

    public partial class WorkflowTrusteeDirectory
    {
        public WorkflowTrusteeDirectory()
        {
            this.Properties = new WorkflowTrusteePropertyReferenceCollection();
        }

        /// <summary>The directory's qualified name on the server (what its users' qualified names start with).</summary>
        public string QualifiedName { get; set; }

        /// <summary>The kind of directory, as the name of its type.</summary>
        public string DirectoryType { get; set; }

        /// <summary>Where the directory's trustees are: for a repository's directory, the repository's name.</summary>
        public string Domain { get; set; }

        /// <summary>The user properties of the directory that the workflow can look users up by.</summary>
        public WorkflowTrusteePropertyReferenceCollection Properties { get; private set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("QualifiedName", this.QualifiedName ?? string.Empty);
            writer.WriteAttributeString("DirectoryType", this.DirectoryType ?? string.Empty);
            writer.WriteAttributeString("Domain", this.Domain ?? string.Empty);
            foreach (WorkflowTrusteePropertyReference property in this.Properties)
            {
                writer.WriteStartElement("Property");
                writer.WriteAttributeString("Name", property.PropertyName);
                writer.WriteAttributeString("Display", property.PropertyDisplayName);
                writer.WriteAttributeString("Additional", XmlConvert.ToString(property.IsAdditionalProperty));
                writer.WriteEndElement();
            }
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            this.QualifiedName = reader.GetAttribute("QualifiedName");
            this.DirectoryType = reader.GetAttribute("DirectoryType");
            this.Domain = reader.GetAttribute("Domain");
            this.Properties.Clear();
            using (XmlReader properties = reader.ReadSubtree())
            {
                properties.Read();
                while (properties.ReadToFollowing("Property"))
                    this.Properties.Add(new WorkflowTrusteePropertyReference { PropertyName = properties.GetAttribute("Name"), PropertyDisplayName = properties.GetAttribute("Display"), IsAdditionalProperty = properties.GetAttributeAsBoolean("Additional", false) });
            }
        }
    }

    /// <summary>A user property of a trustee directory, as the workflow names it.</summary>
    [Serializable]
    public class WorkflowTrusteePropertyReference
    {
        public string PropertyName { get; set; }

        public string PropertyDisplayName { get; set; }

        /// <summary>Whether the directory adds the property beside its standard ones (name, account, email...).</summary>
        public bool IsAdditionalProperty { get; set; }
    }

    [Serializable]
    public class WorkflowTrusteePropertyReferenceCollection : List<WorkflowTrusteePropertyReference>
    {
        /// <summary>The property of that name, or null.</summary>
        public WorkflowTrusteePropertyReference Find(string propertyName)
        {
            return this.Find(property => string.Equals(property.PropertyName, propertyName, StringComparison.OrdinalIgnoreCase));
        }
    }

    public partial class WorkflowWebService
    {
        /// <summary>The base URL of the web service the reference names, as the server keeps it.</summary>
        public string ServiceURL { get; set; }

        /// <summary>The user the service is signed in as; empty for the default sign-in.</summary>
        public string User { get; set; }

        /// <summary>The kind of service the reference was chosen for (WorkflowWebServiceOptions: Forms, SharePoint, Exchange); empty before.</summary>
        public string Type { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("ServiceURL", this.ServiceURL ?? string.Empty);
            writer.WriteAttributeString("User", this.User ?? string.Empty);
            writer.WriteAttributeString("Type", this.Type ?? string.Empty);
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            this.ServiceURL = reader.GetAttribute("ServiceURL");
            this.User = reader.GetAttribute("User");
            this.Type = reader.GetAttribute("Type");
        }
    }

    public partial class X509CertificateReference
    {
        /// <summary>The thumbprint of the certificate the reference names, where known.</summary>
        public string Thumbprint { get; set; }
    }
}
