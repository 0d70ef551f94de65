using Obnevio.Workflow.ComponentModel;
using System;

namespace Obnevio.Workflow.Runtime.Options
{
    /// <summary>
    /// An option handler can help the workflow server handle one or more server option value changes.
    /// </summary>
    internal interface IOptionHandler
    {
        /// <summary>
        /// Notifies the option handler that the value of the passed in option type is changed to
        /// the a new value. The semantics of NotifyOptionValueChange are left to the inheritor to
        /// handle appropriately.
        /// </summary>
        /// <param name="optionType">The option whose value has changed</param>
        /// <param name="newValue">The new value of the option.</param>
        void NotifyOptionValueChanged(WorkflowServerOptionType optionType, Object newValue);
    }
}
