using System;

namespace Obnevio.Workflow.Activities.Forms
{
    /// <summary>Marks a property of a forms step whose value is looked up (bound) when the step runs.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LookupPropertyAttribute : Attribute
    {
    }

    /// <summary>Marks a property of a forms step that must be given.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredPropertyAttribute : Attribute
    {
    }

    /// <summary>Marks a forms step that offers values of the type to bind to under the name; the offer itself is the step's IManageBindingSources.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WebBindingAttribute : Attribute
    {
        public WebBindingAttribute(string name, bool isMember, bool normalTokens, Type type)
        {
        }
    }
}
