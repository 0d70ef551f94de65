using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml;
using System.Collections.ObjectModel;

using Obnevio.ComponentModel;
using Obnevio.Workflow;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.Data;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Activities.ForEach
{
    /// <summary>
    /// Provides the base proxy class from which the GeneralForEachActivityProxy and ForEachResultActivityProxy.
    /// </summary>
    [ProxyFor(typeof(GeneralForEachActivity))]
    [Browsable(false)]
    [DefaultProperty(ForEachActivityProxyBase.CollectionPropertyName)]
    [ActivityUIAttribute(typeof(LoopingActivityUI))]
    [Designer(typeof(NonEmptyCompositeActivityValidator), typeof(LFValidatorBase))]
    [SRCommonManagedTokenAttribute("Iteration", "System.Int32", true, MetaTypes = TypeFlagConstants.NonNegativeInteger, VisibleToOthers = true, VisibleToChildren = true)]
    public abstract class ForEachActivityProxyBase : CompositeActivityProxyEx
    {
        /// <summary>
        /// Property name associated with the Collection property.
        /// </summary>
        public const string CollectionPropertyName = "Collection";

        /// <summary>
        /// Initializes a new instance of the <see cref="ForEachActivityProxyBase"/> class.
        /// </summary>
        public ForEachActivityProxyBase()
        {
            // Display-name changes are needed so subclasses can refresh a binding that points at a
            // renamed activity.
            this.SubscribeToAnyActivityDisplayNameChanged = true;
        }

        /// <summary>
        /// Gets the <see cref="ChildrenExecutionStyle"/>  for publishing
        /// to the associated controller.
        /// </summary>
        [Browsable(false)]
        public override ChildrenExecutionStyle ExecutionStyle
        {
            get
            {
                return ChildrenExecutionStyle.Dynamically;
            }
        }

        /// <summary>
        /// Gets the type of controller associated with this Proxy.
        /// </summary>
        [Browsable(false)]
        public abstract Type ControllerType
        {
            get;
        }

        /// <summary>
        /// Populates the <see cref="IWorkflowProxyPublisher"/> with data related to the Activity associated with this Proxy.
        /// </summary>
        /// <param name="publisher"></param>
        public override void Publish(IWorkflowProxyPublisher publisher)
        {
            base.Publish(publisher);
            publisher.AssignToProperty(this, "ControllerType", this.ControllerType);
        }

        /// <summary>
        /// Publishes <paramref name="binding"/> to <paramref name="publisher"/>.
        /// </summary>
        /// <param name="publisher"></param>
        /// <param name="binding"></param>
        /// <param name="bindingType"></param>
        /// <param name="proxy"></param>
        /// <param name="property"></param>
        public override void PublishBinding(IWorkflowProxyPublisher publisher, ActivityBindingProxy binding, Type bindingType, string proxy, string property)
        {
            // Bindings to the current item are redirected to the dynamic child container's
            // CurrentItem property. The current item exists only on that container, not on the
            // loop activity itself.
            if (binding.BoundProperty == this.CurrentItemPropertyName)
            {
                IActivityProxyEx dynamicActivity = publisher.GetDynamicActivity(this, ChildContainerDisplayName, false);
                publisher.AddBinding(proxy, property, bindingType, dynamicActivity.SafeName, "CurrentItem");
            }
            else
            {
                base.PublishBinding(publisher, binding, bindingType, proxy, property);
            }
        }

        /// <summary>
        /// Gets the Collection.
        /// </summary>
        [Browsable(false)]
        public abstract object Collection
        {
            get;
            set;
        }


        #region ISupportLFSerializable overrides

        /// <summary>
        /// Gets a list of the names of the properties associated with the Proxy.
        /// </summary>
        /// <returns></returns>
        public override ReadOnlyCollection<string> GetPropertyNames()
        {
            // Appends Collection so that it goes through the overridden GetProperty and
            // SetProperty below.
            List<string> list = new List<string>(base.GetPropertyNames());
            list.Add(CollectionPropertyName);
            return list.AsReadOnly();
        }

        /// <summary>
        /// Retrieves a value corresponding to a property name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public override object GetProperty(string propertyName)
        {
            if (propertyName == CollectionPropertyName)
            {
                return this.Collection;
            }
            return base.GetProperty(propertyName);
        }

        /// <summary>
        /// Sets a value of a given property name.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override bool SetProperty(string propertyName, object value)
        {
            if (propertyName == CollectionPropertyName)
            {
                // Base SetProperty is still called after this assignment. Its result is what the
                // caller receives, even for Collection.
                this.Collection = value;
            }
            return base.SetProperty(propertyName, value);
        }

        /// <summary>
        /// Read the properties associated with the contained activity and populates the Proxy.
        /// </summary>
        /// <param name="reader"></param>
        protected override void ReadProperties(XmlReader reader)
        {
            base.ReadProperties(reader);
            // The advanced options are read here so the reader moves past that element. The
            // resulting object is not stored or applied.
            if (reader.Name == AdvancedForEachOptions.XmlElementName)
            {
                AdvancedForEachOptions advancedOptions = new AdvancedForEachOptions();
                advancedOptions.ReadXml(reader, null, null);
            }
        }

        /// <summary>
        /// Writes out the properties associated with the Proxy and populates the XML node.
        /// </summary>
        /// <param name="writer"></param>
        protected override void WriteProperties(XmlWriter writer)
        {
            // Advanced options are not written back, so only the base properties appear in the
            // output.
            base.WriteProperties(writer);
        }

        #endregion

        /// <summary>
        /// Creates a new child container class that is associated with this class.
        /// </summary>
        /// <returns></returns>
        protected override CompositeActivityProxyEx CreateChildContainer()
        {
            return new Obnevio.Workflow.Activities.ForEach.ForEachActivityChildContainer();
        }

        /// <summary>
        /// Displays the user-friendly name for the Collection property on dialogs.
        /// </summary>
        protected abstract string CollectionDisplayName { get; }

        /// <summary>
        /// Gets the name of the current iteration of the Collection.
        /// </summary>
        protected abstract string CurrentItemPropertyName { get; }

        /// <summary>
        /// Validates the properties.
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="collection"></param>
        protected override void ValidateProperty(string propertyName, IValidationErrorCollection collection)
        {
            // Base validation runs first. Collection checks are then left to each subclass.
            base.ValidateProperty(propertyName, collection);

            if (propertyName == ForEachActivityProxyBase.CollectionPropertyName)
            {
                this.ValidateCollectionProperty(collection);
            }
        }

        /// <summary>
        /// Validates the bindings.
        /// </summary>
        /// <param name="collection"></param>
        protected abstract void ValidateCollectionProperty(IValidationErrorCollection collection);
    }
}
