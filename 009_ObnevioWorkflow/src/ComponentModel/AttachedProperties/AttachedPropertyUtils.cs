using System.Collections.Generic;
using System.Linq;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>
    /// The attached property collections of a workflow's root: each one read by its name, or made
    /// and put on the root when asked to create it.
    /// </summary>
    public static class AttachedPropertyUtils
    {
        /// <summary>A designer over one of the root's collections.</summary>
        public static AttachedPropertyCollectionDesigner CreateDesigner(this IAttachedPropertyContainer container, IAttachedPropertyCollection collection)
        {
            return new AttachedPropertyCollectionDesigner(collection);
        }

        public static WorkflowConnectionProfileCollection GetProfiles(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowConnectionProfileCollection>(container, create);
        }

        public static WorkflowAttachmentFileCollection GetAttachments(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowAttachmentFileCollection>(container, create);
        }

        public static WorkflowWebServiceCollection GetWebServices(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowWebServiceCollection>(container, create);
        }

        public static WorkflowTrusteeDirectoryCollection GetTrusteeDirectories(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowTrusteeDirectoryCollection>(container, create);
        }

        public static WorkflowTrusteeReferenceCollection GetTrustees(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowTrusteeReferenceCollection>(container, create);
        }

        public static WorkflowFolderMapCollection GetFolderMaps(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowFolderMapCollection>(container, create);
        }

        public static WorkflowProcessRoleCollection GetProcessRoles(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowProcessRoleCollection>(container, create);
        }

        public static WorkflowDataSourceCollection GetDataSources(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<WorkflowDataSourceCollection>(container, create);
        }

        public static X509CertificateReferenceCollection GetCertificates(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<X509CertificateReferenceCollection>(container, create);
        }

        public static EmailServerReferenceCollection GetEmailServers(this IAttachedPropertyContainer container, bool create = false)
        {
            return Get<EmailServerReferenceCollection>(container, create);
        }

        public static void SetEmailServers(this IAttachedPropertyContainer container, EmailServerReferenceCollection emailServers)
        {
            container.SetAttachedPropertyContainer(emailServers.Name, emailServers);
        }

        /// <summary>
        /// The root's email server references, with one added for each email server of the workflow server (when
        /// the designer is connected to one) that none names yet; the root keeps the result only when
        /// addReferenceIfObtained. Null without a root.
        /// </summary>
        public static EmailServerReferenceCollection SynchronizeEmailServers(IAttachedPropertyContainer container, PropertyDesignerOptions options, bool addReferenceIfObtained)
        {
            if (container == null)
                return null;
            EmailServerReferenceCollection servers = new EmailServerReferenceCollection();
            foreach (EmailServerReference server in container.GetEmailServers() ?? servers)
                servers.Add(server);
            if (WorkflowApplication.Default.IsConnected)
            {
                foreach (Obnevio.Workflow.Objects.EmailServer server in Obnevio.Workflow.Actions.ActivityActions.GetEmailServers())
                {
                    if (servers.GetPropertyByName(server.Name) == null)
                        servers.Add(new EmailServerReference { Name = server.Name });
                }
            }
            if (addReferenceIfObtained)
                container.SetEmailServers(servers);
            return servers;
        }

        /// <summary>
        /// The root's data sources, with one added for each data source of the workflow server (when the designer is
        /// connected to one) that none names yet; the root keeps the result only when addReferenceIfObtained. Null without a root.
        /// </summary>
        public static WorkflowDataSourceCollection SynchronizeDataSources(this IAttachedPropertyContainer container, PropertyDesignerOptions options = null, bool addReferenceIfObtained = true)
        {
            if (container == null)
                return null;
            WorkflowDataSourceCollection sources = new WorkflowDataSourceCollection();
            foreach (WorkflowDataSource source in container.GetDataSources() ?? sources)
                sources.Add(source);
            if (WorkflowApplication.Default.IsConnected)
            {
                foreach (Obnevio.Workflow.ComponentModel.DataContracts.ExternalObjectData source in Obnevio.Workflow.Actions.ActivityActions.GetDataSources())
                {
                    if (sources.GetPropertyByName(source.Name) == null)
                        sources.Add(new WorkflowDataSource { Id = source.Id, Name = source.Name });
                }
            }
            if (addReferenceIfObtained)
                container.SetAttachedPropertyContainer(sources.Name, sources);
            return sources;
        }

        /// <summary>
        /// The root's trustee directories, with one added for each trustee directory of the workflow server (when the
        /// designer is connected to one) that none names yet (by qualified name); the root keeps the result only when
        /// addReferenceIfObtained. Null without a root.
        /// </summary>
        public static WorkflowTrusteeDirectoryCollection SynchronizeTrusteeDirectories(this IAttachedPropertyContainer container, PropertyDesignerOptions options, bool addReferenceIfObtained)
        {
            if (container == null)
                return null;
            WorkflowTrusteeDirectoryCollection directories = new WorkflowTrusteeDirectoryCollection();
            foreach (WorkflowTrusteeDirectory directory in container.GetTrusteeDirectories() ?? directories)
                directories.Add(directory);
            if (WorkflowApplication.Default.IsConnected)
            {
                foreach (Obnevio.Workflow.Objects.DirectoryServices.TrusteeDirectory server in Obnevio.Workflow.Actions.ActivityActions.GetTrusteeDirectories())
                {
                    DataContracts.TrusteeDirectoryData data = server.Properties.BackingObject;
                    if (directories.Any(d => string.Equals(d.QualifiedName, data.QualifiedName, System.StringComparison.OrdinalIgnoreCase)))
                        continue;
                    WorkflowTrusteeDirectory directory = new WorkflowTrusteeDirectory { Id = data.DirectoryId, Name = server.DisplayName, QualifiedName = data.QualifiedName, DirectoryType = server.Settings.DirectoryType.ToString(), Domain = data.Options == null ? null : data.Options.Repository };
                    foreach (DataContracts.TrusteePropertyData property in new[] { data.DisplayNameProperty, data.AccountNameProperty, data.EmailProperty, data.IdProperty })
                    {
                        if (property != null)
                            directory.Properties.Add(new WorkflowTrusteePropertyReference { PropertyName = property.Name, PropertyDisplayName = property.Display });
                    }
                    foreach (DataContracts.TrusteePropertyData property in data.AdditionalProperties ?? new List<DataContracts.TrusteePropertyData>())
                        directory.Properties.Add(new WorkflowTrusteePropertyReference { PropertyName = property.Name, PropertyDisplayName = property.Display, IsAdditionalProperty = true });
                    directories.Add(directory);
                }
            }
            if (addReferenceIfObtained)
                container.SetAttachedPropertyContainer(directories.Name, directories);
            return directories;
        }

        /// <summary>Null without a container; without the collection, null or (create) a new empty one put on the container.</summary>
        private static T Get<T>(IAttachedPropertyContainer container, bool create)
            where T : class, IAttachedPropertyCollection, new()
        {
            if (container == null)
                return null;
            T empty = new T();
            T collection = container.GetAttachedPropertyContainer(empty.Name) as T;
            if (collection == null && create)
            {
                collection = empty;
                container.SetAttachedPropertyContainer(collection.Name, collection);
            }
            return collection;
        }
    }
}
