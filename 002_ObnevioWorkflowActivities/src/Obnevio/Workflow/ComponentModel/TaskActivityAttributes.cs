using System;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace Obnevio.Workflow.ComponentModel
{
    // The designer vocabulary a task activity's class and properties carry (002 Exchange
    // CreateAutoReplyTaskActivity): plain attributes keeping their arguments.

    /// <summary>The designer of a task activity on the canvas.</summary>
    public class TaskActivityDesigner : ComponentDesigner
    {
    }

    /// <summary>Stands in for <see cref="TaskActivityDesigner"/> where the designer is not loaded.</summary>
    public class TaskActivityDesignerSurrogate
    {
    }

    /// <summary>Picks a configured external object (e.g. a web service reference) by name.</summary>
    public class ExternalObjectPickerTypeEditor : UITypeEditor
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DesignerSurrogateAttribute : Attribute
    {
        public DesignerSurrogateAttribute(Type surrogateType) { SurrogateType = surrogateType; }
        public Type SurrogateType { get; }
    }

    /// <summary>The activity's icon, by resource path.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ImageAttribute : Attribute
    {
        public ImageAttribute(string path) { Path = path; }
        public string Path { get; }
    }

    /// <summary>The resource class the activity's display texts come from.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityResourceAssemblyAttribute : Attribute
    {
        public ActivityResourceAssemblyAttribute(Type resourceType) { ResourceType = resourceType; }
        public Type ResourceType { get; }
    }

    /// <summary>A display name read from a resource class by key.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class ActivityDisplayNameAttribute : Attribute
    {
        public ActivityDisplayNameAttribute(Type resourceType, string key) { ResourceType = resourceType; Key = key; }
        public Type ResourceType { get; }
        public string Key { get; }
    }

    /// <summary>A description read from a resource class by key.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class ActivityDescriptionAttribute : Attribute
    {
        public ActivityDescriptionAttribute(Type resourceType, string key) { ResourceType = resourceType; Key = key; }
        public Type ResourceType { get; }
        public string Key { get; }
    }

    /// <summary>The description of the tokens the activity offers, read from a resource class by key.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityTokenPropertyAttribute : Attribute
    {
        public ActivityTokenPropertyAttribute(Type resourceType, string key) { ResourceType = resourceType; Key = key; }
        public Type ResourceType { get; }
        public string Key { get; }
    }

    /// <summary>The process level task service the activity hands its work to.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UseTaskServiceAttribute : Attribute
    {
        public UseTaskServiceAttribute(Type serviceType) { ServiceType = serviceType; }
        public Type ServiceType { get; }
    }

    /// <summary>The kind of external object the activity uses.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UsesExternalObjectAttribute : Attribute
    {
        public UsesExternalObjectAttribute(WorkflowExternalObjectType objectType) { ObjectType = objectType; }
        public WorkflowExternalObjectType ObjectType { get; }
    }

    /// <summary>The property names the kind of external object its value refers to.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReferencedExternalObjectAttribute : Attribute
    {
        public ReferencedExternalObjectAttribute(WorkflowExternalObjectType objectType) { ObjectType = objectType; }
        public WorkflowExternalObjectType ObjectType { get; }
    }

    /// <summary>The property's value may hold tokens.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ActivityTokenSettingsAttribute : Attribute
    {
    }

    public enum ActivityBindableAttributeBindingType
    {
        In,
        Out,
        InOut
    }

    /// <summary>Whether and how the property can be bound.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ActivityBindableAttribute : Attribute
    {
        public ActivityBindableAttribute(bool bindable, ActivityBindableAttributeBindingType bindingType) { Bindable = bindable; BindingType = bindingType; }
        public bool Bindable { get; }
        public ActivityBindableAttributeBindingType BindingType { get; }
    }

    /// <summary>The property is sent to the process level with the task.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class TaskActivityPropertyAttribute : Attribute
    {
    }

    public enum ActivityUserOptionsCodeGenerationType
    {
        None,
        PropertyGeneration
    }

    /// <summary>The property is set by the user through the given editor.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ActivityUserOptionsAttribute : Attribute
    {
        public ActivityUserOptionsAttribute(bool userOptions, Type editorType) : this(userOptions, editorType, ActivityUserOptionsCodeGenerationType.None) { }
        public ActivityUserOptionsAttribute(bool userOptions, Type editorType, ActivityUserOptionsCodeGenerationType codeGeneration) { UserOptions = userOptions; EditorType = editorType; CodeGeneration = codeGeneration; }
        public bool UserOptions { get; }
        public Type EditorType { get; }
        public ActivityUserOptionsCodeGenerationType CodeGeneration { get; }
    }
}

namespace Obnevio.Serialization
{
    /// <summary>A property written as an XML element by the given serializer.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class XmlElementAttribute : Attribute
    {
        public XmlElementAttribute(Type serializerType) { SerializerType = serializerType; }
        public Type SerializerType { get; }
    }

    /// <summary>Names the serializer of an activity property kept as an XML element of the activity.</summary>
    public sealed class XmlActivityControlSerializer
    {
    }
}
