using System;
using Obnevio.ComponentModel;

namespace Obnevio.Workflow.Activities.InvokeWorkflow
{
    /// <summary>
    /// Methods to convert between SyncModeOptions and strings
    /// </summary>
    public class SyncModeOptionsTypeConverter : EnumTypeConverterBase<SyncModeOptions>
    {
        /// <summary>
        /// The type specific type converter represents (SyncModeOptions)
        /// </summary>
        protected override Type Type
        {
            // Lets the base converter map SyncModeOptions to and from strings.
            get { return typeof(SyncModeOptions); }
        }
    }
}
