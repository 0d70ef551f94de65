using System;
using System.Collections.Generic;
using Obnevio.Connection;

namespace Obnevio.Workflow.Designer.Wfi
{
    /// <summary>What the import does with one item of a .wfi file.</summary>
    public enum ImportAction
    {
        /// <summary>Published under its own name.</summary>
        DoNothing,
        /// <summary>Published under <see cref="ImportName.NewName"/>.</summary>
        Rename,
        /// <summary>A server item has the same name: published over it (a new version).</summary>
        Conflict,
        /// <summary>Not published.</summary>
        Exclude,
        /// <summary>Not published; the server already has it.</summary>
        ExcludePreviouslyPublished,
        /// <summary>Not published; opened in the designer to look at.</summary>
        Activate,
    }

    public enum ImportNameType
    {
        Workflow,
        StartingRule,
        Attachment,
        EmailServer,
        DataSource,
        DistributedProcessingServer,
        WebServiceServer,
    }

    /// <summary>One named item of a .wfi file and the import's choice for it.</summary>
    public class ImportName
    {
        private string newName;

        public ImportName(ImportNameType type, string oldName)
        {
            ImportNameType = type;
            OldName = oldName;
            IsEnabled = true;
            CanRename = true;
        }

        public ImportNameType ImportNameType { get; private set; }
        public string OldName { get; private set; }
        public ImportAction PublishAction { get; set; }
        public bool IsEnabled { get; set; }
        public bool CanRename { get; set; }

        public string NewName
        {
            get { return newName ?? OldName; }
            set { newName = value; }
        }

        /// <summary>The name the item is published under.</summary>
        public string PublishingName
        {
            get { return PublishAction == ImportAction.Rename ? NewName : OldName; }
        }

        public bool IsPublishing
        {
            get { return IsEnabled && (PublishAction == ImportAction.DoNothing || PublishAction == ImportAction.Rename || PublishAction == ImportAction.Conflict); }
        }

        /// <summary>Why the chosen name cannot be published, or null.</summary>
        public virtual string ErrorText
        {
            get { return PublishAction == ImportAction.Rename && string.IsNullOrEmpty(NewName != null ? NewName.Trim() : null) ? WorkflowErrors.NewNameWasBlank : null; }
        }

        public bool IsValid
        {
            get { return ErrorText == null; }
        }

        public override string ToString()
        {
            return PublishingName;
        }
    }

    /// <summary>A workflow of a .wfi file: its definition and the server workflow of the same name, if any.</summary>
    public class ImportWorkflowName : ImportName
    {
        public ImportWorkflowName(string name, string description, string definition)
            : base(ImportNameType.Workflow, name)
        {
            Description = description;
            Definition = definition;
        }

        public string Description { get; private set; }
        public string Definition { get; private set; }
        public Objects.PublishedWorkflow ServerWorkflow { get; set; }
        internal ICollection<string> ServerNames { get; set; }

        public override string ErrorText
        {
            get
            {
                // A renamed workflow may not take a name that the server already has.
                if (PublishAction == ImportAction.Rename && ServerNames != null && ServerNames.Contains(NewName))
                    return string.Format(WorkflowErrors.DuplicateName, NewName);
                return base.ErrorText;
            }
        }
    }

    /// <summary>An object that workflows of a .wfi file refer to (attachment, server, data source).</summary>
    public class ImportLinkedObject : ImportName
    {
        public ImportLinkedObject(ImportNameType type, string name)
            : base(type, name)
        {
            Properties = new ImportLinkedObjectProperties();
            LinkedWorkflows = new List<ImportWorkflowLink>();
        }

        public ImportLinkedObjectProperties Properties { get; private set; }
        public List<ImportWorkflowLink> LinkedWorkflows { get; private set; }
        public bool IsDifferentFromServerObject { get; set; }

        public bool IsUsed
        {
            get { return LinkedWorkflows.Exists(link => link.Workflow.IsPublishing); }
        }
    }

    public class ImportLinkedObjectProperties
    {
        public bool WindowsAuthentication { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AuthenticationError { get; set; }
    }

    public class ImportWorkflowLink
    {
        public ImportWorkflowLink(ImportWorkflowName workflow)
        {
            Workflow = workflow;
        }

        public ImportWorkflowName Workflow { get; private set; }

        public string WorkflowName
        {
            get { return Workflow.PublishingName; }
        }
    }

    /// <summary>A repository connection profile that workflows of a .wfi file use.</summary>
    public class ImportConnectionProfile
    {
        public ImportConnectionProfile(WorkflowImporter importer, ConnectionProfile profile)
        {
            Importer = importer;
            Profile = profile;
        }

        public WorkflowImporter Importer { get; private set; }
        public ConnectionProfile Profile { get; private set; }

        public string ProfileName
        {
            get { return Profile.ProfileName; }
        }

        public bool IsEqual(ConnectionProfile other)
        {
            return other != null && Profile.CompareTo(other) == 0;
        }

        public override string ToString()
        {
            return ProfileName;
        }
    }
}
