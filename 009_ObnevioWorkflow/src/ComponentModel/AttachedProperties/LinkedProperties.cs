/*
 * Describes the server objects a workflow links to, such as profiles, services, attachments,
 * certificates and servers. Each item type reports only its WorkflowExternalObjectType. Each
 * collection type reports a Name and, where one is registered, an attached DependencyProperty. The
 * workflow's root activity holds the collection under that property, and
 * ActivityUtils.GetAttachedPropertyContainer reads it back. The code keeps each collection's Name
 * equal to the name its property is registered with. Attachment files alone carry extra state, a
 * Version, written as an XML attribute.
 */
using System;
using System.Workflow.ComponentModel;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>A repository connection profile of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowConnectionProfile : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.ConnectionProfile; }
        }
    }

    [Serializable]
    public partial class WorkflowConnectionProfileCollection : AttachedPropertyCollection<WorkflowConnectionProfile>
    {
        /// <summary>
        /// Registered as attached, with the collection type itself as owner.
        /// GetAttachedPropertyContainer reads the root activity's value under this key and casts it
        /// to the collection interface.
        /// </summary>
        public static readonly DependencyProperty ProfileCollectionProperty = DependencyProperty.RegisterAttached("ProfileCollection", typeof(WorkflowConnectionProfileCollection), typeof(WorkflowConnectionProfileCollection));

        public override string Name
        {
            // Matches the name the property above is registered with.
            get { return "ProfileCollection"; }
        }
    }

    /// <summary>A web service of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowWebService : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.ServiceReference; }
        }
    }

    [Serializable]
    public partial class WorkflowWebServiceCollection : AttachedPropertyCollection<WorkflowWebService>
    {
        /// <summary>
        /// Key for the web-service collection on the root activity. A value under it that is not an
        /// IAttachedPropertyCollection reads back as null through the as-cast in
        /// GetAttachedPropertyContainer.
        /// </summary>
        public static readonly DependencyProperty WorkflowWebServiceCollectionProperty = DependencyProperty.RegisterAttached("WorkflowWebServiceCollection", typeof(WorkflowWebServiceCollection), typeof(WorkflowWebServiceCollection));

        public override string Name
        {
            // Same string as the registration of WorkflowWebServiceCollectionProperty.
            get { return "WorkflowWebServiceCollection"; }
        }
    }

    /// <summary>A file attached to the workflow on the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowAttachmentFile : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.Attachment; }
        }

        /// <summary>The extension of the file's name, with its dot.</summary>
        public string Extension
        {
            // Path.GetExtension of the linked name: "Invoice.docx" gives ".docx", "a.tar.gz" gives
            // ".gz", a name without a dot gives an empty string, and a null name gives null.
            get { return System.IO.Path.GetExtension(this.Name); }
        }

        /// <summary>The version of the file on the server that the workflow was made with.</summary>
        public int Version { get; set; }

        /// <summary>Whether the other names the same file of the server, in the same version.</summary>
        public bool IsEquivlantTo(WorkflowAttachmentFile other)
        {
            // Name is not compared. Two links with the same Id and InternalId are equivalent only
            // at the same Version, so versions 3 and 4 of one file are not. A null other gives
            // false.
            return other != null && other.Id == this.Id && other.InternalId == this.InternalId && other.Version == this.Version;
        }

        protected override void WriteAttributes(System.Xml.XmlWriter writer)
        {
            // XmlConvert writes the number culture-invariantly, so 12 is written as "12", which
            // ReadAttributes parses back.
            writer.WriteAttributeString("Version", System.Xml.XmlConvert.ToString(this.Version));
        }

        protected override void ReadAttributes(System.Xml.XmlReader reader)
        {
            // 0 is the fallback passed for the Version attribute, so markup written without it
            // reads as version 0.
            this.Version = Obnevio.Serialization.XmlUtility.GetAttributeAsInt32(reader, "Version", 0);
        }
    }

    [Serializable]
    public partial class WorkflowAttachmentFileCollection : AttachedPropertyCollection<WorkflowAttachmentFile>
    {
        /// <summary>
        /// Key for the attachment files of a workflow; each file in the collection carries its own
        /// Version.
        /// </summary>
        public static readonly DependencyProperty AttachmentCollectionProperty = DependencyProperty.RegisterAttached("AttachmentCollection", typeof(WorkflowAttachmentFileCollection), typeof(WorkflowAttachmentFileCollection));

        public override string Name
        {
            // Equal to the registered name "AttachmentCollection".
            get { return "AttachmentCollection"; }
        }
    }

    /// <summary>A certificate of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class X509CertificateReference : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.X509Certificate; }
        }
    }

    [Serializable]
    public partial class X509CertificateReferenceCollection : AttachedPropertyCollection<X509CertificateReference>
    {
        /// <summary>
        /// A static readonly field, so the registration happens once, when the type is first
        /// initialized.
        /// </summary>
        public static readonly DependencyProperty X509CertificateReferenceCollectionProperty = DependencyProperty.RegisterAttached("X509CertificateReferenceCollection", typeof(X509CertificateReferenceCollection), typeof(X509CertificateReferenceCollection));

        public override string Name
        {
            // Same string as the registration name above.
            get { return "X509CertificateReferenceCollection"; }
        }
    }

    /// <summary>A trustee directory (user provider) of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowTrusteeDirectory : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.TrusteeDirectory; }
        }
    }

    [Serializable]
    public partial class WorkflowTrusteeDirectoryCollection : AttachedPropertyCollection<WorkflowTrusteeDirectory>
    {
        public override string Name
        {
            // A fixed string, the same for every instance and independent of the trustee
            // directories held.
            get { return "TrusteeDirectoryCollection"; }
        }
    }

    /// <summary>A trustee of a trustee directory, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowTrusteeReference : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            // Reports the same object type as WorkflowTrusteeDirectory, so ObjectType alone does
            // not tell a trustee link from a directory link.
            get { return WorkflowExternalObjectType.TrusteeDirectory; }
        }
    }

    [Serializable]
    public partial class WorkflowTrusteeReferenceCollection : AttachedPropertyCollection<WorkflowTrusteeReference>
    {
        public override string Name
        {
            // The collection of trustee references is named "TrusteeCollection", not after its
            // class.
            get { return "TrusteeCollection"; }
        }
    }

    /// <summary>A trustee folder map of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowFolderMap : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.FolderMap; }
        }
    }

    [Serializable]
    public partial class WorkflowFolderMapCollection : AttachedPropertyCollection<WorkflowFolderMap>
    {
        /// <summary>
        /// Key for the folder-map collection. Like the other collection properties, it is
        /// registered with the collection type as both value type and owner.
        /// </summary>
        public static readonly DependencyProperty FolderMapCollectionProperty = DependencyProperty.RegisterAttached("FolderMapCollection", typeof(WorkflowFolderMapCollection), typeof(WorkflowFolderMapCollection));

        public override string Name
        {
            // Kept equal to the registered "FolderMapCollection".
            get { return "FolderMapCollection"; }
        }
    }

    /// <summary>A business-process role of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowProcessRole : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.WorkflowRoles; }
        }
    }

    [Serializable]
    public partial class WorkflowProcessRoleCollection : AttachedPropertyCollection<WorkflowProcessRole>
    {
        /// <summary>
        /// Key for the process roles. The registered name is "RolesCollection", not the class name.
        /// </summary>
        public static readonly DependencyProperty RolesCollectionProperty = DependencyProperty.RegisterAttached("RolesCollection", typeof(WorkflowProcessRoleCollection), typeof(WorkflowProcessRoleCollection));

        public override string Name
        {
            // Kept equal to the registration above, "RolesCollection".
            get { return "RolesCollection"; }
        }
    }

    /// <summary>A data source of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class WorkflowDataSource : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.DataSource; }
        }
    }

    [Serializable]
    public partial class WorkflowDataSourceCollection : AttachedPropertyCollection<WorkflowDataSource>
    {
        /// <summary>
        /// Key for the data-source collection on the workflow's root activity.
        /// </summary>
        public static readonly DependencyProperty WorkflowDataSourceCollectionProperty = DependencyProperty.RegisterAttached("WorkflowDataSourceCollection", typeof(WorkflowDataSourceCollection), typeof(WorkflowDataSourceCollection));

        public override string Name
        {
            // Same string as the registration of WorkflowDataSourceCollectionProperty.
            get { return "WorkflowDataSourceCollection"; }
        }
    }

    /// <summary>An email server of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class EmailServerReference : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.EmailServer; }
        }
    }

    [Serializable]
    public partial class EmailServerReferenceCollection : AttachedPropertyCollection<EmailServerReference>
    {
        /// <summary>
        /// This is the key that GetEmailServers in ActivityUtils passes. Renaming or re-registering
        /// it changes where email servers are looked up.
        /// </summary>
        public static readonly DependencyProperty EmailServerCollectionProperty = DependencyProperty.RegisterAttached("EmailServerCollection", typeof(EmailServerReferenceCollection), typeof(EmailServerReferenceCollection));

        public override string Name
        {
            // Equal to the registered "EmailServerCollection".
            get { return "EmailServerCollection"; }
        }
    }

    /// <summary>A distributed-processing server of the workflow server, as the workflow names it.</summary>
    [Serializable]
    public partial class DistributedProcessingServerReference : LinkedPropertyBase
    {
        public override WorkflowExternalObjectType ObjectType
        {
            get { return WorkflowExternalObjectType.DistributedProcessingServer; }
        }
    }

    [Serializable]
    public partial class DistributedProcessingServerReferenceCollection : AttachedPropertyCollection<DistributedProcessingServerReference>
    {
        /// <summary>
        /// Key for the distributed-processing servers; its registered name is the full collection
        /// class name.
        /// </summary>
        public static readonly DependencyProperty DistributedProcessingServerReferenceCollectionProperty = DependencyProperty.RegisterAttached("DistributedProcessingServerReferenceCollection", typeof(DistributedProcessingServerReferenceCollection), typeof(DistributedProcessingServerReferenceCollection));

        public override string Name
        {
            // Same string as the registration name above.
            get { return "DistributedProcessingServerReferenceCollection"; }
        }
    }
}
