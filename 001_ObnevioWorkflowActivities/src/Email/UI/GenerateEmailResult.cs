namespace Obnevio.Workflow.Activities.Email.UI
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the result of expanding a directory to email addresses.
    /// </summary>
    public class GenerateEmailResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GenerateEmailResult"/> class.
        /// </summary>
        /// <param name="addresses">The addresses found by expanding the directory.</param>
        /// <param name="contextId">The GUID of the parent context that hosts the dialog.</param>
        public GenerateEmailResult(List<string> addresses, System.Guid contextId)
        {
            // The list is stored as given, so later changes by the caller show through Addresses.
            this.Addresses = addresses;
            this.ContextId = contextId;
        }

        /// <summary>
        /// Gets or sets the list of email addresses found by expanding the selected groups or organizations.
        /// </summary>
        /// <value>The list of email addresses found by expanding the selected groups or organizations.</value>
        public List<string> Addresses { get; set; }

        /// <summary>
        /// Gets or sets the GUID of the parent context that hosts the dialog.
        /// </summary>
        /// <value>The GUID of the parent context that hosts the dialog.</value>
        public Guid ContextId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to refresh the directory servers.
        /// </summary>
        /// <value><c>true</c> if the directory servers should be updated to new information after the ExpandObjects call; otherwise, <c>false</c>.</value>
        public bool RefreshDirectories { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a non-address was found.
        /// </summary>
        /// <value><c>true</c> if a non-address was found; otherwise, <c>false</c>.</value>
        public bool HasNonAddress { get; set; }
    }
}
