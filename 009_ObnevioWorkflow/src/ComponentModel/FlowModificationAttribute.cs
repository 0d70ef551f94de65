using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>How an activity changes the flow of its workflow.</summary>
    public enum FlowModificationStyle
    {
        /// <summary>The activity changes what the rest of the workflow works on (its starting entry).</summary>
        Modified
    }

    /// <summary>Marks an activity that changes the flow of its workflow, and how.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class FlowModificationAttribute : Attribute
    {
        public FlowModificationAttribute(FlowModificationStyle style)
        {
            this.Style = style;
        }

        public FlowModificationStyle Style { get; private set; }
    }
}
