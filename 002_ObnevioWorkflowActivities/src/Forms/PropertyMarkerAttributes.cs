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
}
