using System;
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

    public partial class WorkflowTrusteeReference
    {
        /// <summary>The internal id of the trustee directory the trustee is in.</summary>
        public string InternalDirectoryId { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("InternalDirectoryId", this.InternalDirectoryId ?? string.Empty);
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            this.InternalDirectoryId = reader.GetAttribute("InternalDirectoryId");
        }
    }

    public partial class WorkflowWebService
    {
        /// <summary>The base URL of the web service the reference names, as the server keeps it.</summary>
        public string ServiceURL { get; set; }

        /// <summary>The user the service is signed in as; empty for the default sign-in.</summary>
        public string User { get; set; }

        protected override void WriteAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("ServiceURL", this.ServiceURL ?? string.Empty);
            writer.WriteAttributeString("User", this.User ?? string.Empty);
        }

        protected override void ReadAttributes(XmlReader reader)
        {
            this.ServiceURL = reader.GetAttribute("ServiceURL");
            this.User = reader.GetAttribute("User");
        }
    }

    public partial class X509CertificateReference
    {
        /// <summary>The thumbprint of the certificate the reference names, where known.</summary>
        public string Thumbprint { get; set; }
    }
}
