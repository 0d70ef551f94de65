namespace Obnevio.Workflow.Activities.Email.UI
{
    using System;
    using System.Collections.Generic;
    using Obnevio.Workflow.Objects.DirectoryServices;
    using WinControls = System.Windows.Forms;

    /// <summary>
    /// Defines the input options to GenerateEmailDialog.
    /// </summary>
    public class GenerateEmailOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateEmailOptions"/> class.
        /// </summary>
        /// <param name="directories">The directories to expand.</param>
        /// <param name="text">The existing, previously found address of format "domain\username".</param>
        /// <param name="parent">The owning control of this window.</param>
        public GenerateEmailOptions(IEnumerable<TrusteeDirectory> directories, string text, WinControls.Control parent)
        {
            // Values are stored as given, with no null checks.
            this.Directories = directories;
            this.Text = text;
            this.Parent = parent;
            // Guid.Empty is the context id when no context is supplied.
            this.ContextId = System.Guid.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateEmailOptions"/> class.
        /// </summary>
        /// <param name="directories">The directories to expand.</param>
        /// <param name="text">The existing, previously found address of format "domain\username".</param>
        /// <param name="parent">The owning control of this window.</param>
        /// <param name="contextId">The id of the context in which this dialog is running.</param>
        public GenerateEmailOptions(IEnumerable<TrusteeDirectory> directories, string text, WinControls.Control parent, Guid contextId) : this(directories, text, parent)
        {
            // The three-argument constructor runs first and sets ContextId to Guid.Empty; this
            // line then overwrites it.
            this.ContextId = contextId;
        }

        /// <summary>
        /// Gets or sets the directories to expand.
        /// </summary>
        /// <value>The directories to expand.</value>
        public IEnumerable<TrusteeDirectory> Directories { get; set; }

        /// <summary>
        /// Gets or sets the existing, previously found address in format of "domain\username".
        /// </summary>
        /// <value>The existing, previously found address.</value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the parent window of the dialog.
        /// </summary>
        /// <value>The parent window of the dialog.</value>
        public WinControls.Control Parent { get; set; }

        /// <summary>
        /// Gets or sets the GUID of the context in which this dialog is running.
        /// </summary>
        /// <value>The GUID of the context in which this dialog is running.</value>
        public System.Guid ContextId { get; set; }        
    }
}
