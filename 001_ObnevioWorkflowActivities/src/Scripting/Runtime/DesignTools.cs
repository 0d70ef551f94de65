using System;
using Obnevio.Workflow.ComponentModel;
using System.Windows.Forms;

namespace Obnevio.Workflow.Activities.Scripting.Runtime
{
    /// <summary>
    /// Represents DesignTime tools.
    /// </summary>
    internal class DesignTools : MarshalByRefObject, WorkflowActivity.Scripting.IDesignTools
    {
        /// <summary>
        /// Initializes a new instance of the DesignTools class.
        /// </summary>
        internal DesignTools()
        {
        }

        /// <summary>
        /// Gets whether this is design mode.
        /// </summary>
        public bool DesignMode
        {
            get
            {
                // The run-time tools always report non-design mode, so scripts can tell they are
                // running on the server.
                return false;
            }
        }

        /// <summary>
        /// Shows the message.
        /// </summary>
        /// <param name="message">The message to show.</param>
        public void MessageBox(string message)
        {
        }

        /// <summary>
        /// Shows the error message.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption.</param>
        /// <returns>Always false at run time.</returns>
        public bool ShowError(string message, string caption)
        {
            // No dialog can be shown at run time, so false is returned without displaying
            // anything.
            return false;
        }

        /// <summary>
        /// Shows the warning message.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="caption">The caption.</param>
        /// <returns>Always false at run time.</returns>
        public bool ShowWarning(string message, string caption)
        {
            return false;
        }

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="error">The exception to log.</param>
        public void LogException(Exception error)
        {
            // Unlike the dialog methods, logging still works at run time.
            WfLog.HandleActivityError(error);
        }

        /// <summary>
        /// Watches a value.
        /// </summary>
        /// <param name="name">The watch item name.</param>
        /// <param name="value">The watch item value.</param>
        public void Watch(string name, object value)
        {
            // A null value has no type to report, so null is passed as the type.
            this.Watch(name, value, value == null ? null : value.GetType(), null);
        }

        /// <summary>
        /// Watches items.
        /// </summary>
        /// <param name="name">The watch item name.</param>
        /// <param name="value">The watch item value.</param>
        /// <param name="valueType">The value type.</param>
        /// <param name="key">The key.</param>
        public void Watch(string name, object value, Type valueType, string key)
        {
        }
    }
}
