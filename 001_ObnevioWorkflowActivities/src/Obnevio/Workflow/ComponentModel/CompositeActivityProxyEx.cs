using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// A design-time activity that holds child activities: it keeps their order and parent, starts
    /// with the children its class asks for, tells the workflow when children come and go, and
    /// writes its children after its own properties.
    /// </summary>
    public class CompositeActivityProxyEx : ActivityProxyEx, ICompositeActivityProxyEx
    {
        private const string XmlChildren = "Children";
        private readonly ChildList children;
        private CompositeActivityProxyEx faultHandlers;
        private CompositeActivityProxyEx cancellationHandler;
        private readonly List<Type> allowedChildTypes = new List<Type>();
        private readonly List<Type> allowedParentTypes = new List<Type>();

        [System.ComponentModel.Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get { return ChildrenExecutionStyle.Sequential; }
        }

        public CompositeActivityProxyEx()
        {
            this.children = new ChildList(this);
            this.PublishChildContainer = true;
        }

        [Browsable(false)]
        public string Key { get; } = Guid.NewGuid().ToString();

        [Browsable(false)]
        public IList<IActivityProxyEx> Children
        {
            get { return this.children; }
        }

        [Browsable(false)]
        public ReadOnlyCollection<IActivityProxyEx> EnabledChildren
        {
            get { return new List<IActivityProxyEx>(this.children).FindAll(c => c.Enabled).AsReadOnly(); }
        }

        [Browsable(false)]
        public ICompositeActivityProxyEx FaultHandlers
        {
            get
            {
                if (this.faultHandlers == null)
                {
                    this.faultHandlers = new CompositeActivityProxyEx();
                    this.faultHandlers.DisplayName = this.DisplayName + "_FaultHandlers";
                    this.faultHandlers.Parent = this;
                }
                return this.faultHandlers;
            }
        }

        /// <summary>The activities that run when this one is cancelled.</summary>
        [Browsable(false)]
        public ICompositeActivityProxyEx CancellationHandler
        {
            get
            {
                if (this.cancellationHandler == null)
                {
                    this.cancellationHandler = new CompositeActivityProxyEx();
                    this.cancellationHandler.DisplayName = this.DisplayName + "_CancellationHandler";
                    this.cancellationHandler.Parent = this;
                }
                return this.cancellationHandler;
            }
        }

        /// <summary>The fewest children the activity may have; removing more is refused.</summary>
        [Browsable(false)]
        public int MinimumChildCount { get; protected set; }

        /// <summary>Whether the child container made by CreateChildContainer is published as an activity of its own.</summary>
        [Browsable(false)]
        public bool PublishChildContainer { get; protected set; }

        /// <summary>Whether the parent refuses to have this activity removed.</summary>
        [Browsable(false)]
        public bool IsRequiredByParent { get; protected set; }

        /// <summary>The kind of child added when a new child is asked for.</summary>
        [Browsable(false)]
        public Type DefaultChildType { get; protected set; }

        /// <summary>Once any is named, only these types may be inserted as children.</summary>
        protected void AddAllowedChildType(Type childType)
        {
            this.allowedChildTypes.Add(childType);
        }

        /// <summary>Once any is named, this activity may be inserted only under these types.</summary>
        protected void AddAllowedParentType(Type parentType)
        {
            this.allowedParentTypes.Add(parentType);
        }

        /// <summary>Whether the children always run when the activity runs (false for branches that may be skipped).</summary>
        [Browsable(false)]
        public virtual bool IsGuaranteedToRun
        {
            get { return true; }
        }

        /// <summary>Whether one of the enabled children is sure to run when the activity runs (false for branches that may all be skipped).</summary>
        [Browsable(false)]
        public virtual bool AtLeastOneChildWillRun
        {
            get { return this.EnabledChildren.Count > 0; }
        }

        /// <summary>Tells the parent and the workflow that IsGuaranteedToRun may have changed.</summary>
        protected void OnIsGuaranteedToRunChanged()
        {
            this.OnPropertyChanged("IsGuaranteedToRun", !this.IsGuaranteedToRun, this.IsGuaranteedToRun);
            if (this.Parent != null)
                this.Parent.Description.RefreshSummary();
        }

        public void AddChild(IActivityProxyEx child)
        {
            this.children.Add(child);
        }

        /// <summary>Inserts a child as the user places it: the allowed child and parent types are kept.</summary>
        public void InsertChild(int index, IActivityProxyEx child)
        {
            CompositeActivityProxyEx composite = child as CompositeActivityProxyEx;
            if ((this.allowedChildTypes.Count > 0 && !this.allowedChildTypes.Contains(child.GetType()))
                || (composite != null && composite.allowedParentTypes.Count > 0 && !composite.allowedParentTypes.Contains(this.GetType())))
                throw new InvalidOperationException(string.Format("{0} cannot hold {1}.", this.DisplayName, child.DisplayName));
            this.children.Insert(index, child);
        }

        public void RemoveChild(IActivityProxyEx child)
        {
            this.children.Remove(child);
        }

        public IActivityProxyEx GetActivityByName(string safeName)
        {
            foreach (IActivityProxyEx activity in GetDescendants(this, true))
                if (string.Equals(activity.SafeName, safeName, StringComparison.OrdinalIgnoreCase))
                    return activity;
            return null;
        }

        public IActivityProxyEx GetActivityBySafeName(string safeName)
        {
            return this.GetActivityByName(safeName);
        }

        /// <summary>Adds count new children of the type, as a new activity of this kind starts with.</summary>
        protected void AddInitialChildActivity(Type childType, int count)
        {
            for (int i = 0; i < count; i++)
                this.AddChild((IActivityProxyEx)Activator.CreateInstance(childType));
        }

        /// <summary>The container that holds this activity's children at runtime; null for none.</summary>
        protected virtual CompositeActivityProxyEx CreateChildContainer()
        {
            return null;
        }

        /// <summary>The name the child container is published under.</summary>
        protected string ChildContainerDisplayName
        {
            get { return this.SafeName + "_ChildContainer"; }
        }

        /// <summary>
        /// The container the publisher puts the children in, named ChildContainerDisplayName (PublishChildContainer);
        /// null for none, or when the only child is such a container already (as a publishing activity builds it).
        /// </summary>
        internal CompositeActivityProxyEx CreatePublishedChildContainer()
        {
            CompositeActivityProxyEx container = this.PublishChildContainer ? this.CreateChildContainer() : null;
            if (container == null || (this.children.Count == 1 && this.children[0].GetType() == container.GetType()))
                return null;
            container.DisplayName = this.ChildContainerDisplayName;
            return container;
        }

        protected virtual void OnChildAdded(IActivityProxyEx child)
        {
        }

        protected virtual void OnChildRemoved(IActivityProxyEx child)
        {
        }

        protected virtual void OnChildMoved(IActivityProxyEx child)
        {
        }

        protected virtual void OnChildPropertyChanged(IActivityProxyEx child, PropertyChangedEventArgs e)
        {
        }

        public override void Initialize(IWorkflow workflow)
        {
            base.Initialize(workflow);
            foreach (IActivityProxyEx child in this.children)
                child.Initialize(workflow);
        }

        public override void Uninitialize(IWorkflow workflow)
        {
            foreach (IActivityProxyEx child in this.children)
                child.Uninitialize(workflow);
            base.Uninitialize(workflow);
        }

        /// <summary>Publishes the activity, then its children.</summary>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            foreach (IActivityProxyEx child in this.children)
                if (child.Enabled)
                {
                    publisher.Context.Push(AdvancedPublishing.CreateActivityPublishingContext(child));
                    child.Publish(publisher);
                    publisher.Context.Pop();
                }
            // Fault handlers that stand in the published tree (a try branch's catch branches) publish with it.
            if (this.faultHandlers != null)
                foreach (IActivityProxyEx handler in this.faultHandlers.Children)
                    if (publisher.GetDynamicActivity(this, handler.SafeName, false) == handler)
                        handler.Publish(publisher);
        }

        public override IActivityProxyEx Clone()
        {
            CompositeActivityProxyEx copy = (CompositeActivityProxyEx)base.Clone();
            copy.children.ClearSilently();
            foreach (IActivityProxyEx child in this.children)
                copy.AddChild(child.Clone());
            return copy;
        }

        internal override void WriteChildren(XmlWriter writer, IServiceProvider provider)
        {
            writer.WriteStartElement(XmlChildren);
            foreach (IActivityProxyEx child in this.children)
            {
                writer.WriteStartElement("Child");
                writer.WriteAttributeString("Type", child.GetType().AssemblyQualifiedName);
                ((ActivityProxyEx)child).WriteXml(writer, provider);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        public override void ReadXml(XmlReader reader, Version version, IServiceProvider provider)
        {
            this.children.ClearSilently();
            base.ReadXml(reader, version, provider);
        }

        /// <summary>Reads the children written after the properties.</summary>
        internal override void ReadChildren(XmlReader reader, Version version, IServiceProvider provider)
        {
            if (reader.NodeType != XmlNodeType.Element || reader.Name != XmlChildren)
                return;
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (empty)
                return;
            reader.MoveToContent();
            while (reader.NodeType == XmlNodeType.Element && reader.Name == "Child")
            {
                Type type = Type.GetType(reader.GetAttribute("Type"), true);
                reader.ReadStartElement();
                reader.MoveToContent();
                ActivityProxyEx child = (ActivityProxyEx)Activator.CreateInstance(type, true);
                child.ReadXml(reader, version, provider);
                this.children.Add(child);
                reader.MoveToContent();
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        private sealed class ChildList : Collection<IActivityProxyEx>
        {
            private readonly CompositeActivityProxyEx owner;
            private bool silent;

            public ChildList(CompositeActivityProxyEx owner)
            {
                this.owner = owner;
            }

            public void ClearSilently()
            {
                this.silent = true;
                try { this.Clear(); }
                finally { this.silent = false; }
            }

            protected override void InsertItem(int index, IActivityProxyEx item)
            {
                if (item == null)
                    throw new ArgumentNullException(nameof(item));
                base.InsertItem(index, item);
                item.Parent = this.owner;
                IWorkflow wf = this.owner.Workflow;
                if (wf != null)
                {
                    item.Initialize(wf);
                    wf.Modified = true;
                    wf.NotifyActivityAdded(item);
                }
                this.owner.OnChildAdded(item);
                item.PropertyChanged += this.HandleChildPropertyChanged;
                this.owner.Description.RefreshSummary();
            }

            protected override void RemoveItem(int index)
            {
                IActivityProxyEx item = this[index];
                if (!this.silent && this.Count <= this.owner.MinimumChildCount)
                    throw new InvalidOperationException(string.Format("{0} needs at least {1} activities.", this.owner.DisplayName, this.owner.MinimumChildCount));
                if (!this.silent && item is CompositeActivityProxyEx required && required.IsRequiredByParent)
                    throw new InvalidOperationException(string.Format("{0} cannot be removed from {1}.", item.DisplayName, this.owner.DisplayName));
                base.RemoveItem(index);
                item.PropertyChanged -= this.HandleChildPropertyChanged;
                IWorkflow wf = this.owner.Workflow;
                item.Parent = null;
                if (wf != null)
                {
                    item.Uninitialize(wf);
                    wf.Modified = true;
                    wf.NotifyActivityRemoved(item, this.owner, index);
                }
                if (!this.silent)
                    this.owner.OnChildRemoved(item);
                this.owner.Description.RefreshSummary();
            }

            protected override void SetItem(int index, IActivityProxyEx item)
            {
                this.RemoveItem(index);
                this.InsertItem(index, item);
                this.owner.OnChildMoved(item);
            }

            protected override void ClearItems()
            {
                for (int i = this.Count - 1; i >= 0; i--)
                {
                    bool was = this.silent;
                    this.silent = true;
                    this.RemoveItem(i);
                    this.silent = was;
                }
            }

            private void HandleChildPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                this.owner.OnChildPropertyChanged((IActivityProxyEx)sender, e);
            }
        }
    }

    /// <summary>Names the runtime activity that a design-time activity publishes.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ProxyForAttribute : Attribute
    {
        public ProxyForAttribute(Type activityType)
        {
            this.ActivityType = activityType;
        }

        public Type ActivityType { get; private set; }
    }
}
