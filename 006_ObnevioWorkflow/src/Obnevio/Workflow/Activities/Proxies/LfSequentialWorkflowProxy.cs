using System;
using System.Collections.Generic;
using System.Xml;
using Obnevio.Project.Script;
using Obnevio.Serialization;
using Obnevio.Workflow.Designer.Scripting;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.BusinessProcess;

namespace Obnevio.Workflow.Activities.Proxies
{
    /// <summary>
    /// The root of the workflows made in the designer. It holds the workflow's attached property
    /// collections (profiles, attachments, ...) by name and keeps them in the workflow file after
    /// its own properties, one element per collection.
    /// </summary>
    [Obnevio.ComponentModel.DesignerVisible(false)]
    public class LfSequentialWorkflowProxyBase : SequentialWorkflowActivityProxy, IAttachedPropertyContainer, ISupportBusinessProcessOptions
    {
        private static readonly Type[] CollectionTypes =
        {
            typeof(WorkflowConnectionProfileCollection), typeof(WorkflowWebServiceCollection), typeof(WorkflowAttachmentFileCollection),
            typeof(X509CertificateReferenceCollection), typeof(WorkflowTrusteeDirectoryCollection), typeof(WorkflowTrusteeReferenceCollection),
            typeof(WorkflowFolderMapCollection), typeof(WorkflowProcessRoleCollection), typeof(WorkflowDataSourceCollection),
            typeof(EmailServerReferenceCollection), typeof(DistributedProcessingServerReferenceCollection),
        };

        private Dictionary<string, IAttachedPropertyCollection> collections = new Dictionary<string, IAttachedPropertyCollection>();

        /// <summary>The workflow's connection profiles, which its steps name; the properties pane adds the user's profiles to them.</summary>
        [Obnevio.ComponentModel.EditControl(typeof(Obnevio.Workflow.UI.WorkflowProfilesEditControl), false)]
        public WorkflowConnectionProfileCollection ProfileCollection
        {
            get { return this.GetProfiles(); }
            set
            {
                WorkflowConnectionProfileCollection old = this.GetProfiles();
                value = value ?? new WorkflowConnectionProfileCollection();
                this.SetAttachedPropertyContainer(value.Name, value);
                this.OnPropertyChanged("ProfileCollection", old, value);
                this.NotifyPropertyRefresh("ProfileCollection", false, false);
            }
        }

        /// <summary>Whether and how the workflow runs as a business process; null when never set. The workflow file keeps them after the collections.</summary>
        public WorkflowBusinessProcessOptions BusinessProcessOptions { get; set; }

        WorkflowBusinessProcessOptions ISupportBusinessProcessOptions.Options
        {
            get { return this.BusinessProcessOptions; }
        }

        string ISupportBusinessProcessOptions.OptionsPropertyName
        {
            get { return "BusinessProcessOptions"; }
        }

        /// <summary>The workflow's C# and VB script projects (named after the workflow), which its script activities' folders join while they are edited.</summary>
        [System.ComponentModel.Browsable(false)]
        public LanguageSet<IScriptProject> ScriptProjects
        {
            get
            {
                if (this.scriptProjects == null)
                    this.scriptProjects = new LanguageSet<IScriptProject>(new WFCSharpScriptProject(this.SafeName), new WFVBScriptProject(this.SafeName));
                return this.scriptProjects;
            }
        }

        private LanguageSet<IScriptProject> scriptProjects;

        public IAttachedPropertyCollection GetAttachedPropertyContainer(string name)
        {
            IAttachedPropertyCollection collection;
            return this.collections.TryGetValue(name, out collection) ? collection : null;
        }

        public void SetAttachedPropertyContainer(string name, IAttachedPropertyCollection collection)
        {
            this.collections[name] = collection;
        }

        public override IActivityProxyEx Clone()
        {
            LfSequentialWorkflowProxyBase copy = (LfSequentialWorkflowProxyBase)base.Clone();
            copy.collections = new Dictionary<string, IAttachedPropertyCollection>(this.collections);
            return copy;
        }

        /// <summary>Publishes the workflow; each collection, and the business-process options, go onto the runtime root under the dependency property of its name, where the activities read it.</summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            foreach (IAttachedPropertyCollection collection in this.collections.Values)
            {
                System.Workflow.ComponentModel.DependencyProperty property = System.Workflow.ComponentModel.DependencyProperty.FromName(collection.Name, collection.GetType());
                if (property != null)
                    publisher.SetDependencyProperty(this, property, collection);
            }
            if (this.BusinessProcessOptions != null)
                publisher.SetDependencyProperty(this, WorkflowBusinessProcessOptions.WorkflowBusinessProcessOptionsProperty, this.BusinessProcessOptions);
        }

        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                IAttachedPropertyCollection collection = null;
                foreach (Type type in CollectionTypes)
                {
                    collection = (IAttachedPropertyCollection)Activator.CreateInstance(type);
                    if (collection.Name == reader.Name)
                        break;
                    collection = null;
                }
                if (collection == null)
                {
                    if (reader.Name == WorkflowBusinessProcessOptions.XmlElementName)
                    {
                        this.BusinessProcessOptions = new WorkflowBusinessProcessOptions();
                        this.BusinessProcessOptions.ReadXml(reader, null, null);
                    }
                    break;
                }
                ((ILfSerializable)collection).ReadXml(reader, null, null);
                this.collections[collection.Name] = collection;
            }
        }

        protected override void WriteProperties(XmlWriter writer)
        {
            base.WriteProperties(writer);
            foreach (IAttachedPropertyCollection collection in this.collections.Values)
                ((ILfSerializable)collection).WriteXml(writer, null);
            if (this.BusinessProcessOptions != null)
                this.BusinessProcessOptions.WriteXml(writer, null);
        }
    }

    /// <summary>The root the designer gives a new workflow; files keep it as their root element.</summary>
    [Obnevio.ComponentModel.DesignerVisible(false)]
    public class LfSequentialWorkflowProxy : LfSequentialWorkflowProxyBase
    {
    }
}
