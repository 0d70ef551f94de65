using System.Collections.Generic;

namespace Obnevio.Workflow.ComponentModel.AttachedProperties
{
    /// <summary>How a workflow's attached properties are brought up to date with the workflow server (AttachedPropertyUtils.Synchronize*) and managed (ShowManager).</summary>
    public class PropertyDesignerOptions
    {
        public PropertyDesignerOptions()
        {
            this.AvailableConnectionProfiles = new List<Obnevio.Connection.ConnectionProfile>();
        }

        /// <summary>Options whose dialogs open over the owner.</summary>
        public PropertyDesignerOptions(System.Windows.Forms.IWin32Window owner)
            : this()
        {
            this.Owner = owner;
        }

        public System.Windows.Forms.IWin32Window Owner { get; private set; }

        /// <summary>The activity whose property the manager is opened for.</summary>
        public IActivityProxyEx ContextActivity { get; set; }

        /// <summary>A read-only manager only shows the properties.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>The property chosen first in the manager; after ShowManager, the one chosen there (unchanged on cancel).</summary>
        public IAttachedProperty SelectedProperty { get; set; }

        public string HelpTopic { get; set; }

        /// <summary>The repository profiles the manager offers, and the one chosen first.</summary>
        public List<Obnevio.Connection.ConnectionProfile> AvailableConnectionProfiles { get; private set; }

        public Obnevio.Connection.ConnectionProfile SelectedConnectionProfile { get; set; }

        /// <summary>What kind of property is managed (WorkflowWebServiceOptions, WorkflowAttachmentOptions): the manager lists only those it accepts.</summary>
        public IPropertyDesignerOptions DesignerOptions { get; set; }

        /// <summary>The connection to the workflow server the manager works through.</summary>
        public Obnevio.Workflow.WorkflowConnection WorkflowConnection { get; set; }
    }

    /// <summary>Which properties of a collection a manager shows, and what it makes of the one chosen.</summary>
    public interface IPropertyDesignerOptions
    {
        bool Accepts(IAttachedProperty property);

        void Chosen(IAttachedProperty property);
    }

    /// <summary>The text of a manager: the message over its list and its title.</summary>
    public class GenericManagerOptions
    {
        public GenericManagerOptions(string message)
        {
            this.Message = message;
        }

        /// <summary>A manager with no message; showMessage false.</summary>
        public GenericManagerOptions(bool showMessage)
        {
        }

        public string Message { get; private set; }

        public string Title { get; set; }

        /// <summary>Whether an empty manager starts adding one; the managers here add none (the server's objects are made on the server), so they show the empty list.</summary>
        public bool AutoAddIfEmpty { get; set; }
    }

    /// <summary>The web services of one kind (Forms, SharePoint, Exchange): a reference made or chosen for that kind keeps it as its Type.</summary>
    public class WorkflowWebServiceOptions : IPropertyDesignerOptions
    {
        private readonly string serviceType;

        private WorkflowWebServiceOptions(string serviceType)
        {
            this.serviceType = serviceType;
        }

        public static WorkflowWebServiceOptions CreateForForms()
        {
            return new WorkflowWebServiceOptions("Forms");
        }

        public static WorkflowWebServiceOptions CreateForSharePoint()
        {
            return new WorkflowWebServiceOptions("SharePoint");
        }

        public static WorkflowWebServiceOptions CreateForExchange()
        {
            return new WorkflowWebServiceOptions("Exchange");
        }

        /// <summary>Whether a web service of the type serves this kind: a reference of no type yet serves any.</summary>
        public bool CheckServiceType(string type)
        {
            return string.IsNullOrEmpty(type) || type == this.serviceType;
        }

        public bool Accepts(IAttachedProperty property)
        {
            WorkflowWebService service = property as WorkflowWebService;
            return service != null && this.CheckServiceType(service.Type);
        }

        public void Chosen(IAttachedProperty property)
        {
            ((WorkflowWebService)property).Type = this.serviceType;
        }
    }

    /// <summary>The attachments of the given extensions (";"-separated, e.g. "*.png;*.jpg" or ".pdf"), the file dialog's filter and the text of its browse command.</summary>
    public class WorkflowAttachmentOptions : IPropertyDesignerOptions
    {
        public WorkflowAttachmentOptions(string extensions, string fileFilter, string browseText)
        {
            this.Extensions = extensions;
            this.FileFilter = fileFilter;
            this.BrowseText = browseText;
        }

        public string Extensions { get; private set; }

        public string FileFilter { get; private set; }

        public string BrowseText { get; private set; }

        public bool Accepts(IAttachedProperty property)
        {
            WorkflowAttachmentFile file = property as WorkflowAttachmentFile;
            if (file == null)
                return false;
            foreach (string extension in this.Extensions.Split(';'))
                if (string.Equals(extension.Trim().TrimStart('*'), file.Extension, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }

        public void Chosen(IAttachedProperty property)
        {
        }
    }
}
