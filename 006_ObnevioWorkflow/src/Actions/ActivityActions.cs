using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.Project.Data;
using Obnevio.Serialization;
using Obnevio.UI;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Objects;
using Obnevio.Workflow.Objects.DirectoryServices;
using Obnevio.Workflow.ComponentModel.AttachedProperties;

namespace Obnevio.Workflow.Actions
{
    /// <summary>What the activities' designers and validators ask the default workflow server.</summary>
    public static class ActivityActions
    {
        /// <summary>
        /// The workflow published under the name on the connection's server, whatever the connection's
        /// user may see of it (viewing it and reading its parameters only read); throws when there is none.
        /// </summary>
        public static PublishedWorkflow GetPublishedWorkflow(string workflowName, WorkflowConnection connection)
        {
            PublishedWorkflow workflow = connection.Database.GetPublishedWorkflowBypassSecurity(workflowName);
            if (workflow == null)
                throw WER.NewInvalidOperationException(WFErr.ObjectNotFound, KnownTransfer.Workflow, workflowName);
            return workflow;
        }

        /// <summary>The email servers the workflow server has.</summary>
        public static IEnumerable<EmailServer> GetEmailServers()
        {
            return EmailServers(false);
        }

        /// <summary>The email server the workflow server's options name as default, or null.</summary>
        public static EmailServer GetDefaultEmailServer()
        {
            return EmailServers(true).FirstOrDefault();
        }

        /// <summary>The workflow server's attachment of that id (its external object), or null when it has none.</summary>
        public static Attachment GetAttachment(int id)
        {
            ItemData item = new ItemData(KnownTransfer.Attachment);
            item.SetParameter(ParameterSet.IdParameter, id);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                TransferData file = connection.Transfer(item);
                return file == null ? null : new Attachment(file.FileName, id, file) { Connection = connection };
            }
        }

        private static readonly Dictionary<string, DataSource> dataSources = new Dictionary<string, DataSource>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The workflow server's data sources (id and name).</summary>
        public static List<ExternalObjectData> GetDataSources()
        {
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                return connection.TransferItems<ExternalObjectData>(new ItemData(KnownTransfer.DataSource));
        }

        /// <summary>The workflow server's data source of that name, or null; with useCache, the one fetched before under that name when there is one.</summary>
        public static DataSource GetDataSource(string name, bool useCache)
        {
            DataSource dataSource;
            if (useCache && dataSources.TryGetValue(name, out dataSource))
                return dataSource;
            ItemData item = new ItemData(KnownTransfer.DataSource);
            item.SetParameter(ParameterSet.NameParameter, name);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                ExternalObjectData data = connection.TransferItems<ExternalObjectData>(item).FirstOrDefault();
                if (data == null)
                    return null;
                SourceInformation source = new SourceInformation();
                source.LoadXml(data.Value, SourceInformation.XmlElementName);
                return dataSources[name] = new DataSource(data.Name, source);
            }
        }

        /// <summary>The workflow server's distributed-processing servers (id and name); with defaultOnly, the one its options name as default (or none).</summary>
        public static List<ExternalObjectData> GetDistributedProcessingServers(bool defaultOnly)
        {
            ItemData item = new ItemData(KnownTransfer.DistributedProcessingServer);
            if (defaultOnly)
                item.SetParameter("Flag", true);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                return connection.TransferItems<ExternalObjectData>(item);
        }

        /// <summary>The workflow server's distributed-processing server of that name, or null.</summary>
        public static DistributedProcessingServer GetDistributedProcessingServer(string name)
        {
            ItemData item = new ItemData(KnownTransfer.DistributedProcessingServer);
            item.SetParameter(ParameterSet.NameParameter, name);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
            {
                ExternalObjectData data = connection.TransferItems<ExternalObjectData>(item).FirstOrDefault();
                if (data == null)
                    return null;
                Obnevio.Workflow.ComponentModel.Objects.DistributedProcessingServerProperties properties = new Obnevio.Workflow.ComponentModel.Objects.DistributedProcessingServerProperties();
                properties.LoadXml(data.Value, Obnevio.Workflow.ComponentModel.Objects.DistributedProcessingServerProperties.XmlElementName);
                return new DistributedProcessingServer(data.Name, properties);
            }
        }

        /// <summary>
        /// The path (or, with returnId, the id) of the folder the user picks in the repository's folder browser on the
        /// profile's repository, starting at the initial path; null when none is picked (a failure is shown).
        /// </summary>
        public static string ShowFolderBrowser(ConnectionProfile profile, string initialPath, IWin32Window owner, IActivityProxyEx activity, bool returnId)
        {
            return ShowBrowser(profile, initialPath, owner, returnId, true);
        }

        /// <summary>The repository's browser of folders and documents: the chosen entry's path (or id), null when cancelled.</summary>
        public static string ShowEntryBrowser(ConnectionProfile profile, string initialPath, IWin32Window owner, IActivityProxyEx activity, bool returnId)
        {
            return ShowBrowser(profile, initialPath, owner, returnId, false);
        }

        private static string ShowBrowser(ConnectionProfile profile, string initialPath, IWin32Window owner, bool returnId, bool foldersOnly)
        {
            using (LFConnection connection = LFConnection.OpenConnection(profile.ToConnectionInfo()))
            {
                FolderBrowserResults results = connection.Repository.ShowFolderBrowser(new FolderBrowserOptions { InitialPath = initialPath, ParentWindow = owner, ReturnId = returnId, FoldersOnly = foldersOnly });
                if (results.Result == DialogResult.OK)
                    return returnId ? results.SelectedEntryId.ToString() : results.SelectedPath;
                if (results.Error != null)
                    ShortErrorDialog.ShowDialog(results.Error, owner);
                return null;
            }
        }

        /// <summary>
        /// The trustee directories of the default workflow server that its user may use. They search through a
        /// connection of their own, which stays open for them.
        /// </summary>
        public static IEnumerable<TrusteeDirectory> GetTrusteeDirectories()
        {
            return WorkflowConnection.CreateDefaultConnection().Settings.Directories.GetAllAuthorizedItems();
        }

        /// <summary>The server's trustee directory that the workflow's directory names (by qualified name); null when there is none.</summary>
        public static TrusteeDirectory GetTrusteeDirectory(WorkflowTrusteeDirectory directory)
        {
            return GetTrusteeDirectories().FirstOrDefault(d => string.Equals(d.Properties.BackingObject.QualifiedName, directory.QualifiedName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The users and groups of the directories that the text names: by qualified name when it is one, else by
        /// display name; each with its e-mail address.
        /// </summary>
        public static IEnumerable<TrusteeSearchResult> SearchForTrustee(string text, IEnumerable<TrusteeDirectory> directories)
        {
            bool qualified = Obnevio.Workflow.ComponentModel.DirectoryServices.WorkflowUserProvider.IsQualifiedName(text);
            return directories.SelectMany(directory => directory.Search(null, qualified ? "*" : text, directory.Properties.EmailProperty == null ? null : new[] { directory.Properties.EmailProperty })
                .Where(found => !qualified || string.Equals(found.QualifiedName, text, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        private static List<EmailServer> EmailServers(bool defaultOnly)
        {
            ItemData item = new ItemData(KnownTransfer.EmailServer);
            if (defaultOnly)
                item.SetParameter("Flag", true);
            using (WorkflowConnection connection = WorkflowConnection.CreateDefaultConnection())
                return connection.TransferItems<string>(item).Select(name => new EmailServer(name)).ToList();
        }
    }
}
