using System;

namespace Obnevio.Workflow.ComponentModel
{
    /// <summary>
    /// Defines the state of an external Workflow object.
    /// </summary>
    /// <remarks><seealso cref="WorkflowExternalObjectInfo"/></remarks>
    [Flags]
    public enum WorkflowExternalObjectOptions
    {
        /// <summary>
        ///  No options have been set.
        /// </summary>
        None,

        /// <summary>
        /// The object is disabled.
        /// </summary>
        Disabled
    }
}
