using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using Obnevio.Serialization;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A workflow open in the designer: its root activity, whether it changed since it was
    /// loaded or saved, and the notifications of its activities' changes to the objects that
    /// subscribe (token service, views).
    /// </summary>
    public class SequentialWorkflowCanvas : IWorkflow
    {
        private readonly List<IWorkflowNotifyTarget> targets = new List<IWorkflowNotifyTarget>();
        private readonly ICompositeActivityProxyEx root;

        public SequentialWorkflowCanvas(ICompositeActivityProxyEx root)
        {
            if (root == null)
                throw new ArgumentNullException(nameof(root));
            this.root = root;
            root.Initialize(this);
        }

        public event EventHandler<PropertyChangedEventArgs> ActivityPropertyChanged;

        public event EventHandler<ChangedEventArgs<string>> ActivityDisplayNameChanged;

        public ICompositeActivityProxyEx RootActivity
        {
            get { return this.root; }
        }

        public string Name
        {
            get { return this.root.DisplayName; }
        }

        public string WorkflowName
        {
            get { return this.root.DisplayName; }
            set { this.root.DisplayName = value; }
        }

        public bool Modified { get; set; }

        public string FileExtension
        {
            get { return CommonWorkflowSR.Files.WfxFileExtension; }
        }

        public IUndo<UndoOperation> UndoManager { get; } = new WorkflowUndoManager();

        public void Publish(string fileName)
        {
            Compiler.WorkflowCodeWriter.Write(this.RootActivity, fileName);
        }

        // WorkflowSerializer fails the load of a workflow whose activities it cannot read, so no stub stands in one.
        public bool HasActivityProxyStubs
        {
            get { return false; }
        }

        public void SubscribeToNotifications(IWorkflowNotifyTarget target)
        {
            if (!this.targets.Contains(target))
                this.targets.Add(target);
        }

        public void UnsubscribeFromNotifications(IWorkflowNotifyTarget target)
        {
            this.targets.Remove(target);
        }

        public void NotifyActivityUpdated(IActivityProxyEx activity, string reason)
        {
            foreach (IWorkflowNotifyTarget target in this.targets.ToArray())
                target.OnActivityUpdated(this, activity, reason);
        }

        public void NotifyActivityAdded(IActivityProxyEx activity)
        {
            this.RecordUndo(UndoOperation.ActivityAdded, new UndoDataForActivityAdded(activity), activity.DisplayName);
            foreach (IWorkflowNotifyTarget target in this.targets.ToArray())
                target.OnActivityAdded(this, activity);
        }

        public void NotifyActivityRemoved(IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex)
        {
            this.RecordUndo(UndoOperation.ActivityRemoved, new UndoDataForActivityRemoved(activity, previousParent, previousIndex), activity.DisplayName);
            foreach (IWorkflowNotifyTarget target in this.targets.ToArray())
                target.OnActivityRemoved(this, activity, previousParent, previousIndex);
        }

        /// <summary>
        /// Tells the subscribers and every activity of the workflow (OnAnyActivityPropertyChanged, the changed one too); the
        /// change is recorded for undo unless the activity leaves its changes of the property out (IFilterPropertyChangeUndoEvents),
        /// or the property is the safe name, which follows the display name, or it is a binding's change ("BindingChanged: " and
        /// the property), which no property setter puts back.
        /// </summary>
        public void NotifyPropertyChanged(IActivityProxyEx activity, PropertyChangedEventArgs e)
        {
            IFilterPropertyChangeUndoEvents filter = activity as IFilterPropertyChangeUndoEvents;
            if (e.PropertyName != ActivityProxyEx.SafeNamePropertyName && !e.PropertyName.StartsWith("BindingChanged: ") && (filter == null || filter.ShouldAddPropertyChangeToUndo(e.PropertyName) != false))
                this.RecordUndo(UndoOperation.PropertyChanged, new UndoDataForPropertyChanged(activity, e.PropertyName, e.OldValue),
                    string.Format(Resources.UndoTransaction_PropertyChanged, e.PropertyName, activity.DisplayName));
            this.ActivityPropertyChanged?.Invoke(activity, e);
            foreach (IActivityProxyEx each in this.GetAllActivities())
                ActivityProxyEx.RaiseAnyActivityPropertyChanged(each, activity, e);
        }

        /// <summary>Records the change in a transaction of its own, described as given (within a transaction a caller opened, as part of it).</summary>
        private void RecordUndo(UndoOperation operation, IUndoData data, string description)
        {
            this.UndoManager.BeginTransaction();
            this.UndoManager.Add(operation, data);
            this.UndoManager.EndTransaction(description);
        }

        /// <summary>Tells the subscribers and every activity of the workflow (OnAnyActivityDisplayNameChanged, the renamed one too).</summary>
        public void NotifyDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e)
        {
            this.ActivityDisplayNameChanged?.Invoke(activity, e);
            foreach (IActivityProxyEx each in this.GetAllActivities())
                ActivityProxyEx.RaiseAnyActivityDisplayNameChanged(each, activity, e);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<IActivityProxyEx> GetAllActivities()
        {
            return new List<IActivityProxyEx>(ActivityProxyEx.GetDescendants(this.root, true)).AsReadOnly();
        }
    }

    /// <summary>
    /// Reads and writes workflow files (.wfx): the file holds the root activity's element, named
    /// after its class, with the activities inside it.
    /// </summary>
    public sealed class WorkflowSerializer
    {
        private static readonly WorkflowSerializer instance = new WorkflowSerializer();

        private WorkflowSerializer()
        {
        }

        public static WorkflowSerializer Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The workflow whose root the reader stands on (or before). A root element that names no
        /// known workflow activity is recorded as a fatal error on an LfXmlTextReader (null is
        /// returned) and thrown on any other reader.
        /// </summary>
        public IWorkflow ReadWorkflowFromXml(XmlReader reader)
        {
            reader.MoveToContent();
            Type type = FindRootType(reader.LocalName);
            if (type == null)
            {
                Exception error = new XmlException(string.Format("The workflow file's root {0} is not a known workflow activity.", reader.LocalName));
                LfXmlTextReader lfReader = reader as LfXmlTextReader;
                if (lfReader == null)
                    throw error;
                lfReader.Errors.Add(new SerializationError(error, true, lfReader.LineNumber, lfReader.LinePosition));
                return null;
            }
            ActivityProxyEx root = (ActivityProxyEx)Activator.CreateInstance(type, true);
            IXmlFileInformation information = reader as IXmlFileInformation;
            root.ReadXml(reader, information != null ? information.Version : null, null);
            SequentialWorkflowCanvas workflow = new SequentialWorkflowCanvas((ICompositeActivityProxyEx)root);
            // The activities were validated when they were made, before the file gave them their values: validated again.
            foreach (IActivityProxyEx activity in workflow.GetAllActivities())
                (activity as ActivityProxyEx)?.RefreshOtherValidationErrors();
            return workflow;
        }

        /// <summary>The view of the workflow (its canvas) in the display style.</summary>
        public IWorkflowUI CreateWorkflowUI(IWorkflow workflow, WorkflowUIDisplayStyle style)
        {
            Obnevio.Workflow.Flowchart.UI.FlowchartWorkflowCanvas flowchart = workflow as Obnevio.Workflow.Flowchart.UI.FlowchartWorkflowCanvas;
            if (flowchart != null)
                return new Obnevio.Workflow.UI.FlowchartWorkflowCanvasUI(flowchart) { Style = style };
            SequentialWorkflowCanvas sequential = workflow as SequentialWorkflowCanvas;
            return sequential != null ? new Obnevio.Workflow.UI.SequentialWorkflowCanvasUI(sequential) { Style = style } : new Obnevio.Workflow.UI.CanvasUIBase(workflow) { Style = style };
        }

        public IWorkflow LoadWorkflow(string fileName)
        {
            using (LfXmlTextReader reader = new LfXmlTextReader(fileName))
            {
                reader.WhitespaceHandling = WhitespaceHandling.None;
                IWorkflow workflow = this.ReadWorkflowFromXml(reader);
                StringBuilder report = new StringBuilder();
                bool fatal = false;
                foreach (SerializationError error in reader.Errors)
                {
                    error.GenerateErrorReport(report);
                    fatal |= error.IsFatal ?? false;
                }
                if (fatal || workflow == null)
                    throw new InvalidDataException(report.ToString());
                return workflow;
            }
        }

        /// <summary>Deletes the document's autosave file, if it has one, and forgets it.</summary>
        public void DeleteAutoSaveFile(IWorkflowUIDocument document)
        {
            if (!string.IsNullOrEmpty(document.AutoSaveFilePath) && File.Exists(document.AutoSaveFilePath))
                File.Delete(document.AutoSaveFilePath);
            document.AutoSaveFilePath = null;
        }

        /// <summary>Writes the workflow; recordEdit adds this machine and user to the root's version history first.</summary>
        public void SaveWorkflow(IWorkflow workflow, XmlWriter writer, bool recordEdit)
        {
            ISupportCanvasMetadata metadata = workflow.RootActivity as ISupportCanvasMetadata;
            if (recordEdit && metadata != null)
                metadata.MetadataStore.VersionHistory.AddEdit();
            ((ActivityProxyEx)workflow.RootActivity).WriteXml(writer, null);
        }

        /// <summary>Writes the workflow shown in the view (the view holds no more than the workflow's own file keeps).</summary>
        public void SaveWorkflow(IWorkflow workflow, XmlWriter writer, bool recordEdit, IWorkflowUI workflowUI)
        {
            this.SaveWorkflow(workflow, writer, recordEdit);
        }

        public void SaveWorkflow(IWorkflowUI workflowUI, string fileName, bool recordEdit)
        {
            this.SaveWorkflow(workflowUI.Workflow, fileName, recordEdit);
        }

        public void SaveWorkflow(IWorkflow workflow, string fileName, bool recordEdit)
        {
            using (XmlWriter writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
            {
                this.SaveWorkflow(workflow, writer, recordEdit);
            }
            workflow.Modified = false;
        }

        private static Type FindRootType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type type in types)
                {
                    if (type != null && type.Name == name && !type.IsAbstract
                        && typeof(ActivityProxyEx).IsAssignableFrom(type) && typeof(ICompositeActivityProxyEx).IsAssignableFrom(type))
                        return type;
                }
            }
            return null;
        }
    }
}
