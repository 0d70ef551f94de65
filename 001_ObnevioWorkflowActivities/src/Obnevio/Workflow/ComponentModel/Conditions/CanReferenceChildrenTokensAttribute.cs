using System;

namespace Obnevio.Workflow.ComponentModel.Conditions
{
    /// <summary>Marks an activity whose condition may name the tokens of the activities inside it (a loop tests them after each pass).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CanReferenceChildrenTokensAttribute : Attribute
    {
    }
}
