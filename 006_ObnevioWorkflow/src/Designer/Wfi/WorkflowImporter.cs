using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Obnevio.Workflow.Connection;
using Obnevio.Workflow.Objects;

namespace Obnevio.Workflow.Designer.Wfi
{
    public enum ImportResult
    {
        Completed,
        Cancelled,
        PublishingFailed,
    }

    /// <summary>
    /// Reads a workflow export file (.wfi, as <see cref="WorkflowExporter"/> writes it) and publishes its
    /// workflows to the workflow server as the import wizard chose: under their names, renamed, over the
    /// server's workflow of the same name, or not at all. The export format carries workflows only, so the
    /// lists of starting rules, referenced objects and connection profiles stay empty.
    /// </summary>
    public class WorkflowImporter
    {
        private readonly WorkflowConnection connection;
        private readonly bool compareWithServer;
        private readonly List<ImportWorkflowName> workflows = new List<ImportWorkflowName>();
        private readonly List<ImportName> ruleNames = new List<ImportName>();
        private readonly List<ImportLinkedObject> linkedObjects = new List<ImportLinkedObject>();
        private readonly List<ImportConnectionProfile> profiles = new List<ImportConnectionProfile>();
        private readonly HashSet<string> namesToExclude = new HashSet<string>();
        private readonly ManualResetEvent running = new ManualResetEvent(true);
        private volatile bool cancelled;

        /// <param name="compareWithServer">Whether the file's names are looked up among the server's
        /// published workflows (those found are conflicts).</param>
        public WorkflowImporter(WorkflowConnection connection, bool compareWithServer)
        {
            this.connection = connection;
            this.compareWithServer = compareWithServer;
            Results = new List<PublishedWorkflow>();
            PublishingErrors = new List<Exception>();
        }

        public List<PublishedWorkflow> Results { get; private set; }
        public List<Exception> PublishingErrors { get; private set; }

        /// <summary>The root activities of the workflows to open in the designer instead of publishing.</summary>
        public IEnumerable<ICompositeActivityProxyEx> WorkflowsToPreview
        {
            get
            {
                return workflows.Where(workflow => workflow.IsEnabled && workflow.PublishAction == ImportAction.Activate)
                    .Select(workflow => WorkflowSerializer.Instance.ReadWorkflowFromXml(XmlReader.Create(new StringReader(workflow.Definition))).RootActivity);
            }
        }

        public List<ImportLinkedObject> LinkedObjectsRequiringAttention
        {
            get { return linkedObjects.FindAll(linked => linked.IsUsed && (linked.IsDifferentFromServerObject || linked.PublishAction != ImportAction.DoNothing)); }
        }

        public List<ImportLinkedObject> LinkedObjectsRequiringPasswords
        {
            get { return linkedObjects.FindAll(linked => linked.IsPublishing && linked.Properties.AuthenticationError != null); }
        }

        public bool AttachmentNamesValid
        {
            get { return LinkedObjectsRequiringAttention.TrueForAll(linked => linked.IsValid); }
        }

        public bool ReferencedObjectAuthenticationValid
        {
            get { return LinkedObjectsRequiringPasswords.Count == 0; }
        }

        public void LoadExportedWorkflows(string fileName)
        {
            var document = new XmlDocument();
            document.Load(fileName);
            if (document.DocumentElement == null || document.DocumentElement.Name != "ExportedWorkflows")
                throw WER.NewException(WFErr.InvalidWfiFile_MissingExportedWorkflowsTag);

            var serverWorkflows = new Dictionary<string, PublishedWorkflow>();
            if (compareWithServer)
            {
                foreach (PublishedWorkflow published in connection.Database.GetPublishedWorkflows())
                    serverWorkflows[published.Name] = published;
            }

            foreach (XmlElement element in document.DocumentElement.SelectNodes("Workflow"))
            {
                var workflow = new ImportWorkflowName(element.GetAttribute("Name"), element.GetAttribute("Description"), element["Definition"].InnerText);
                workflow.ServerNames = serverWorkflows.Keys;
                PublishedWorkflow existing;
                if (serverWorkflows.TryGetValue(workflow.OldName, out existing))
                {
                    workflow.ServerWorkflow = existing;
                    workflow.PublishAction = ImportAction.Conflict;
                }
                workflows.Add(workflow);
            }
        }

