using System.Collections;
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
        /// Brings the root's collection of the collection's kind up to date with the workflow server (the root keeps the
        /// result), through the Synchronize* method of that kind; a failure is returned, not thrown (null when none).
        /// A kind the server holds nothing for is left as it is.
        /// </summary>
        public static System.Exception Synchronize(IAttachedPropertyCollection collection, IAttachedPropertyContainer container, PropertyDesignerOptions options)
        {
            try
            {
                if (collection is EmailServerReferenceCollection)
                    SynchronizeEmailServers(container, options, true);
                else if (collection is WorkflowDataSourceCollection)
                    SynchronizeDataSources(container, options, true);
                else if (collection is WorkflowWebServiceCollection)
                    SynchronizeWebServices(container, options, true);
                else if (collection is DistributedProcessingServerReferenceCollection)
                    SynchronizeDpsServers(container, options, true);
                else if (collection is WorkflowAttachmentFileCollection)
                    SynchronizeAttachments(container, options, true);
                else if (collection is WorkflowTrusteeDirectoryCollection)
                    SynchronizeTrusteeDirectories(container, options, true);
                else if (collection is X509CertificateReferenceCollection)
                    SynchronizeCertificates(container, options, true);
                return null;
            }
            catch (System.Exception error)
            {
                return error;
            }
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
        /// The root's web services, with one added for each web service of the workflow server (when the designer is
        /// connected to one) that none names yet; the root keeps the result only when addReferenceIfObtained. Null without a root.
        /// </summary>
        public static WorkflowWebServiceCollection SynchronizeWebServices(IAttachedPropertyContainer container, PropertyDesignerOptions options, bool addReferenceIfObtained)
        {
            if (container == null)
                return null;
            WorkflowWebServiceCollection services = new WorkflowWebServiceCollection();
            foreach (WorkflowWebService service in container.GetWebServices() ?? services)
                services.Add(service);
            if (WorkflowApplication.Default.IsConnected)
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    foreach (Obnevio.Workflow.ComponentModel.DataContracts.ExternalObjectData service in connection.TransferItems<Obnevio.Workflow.ComponentModel.DataContracts.ExternalObjectData>(new Obnevio.Workflow.Connection.ItemData(Obnevio.Workflow.Connection.KnownTransfer.WebService)))
                    {
                        if (services.GetPropertyByName(service.Name) == null)
                            services.Add(new WorkflowWebService { Id = service.Id, Name = service.Name });
                    }
            }
            if (addReferenceIfObtained)
                container.SetAttachedPropertyContainer(services.Name, services);
            return services;
        }

        /// <summary>
        /// The root's distributed-processing servers, with one added for each of the workflow server's (when the designer is
        /// connected to one) that none names yet, and the server's default marked; the root keeps the result only when
        /// addReferenceIfObtained. Null without a root.
        /// </summary>
        public static DistributedProcessingServerReferenceCollection SynchronizeDpsServers(IAttachedPropertyContainer container, PropertyDesignerOptions options, bool addReferenceIfObtained)
        {
            if (container == null)
                return null;
            DistributedProcessingServerReferenceCollection servers = new DistributedProcessingServerReferenceCollection();
            foreach (DistributedProcessingServerReference server in container.GetAttachedPropertyContainer(servers.Name) as DistributedProcessingServerReferenceCollection ?? servers)
                servers.Add(server);
            if (WorkflowApplication.Default.IsConnected)
            {
                foreach (Obnevio.Workflow.ComponentModel.DataContracts.ExternalObjectData server in Obnevio.Workflow.Actions.ActivityActions.GetDistributedProcessingServers(false))
                {
                    if (servers.GetPropertyByName(server.Name) == null)
                        servers.Add(new DistributedProcessingServerReference { Id = server.Id, Name = server.Name });
                }
                Obnevio.Workflow.ComponentModel.DataContracts.ExternalObjectData defaultServer = Obnevio.Workflow.Actions.ActivityActions.GetDistributedProcessingServers(true).FirstOrDefault();
                foreach (DistributedProcessingServerReference server in servers)
                    server.IsDefault = defaultServer != null && string.Equals(server.Name, defaultServer.Name, System.StringComparison.OrdinalIgnoreCase);
            }
            if (addReferenceIfObtained)
                container.SetAttachedPropertyContainer(servers.Name, servers);
            return servers;
        }

        /// <summary>
        /// The root's attachments (made when it has none and addReferenceIfObtained); the server gives the designer no
        /// listing of its attachments, so there is nothing to add from it. Null without a root.
        /// </summary>
        public static WorkflowAttachmentFileCollection SynchronizeAttachments(IAttachedPropertyContainer container, PropertyDesignerOptions options, bool addReferenceIfObtained)
        {
            return container == null ? null : container.GetAttachments(addReferenceIfObtained) ?? new WorkflowAttachmentFileCollection();
        }

        /// <summary>
        /// The manager of the collection's properties (those the designer options accept) over the options' owner: the one
        /// chosen (also put in options.SelectedProperty), or null when none is.
        /// </summary>
        public static IAttachedProperty ShowManager(IAttachedPropertyContainer container, IActivityProxyEx contextActivity, PropertyDesignerOptions options, GenericManagerOptions managerOptions, IAttachedPropertyCollection collection)
        {
            List<IAttachedProperty> shown = new List<IAttachedProperty>();
            foreach (IAttachedProperty property in (IEnumerable)collection ?? shown)
            {
                if (options.DesignerOptions == null || options.DesignerOptions.Accepts(property))
                    shown.Add(property);
            }
            using (PropertyManagerDialog dialog = new PropertyManagerDialog(shown) { Message = managerOptions.Message, Text = managerOptions.Title, HelpTopic = options.HelpTopic, ReadOnly = options.ReadOnly })
            {
                dialog.SelectedItem = options.SelectedProperty;
                dialog.ShowDialog(options.Owner);
                IAttachedProperty chosen = dialog.SelectedItem as IAttachedProperty;
                if (chosen != null)
                {
                    if (options.DesignerOptions != null)
                        options.DesignerOptions.Chosen(chosen);
                    options.SelectedProperty = chosen;
                }
                return chosen;
            }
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

        /// <summary>
        /// The root's certificate references, with one added for each certificate of the workflow server's store (when
        /// the designer is connected to one) that none names yet (by thumbprint); the root keeps the result only when
        /// addReferenceIfObtained. Null without a root.
        /// </summary>
        public static X509CertificateReferenceCollection SynchronizeCertificates(IAttachedPropertyContainer container, PropertyDesignerOptions options, bool addReferenceIfObtained)
        {
            if (container == null)
                return null;
            X509CertificateReferenceCollection certificates = new X509CertificateReferenceCollection();
            foreach (X509CertificateReference certificate in container.GetCertificates() ?? certificates)
                certificates.Add(certificate);
            if (WorkflowApplication.Default.IsConnected)
            {
                using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                    foreach (string raw in connection.TransferItems<string>(new Obnevio.Workflow.Connection.ItemData(Obnevio.Workflow.Connection.KnownTransfer.FetchCertificates)))
                    {
                        System.Security.Cryptography.X509Certificates.X509Certificate2 found = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Convert.FromBase64String(raw));
                        if (!certificates.Any(c => string.Equals(c.Thumbprint, found.Thumbprint, System.StringComparison.OrdinalIgnoreCase)))
                            certificates.Add(new X509CertificateReference { Name = found.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, false), Thumbprint = found.Thumbprint });
                    }
            }
            if (addReferenceIfObtained)
                container.SetAttachedPropertyContainer(certificates.Name, certificates);
            return certificates;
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
