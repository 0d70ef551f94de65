using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Workflow.ComponentModel.Compiler;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>A property of a design-time activity changed from OldValue to NewValue.</summary>
    public class PropertyChangedEventArgs : ChangedEventArgs<object>
    {
        public PropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
            : base(oldValue, newValue)
        {
            this.PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }

    /// <summary>
    /// The design-time side of a workflow activity: its names, properties, bindings, tokens and
    /// validation, and how it is written to the workflow file and published to the runtime.
    /// </summary>
    public interface IActivityProxyEx
    {
        event EventHandler<PropertyChangedEventArgs> PropertyChanged;

        /// <summary>Same as SafeName.</summary>
        string Name { get; }

        /// <summary>How the activities inside it run (None for an activity that holds none).</summary>
        ChildrenExecutionStyle ExecutionStyle { get; }

        /// <summary>The unique identifier of the activity in its workflow; tokens carry it.</summary>
        string SafeName { get; set; }

        string DisplayName { get; set; }

        /// <summary>The safe names from the root down to this activity, joined by dots.</summary>
        string QualifiedName { get; }

        ActivityDescription Description { get; }

        bool Enabled { get; set; }

        bool IsAncestorDisabled { get; }

        ICompositeActivityProxyEx Parent { get; set; }

        ICompositeActivityProxyEx RootActivity { get; }

        IWorkflow Workflow { get; }

        bool IsValid { get; }

        ValidationErrorCollection ValidationErrors { get; }

        object GetProperty(string propertyName);

        bool SetProperty(string propertyName, object value);

        ReadOnlyCollection<string> GetPropertyNames();

        ActivityBindingProxy GetBinding(string propertyName);

        void SetBinding(string propertyName, ActivityBindingProxy binding);

        /// <summary>Publishes a binding of another activity's property to a property of this activity.</summary>
        void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property);

        bool IsBound(string propertyName);

        IProxyTokenService GetTokenService();

        IEnumerable<string> GetAllCustomTokenStringVersions(string propertyName);

        void Initialize(IWorkflow workflow);

        void Uninitialize(IWorkflow workflow);

        /// <summary>Makes this a step that another activity publishes, named as given, below the root.</summary>
        void InitializeDynamicActivity(ICompositeActivityProxyEx root, string name);

        void Publish(IWorkflowProxyPublisher publisher);

        void SuspendValidation();

        void ResumeValidation();

        void RefreshPropertyValidationErrors(string propertyName);

        string GetSummary(ActivitySummaryContext context);

        IActivityProxyEx Clone();
    }

    /// <summary>A design-time activity that holds other activities.</summary>
    public interface ICompositeActivityProxyEx : IActivityProxyEx
    {
        IList<IActivityProxyEx> Children { get; }

        /// <summary>Tells this activity from every other (a new one each time one is created).</summary>
        string Key { get; }

        /// <summary>The activities that run when one of the children fails; created on first use.</summary>
        ICompositeActivityProxyEx FaultHandlers { get; }

        void AddChild(IActivityProxyEx child);

        void InsertChild(int index, IActivityProxyEx child);

        void RemoveChild(IActivityProxyEx child);

        /// <summary>The activity of this tree with the safe name, or null.</summary>
        IActivityProxyEx GetActivityByName(string safeName);

        IActivityProxyEx GetActivityBySafeName(string safeName);
    }

    /// <summary>What is told to the objects that subscribe to a workflow's notifications.</summary>
    public interface IWorkflowNotifyTarget
    {
        void OnActivityAdded(IWorkflow workflow, IActivityProxyEx activity);

        void OnActivityMoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex);

        void OnActivityRemoved(IWorkflow workflow, IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex);

        void OnActivityCopied(IWorkflow workflow, IActivityProxyEx source, IActivityProxyEx copy);

        void OnActivityUpdated(IWorkflow workflow, IActivityProxyEx activity, string reason);
    }

    /// <summary>A workflow being designed: its root activity and the changes of its activities.</summary>
    public interface IWorkflow
    {
        event EventHandler<PropertyChangedEventArgs> ActivityPropertyChanged;

        event EventHandler<ChangedEventArgs<string>> ActivityDisplayNameChanged;

        ICompositeActivityProxyEx RootActivity { get; }

        string Name { get; }

        string WorkflowName { get; set; }

        bool Modified { get; set; }

        /// <summary>The extension of the workflow's files (.wfx).</summary>
        string FileExtension { get; }

        /// <summary>The undo and redo history of the workflow's changes.</summary>
        IUndo<UndoOperation> UndoManager { get; }

        /// <summary>Writes the workflow as C#: a class whose constructor builds the runtime activities it publishes into.</summary>
        void Publish(string fileName);

        /// <summary>Whether activities of the workflow stand as stubs of proxies that could not be read (such a workflow is not saved).</summary>
        bool HasActivityProxyStubs { get; }

        void SubscribeToNotifications(IWorkflowNotifyTarget target);

        void UnsubscribeFromNotifications(IWorkflowNotifyTarget target);

        /// <summary>Tells the subscribers and the activities that an activity changed.</summary>
        void NotifyActivityUpdated(IActivityProxyEx activity, string reason);

        /// <summary>Tells the subscribers that an activity came into the workflow, or left it.</summary>
        void NotifyActivityAdded(IActivityProxyEx activity);

        void NotifyActivityRemoved(IActivityProxyEx activity, ICompositeActivityProxyEx previousParent, int previousIndex);

        void NotifyPropertyChanged(IActivityProxyEx activity, PropertyChangedEventArgs e);

        void NotifyDisplayNameChanged(IActivityProxyEx activity, ChangedEventArgs<string> e);

        ReadOnlyCollection<IActivityProxyEx> GetAllActivities();
    }

    /// <summary>A view of a workflow (its canvas or tree) in the designer; as a service provider it gives itself and its workflow.</summary>
    public interface IWorkflowUI : IServiceProvider, IDisposable
    {
        IWorkflow Workflow { get; }

        /// <summary>How the view shows the workflow: for design, or as a running instance.</summary>
        WorkflowUIDisplayStyle Style { get; }

        /// <summary>Whether the view only shows the workflow (a published or running one) and refuses changes.</summary>
        bool ReadOnly { get; set; }

        ISelectionManager SelectionManager { get; }

        /// <summary>The shape of the root activity.</summary>
        IActivityUI RootActivityUI { get; }

        /// <summary>The control showing the view.</summary>
        Obnevio.Workflow.UI.IContainerUI Container { get; }

        /// <summary>The shape of the activity on this view, or null.</summary>
        IActivityUI GetActivityUI(IActivityProxyEx activity);

        /// <summary>The shapes of all activities, the root first.</summary>
        IList<IActivityUI> GetAllActivities();

        /// <summary>Stops laying out (and, with drawing, redrawing) until ResumeLayout.</summary>
        void SuspendLayout(bool suspendDrawing);

        void ResumeLayout(bool resumeDrawing, bool performLayout);
    }

    public enum WorkflowUIDisplayStyle
    {
        DesignTimeView,
        RunTimeView,
    }

    /// <summary>Turns design-time activities into the runtime workflow.</summary>
    public interface IWorkflowProxyPublisher
    {
        /// <summary>Publishing context that composite activities push and pop around their children.</summary>
        Stack<object> Context { get; }

        /// <summary>Assigns a value to a property of the runtime activity published for the proxy.</summary>
        void AssignToProperty(IActivityProxyEx proxy, string property, object value);

        void SetDependencyProperty(IActivityProxyEx proxy, System.Workflow.ComponentModel.DependencyProperty property, object value);

        /// <summary>Binds a property of the proxy's runtime activity to a property of another activity.</summary>
        void AddBinding(IActivityProxyEx proxy, string property, Type bindingType, string sourceActivity, string sourceProperty);

        /// <summary>Binds a property of the runtime activity named proxy to a property of another activity.</summary>
        void AddBinding(string proxy, string property, Type bindingType, string sourceActivity, string sourceProperty);

        void AddBinding(IActivityProxyEx proxy, string property, IActivityProxyEx source, string sourceProperty);

        void AddBinding(IActivityProxyEx proxy, string property, Type bindingType, IActivityProxyEx source, string sourceProperty);

        void AddToken(string name, string activityName, Type tokenType, string bindingPath);

        void AddToken(Token token);

        /// <summary>An activity published alongside the proxy under the given name, created when asked.</summary>
        IActivityProxyEx GetDynamicActivity(IActivityProxyEx owner, string name, bool create);

        /// <summary>Publishes the activity (ActivityPublisher's step) as the last child of the owner's runtime activity.</summary>
        void AddDynamicActivity(IActivityProxyEx owner, IActivityProxyEx activity);
    }

    /// <summary>Gives the tokens of a workflow to its activities and editors at design time.</summary>
    public interface IProxyTokenService
    {
        event EventHandler TokensChanged;

        /// <summary>The tokens that the activity can use: those of the activities before it and its own.</summary>
        TokenCollection RetrieveTokenDataFromContextActivity(IActivityProxyEx activity);

        /// <summary>The tokens that the activity (and, if asked, its children) offers.</summary>
        TokenCollection RetrieveActivityTokens(IActivityProxyEx activity, bool includeChildren);

        TokenCollection RetrieveActivityTokens(IActivityProxyEx activity);

        bool ActivityHasTokens(IActivityProxyEx activity);
    }

    /// <summary>An activity that names the context it is copied from (copied conditions keep it).</summary>
    public interface ISpecifyCopyContext
    {
        string CopyContext { get; }
    }

    /// <summary>An activity that, as it is set now, may end the workflow.</summary>
    public interface ICanEndWorkflowExecution
    {
        event EventHandler WillEndWorkflowExecutionChanged;

        bool WillEndWorkflowExecution { get; }
    }

    /// <summary>An activity that tells how the activities inside it run (reached one after another, side by side, ...).</summary>
    public interface ISupportReachability
    {
        ChildrenExecutionStyle ExecutionStyle { get; }
    }

    /// <summary>An activity whose values reach only the activities inside it, and (VisibleToSelf) itself.</summary>
    public interface ISupportAdvancedReachability
    {
        bool VisibleToChildrenOnly { get; }

        bool VisibleToSelf { get; }
    }
}

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>How a composite activity runs its children.</summary>
    [Flags]
    public enum ChildrenExecutionStyle
    {
        None = 0,
        Sequential = 1,
        Parallel = 2,
        Conditional = 4,
        Dynamically = 8,
        XOR = 16,
        OneAtATime = 32,
        OneByOne = 64,
        Ordered = 128,
        KeepInBounds = 256,
        ExecuteInOrderBetweenEachStep = 512,
    }
}