        public ReadOnlyCollection<ImportWorkflowName> GetWorkflowNames()
        {
            return workflows.AsReadOnly();
        }

        public ReadOnlyCollection<ImportName> GetAllRuleNames()
        {
            return ruleNames.AsReadOnly();
        }

        public ReadOnlyCollection<ImportLinkedObject> GetAllLinkedObjects()
        {
            return linkedObjects.AsReadOnly();
        }

        public ReadOnlyCollection<ImportConnectionProfile> GetProfiles()
        {
            return profiles.AsReadOnly();
        }

        public void UpdateConnectionProfiles(ImportConnectionProfile oldProfile, ImportConnectionProfile newProfile)
        {
            profiles[profiles.IndexOf(oldProfile)] = newProfile;
        }

        /// <summary>Profile names whose workflows are left out of the import.</summary>
        public void AddWFNameToExclude(string name)
        {
            namesToExclude.Add(name);
        }

        public void ClearAllWFNamesToExclude()
        {
            namesToExclude.Clear();
        }

        /// <summary>Referenced objects are only created while publishing; nothing is left behind before it.</summary>
        public void CleanUpLinkedObjects()
        {
            linkedObjects.Clear();
        }

        /// <summary>The export format carries no referenced objects, so there are no credentials to check.</summary>
        public void CheckLinkedObjectAuthentication(ImportLinkedObject linkedObject)
        {
            throw new NotSupportedException(linkedObject.OldName);
        }

        public void Pause()
        {
            running.Reset();
        }

        public void Resume()
        {
            running.Set();
        }

        public void Cancel()
        {
            cancelled = true;
            running.Set();
        }

        /// <summary>
        /// Publishes the chosen workflows one by one, reporting each name; a failed workflow is kept in
        /// <see cref="PublishingErrors"/> and the others still go on.
        /// </summary>
        public ImportResult TryImport(Action<string> reportProgress)
        {
            var publishedIds = new List<int>();
            // Over a connection of its own to the same server: the import runs in the background, and the
            // wizard's connection is closed once the wizard is.
            using (var importing = new WorkflowConnection(connection.Application, connection.Server, connection.ApplicationName))
            {
                importing.Connect();
                foreach (ImportWorkflowName workflow in workflows)
                {
                    running.WaitOne();
                    if (cancelled)
                        return ImportResult.Cancelled;
                    if (!workflow.IsPublishing || namesToExclude.Contains(workflow.OldName))
                        continue;

                    reportProgress(workflow.PublishingName);
                    try
                    {
                        publishedIds.Add(Publish(importing, workflow));
                    }
                    catch (Exception ex)
                    {
                        PublishingErrors.Add(ex);
                    }
                }

                Results.AddRange(importing.Database.GetPublishedWorkflows().Where(published => publishedIds.Contains(published.Id)));
            }
            return PublishingErrors.Count == 0 ? ImportResult.Completed : ImportResult.PublishingFailed;
        }

        private static int Publish(WorkflowConnection connection, ImportWorkflowName workflow)
        {
            string definition = workflow.Definition;
            if (workflow.PublishAction == ImportAction.Rename)
            {
                // The server takes the workflow's name from its root proxy's Name element; the designer (and the
                // workflow compiler) from the root activity's display name.
                var document = new XmlDocument();
                document.LoadXml(definition);
                document.SelectSingleNode("//SequentialWorkflowActivityProxy/Name").InnerText = workflow.NewName;
                if (document.DocumentElement.HasAttribute(ActivityProxyEx.DisplayNamePropertyName))
                    document.DocumentElement.SetAttribute(ActivityProxyEx.DisplayNamePropertyName, workflow.NewName);
                definition = document.OuterXml;
            }

            var command = new OperationCommand(KnownOperation.PublishDefinition);
            command.SetParameter(ParameterSet.NameParameter, workflow.PublishingName);
            command.SetParameter("Description", workflow.Description);
            if (workflow.PublishAction == ImportAction.Conflict)
                command.SetParameter(ParameterSet.IdParameter, workflow.ServerWorkflow.Id);
            var uploads = new Dictionary<string, BinaryFileUpload>
            {
                { "Source", new BinaryFileUpload { FileName = "Source.wfx", Content = Encoding.UTF8.GetBytes(definition) } }
            };
            return ((WorkflowPublishResults)connection.ExecuteCommand(command, uploads).Value).WorkflowId;
        }
    }
}
